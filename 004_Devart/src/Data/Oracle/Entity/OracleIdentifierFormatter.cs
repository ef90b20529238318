/*
 * Single shared formatter that passes quoting, name formatting and alias conversion to
 * OracleIdentifiers. The private constructor and the static initializer make Instance the only
 * object of this type.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleIdentifierFormatter : IdentifierFormatter
  {
    internal static OracleIdentifierFormatter Instance;


    private OracleIdentifierFormatter()
    {
    }

    static OracleIdentifierFormatter()
    {
      Instance = new OracleIdentifierFormatter();
    }

    internal override string QuoteIdentifier(string name)
    {
      return OracleIdentifiers.QuoteIdentifier(name);
    }

    internal override string FormatName(string name)
    {
      return OracleIdentifiers.FormatName(name);
    }

    internal override string ToAliasName(string name)
    {
      return OracleIdentifiers.ToAliasName(name);
    }
  }
}
