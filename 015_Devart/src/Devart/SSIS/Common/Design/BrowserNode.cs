using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
  internal enum NodeKind
  {
    Table,
    View,
    Column,
    Variable
  }

  /// <summary>
  /// An item of the source editor's object browser, shown in its property grid. Tables and views
  /// hold their columns; a column names its schema and parent object; a variable its type.
  /// </summary>
  internal abstract class BrowserNode
  {
    public abstract NodeKind Type { get; }

    public string Name { get; set; }

    public string Schema { get; set; }

    public string Parent { get; set; }

    public object DataType { get; set; }

    public bool Nullable { get; set; }

    public bool SystemVariable { get; set; }

    public string Description { get; set; }

    public List<ColumnNode> Columns { get; set; }
  }
}
