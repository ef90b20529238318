using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle takes at most 1000 expressions in an IN list (ORA-01795), so longer lists are split
  /// into an OR of lists of up to 1000.
  /// </summary>
  internal class OracleOrToInConverter : OrToInConverter
  {
    protected override int GetMaxInListSize()
    {
      return 1000;
    }

    public override bool IsSplitEnabled()
    {
      return true;
    }
  }
}
