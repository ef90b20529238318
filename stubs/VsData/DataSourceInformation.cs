// Stands for Visual Studio's DDEX data source information (Microsoft.VisualStudio.Data and
// .AdoDotNet): named facts about a data source, set by the provider or read from the connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Microsoft.VisualStudio.Data
{
  public class DataSourceInformation
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    private readonly DataConnection connection;

    public DataSourceInformation(DataConnection connection)
    {
      this.connection = connection;
    }

    public DataConnection Connection { get { return connection; } }

    /// <summary>A value added by the provider, else one retrieved (and kept) on first request.</summary>
    public object this[string propertyName]
    {
      get
      {
        object value;
        if (!properties.TryGetValue(propertyName, out value))
        {
          value = RetrieveValue(propertyName);
          properties[propertyName] = value;
        }
        return value;
      }
    }

    protected void AddProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
    }

    protected virtual object RetrieveValue(string propertyName)
    {
      return null;
    }
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>
  /// Reads what the provider did not set from the DbConnection's metadata collections: the
  /// ReservedWords collection as a comma list, the rest from DataSourceInformation.
  /// </summary>
  public class AdoDotNetDataSourceInformation : DataSourceInformation
  {
    public AdoDotNetDataSourceInformation(DataConnection connection) : base(connection)
    {
    }

    protected override object RetrieveValue(string propertyName)
    {
      if (Connection == null)
        return null;
      DbConnection connection = Connection.GetLockedProviderObject() as DbConnection;
      try
      {
        if (connection == null)
          return null;
        if (connection.State != ConnectionState.Open)
          Connection.ConnectionSupport.Open(false);
        if (propertyName == "ReservedWords")
        {
          StringBuilder words = new StringBuilder();
          foreach (DataRow row in connection.GetSchema(DbMetaDataCollectionNames.ReservedWords).Rows)
            words.Append(words.Length == 0 ? "" : ",").Append(row[0]);
          return words.ToString();
        }
        DataTable information = connection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
        if (information.Rows.Count > 0 && information.Columns.Contains(propertyName))
          return information.Rows[0][propertyName];
        return null;
      }
      finally
      {
        Connection.UnlockProviderObject();
      }
    }
  }
}
