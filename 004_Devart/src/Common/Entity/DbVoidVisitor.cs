/*
 * Gives every action type listed here an empty override, so a subclass overrides only the actions
 * it handles and all others pass through with nothing done. None of these overrides reads the
 * action or calls back into the visitor, so nested actions are reached only if a subclass visits
 * them itself.
 */
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Base action visitor that ignores every action.
	/// </summary>
	internal abstract class DbVoidVisitor : ActionVisitor
	{
		/// <summary>
		/// The constructor is protected, so instances exist only through subclasses.
		/// </summary>
		protected DbVoidVisitor()
		{ }

		public override void Visit(FlagNameAction action)
		{
		}

		public override void Visit(CommentAction action)
		{
		}

		public override void Visit(ScopeAction action)
		{
		}

		public override void Visit(TableAction action)
		{
		}

		public override void Visit(ObjectNameAction action)
		{
		}

		public override void Visit(DropAction action)
		{
		}

		public override void Visit(LabelAction action)
		{
		}

		public override void Visit(SchemaAction action)
		{
		}

		public override void Visit(ScriptAction action)
		{
		}

		public override void Visit(RefreshAction action)
		{
		}

		public override void Visit(NamedAction action)
		{
		}

		public override void Visit(PrimaryKeyAction action)
		{
		}

		public override void Visit(ReferencedObjectAction action)
		{
		}

		public override void Visit(ForeignKeyAction action)
		{
		}

		public override void Visit(ObjectListAction action)
		{
		}

		public override void Visit(IndexAction action)
		{
		}

		public override void Visit(QualifiedObjectAction action)
		{
		}

		public override void Visit(ColumnAction action)
		{
		}

		public override void Visit(ConstraintAction action)
		{
		}

		public override void Visit(SequenceAction action)
		{
		}

		public override void Visit(FlagAction action)
		{
		}

		public override void Visit(AlterAction action)
		{
		}

		public override void Visit(BlockAction action)
		{
		}

		public override void Visit(NamedFlagAction action)
		{
		}

		public override void Visit(CommentStatement action)
		{
		}

		public override void Visit(KeyColumnsAction action)
		{
		}

		public override void Visit(IndexColumnsAction action)
		{
		}

		public override void Visit(GroupedColumnsAction action)
		{
		}
	}
}
