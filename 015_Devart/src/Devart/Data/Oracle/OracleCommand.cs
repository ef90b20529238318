using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A SQL statement, PL/SQL block or stored procedure to run on an OracleConnection. Parameters
  /// bind by name (":name") or, with PassParametersByName off, by position.
  /// </summary>
  [ToolboxItem(true)]
  [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.Oracle.Design.OracleCommandSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public class OracleCommand : DbCommandBase, ICloneable
  {
    private readonly OracleParameterCollection parameters;
    private bool passParametersByName = true;
    private int fetchSize;

    public OracleCommand()
    {
      parameters = new OracleParameterCollection(this);
    }

    public OracleCommand(string commandText) : this()
    {
      CommandText = commandText;
    }

    public OracleCommand(string commandText, OracleConnection connection) : this(commandText)
    {
      Connection = connection;
    }

    public OracleCommand(string commandText, OracleConnection connection, OracleTransaction transaction) : this(commandText, connection)
    {
      Transaction = transaction;
    }

    [Editor("Devart.Data.Oracle.Design.OracleConnectionEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleConnection Connection
    {
      get { return (OracleConnection)DbConnection; }
      set { DbConnection = value; }
    }

    public new OracleTransaction Transaction
    {
      get { return (OracleTransaction)DbTransaction; }
      set { DbTransaction = value; }
    }

    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleCommandTextEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public override string CommandText
    {
      get { return base.CommandText; }
      set { base.CommandText = value; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("Devart.Data.Oracle.Design.OracleCommandParametersEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleParameterCollection Parameters
    {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    [DefaultValue(true)]
    public bool PassParametersByName
    {
      get { return passParametersByName; }
      set { passParametersByName = value; }
    }

    /// <summary>Rows fetched in one round trip; 0 lets the session choose.</summary>
    [DefaultValue(0)]
    public int FetchSize
    {
      get { return fetchSize; }
      set { fetchSize = value; }
    }

    /// <summary>Whether the command is meant to be kept and reused with its parsed statement; the
    /// Entity Framework provider sets it from OracleEntityProviderServices.CachedCommands.</summary>
    [DefaultValue(false)]
    public bool Cached { get; set; }

    public new OracleParameter CreateParameter()
    {
      return new OracleParameter();
    }

    protected override DbParameter CreateDbParameter()
    {
      return CreateParameter();
    }

    public override void Prepare()
    {
      CheckConnection();
    }

    /// <summary>Stops the statement now running on the command's connection; nothing happens when none runs.</summary>
    public override void Cancel()
    {
      OracleConnection connection = Connection;
      IConnectionInfo session = connection != null ? connection.GetInternalConnection() : null;
      if (session != null)
        session.Break();
    }

    private IConnectionInfo CheckConnection()
    {
      OracleConnection connection = Connection;
      if (connection == null)
        throw new InvalidOperationException("The Connection property has not been set.");
      connection.CheckOpen();
      return connection.GetInternalConnection();
    }

    internal OracleDataReader InternalExecuteQuery(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      OracleDataReader reader = ExecuteReader(behavior);
      for (int i = 0; i < startRecord && reader.Read(); i++)
      {
      }
      return reader;
    }

    public new OracleDataReader ExecuteReader()
    {
      return ExecuteReader(CommandBehavior.Default);
    }

    public new OracleDataReader ExecuteReader(CommandBehavior behavior)
    {
      IConnectionInfo session = CheckConnection();
      OracleMonitor.TraceCommandText(MonitorTracePoint.BeforeEvent, this, CommandText);
      try
      {
        return new OracleDataReader(session.Execute(this, behavior), Connection, behavior);
      }
      catch (Exception e)
      {
        OracleMonitor.TraceException(e, this);
        throw;
      }
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteReader(behavior);
    }

    public override int ExecuteNonQuery()
    {
      using (OracleDataReader reader = ExecuteReader())
      {
        reader.Close();
        return reader.RecordsAffected;
      }
    }

    public override object ExecuteScalar()
    {
      using (OracleDataReader reader = ExecuteReader(CommandBehavior.SingleRow))
      {
        return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
      }
    }

    /// <summary>
    /// Runs the statement once for each of the first iters elements of the parameters' array
    /// values (array binding) and returns the rows affected in all.
    /// </summary>
    public int ExecuteArray(int iters)
    {
      foreach (OracleParameter parameter in parameters)
        parameter.ArrayLength = iters;
      try
      {
        return ExecuteNonQuery();
      }
      finally
      {
        foreach (OracleParameter parameter in parameters)
          parameter.ArrayLength = 0;
      }
    }

    public object Clone()
    {
      OracleCommand clone = new OracleCommand(CommandText, Connection, Transaction);
      clone.CommandType = CommandType;
      clone.CommandTimeout = CommandTimeout;
      clone.UpdatedRowSource = UpdatedRowSource;
      clone.passParametersByName = passParametersByName;
      clone.fetchSize = fetchSize;
      foreach (OracleParameter parameter in parameters)
        clone.parameters.Add(parameter.Clone());
      return clone;
    }
  }
}
