namespace Devart.Common.Entity
{
  /// <summary>
  /// Modification commands collected to run together (CommandBatch).
  /// </summary>
  internal interface ICommandBatch
  {
    void Add(EntityCommand cmd);

    void Execute();
  }
}
