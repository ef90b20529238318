namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle Text index type of an index: None for an ordinary index, otherwise the CTXSYS index
  /// type written after INDEXTYPE IS (CONTEXT, CTXCAT, CTXRULE).
  /// </summary>
  internal enum OracleTextIndexType
  {
    None,
    Text,
    Catalog,
    Rule
  }
}
