/*
 * An expression node that describes a table by name, schema and comment, with a column list
 * created on first use. AddColumn creates a PropertyReference owned by this table and appends it.
 * GetColumns returns that same list, creating it empty if it does not exist yet.
 * EntityTableDefinition overrides both methods to use its own storage.
 */
using System.Collections.Generic;
namespace Devart.Common.Entity
{
	internal class TableDefinition : DbExpression2
	{
		private List<PropertyReference> columns;
		private string name;
		private string schema;
		private string comment;
		/// <summary>
		/// The string cast selects the name constructor, so the name stays null until SetName is
		/// called.
		/// </summary>
		public TableDefinition()
			: this((string)null)
		{
		}
		public TableDefinition(string name)
			: base(ExpressionKind2.Table)
		{
			this.SetName(name);
		}
		public string GetName()
		{
			return this.name;
		}
		public void SetName(string value)
		{
			this.name = value;
		}
		public string GetSchema()
		{
			return this.schema;
		}
		public void SetSchema(string value)
		{
			this.schema = value;
		}
		public string GetComment()
		{
			return this.comment;
		}
		public void SetComment(string value)
		{
			this.comment = value;
		}
		public virtual IEnumerable<PropertyReference> GetColumns()
		{
			if (this.columns == null)
			{
				this.columns = new List<PropertyReference>();
			}
			return this.columns;
		}
		public virtual PropertyReference AddColumn(string name)
		{
			// The column is created with this table as its owner before it is added, so the list
			// is allocated here if GetColumns has not already done so.
			PropertyReference column = new PropertyReference(name, (DbExpression2)this);
			if (this.columns == null)
			{
				this.columns = new List<PropertyReference>();
			}
			this.columns.Add(column);
			return column;
		}
		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}
		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
}
