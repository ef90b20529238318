/*
 * Defines a formatter contract for quoting identifiers, literals and alias names. It adds an
 * Oracle singleton that routes each call to NameQuoting: identifiers to QuoteIdentifier, literals
 * to QuoteQualifiedName and aliases to QuoteIfNeeded.
 */
namespace Devart.Common.Entity
{
  internal abstract class IdentifierFormatter
  {
    internal abstract string QuoteIdentifier(string nonKeyWord);
    internal abstract string ToAliasName(string keyWord);

    /// <summary>
    /// A subclass that does not override this quotes literals exactly like identifiers.
    /// </summary>
    internal virtual string QuoteLiteral(string nonKeyWord)
    {
      return QuoteIdentifier(nonKeyWord);
    }

    protected IdentifierFormatter()
    {
    }
  }
}

namespace Devart.Data.Oracle.Entity
{
  using Devart.Common;
  using Devart.Common.Entity;

  #region OracleIdentifierFormatter

  internal class OracleIdentifierFormatter : IdentifierFormatter
  {
    /// <summary>
    /// The constructor is private, so this field holds the only instance.
    /// </summary>
    internal static OracleIdentifierFormatter Instance = new OracleIdentifierFormatter();
    private OracleIdentifierFormatter()
    {
    }

    internal override string QuoteIdentifier(string nonKeyWord)
    {
      return NameQuoting.QuoteIdentifier(nonKeyWord);
    }

    internal override string QuoteLiteral(string nonKeyWord)
    {
      return NameQuoting.QuoteQualifiedName(nonKeyWord);
    }

    internal override string ToAliasName(string keyWord)
    {
      return NameQuoting.QuoteIfNeeded(keyWord);
    }
  }


  #endregion
}
