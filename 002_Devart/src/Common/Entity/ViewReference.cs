/*
 * Action node of kind ViewReference, derived from NamedObject, that identifies an object by name,
 * schema and qualifier and passes itself to the visitor's VisitDropConstraint. The three values
 * are readable through method pairs and through INamedReference.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class ViewReference : NamedObject, INamedReference
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static ViewReference Create()
		{
			return new ViewReference();
		}

		protected ViewReference()
			: base(ActionKind.ViewReference)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitDropConstraint(this);
		}

		#endregion Overrides

		#region Properties

		public string Name()
		{
			return name;
		}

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
		/// GetObjectName reports the qualifier rather than the name.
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
