/*
 * A table definition that keeps its columns as ColumnProperty objects in its own list, so its
 * primary-key columns can be queried. AddColumn and GetColumns are overridden to work on that
 * list.
 */
using System.Collections.Generic;
using System.Linq;
namespace Devart.Common.Entity
{
	internal class EntityTableDefinition : TableDefinition
	{
		private List<ColumnProperty> entityColumns;
		public EntityTableDefinition()
		{
			this.SetEntityColumns(new List<ColumnProperty>());
		}
		public List<ColumnProperty> GetEntityColumns()
		{
			return this.entityColumns;
		}
		private void SetEntityColumns(List<ColumnProperty> value)
		{
			this.entityColumns = value;
		}
		public override PropertyReference AddColumn(string name)
		{
			// Each new column gets this table as its owner and is appended in call order.
			ColumnProperty column = new ColumnProperty(name, this);
			this.GetEntityColumns().Add(column);
			return column;
		}
		public IEnumerable<ColumnProperty> GetPrimaryKeyColumns()
		{
			return this.GetEntityColumns().Where(column => column.IsPrimaryKey);
		}
		public override IEnumerable<PropertyReference> GetColumns()
		{
			return this.GetEntityColumns().OfType<PropertyReference>();
		}
		public override void Visit(VoidExpressionVisitor visitor)
		{
			// The cast selects the visitor's TableDefinition overload, so visitors handle this
			// like any other table.
			visitor.Visit((TableDefinition)this);
		}
		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit((TableDefinition)this);
		}
	}
}
