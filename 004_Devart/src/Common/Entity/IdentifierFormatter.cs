/*
 * Base for identifier formatting. FormatName quotes the name unless a subclass overrides it.
 */
namespace Devart.Common.Entity
{
  internal abstract class IdentifierFormatter
  {
    internal abstract string QuoteIdentifier(string name);
    internal abstract string ToAliasName(string name);
    internal virtual string FormatName(string name)
    {
      return this.QuoteIdentifier(name);
    }
  }
}
