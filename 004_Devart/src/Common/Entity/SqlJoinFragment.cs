#nullable disable
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Holds the two table sources of a join. WriteTo writes nothing.
  /// </summary>
  internal class SqlJoinFragment : SqlFragment
  {
    public SqlTableSource RightSource;
    public SqlTableSource LeftSource;

    public SqlJoinFragment(SqlTableSource leftSource, SqlTableSource rightSource)
    {
      this.LeftSource = leftSource;
      this.RightSource = rightSource;
    }

    public void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
    }
  }
}
