/*
 * Prefixes and suffixes for generated constraint, index, sequence and trigger names. The fields
 * are public static and not readonly, so code can change them at run time.
 */
using Devart.Common;

namespace Devart.Common.Entity
{
  internal static class ObjectNameAffixes
  {
    public static string PrimaryKeyPrefix = "PK_";
    public static string ForeignKeyPrefix = "FK_";
    public static string ForeignKeySuffix = "_FK";
    public static string IndexPrefix = "IX_";
    public static string SequenceSuffix = "_SEQ";
    public static string SequencePrefix = "SEQ_";
    public static string TriggerSuffix = "_TRG";
    public static string TriggerPrefix = "TRG_";
    public static string InsertTriggerSuffix = "_INS_TRG";
  }
}
