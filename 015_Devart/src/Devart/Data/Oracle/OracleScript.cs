using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Common;

namespace Devart.Common
{
  /// <summary>Passed to a script's Error when a statement fails; Ignore = true goes on with the next statement.</summary>
  public class ScriptErrorEventArgs : EventArgs
  {
    private readonly Exception exception;
    private readonly string text;
    private readonly int lineNumber;
    private bool ignore;

    public ScriptErrorEventArgs(Exception exception, string text, int lineNumber)
    {
      this.exception = exception;
      this.text = text;
      this.lineNumber = lineNumber;
    }

    public Exception Exception { get { return exception; } }

    /// <summary>The text of the statement that failed.</summary>
    public string Text { get { return text; } }

    /// <summary>The line of the script on which the statement starts.</summary>
    public int LineNumber { get { return lineNumber; } }

    public bool Ignore
    {
      get { return ignore; }
      set { ignore = value; }
    }
  }

  public delegate void ScriptErrorEventHandler(object sender, ScriptErrorEventArgs e);
}

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents the Oracle database script ("/" ends PL/SQL blocks). OracleScriptReader.cs holds the
  /// parser-driven form of this class (as OracleScriptReader); it waits for ScriptParser and the
  /// statement classes it runs on.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleScriptDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleScriptSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public class OracleScript : DbScript
  {
    private static readonly object ErrorEvent = new object();
    private string name = string.Empty;

    public OracleScript()
    {
      base.Error += OnError;
    }

    public OracleScript(string text) : this(text, null)
    {
    }

    public OracleScript(string text, OracleConnection connection) : this()
    {
      ScriptText = text;
      Connection = connection;
    }

    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleScriptTextEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new string ScriptText
    {
      get { return base.ScriptText; }
      set { base.ScriptText = value; }
    }

    [DefaultValue(null)]
    public new OracleConnection Connection
    {
      get { return (OracleConnection)base.Connection; }
      set { base.Connection = value; }
    }

    /// <summary>The component name of the script: its site's name when sited.</summary>
    [Browsable(false)]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>Raised when a statement fails; unless a handler sets Ignore, the error ends the script.</summary>
    public new event ScriptErrorEventHandler Error
    {
      add { Events.AddHandler(ErrorEvent, value); }
      remove { Events.RemoveHandler(ErrorEvent, value); }
    }

    private void OnError(object sender, ExecuteErrorEventArgs e)
    {
      ScriptErrorEventHandler handler = (ScriptErrorEventHandler)Events[ErrorEvent];
      if (handler == null)
        return;
      ScriptErrorEventArgs args = new ScriptErrorEventArgs(e.GetException(), e.GetStatementText(), e.GetStartLine());
      handler(this, args);
      if (args.Ignore)
        e.SetHandled(true);
    }
  }
}
