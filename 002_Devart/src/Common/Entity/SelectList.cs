/*
 * Action node of kind SelectList, derived from NamedObject, that carries a list of column names
 * plus a name, a schema and a qualifier, and passes itself to the visitor's
 * VisitDropNamedConstraint. Name and schema also reach INamedReference consumers through GetName
 * and GetSchemaName.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
	internal partial class SelectList : NamedObject, INamedReference
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static SelectList Create()
		{
			return new SelectList();
		}

		protected SelectList()
			: base(ActionKind.SelectList)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitDropNamedConstraint(this);
		}

		#endregion Overrides

		#region Properties

		public List<string> Columns()
		{
			return columns;
		}

		/// <summary>
		/// The list is stored by reference, so later changes a caller makes to it show up through
		/// Columns().
		/// </summary>
		public void Columns(List<string> __paramValue)
		{
			columns = __paramValue;
		}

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

		public void Qualifier(string __paramValue)
		{
			qualifier = __paramValue;
		}

		#endregion Properties
	}
}
