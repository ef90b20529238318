namespace Devart.Common.Entity
{
  using System.Data.Common;
  using global::Devart.Common;

  /// <summary>
  /// Turns the command an EntityCommand wraps into the plain provider command that runs it, on the
  /// connection set last.
  /// </summary>
  internal abstract class MappingProvider
  {
    public abstract void SetConnection(DbConnection connection);

    public abstract DbCommandBase Rewrite(EntityCommand command);
  }
}
