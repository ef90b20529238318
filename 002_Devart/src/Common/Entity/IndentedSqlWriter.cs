/*
 * Writes SQL text into a StringBuilder under invariant culture. A written "\r\n" becomes a real
 * line break. When the keywords-uppercase context setting is on, the first text on each line gets
 * one tab per indent level above zero. WriteLine breaks the line only when the quote-identifiers
 * setting is on, and writes a single space otherwise.
 */
namespace Devart.Common.Entity
{
  using System.Globalization;
  using System.IO;
  using System.Text;

  internal class IndentedSqlWriter : StringWriter
  {
    private bool atLineStart;
    private int indentLevel;
    private string indent = "";

    public IndentedSqlWriter(StringBuilder builder)
      : base(builder, CultureInfo.InvariantCulture)
    {
      // A level of -1 leaves lines unindented until SetIndentLevel sets a positive level.
      indentLevel = -1;
      atLineStart = true;
    }

    public override void Write(string value)
    {
      if (value == "\r\n")
      {
        base.WriteLine();
        atLineStart = true;
        return;
      }
      if (atLineStart)
      {
        atLineStart = false;
        if (indentLevel > 0 && ComponentRegistry.ContextSettings.GetKeywordsUpperCase())
          base.Write(indent);
      }
      base.Write(value);
    }

    public override void WriteLine()
    {
      if (ComponentRegistry.ContextSettings.GetQuoteIdentifiers())
      {
        base.WriteLine();
        atLineStart = true;
        return;
      }
      base.Write(' ');
    }

    internal int GetIndentLevel()
    {
      return indentLevel;
    }

    internal void SetIndentLevel(int value)
    {
      indentLevel = value;
      if (indentLevel > 0 && ComponentRegistry.ContextSettings.GetKeywordsUpperCase())
        indent = new string('\t', indentLevel);
    }
  }
}
