/*
 * Accumulates the text of a BEGIN … END; block that calls one CTX_DDL procedure. The constructor
 * writes the header and the opening parenthesis, each Append method adds one positional argument
 * after a separator, and ToString closes the call. Strings are quoted with their apostrophes
 * doubled, and null strings or integers become NULL.
 */
using System.Globalization;
using System.Text;
namespace Devart.Data.Oracle.Entity
{
  internal class CtxDdlScript  {
    private StringBuilder builder;

    private bool hasParameters;

    public CtxDdlScript(string procedureName) {
      this.builder = new StringBuilder(160);
      this.builder.Append("BEGIN\n  ");
      this.builder.Append("CTX_DDL.");
      this.builder.Append(procedureName);
      this.builder.Append("(");
    }

    public void AppendString(string value)
    {
      this.AppendSeparator();

      if (value == null)
      {
        this.AppendNull();
        return;
      }
      this.builder.Append("'");
      // Doubling each apostrophe keeps the value inside one literal, so a'b becomes 'a''b'.
      this.builder.Append(value.Replace("'", "''"));
      this.builder.Append("'");
    }

    public void AppendBoolean(bool value)
    {
      this.AppendSeparator();
      if (value)
      {
        this.builder.Append("TRUE");
        return;
      }
      this.builder.Append("FALSE");
    }

    public void AppendInteger2(int value)
    {
      this.AppendSeparator();
      this.WriteInteger(value);
    }

    public void AppendNullableInteger(int? value)
    {
      this.AppendSeparator();
      if (!value.HasValue)
      {
        this.AppendNull();
        return;
      }
      this.WriteInteger(value.Value);
    }

    private void WriteInteger(int value)
    {
      // The invariant culture keeps the output free of locale-specific formatting, such as a
      // different minus sign.
      this.builder.Append(value.ToString(CultureInfo.InvariantCulture));
    }

    private void AppendNull()
    {
      this.builder.Append("NULL");
    }

    private void AppendSeparator()
    {
      // No separator goes before the first argument. Every later argument is preceded by the
      // list separator of the SQL formatting settings.
      if (!this.hasParameters)
      {
        this.hasParameters = true;
        return;
      }
      this.builder.Append(Devart.Common.Entity.ProviderSettings.Syntax.ListSeparator);
    }

    public override string ToString()
    {
      // Adds the closing text to a copy, so the builder stays open and repeated calls return the
      // same string.
      return this.builder.ToString() + ");\nEND;";
    }
  }
}
