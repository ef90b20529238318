// Stand-in for the Reporting Services data processing interfaces
// (Microsoft.ReportingServices.DataProcessing), which a Report Server calls on a data extension.
// Only the members that 007 (the data extension) and 019 call or implement. The enums keep the
// numeric values of their System.Data namesakes, because 007 converts them by casting.
using System;
using System.Collections;
using Microsoft.ReportingServices.Interfaces;

namespace Microsoft.ReportingServices.DataProcessing
{
  public enum CommandType
  {
    Text = 1,
    StoredProcedure = 4,
    TableDirect = 512
  }

  [Flags]
  public enum CommandBehavior
  {
    SingleResult = 1,
    SchemaOnly = 2
  }

  public interface IDataParameter
  {
    string ParameterName { get; set; }
    object Value { get; set; }
  }

  public interface IDataMultiValueParameter : IDataParameter
  {
    object[] Values { get; set; }
  }

  public interface IDataParameterCollection : IEnumerable
  {
    int Add(IDataParameter parameter);
  }

  public interface IDataReader : IDisposable
  {
    int FieldCount { get; }
    string GetName(int fieldIndex);
    int GetOrdinal(string fieldName);
    Type GetFieldType(int fieldIndex);
    object GetValue(int fieldIndex);
    bool Read();
  }

  public interface IDbTransaction : IDisposable
  {
    void Commit();
    void Rollback();
  }

  public interface IDbCommand : IDisposable
  {
    string CommandText { get; set; }
    int CommandTimeout { get; set; }
    CommandType CommandType { get; set; }
    IDataParameterCollection Parameters { get; }
    IDbTransaction Transaction { get; set; }
    void Cancel();
    IDataParameter CreateParameter();
    IDataReader ExecuteReader(CommandBehavior behavior);
  }

  public interface IDbCommandAnalysis
  {
    IDataParameterCollection GetParameters();
  }

  public interface IDbConnection : IDisposable, IExtension
  {
    string ConnectionString { get; set; }
    int ConnectionTimeout { get; }
    IDbTransaction BeginTransaction();
    void Close();
    IDbCommand CreateCommand();
    void Open();
  }

  public interface IDbConnectionExtension : IDbConnection
  {
    bool IntegratedSecurity { get; set; }
    string Password { set; }
    string UserName { set; }
  }
}

namespace Microsoft.ReportingServices.Interfaces
{
  /// <summary>
  /// A Report Server extension: its display name and the configuration text the server passes in.
  /// </summary>
  public interface IExtension
  {
    string LocalizedName { get; }
    void SetConfiguration(string configuration);
  }
}
