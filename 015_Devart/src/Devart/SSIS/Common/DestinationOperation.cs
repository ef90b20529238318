namespace Devart.SSIS.Common
{
  /// <summary>What a destination does with each input row; stored in its "Operation" property.</summary>
  public enum DestinationOperation
  {
    BulkInsert,
    Insert,
    Update,
    Delete
  }
}
