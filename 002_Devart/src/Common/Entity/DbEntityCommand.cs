namespace Devart.Common.Entity
{
  using System.Collections.Generic;
  using System.Data.Common;
  using global::Devart.Common;

  /// <summary>
  /// A provider command that stands for an entity command: before it runs, EntityCommand replaces
  /// it with a plain command on the same connection that takes its text, timeout, command type and
  /// these source parameters.
  /// </summary>
  internal abstract class DbEntityCommand : DbCommandBase
  {
    public abstract IEnumerable<DbParameter> SourceParameters { get; }
  }
}
