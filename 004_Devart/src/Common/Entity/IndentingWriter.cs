/*
 * StringWriter over a caller's StringBuilder that writes with invariant culture and indents each
 * new line with tabs. Write treats the exact string "\r\n" as a line break and marks the next
 * write as a line start. WriteLine breaks the line only in multi-line formatting; otherwise it
 * writes a space.
 */
using System.IO;
using System.Text;

namespace Devart.Common.Entity
{
  internal class IndentingWriter : StringWriter
  {
    private bool atLineStart;
    private int indentLevel;
    private string indent = "";

    public IndentingWriter(StringBuilder builder)
      : base(builder, System.Globalization.CultureInfo.InvariantCulture)
    {
      // The starting level of -1 means no indent is written until SetIndentLevel sets a level
      // above zero.
      this.indentLevel = -1;
      this.atLineStart = true;
    }

    public override void Write(string value)
    {
      if (value == "\r\n")
      {
        base.WriteLine();
        this.atLineStart = true;
      }
      else
      {
        if (this.atLineStart)
        {
          this.atLineStart = false;

          // The indent is written once per line, before its first text. A level of zero or less,
          // or indenting turned off, writes none.
          if ((this.indentLevel > 0) && ProviderSettings.Formatting().Indent())
          {
            base.Write(this.indent);
          }
        }
        base.Write(value);
      }
    }

    public override void WriteLine()
    {
      if (ProviderSettings.Formatting().MultiLine())
      {
        base.WriteLine();
        this.atLineStart = true;
      }
      else
      {
        base.Write(' ');
      }
    }

    internal int IndentLevel()
    {
      return this.indentLevel;
    }

    internal void SetIndentLevel(int value)
    {
      this.indentLevel = value;

      if ((this.indentLevel > 0) && ProviderSettings.Formatting().Indent())
      {
        // For example, level 2 gives two tab characters.
        this.indent = new string('\t', this.indentLevel);
      }
    }
  }
}
