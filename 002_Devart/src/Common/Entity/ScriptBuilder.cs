/*
 * Collects script text in a StringBuilder through chainable Append methods and packages it into a
 * ScriptStatement on request. Reset starts a fresh buffer and a fresh statement from the
 * overridable CreateStatement factory.
 */
using System.Text;

namespace Devart.Common.Entity
{
  internal class ScriptBuilder
  {
    private StringBuilder strBuilder;
    private ScriptStatement segment;

    public ScriptBuilder()
    {
      Reset();
    }

    /// <summary>
    /// Copies the whole buffer into the held statement on each call. The same statement object is
    /// returned until Reset, so text appended later reaches it only after another call.
    /// </summary>
    public ScriptStatement GetStatement()
    {
      segment.Text = strBuilder.ToString();
      return segment;
    }

    public ScriptBuilder Append(string value)
    {
      strBuilder.Append(value);
      return this;
    }

    public ScriptBuilder Append(char value)
    {
      strBuilder.Append(value);
      return this;
    }

    public ScriptBuilder AppendBlankLine()
    {
      return AppendLine("");
    }

    public virtual ScriptBuilder AppendLine(string value)
    {
      strBuilder.AppendLine(value);
      return this;
    }

    public ScriptBuilder AppendFormat(string value, params object[] args)
    {
      strBuilder.AppendFormat(value, args);
      return this;
    }

    public void Replace(string oldValue, string newValue)
    {
      strBuilder.Replace(oldValue, newValue);
    }
                
    public virtual void Reset()
    {
      strBuilder = new StringBuilder();
      segment = CreateStatement();
    }

    public override string ToString()
    {
      return strBuilder.ToString();
    }

    protected virtual ScriptStatement CreateStatement()
    {
      return new ScriptStatement();
    }
  }
}
