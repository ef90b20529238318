/*
 * Holds string fragments and two counts describing one table's sync objects: table names, aliases,
 * column and parameter definitions, key and filter conditions, and trigger pieces. Each member is
 * a plain auto-property with no checks, so an unset string stays null and an unset count stays
 * zero.
 */
namespace Devart.Data.Synchronization
{
  internal class TableTemplateParameters
  {
    public string ScopeInfoTable { get; set; }
    public string Table { get; set; }
    public string TrackingTable { get; set; }
    public string TrackingTableNameShort { get; set; }
    public string SequencesTableName { get; set; }

    public string TableAlias { get; set; }
    public string TrackingTableAlias { get; set; }

    public string ColumnsDefinition { get; set; }
    public string PrimaryKeyColumnsDefinition { get; set; }
    public string FilterColumnsDefinition { get; set; }

    public string PrimaryKeyColumns { get; set; }
    public string PrimaryKeyParametersDefinition { get; set; }
    public string ParametersDefinition { get; set; }
    public string FilterParametersDefinition { get; set; }

    public string TableNonPkColumnsList { get; set; }
    public string TrackingTablePkColumnsList { get; set; }

    public string TableInsertColumns { get; set; }
    public string TableInsertParameters { get; set; }
    public string InsertPrimaryKeyColumns { get; set; }
    public string InsertPrimaryKeyParameters { get; set; }
    public string TableUpdateColumns { get; set; }

    public string TablePrimaryKeyColumnsList { get; set; }
    /// <summary>
    /// Condition fragments; the tracking-table key condition comes in two forms, one with an alias
    /// and one without.
    /// </summary>
    public string TablePrimaryKeyCondition { get; set; }
    public string TrackingTablePrimaryKeyCondition { get; set; }
    public string TrackingTablePrimaryKeyConditionWithoutAlias { get; set; }
    public string JoinCondition { get; set; }
    public string FilterCondition { get; set; }

    public string TriggerInsertCheckCondition { get; set; }
    public string TriggerInsertColumnsList { get; set; }
    public string TriggerInsertValuesList { get; set; }
    public string TriggerFilterUpdateColumns { get; set; }
    public string TriggerUpdateDeleteCondition { get; set; }

    /// <summary>
    /// These counts sit beside the lists with matching names, but nothing here keeps a count in
    /// step with its list, so changing one without the other leaves them disagreeing.
    /// </summary>
    public int TableNonPkColumnsListCount { get; set; }
    public int TrackingTablePkColumnsListCount { get; set; }

    public string GetNewTimestamp { get; set; }
    public string SequenceTimestamp { get; set; }
  }
}
