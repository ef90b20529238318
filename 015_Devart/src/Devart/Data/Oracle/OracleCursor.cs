using System;
using System.Data;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A REF CURSOR value: what a cursor OUT, IN OUT or return parameter holds after the command ran
  /// (a NULL cursor is DBNull). The rows are read once, forward only, by GetDataReader; closing that
  /// reader, or disposing the cursor unread, closes the cursor on the server. The command's own
  /// reader gives the same rows as its next result sets: a cursor read there is spent.
  /// </summary>
  public class OracleCursor : IDisposable
  {
    private readonly OracleConnectionCore session;
    private readonly OracleConnection connection;
    private StringValue statement;

    internal OracleCursor(OracleConnectionCore session, short cursor, OracleConnection connection)
    {
      this.session = session;
      this.connection = connection;
      statement = new OracleStatement(session, cursor, 3, RowDescriptor.Kind2);
    }

    /// <summary>The server cursor's statement, fetched by the reader that takes it.</summary>
    internal StringValue Statement
    {
      get { return statement; }
    }

    /// <summary>A reader over the cursor's rows.</summary>
    public OracleDataReader GetDataReader()
    {
      if (statement == null)
        throw new ObjectDisposedException(GetType().Name);
      return new OracleDataReader(new OracleStatementResult(session, statement, connection), connection, CommandBehavior.Default);
    }

    public void Dispose()
    {
      if (statement != null)
        statement.Close();
      statement = null;
    }
  }
}
