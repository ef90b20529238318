/*
 * Adapts ConditionNormalizer for Oracle by reporting grouping as enabled and returning 1000 as the
 * group limit.
 */
namespace Devart.Data.Oracle.Entity
{
  using Devart.Common.Entity;

  internal class OracleDefaultEntity : ConditionNormalizer
  {
    public OracleDefaultEntity()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int GroupLimit()
    {
      return 1000;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool IsGroupingEnabled()
    {
      return true;
    }
  }
}
