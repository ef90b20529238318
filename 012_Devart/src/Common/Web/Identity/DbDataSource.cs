using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Where the Identity tables are: the connection string (given, or by name from the
  /// connectionStrings section; "DefaultConnection" when none is given) and the schema that
  /// prefixes the table names. Runs the tables' SQL, values always as ":name" parameters.
  /// </summary>
  public abstract class DbDataSource
  {
    private const string DefaultConnectionName = "DefaultConnection";

    protected DbDataSource() : this(DefaultConnectionName, null)
    {
    }

    protected DbDataSource(string nameOrConnectionString, string schemaName)
    {
      Verify.ArgumentNotNull(nameOrConnectionString, "nameOrConnectionString");
      ConnectionString = ResolveConnectionString(nameOrConnectionString);
      SchemaName = schemaName;
    }

    public string ConnectionString { get; private set; }

    public string SchemaName { get; private set; }

    /// <summary>
    /// A text with '=' is a connection string (a leading "name=" names one); any other text is a
    /// name in the connectionStrings section.
    /// </summary>
    internal static string ResolveConnectionString(string nameOrConnectionString)
    {
      string name = nameOrConnectionString;
      if (name.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
        name = name.Substring(5).Trim();
      else if (name.IndexOf('=') >= 0)
        return nameOrConnectionString;
      ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
      if (settings == null)
        throw new ArgumentException(string.Format("The connection string '{0}' was not found in the application configuration.", name), "nameOrConnectionString");
      return settings.ConnectionString;
    }

    public abstract DbConnection CreateConnection();

    protected abstract string QuoteIfNeed(string name);

    public virtual ITableFactory<TIdentityUser, TIdentityRole, TKey> CreateTableFactory<TIdentityUser, TIdentityRole, TKey>()
      where TIdentityUser : IdentityUser<TKey>, new()
      where TIdentityRole : IdentityRole<TKey>, new()
    {
      return new TableFactory<TIdentityUser, TIdentityRole, TKey>(this);
    }

    /// <summary>
    /// The quoted table name, with the schema in front when one is set.
    /// </summary>
    internal string TableName(string name)
    {
      return string.IsNullOrEmpty(SchemaName) ? QuoteIfNeed(name) : QuoteIfNeed(SchemaName) + "." + QuoteIfNeed(name);
    }

    internal string Column(string name)
    {
      return QuoteIfNeed(name);
    }

    /// <summary>
    /// parameters are pairs of name and value; a null value is sent as NULL.
    /// </summary>
    internal int ExecuteNonQuery(string sql, params object[] parameters)
    {
      using (DbConnection connection = Open())
      using (DbCommand command = CreateCommand(connection, sql, parameters))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// All rows of the query, each as its column values (DBNull as null).
    /// </summary>
    internal List<object[]> ExecuteQuery(string sql, params object[] parameters)
    {
      List<object[]> rows = new List<object[]>();
      using (DbConnection connection = Open())
      using (DbCommand command = CreateCommand(connection, sql, parameters))
      using (IDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          object[] row = new object[reader.FieldCount];
          for (int i = 0; i < row.Length; i++)
            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
          rows.Add(row);
        }
      }
      return rows;
    }

    internal static TKey ToKey<TKey>(object value)
    {
      if (value == null)
        return default(TKey);
      if (value is TKey)
        return (TKey)value;
      return (TKey)Convert.ChangeType(value, typeof(TKey), System.Globalization.CultureInfo.InvariantCulture);
    }

    private DbConnection Open()
    {
      DbConnection connection = CreateConnection();
      connection.ConnectionString = ConnectionString;
      connection.Open();
      return connection;
    }

    private static DbCommand CreateCommand(DbConnection connection, string sql, object[] parameters)
    {
      DbCommand command = connection.CreateCommand();
      command.CommandText = sql;
      for (int i = 0; i < parameters.Length; i += 2)
      {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = (string)parameters[i];
        object value = parameters[i + 1];
        if (value is bool)
          value = (bool)value ? 1 : 0;
        parameter.Value = value ?? DBNull.Value;
        command.Parameters.Add(parameter);
      }
      return command;
    }
  }
}
