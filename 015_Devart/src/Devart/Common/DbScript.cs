using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A script of SQL statements and PL/SQL blocks run one after the other on a connection.
  /// A statement ends at a ';' outside quotes and comments; a block (a statement that starts with
  /// BEGIN or DECLARE, or creates a procedure, function, package, trigger or type) ends at a line
  /// that holds a '/' alone, which also ends a plain statement. The ';' that ends a plain
  /// statement is not sent; a block keeps its text up to the '/'.
  /// </summary>
  public abstract class DbScript : Component
  {
    private string text = string.Empty;
    private uint version;
    private SqlStatementCollection statements;
    private DbConnection connection;
    private bool breakRequested;

    internal event ExecuteErrorEventHandler Error;
    internal event StatementEventHandler StatementExecuted;

    [DefaultValue("")]
    public string ScriptText
    {
      get { return GetText(); }
      set { SetText(value); }
    }

    [DefaultValue(null)]
    public DbConnection Connection
    {
      get { return connection; }
      set { connection = value; }
    }

    /// <summary>Changes with each new text; statements parsed from an older text refuse to run.</summary>
    internal uint Version
    {
      get { return version; }
    }

    public string GetText()
    {
      return text;
    }

    public void SetText(string value)
    {
      text = value ?? string.Empty;
      version++;
      statements = null;
    }

    public void SetConnection(DbConnection value)
    {
      connection = value;
    }

    public DbConnection GetDbConnection()
    {
      return connection;
    }

    /// <summary>The statements of the current text.</summary>
    internal SqlStatementCollection Statements
    {
      get
      {
        if (statements == null)
          statements = Parse();
        return statements;
      }
    }

    internal string GetStmtText(SqlStatement statement)
    {
      return text.Substring(statement.GetStartPosition(), statement.GetEndPosition() - statement.GetStartPosition());
    }

    /// <summary>Stops Execute after the statement now running.</summary>
    public void Break()
    {
      breakRequested = true;
    }

    /// <summary>Runs every statement; an error a handler of Error does not mark handled stops the script.</summary>
    public void Execute()
    {
      breakRequested = false;
      foreach (SqlStatement statement in Statements)
      {
        if (breakRequested)
          break;
        long start = Stopwatch.GetTimestamp();
        try
        {
          Execute(statement, true);
        }
        catch (Exception ex)
        {
          ExecuteErrorEventArgs args = new ExecuteErrorEventArgs(ex, statement.GetText(), start, Stopwatch.GetTimestamp(), statement.GetLine(), statement.GetLine(), statement.GetKind());
          ExecuteErrorEventHandler handler = Error;
          if (handler != null)
            handler(this, args);
          if (!args.IsHandled())
            throw;
          continue;
        }
        StatementEventHandler executed = StatementExecuted;
        if (executed != null)
          executed(this, new StatementEventArgs(statement.GetText(), start, Stopwatch.GetTimestamp(), statement.GetLine(), statement.GetLine(), statement.GetKind()));
      }
    }

    /// <summary>Runs one statement; with nonQuery it returns null, otherwise the statement's reader.</summary>
    internal IDataReader Execute(SqlStatement statement, bool nonQuery)
    {
      if (connection == null)
        throw new InvalidOperationException("The Connection property has not been set.");
      bool opened = false;
      if (connection.State == ConnectionState.Closed)
      {
        connection.Open();
        opened = true;
      }
      DbCommand command = connection.CreateCommand();
      command.CommandText = statement.GetText();
      try
      {
        if (nonQuery)
        {
          command.ExecuteNonQuery();
          return null;
        }
        return command.ExecuteReader(opened ? CommandBehavior.CloseConnection : CommandBehavior.Default);
      }
      catch
      {
        // No reader came back to close the connection opened here.
        if (!nonQuery && opened)
          connection.Close();
        throw;
      }
      finally
      {
        if (nonQuery && opened)
          connection.Close();
      }
    }

    private static readonly string[] blockStarts = { "BEGIN", "DECLARE", "CREATE PROCEDURE", "CREATE FUNCTION", "CREATE PACKAGE", "CREATE TRIGGER", "CREATE TYPE",
      "CREATE OR REPLACE PROCEDURE", "CREATE OR REPLACE FUNCTION", "CREATE OR REPLACE PACKAGE", "CREATE OR REPLACE TRIGGER", "CREATE OR REPLACE TYPE" };

    private static bool IsBlock(string statementStart)
    {
      string head = System.Text.RegularExpressions.Regex.Replace(statementStart, @"\s+", " ").ToUpperInvariant();
      foreach (string start in blockStarts)
        if (head.StartsWith(start + " ") || head == start || head.StartsWith(start + "\n"))
          return true;
      return false;
    }

    private SqlStatementCollection Parse()
    {
      SqlStatementCollection result = new SqlStatementCollection();
      int position = 0, line = 1, start = -1, startLine = 1;
      bool block = false;
      while (position < text.Length)
      {
        char c = text[position];
        // A '/' alone on its line ends the current statement or block.
        if (c == '/' && AtLineStart(position) && RestOfLineBlank(position + 1))
        {
          if (start >= 0)
            Add(result, start, position, startLine, block);
          start = -1;
          block = false;
          position = SkipLine(position);
          line++;
          continue;
        }
        if (c == '\n')
          line++;
        if (char.IsWhiteSpace(c))
        {
          position++;
          continue;
        }
        if (c == '-' && position + 1 < text.Length && text[position + 1] == '-')
        {
          position = SkipLine(position);
          line++;
          continue;
        }
        if (c == '/' && position + 1 < text.Length && text[position + 1] == '*')
        {
          int end = text.IndexOf("*/", position + 2, StringComparison.Ordinal);
          end = end < 0 ? text.Length : end + 2;
          line += CountLines(position, end);
          position = end;
          continue;
        }
        if (start < 0)
        {
          start = position;
          startLine = line;
          int lineEnd = text.IndexOf('\n', position);
          block = IsBlock(text.Substring(position, Math.Min(60, (lineEnd < 0 ? text.Length : lineEnd) - position)));
        }
        if (c == '\'' || c == '"')
        {
          int end = text.IndexOf(c, position + 1);
          while (end >= 0 && end + 1 < text.Length && text[end + 1] == c)
            end = text.IndexOf(c, end + 2);
          end = end < 0 ? text.Length : end + 1;
          line += CountLines(position, end);
          position = end;
          continue;
        }
        if (c == ';' && !block)
        {
          Add(result, start, position, startLine, false);
          start = -1;
        }
        position++;
      }
      if (start >= 0)
        Add(result, start, text.Length, startLine, block);
      return result;
    }

    private void Add(SqlStatementCollection result, int start, int end, int line, bool block)
    {
      string statement = text.Substring(start, end - start).TrimEnd();
      if (statement.Length == 0)
        return;
      result.Add(new SqlStatement(this, result.Count, start, start + statement.Length, line, statement, block ? StatementKind.Kind1 : StatementKind.Kind0));
    }

    private bool AtLineStart(int position)
    {
      for (int i = position - 1; i >= 0 && text[i] != '\n'; i--)
        if (!char.IsWhiteSpace(text[i]))
          return false;
      return true;
    }

    private bool RestOfLineBlank(int position)
    {
      for (int i = position; i < text.Length && text[i] != '\n'; i++)
        if (!char.IsWhiteSpace(text[i]))
          return false;
      return true;
    }

    private int SkipLine(int position)
    {
      int end = text.IndexOf('\n', position);
      return end < 0 ? text.Length : end + 1;
    }

    private int CountLines(int from, int to)
    {
      int count = 0;
      for (int i = from; i < to; i++)
        if (text[i] == '\n')
          count++;
      return count;
    }
  }
}
