using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents the Oracle database script.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleScriptDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleScriptSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ResourceDescription("DbScript_Description")]
  internal partial class OracleScriptReader : DbScript
  {
    #region Public Methods

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class.
    /// </summary>
    public OracleScriptReader()
      : this((string) null, null)
    {
      // This instance needs a connection before it is available.
      allowNoConnection = false;
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>stream</i> parameter value as a script.
    /// </summary>
    /// <param name="stream">The stream, from which the script is read.</param>
    public OracleScriptReader(Stream stream)
      : this(stream, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>reader</i> parameter value as a script.
    /// </summary>
    /// <param name="reader">The source of the script.</param>
    public OracleScriptReader(TextReader reader)
      : this(reader, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>text</i> parameter value as a script.
    /// </summary>
    /// <param name="text">A string value representing the script.</param>
    public OracleScriptReader(string text)
      : this(text, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>stream</i> parameter value as a script and the <i>connection</i> parameter value as the connection to the database.
    /// </summary>
    /// <param name="stream">The stream, from which the script is read.</param>
    /// <param name="connection">The connection to the database.</param>
    /// <remarks>
    /// This is an overloaded constructor. This variant is more convenient for executing the
    /// script, because it allows you to set several initial properties of the object at once.
    /// </remarks>
    public OracleScriptReader(Stream stream,
      OracleConnection connection)
      : base(new ScriptParser(new StreamReader(stream, CharsetMapper.GetDefaultEncoding()), OracleSqlTokens.SymbolTokens, OracleSqlTokens.KeywordTokens,
        ScriptOptions.AllowSlash | ScriptOptions.SqlPlusCommands))
    {
      SetConnection(connection);
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>reader</i> parameter value as a script and the <i>connection</i> parameter value as the connection to the database.
    /// </summary>
    /// <param name="reader">The source of the script.</param>
    /// <param name="connection">The connection to the database.</param>
    /// <remarks>
    /// This is an overloaded constructor. This variant is more convenient for executing the
    /// script, because it allows you to set several initial properties of the object at once.
    /// </remarks>
    public OracleScriptReader(TextReader reader,
      OracleConnection connection)
      : base(new ScriptParser(reader, OracleSqlTokens.SymbolTokens, OracleSqlTokens.KeywordTokens,
        ScriptOptions.AllowSlash | ScriptOptions.SqlPlusCommands))
    {
      SetConnection(connection);
    }

    /// <summary>
    /// Initializes a new instance of the <b>Oracle.Script</b> class, using the <i>text</i> parameter value as a script and the <i>connection</i> parameter value as the connection to the database.
    /// </summary>
    /// <param name="text">A string value representing the script.</param>
    /// <param name="connection">The connection to the database.</param>
    /// <remarks>
    /// This is an overloaded constructor. This variant is more convenient for executing the
    /// script, because it allows you to set several initial properties of the object at once.
    /// </remarks>
    public OracleScriptReader(string text,
      OracleConnection connection)
      : base(new ScriptParser(text, OracleSqlTokens.SymbolTokens, OracleSqlTokens.KeywordTokens,
        ScriptOptions.AllowSlash | ScriptOptions.SqlPlusCommands))
    {
      SetConnection(connection);
      SetScriptText(text);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets set to an <b>OracleConnection</b> object to execute commands in a script.
    /// </summary>
    /// <value>
    /// An <b>OracleConnection</b> object to execute commands in a script.
    /// </value>
     public OracleConnection Connection()
    {
      return (OracleConnection)GetDbConnection();
    }

    /// <summary>
    /// Gets set to an <b>OracleConnection</b> object to execute commands in a script.
    /// </summary>
    /// <value>
    /// An <b>OracleConnection</b> object to execute commands in a script.
    /// </value>
    public void SetConnection(OracleConnection connection)
    {
      base.SetConnection(connection);
    }

    public string ScriptText()
    {
      return GetText();
    }

    public void SetScriptText(string text)
    {
      SetText(text);
    }

    /// <summary>
    /// Limits the time interval for commands execution.
    /// </summary>
    protected override int GetRecordCount()
    {
      // Uses the connection's default command timeout when both the connection and its settings
      // exist, and falls back to the base value otherwise.
      if (Connection() != null && Connection().Settings() != null)
      {
        return Connection().Settings().DefaultCommandTimeout();
      }
      return base.GetRecordCount();
    }

    public ColumnDescriptorCollection ScriptCommand()
    {
      return (ColumnDescriptorCollection)GetCommand();
    }

    public void AddExecutingHandler(ExecutingEventHandler handler)
    {
      bool flag;
      do
      {
        ExecutingEventHandler current = executingHandler;
        ExecutingEventHandler original = current;
        ExecutingEventHandler value = (ExecutingEventHandler)Delegate.Combine(original, handler);
        // The swap is retried until no other thread has changed the field since it was read, so
        // concurrent add and remove calls never lose each other's handlers.
        current = Interlocked.CompareExchange(ref executingHandler, value, original);
        flag = ReferenceEquals(current, original);
      } while (!flag);
    }

    public void RemoveExecutingHandler(ExecutingEventHandler handler)
    {
      bool flag;
      do
      {
        ExecutingEventHandler current = executingHandler;
        ExecutingEventHandler original = current;
        // Removing a handler that is not subscribed leaves the list unchanged, and the swap still
        // succeeds.
        ExecutingEventHandler value = (ExecutingEventHandler)Delegate.Remove(original, handler);
        current = Interlocked.CompareExchange(ref executingHandler, value, original);
        flag = ReferenceEquals(current, original);
      } while (!flag);
    }
    #endregion
    #region Methods

    private bool IsConnectionAvailable()
    {
      return allowNoConnection || Connection() != null;
    }
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Executes all statements under the specified connection.
    /// </summary>
    /// <param name="reader"> The data reader object that provides statement results.</param>
    public bool GetReader(out OracleDataReader reader)
    {
      IDataReader dataReader;
      bool result = base.ExecuteScript(out dataReader);
      // A null reader passes through the cast. A reader of another type makes it throw.
      reader = (OracleDataReader)dataReader;
      return result;
    }

    protected override SqlStatementCollection CreateCommand()
    {
      return new ColumnDescriptorCollection();
    }
    protected override IDataReader ExecuteCore(SqlStatement statement, bool executeReader)
    {
      OracleDataReader reader;
      // The executing hook decides for each statement. Skip returns the handler's reader without
      // running the statement, Abort also stops the script, and Continue runs it. Any other result
      // is handled like Skip.
      switch (RaiseExecuting((DirectPathColumn)statement, out reader))
      {
        case ExecuteResultKind.Skip:
          return reader;
        case ExecuteResultKind.Abort:
          Break();
          return reader;
        case ExecuteResultKind.Continue:
          return base.ExecuteCore(statement, executeReader);
        default:
          return reader;
      }
    }
    protected override bool CanExecute(SqlStatement statement)
    {
      // Every statement is accepted here, and skipping is left to the executing hook.
      return true;
    }
    protected override string GetScriptText(SqlStatement statement)
    {
      string text = base.GetScriptText(statement);
      text = TrimContinuation(text, statement.GetKind());
      return text;
    }
    /// <summary>
    /// Only SQL*Plus commands are altered. "-\n" continuations are joined, then a trailing '-' and
    /// after that a trailing ';' are cut. Example: "SET LINESIZE 80;" becomes "SET LINESIZE 80".
    /// The text must not be empty at either check.
    /// </summary>
    private string TrimContinuation(string text, StatementKind kind)
    {
      if (kind == StatementKind.SqlPlusCommand)
      {
        // Only the "-\n" pair is matched, so a '-' before "\r\n" is left in place.
        text = text.Replace("-\n", "\n");
        if (text[text.Length - 1] == '-')
        {
          text = text.Substring(0, text.Length - 1);
        }
        if (text[text.Length - 1] == ';')
        {
          text = text.Substring(0, text.Length - 1);
        }
      }
      return text;
    }
    /// <summary>
    /// Records the absolute position (segment.Extent plus offset) of each "\r\n" in the segment.
    /// Example: Extent 10 with text " \r\n\r\n" adds 11 and 13. A segment shorter than two
    /// characters cannot hold a pair, and the search stops once fewer than two characters remain.
    /// </summary>
    private static void CollectLineBreaks(SegmentInfo segment, List<int> lineBreaks)
    {
      string text = segment.ToString();
      if (text.Length < 2)
      {
        return;
      }
      int num = 0;
      int num2 = -1;
      do
      {
        num2 = text.IndexOf("\r\n", num);
        if (num2 >= 0)
        {
          lineBreaks.Add(segment.Extent + num2);
        }
        // The search resumes one character past the match, so consecutive pairs are all found.
        num = num2 + 1;
      }
      while (num2 >= 0 && num <= text.Length - 2);
    }

    /// <summary>
    /// Consumes whitespace segments, collecting line breaks when a list is given. It returns the
    /// first non-whitespace segment peeked but not read.
    /// </summary>
    private static SegmentInfo SkipWhitespace(ScriptParser parser, List<int> lineBreaks)
    {
      SegmentInfo result;
      for (result = parser.PeekSegment(); result.Kind == SegmentKind.Whitespace; result = parser.PeekSegment())
      {
        if (lineBreaks != null)
        {
          CollectLineBreaks(result, lineBreaks);
        }
        parser.ReadSegment();
          
      }
      return result;
    }

    private ExecuteResultKind RaiseExecuting(DirectPathColumn statement, out OracleDataReader reader)
    {
      reader = null;
      ExecuteResultKind result = ExecuteResultKind.Continue;
      // With no subscriber every statement continues and the reader stays null. Otherwise the
      // handler's Result and Reader are read back after the call.
      if (executingHandler != null)
      {
        ParameterDescriptor args = new ParameterDescriptor(statement.GetText(), statement.GetIndex(), statement.GetStartPosition(), statement.GetEndPosition(), statement.GetLine(), statement.GetKind(), statement.Metadata());
        executingHandler(this, args);
        reader = args.Reader();
        return args.Result();
      }
      return result;
    }
    #endregion
  }
}
