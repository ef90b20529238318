/*
 * A SqlFragment carrying the left and right SymbolRef sources of a join in public fields.
 */
#nullable disable
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal class SqlJoinFragment : SqlFragment
  {
    /// <summary>
    /// RightSource is declared before LeftSource, but the constructor takes the left source first.
    /// </summary>
    public SymbolRef RightSource;
    public SymbolRef LeftSource;

    public SqlJoinFragment(SymbolRef leftSource, SymbolRef rightSource)
    {
      this.LeftSource = leftSource;
      this.RightSource = rightSource;
    }

    public void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
    }
  }
}
