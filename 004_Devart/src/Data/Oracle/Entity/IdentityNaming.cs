namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Name parts of the sequence and the insert trigger that fill an identity column: the table
  /// name followed by the suffix.
  /// </summary>
  internal static class IdentityNaming
  {
    public const string SequenceSuffix = "_SEQ";
    public const string TriggerSuffix = "_INS_TRG";
  }
}
