/*
 * Schema action node of kind ColumnReference that carries a name, a schema, a qualifier and a
 * visibility flag. Each value has a getter/setter method pair. Name, schema and qualifier are also
 * reported to INamedReference consumers. Execute passes the node to the visitor's VisitDropTable.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class ColumnReference : ViewBase, INamedReference
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ColumnReference Create()
		{
			return new ColumnReference();
		}

		protected ColumnReference()
			: base(ActionKind.ColumnReference)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitDropTable(this);
		}

		#endregion Overrides

		#region Properties

		public bool IsVisible()
		{
			return isVisible;
		}

		public void IsVisible(bool __paramValue)
		{
			isVisible = __paramValue;
		}

		public string Name()
		{
			return name;
		}

		/// <summary>
		/// The explicit interface members call the public getters, so a value set through
		/// Name(string), Schema(string) or Qualifier(string) is what INamedReference consumers see.
		/// </summary>
		string INamedReference.GetName()
		{
			return Name();
		}

		public void Name(string __paramValue)
		{
			name = __paramValue;
		}

		public string Schema()
		{
			return schema;
		}

		string INamedReference.GetSchemaName()
		{
			return Schema();
		}

		public void Schema(string __paramValue)
		{
			schema = __paramValue;
		}

		public string Qualifier()
		{
			return qualifier;
		}

		/// <summary>
		/// GetObjectName reports the qualifier, not the name.
		/// </summary>
		string INamedReference.GetObjectName()
		{
			return Qualifier();
		}

		public void Qualifier(string __paramValue)
		{
			qualifier = __paramValue;
		}

		#endregion Properties
	}
}
