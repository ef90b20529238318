using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
#region ScriptWriter
  /// <summary>
  /// Builds the text of an SQL script.
  /// </summary>
  internal class ScriptWriter
  {
    private StringBuilder sqlScript;
    private ScriptBatch _script;

    /// <summary>
    /// Initializes a instance of the ScriptWriter class.
    /// </summary>
    public ScriptWriter()
    {
      Reset();
    }

    /// <summary>
    /// Returns the script built so far.
    /// </summary>
    public ScriptBatch GetResult()
    {
      // Copies the text into the same batch object each time, so earlier results see later
      // appends.
      _script.Text = sqlScript.ToString();
      return _script;
    }

    /// <summary>
    /// Writes the specified string to the current string text generator.
    /// </summary>
    /// <param name="s">The string to write.</param>
    /// <returns>The call result.</returns>
    public ScriptWriter Append(string s)
    {
      sqlScript.Append(s);
      return this;
    }

    /// <summary>
    /// Writes the specified char to the current string text generator.
    /// </summary>
    ///<param name="c">The char to write.</param>
    /// <returns>The call result.</returns>
    public ScriptWriter AppendChar(char c)
    {
      sqlScript.Append(c);
      return this;
    }

    /// <summary>
    /// Writes an empty line to the current string text generator.
    /// </summary>
    public ScriptWriter AppendEmptyLine()
    {
      return this.AppendLine("");
    }

    /// <summary>
    /// Writes the specified string followed by a line terminator.
    /// </summary>
    /// <param name="line">The string write.</param>
    /// <returns>The call result.</returns>
    public virtual ScriptWriter AppendLine(string line)
    {
      sqlScript.AppendLine(line);
      return this;
    }

    /// <summary>
    /// Writes the formatted string to the current string text generator.
    /// </summary>
    /// <param name="format">The format string.</param>
    /// <param name="parameters">The objects to format.</param>
    /// <returns>The call result.</returns>
    public ScriptWriter AppendFormat(string format, params object[] parameters)
    {
      sqlScript.AppendFormat(format, parameters);
      return this;
    }

    /// <summary>
    /// Replaces all occurrences of a string in the script.
    /// </summary>
    /// <param name="oldValue">The string to replace.</param>
    /// <param name="newValue">The replacement string.</param>
    public void ReplaceText(string oldValue, string newValue)
    {
      // Rewrites the whole buffer, including text appended earlier.
      sqlScript.Replace(oldValue, newValue);
    }

    /// <summary>
    /// Clears the script text.
    /// </summary>
    public virtual void Reset()
    {
      // Also swaps in a new result, so a batch returned before Reset keeps its old text.
      sqlScript = new StringBuilder();
      _script = CreateResult();
    }

    /// <summary>
    /// Converts the value of a StringBuilder object to a string.
    /// </summary>
    /// <returns>The script text.</returns>
    public override string ToString()
    {
      return sqlScript.ToString();
    }

    /// <summary>
    /// Creates instance of <see cref="ScriptBatch"/> type that will be used to handle scripts.
    /// </summary>
    protected virtual ScriptBatch CreateResult()
    {
      return new ScriptBatch();
    }
  }
#endregion

#region ScriptBatch
  /// <summary>
  /// This class is used for encapsulating parameters of SQL script migration.
  /// </summary>
  internal class ScriptBatch
  {
    private string text;
    private bool allowCommandDelimiter;
    private List<int> _errorCodes;

    /// <summary>
    /// Initializes a new instance of the ScriptBatch class.
    /// </summary>
    public ScriptBatch()
    {
      // By default a delimiter may follow, and no error codes are ignored.
      AllowCommandDelimiter = true;
      ErrorCodes = new List<int>();
    }

    /// <summary>
    /// Gets or sets the script text.
    /// </summary>
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    /// <summary>
    /// Gets or sets whether a command delimiter may follow the script.
    /// </summary>
    public bool AllowCommandDelimiter
    {
      get { return allowCommandDelimiter; }
      set { allowCommandDelimiter = value; }
    }

    /// <summary>
    /// Gets the error codes that are ignored for the script.
    /// </summary>
    public List<int> ErrorCodes
    {
      get { return _errorCodes; }
      private set { _errorCodes = value; }
    }
  }
#endregion
}
