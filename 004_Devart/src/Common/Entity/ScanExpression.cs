using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents the structure in common form in a Relational data model, such as a database table or a view. 
  /// </summary>
  internal class ScanExpression : ExpressionNode
  {
    /// <summary>
    /// Created lazily, so a scan that never lists or adds columns holds no list.
    /// </summary>
    private List<PropertyExpression> _columns;
    /// <summary>
    /// Table or view name; may be null when built with the parameterless constructor.
    /// </summary>
    private string _relation;
    /// <summary>
    /// Schema and alias stay null unless set explicitly.
    /// </summary>
    private string _schema;
    private string _alias;

    /// <summary>
    /// Creates table expression.
    /// </summary>
    public ScanExpression() : this(null) { }

    /// <summary>
    /// Creates a table expression with the name indicated for <paramref name="tableName"/>.
    /// </summary>
    /// <param name="tableName">The name of database table or view.</param>
    public ScanExpression(string tableName) : base(DbExpressionKind.Scan) { SetTableName(tableName); }

    /// <summary>
    /// Gets the name of database table or view.
    /// </summary>
    public string GetTableName() { return _relation; }

    /// <summary>
    /// Sets the name of database table or view.
    /// </summary>
    public void SetTableName(string value) { _relation = value; }
    
    /// <summary>
    /// Gets the database schema of the table.
    /// </summary>
    public string GetSchemaName() { return _schema; }

    /// <summary>
    /// Sets the database schema of the table.
    /// </summary>
    public void SetSchemaName(string value) { _schema = value; }

    public string GetAliasName() { return _alias; }

    public void SetAliasName(string value) { _alias = value; }

    /// <summary>
    /// Gets the enumerable instances collection of the <see cref="PropertyExpression"/> type. 
    /// </summary>
    public virtual IEnumerable<PropertyExpression> GetColumns()
    {
      // Returns the live list, so columns added later through AddColumn appear in an earlier
      // result.
      if (_columns == null)
        _columns = new List<PropertyExpression>();

      return _columns; 
    }

    /// <summary>
    /// Adds new instance of the <see cref="PropertyExpression"/> type. 
    /// </summary>
    /// <param name="name">The name of column in the table.</param>
    /// <returns>New added <see cref="PropertyExpression"/> object.</returns>
    public virtual PropertyExpression AddColumn(string name)
    {
      // The new column points back to this scan as its source, tying the column to this table
      // reference.
      PropertyExpression column = new PropertyExpression(name, (ExpressionNode)this);

      // Repeated names are not checked, so adding the same name twice yields two columns.
      if (_columns == null)
        _columns = new List<PropertyExpression>();

      _columns.Add(column);
      return column;
    }

    public override void Accept(VoidExpressionVisitor visitor) { visitor.Visit(this); }

    public override T Accept<T>(ExpressionVisitor<T> visitor) { return visitor.Visit(this); }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor) { return visitor.Visit(this); }
  }
}
