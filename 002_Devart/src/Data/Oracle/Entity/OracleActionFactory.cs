/*
 * Oracle factory, used through the single Instance field. It hands out OracleQueryOptionStore for
 * action nodes and OracleIndexDescriptor for CreateMutation, and keeps every other base default.
 */
namespace Devart.Data.Oracle.Entity
{
  using System.Data.Common;
  using Devart.Common.Entity;

  internal class OracleActionFactory : DbActionFactory
  {
    internal static OracleActionFactory Instance = new OracleActionFactory();

    private OracleActionFactory()
    {
    }

    public override DbActionNode CreateActionNode()
    {
      return new OracleQueryOptionStore();
    }

    public override IndexDescriptor CreateMutation()
    {
      return new OracleIndexDescriptor();
    }
  }
}
