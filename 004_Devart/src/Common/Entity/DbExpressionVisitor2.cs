/*
 * Declares the visitor contract for the command tree: one abstract Visit overload per node type,
 * each returning the node that should take the visited node's place. A concrete visitor such as
 * DbExpressionRewriter must override every abstract overload, so each new abstract overload added
 * here forces every concrete subclass to implement it. Visit(LambdaExpression) is virtual instead
 * and throws NotSupportedException unless it is overridden. CheckArgument is the shared helper the
 * overrides call first.
 */
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents base visitor for command tree.
	/// </summary>
	internal abstract class DbExpressionVisitor2
	{
		public abstract ExpressionNode Visit(AndExpression expression);

		public abstract ExpressionNode Visit(ArithmeticExpression expression);

		public abstract ExpressionNode Visit(EqualityExpression expression);

		public abstract ExpressionNode Visit(ConstantExpression expression);

		public abstract ExpressionNode Visit(CrossJoinExpression expression);

		public abstract ExpressionNode Visit(DerefExpression expression);

		public abstract ExpressionNode Visit(DistinctExpression expression);

		public abstract ExpressionNode Visit(ElementExpression expression);

		public abstract ExpressionNode Visit(EntityRefExpression expression);

		public abstract ExpressionNode Visit(ExceptExpression expression);

		/// <summary>
		/// This is the overload for the base node type. Because C# picks the most specific overload
		/// at compile time, a call lands here only when the argument's static type is
		/// ExpressionNode or a type with no closer overload.
		/// </summary>
		public abstract ExpressionNode Visit(ExpressionNode expression);

		public abstract ExpressionNode Visit(FunctionExpression expression);

		public abstract ExpressionNode Visit(IntersectExpression expression);

		public abstract ExpressionNode Visit(IsEmptyExpression expression);

		public abstract ExpressionNode Visit(IsNullExpression expression);

		public abstract ExpressionNode Visit(KindedUnaryExpression expression);

		public abstract ExpressionNode Visit(NewInstanceExpression expression);

		public abstract ExpressionNode Visit(NotExpression expression);

		public abstract ExpressionNode Visit(NullExpression expression);

		public abstract ExpressionNode Visit(TypedUnaryExpression expression);

		public abstract ExpressionNode Visit(OrExpression expression);

		public abstract ExpressionNode Visit(RefExpression expression);

		public abstract ExpressionNode Visit(RefKeyExpression expression);

		public abstract ExpressionNode Visit(CastExpression expression);

		public abstract ExpressionNode Visit(DerefExpression2 expression);

		public abstract ExpressionNode Visit(UnionAllExpression expression);

		public abstract ExpressionNode Visit(VariableReferenceExpression expression);

		public abstract ExpressionNode Visit(RawSqlExpression expression);

		public abstract ExpressionNode Visit(BinaryExpression2 expression);

		public abstract ExpressionNode Visit(BindingExpression expression);

		public abstract ExpressionNode Visit(BoundedExpression expression);

		public abstract ExpressionNode Visit(CaseExpression expression);

		public abstract ExpressionNode Visit(CastExpression2 expression);

		public abstract ExpressionNode Visit(CollectionExpression expression);

		public abstract ExpressionNode Visit(FilterExpression expression);

		public abstract ExpressionNode Visit(GroupByExpression expression);

		public abstract ExpressionNode Visit(LikeExpression expression);

		public abstract ExpressionNode Visit(LimitExpression expression);

		public abstract ExpressionNode Visit(ParameterReferenceExpression expression);

		public abstract ExpressionNode Visit(ProjectExpression expression);

		public abstract ExpressionNode Visit(PropertyExpression expression);

		public abstract ExpressionNode Visit(ScanExpression expression);

		public abstract ExpressionNode Visit(SkipExpression expression);

		public abstract ExpressionNode Visit(SkipTakeExpression expression);

		public abstract ExpressionNode Visit(SortExpression expression);

		protected DbExpressionVisitor2()
		{ }

		/// <summary>
		/// Lambda nodes are opt-in: a subclass that does not override this throws
		/// NotSupportedException, with no message, when it meets one.
		/// </summary>
		public virtual ExpressionNode Visit(LambdaExpression expression)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Its body is empty, so a call has no effect on any argument, null included.
		/// </summary>
		protected void CheckArgument(object argument, string name)
		{
		}
	}
}
