/*
 * Two abstract action bases that add stored state to their parents. ColumnContainer keeps a
 * ColumnInfo and a column name beside a SchemaAction, and NamedObject keeps a caption and a flag
 * beside a ViewBase.
 */
#region Using Directives


#endregion

namespace Devart.Common.Entity
{
  internal abstract class ColumnContainer : SchemaAction
  {
    private ColumnInfo _column;
    private string _columnName;

    /// <summary>
    /// The subclass picks the ActionKind, which goes straight to SchemaAction.
    /// </summary>
    protected ColumnContainer(ActionKind kind) : base(kind) { }

    public ColumnInfo GetColumn()
    {
      return _column;
    }

    public void SetColumn(ColumnInfo column)
    {
      _column = column;
    }

    public string GetColumnName()
    {
      return _columnName;
    }

    public void SetColumnName(string columnName)
    {
      _columnName = columnName;
    }
  }

  internal abstract class NamedObject : ViewBase
  {
    private string _caption;
    private bool _flagged;

    protected NamedObject(ActionKind kind) : base(kind) { }

    public string GetCaption()
    {
      return _caption;
    }

    public void SetCaption(string caption)
    {
      _caption = caption;
    }

    public bool IsFlagged()
    {
      return _flagged;
    }

    public void SetFlagged(bool flagged)
    {
      _flagged = flagged;
    }
  }
}
