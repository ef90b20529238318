// Stand-in for the interfaces of the IDE's database-tools package service (the SQL editor, data
// viewer and database explorer that 016's DatabaseTools asks the IDE for by the provider's GUID),
// and for the data connection dialog's properties interface. Outside the IDE no object offers the
// service, so DatabaseTools finds it unavailable and its actions do nothing.
using System;
using System.Data;

namespace Devart.DbForge
{
  /// <summary>A connection the tools' database explorer holds.</summary>
  public struct ConnectionInfo
  {
    public string Name;
    public string ConnectionString;
  }

  /// <summary>One parameter of a SQL source: name, type, direction and value.</summary>
  public struct CommandParameterInfo
  {
    public string Name;
    public DbType DbType;
    public ParameterDirection Direction;
    public object Value;
  }

  /// <summary>SQL that a designer component hands the tools to show, run or edit.</summary>
  public interface ISqlSource
  {
    string Name { get; }
    string Id { get; }
    string DesignerName { get; }
    string ConnectionString { get; }
    string Sql { get; set; }
    int ParameterCount { get; set; }
    void GetParameter(int index, out CommandParameterInfo info);
    void SetParameter(int index, CommandParameterInfo info);
    void Close();
  }

  /// <summary>What the tools are told of a source's component after they opened it.</summary>
  public interface ISqlSourceNotifier
  {
    void OnSqlSourceChanged();
    void OnSqlSourceDeleted();
    void OnSqlSourceRenamed(string oldName);
  }

  public interface ISqlEditor
  {
    IntPtr Handle { get; }
    void SetConnection(string connectionString);
  }

  public interface IDbForgeService
  {
    void CreateSqlEditor(string connectionString, out ISqlEditor editor);
    ConnectionInfo[] GetConnections();
    void ExecuteSql(ISqlSource source, bool editable, out ISqlSourceNotifier notifier);
    void EditSql(ISqlSource source, bool executable, out ISqlSourceNotifier notifier);
    void DesignerClosing(string designerName);
    void FindInDatabaseExplorer(string connectionString, string designerName, string id);
    void EditDatabaseObject(string connectionString, string objectTypes, string objectName);
  }
}

namespace Microsoft.Data.ConnectionUI
{
  /// <summary>The connection properties the data connection dialog edits, by keyword.</summary>
  public interface IDataConnectionProperties
  {
    object this[string propertyName] { get; set; }
    bool Contains(string propertyName);
  }
}
