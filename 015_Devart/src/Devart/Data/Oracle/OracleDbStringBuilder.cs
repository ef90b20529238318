using System.Collections;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  /// <summary>How OracleDbStringBuilder writes the parts of a name: EscapeQuotes quotes each part that needs it.</summary>
  internal enum OracleDbEscapeFlags
  {
    None,
    EscapeQuotes
  }

  /// <summary>A dotted Oracle name (as SCOTT."Emp"), built part by part and written with the parts quoted where they need it.</summary>
  internal sealed class OracleDbStringBuilder
  {
    private readonly ArrayList parts = new ArrayList();
    private readonly OracleDbEscapeFlags flags;

    private OracleDbStringBuilder(OracleDbEscapeFlags flags)
    {
      this.flags = flags;
    }

    /// <summary>The parts of name, split at the dots outside double quotes; a quoted part is taken unquoted.</summary>
    public static OracleDbStringBuilder Parse(string name, OracleDbEscapeFlags flags)
    {
      OracleDbStringBuilder builder = new OracleDbStringBuilder(flags);
      if (!string.IsNullOrEmpty(name))
        foreach (string part in Regex.Split(name, @"\.(?=(?:[^""]*""[^""]*"")*[^""]*$)"))
          builder.Append(part.StartsWith("\"") ? OracleUtils.UnQuote(part) : part);
      return builder;
    }

    /// <summary>Adds a part after the others; an empty one is left out.</summary>
    public void Append(string part)
    {
      if (!string.IsNullOrEmpty(part))
        parts.Add(part);
    }

    public override string ToString()
    {
      string[] names = new string[parts.Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = flags == OracleDbEscapeFlags.EscapeQuotes ? OracleUtils.QuoteIfNeed((string)parts[i]) : (string)parts[i];
      return string.Join(".", names);
    }
  }
}
