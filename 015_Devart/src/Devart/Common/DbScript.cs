using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Devart.Common
{
  /// <summary>Passed to Error when a statement of a script fails; Ignore = true goes on with the next statement.</summary>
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

    /// <summary>The line of the script on which the statement starts, from 1.</summary>
    public int LineNumber { get { return lineNumber; } }

    public bool Ignore
    {
      get { return ignore; }
      set { ignore = value; }
    }
  }

  public delegate void ScriptErrorEventHandler(object sender, ScriptErrorEventArgs e);

  /// <summary>
  /// A script of several SQL statements run one after another on a connection. A statement ends
  /// with ';' outside quotes and comments, or with a line that holds only '/'; a PL/SQL block
  /// (DECLARE, BEGIN, CREATE ... PROCEDURE/FUNCTION/PACKAGE/TRIGGER/TYPE) ends only with the '/' line.
  /// </summary>
  [DesignTimeVisible(true)]
  public abstract class DbScript : Component
  {
    private string scriptText = string.Empty;
    private DbConnection connection;
    private static readonly object ErrorEvent = new object();
    private uint version;
    private string name = string.Empty;

    /// <summary>The component name of the script: its site's name when sited.</summary>
    [Browsable(false)]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>Changes with each new ScriptText, so that statements of an older text are refused.</summary>
    internal uint Version
    {
      get { return version; }
    }

    [DefaultValue(null)]
    public DbConnection BaseConnection
    {
      get { return connection; }
      set { connection = value; }
    }

    [DefaultValue("")]
    public string ScriptText
    {
      get { return scriptText; }
      set { scriptText = value ?? string.Empty; version++; }
    }

    public event ScriptErrorEventHandler Error
    {
      add { Events.AddHandler(ErrorEvent, value); }
      remove { Events.RemoveHandler(ErrorEvent, value); }
    }

    /// <summary>The statements of the script, each with the line it starts on.</summary>
    public IList<KeyValuePair<int, string>> GetStatements()
    {
      List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>();
      string[] lines = scriptText.Replace("\r\n", "\n").Split('\n');
      StringBuilder current = new StringBuilder();
      int startLine = 0;
      bool block = false;
      bool inComment = false;
      for (int n = 0; n < lines.Length; n++)
      {
        string line = lines[n];
        if (!inComment && line.Trim() == "/")
        {
          Flush(result, current, startLine);
          block = false;
          continue;
        }
        if (current.Length == 0 && !inComment)
        {
          string trimmed = line.Trim();
          if (trimmed.Length == 0 || trimmed.StartsWith("--"))
            continue;
          startLine = n + 1;
          block = IsBlockStart(trimmed);
        }
        char quote = '\0';
        for (int i = 0; i < line.Length; i++)
        {
          char c = line[i];
          if (inComment)
          {
            current.Append(c);
            if (c == '*' && i + 1 < line.Length && line[i + 1] == '/')
            {
              current.Append('/');
              i++;
              inComment = false;
            }
          }
          else if (quote != '\0')
          {
            current.Append(c);
            if (c == quote)
              quote = '\0';
          }
          else if (c == '\'' || c == '"')
          {
            quote = c;
            current.Append(c);
          }
          else if (c == '-' && i + 1 < line.Length && line[i + 1] == '-')
            break;
          else if (c == '/' && i + 1 < line.Length && line[i + 1] == '*')
          {
            inComment = true;
            current.Append("/*");
            i++;
          }
          else if (c == ';' && !block)
          {
            Flush(result, current, startLine);
            startLine = n + 1;
          }
          else
            current.Append(c);
        }
        if (current.Length > 0)
          current.Append('\n');
      }
      Flush(result, current, startLine);
      return result;
    }

    private static bool IsBlockStart(string text)
    {
      string upper = " " + System.Text.RegularExpressions.Regex.Replace(text.ToUpperInvariant(), @"\s+", " ") + " ";
      if (upper.StartsWith(" DECLARE ") || upper.StartsWith(" BEGIN "))
        return true;
      if (!upper.StartsWith(" CREATE "))
        return false;
      foreach (string kind in new string[] { " PROCEDURE ", " FUNCTION ", " PACKAGE ", " TRIGGER ", " TYPE " })
        if (upper.Contains(kind))
          return true;
      return false;
    }

    private static void Flush(List<KeyValuePair<int, string>> result, StringBuilder current, int line)
    {
      string text = current.ToString().Trim();
      current.Length = 0;
      if (text.Length > 0)
        result.Add(new KeyValuePair<int, string>(line, text));
    }

    internal string GetStmtText(SqlStatement statement)
    {
      return scriptText.Substring(statement.GetStartPosition(), statement.GetEndPosition() - statement.GetStartPosition());
    }

    /// <summary>Runs one statement; a reader of its rows unless nonQuery.</summary>
    internal IDataReader Execute(SqlStatement statement, bool nonQuery)
    {
      DbCommand command = connection.CreateCommand();
      command.CommandText = statement.GetText();
      if (!nonQuery)
        return command.ExecuteReader();
      using (command)
        command.ExecuteNonQuery();
      return null;
    }

    /// <summary>
    /// Runs the statements in order. A failing statement raises Error; unless a handler sets
    /// Ignore, the exception ends the script.
    /// </summary>
    public void Execute()
    {
      if (connection == null)
        throw new InvalidOperationException("The Connection property has not been set.");
      bool opened = false;
      if (connection.State == ConnectionState.Closed)
      {
        connection.Open();
        opened = true;
      }
      try
      {
        foreach (KeyValuePair<int, string> statement in GetStatements())
        {
          try
          {
            using (DbCommand command = connection.CreateCommand())
            {
              command.CommandText = statement.Value;
              command.ExecuteNonQuery();
            }
          }
          catch (Exception ex)
          {
            ScriptErrorEventArgs args = new ScriptErrorEventArgs(ex, statement.Value, statement.Key);
            ScriptErrorEventHandler handler = (ScriptErrorEventHandler)Events[ErrorEvent];
            if (handler != null)
              handler(this, args);
            if (!args.Ignore)
              throw;
          }
        }
      }
      finally
      {
        if (opened)
          connection.Close();
      }
    }
  }
}
