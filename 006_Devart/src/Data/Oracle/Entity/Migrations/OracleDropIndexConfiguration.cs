/*
 * Holds the two drop-index options, Force and CtxIndexSet. No constructor sets them, so they start
 * as false and null.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using Common.Entity.Migrations;

  public class OracleDropIndexConfiguration : OperationConfiguration
  {
    private bool force;

    private string ctxIndexSet;

    public bool Force
    {
      get { return this.force; }
      set { this.force = value; }
    }

    public string CtxIndexSet
    {
      get { return this.ctxIndexSet; }
      set { this.ctxIndexSet = value; }
    }
  }
}
