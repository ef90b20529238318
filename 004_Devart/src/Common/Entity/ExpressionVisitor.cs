/*
 * Defines the value-returning visitor over expression nodes. A node's Accept<T> calls
 * visitor.Visit(this), and C# picks the overload from the static type at that call, so each
 * concrete node reaches the abstract overload for its own class. A subclass returns one T per node
 * and must implement every abstract overload before it can be instantiated. The ExpressionNode and
 * LambdaExpression overloads are virtual and throw NotSupportedException unless overridden, so any
 * node whose Accept binds to them fails at run time.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class ExpressionVisitor<T>
  {
    /// <summary>
    /// Binary nodes such as AND get their own overload rather than one shared through
    /// BinaryExpression, so a visitor tells AND, OR and the set operations apart by overload alone.
    /// </summary>
    public abstract T Visit(AndExpression expression);
    /// <summary>
    /// One Visit overload per node type; each node's Accept calls the overload for its own type.
    /// </summary>
    public abstract T Visit(ArithmeticExpression expression);
    public abstract T Visit(EqualityExpression expression);
    public abstract T Visit(ConstantExpression expression);
    public abstract T Visit(CrossJoinExpression expression);
    public abstract T Visit(DerefExpression expression);
    public abstract T Visit(DistinctExpression expression);
    public abstract T Visit(ElementExpression expression);
    public abstract T Visit(EntityRefExpression expression);
    public abstract T Visit(ExceptExpression expression);
    public abstract T Visit(FunctionExpression expression);
    public abstract T Visit(IntersectExpression expression);
    public abstract T Visit(IsEmptyExpression expression);
    public abstract T Visit(IsNullExpression expression);
    public abstract T Visit(KindedUnaryExpression expression);
    public abstract T Visit(NewInstanceExpression expression);
    public abstract T Visit(NotExpression expression);
    public abstract T Visit(NullExpression expression);
    public abstract T Visit(TypedUnaryExpression expression);
    public abstract T Visit(OrExpression expression);
    public abstract T Visit(RefExpression expression);
    public abstract T Visit(RefKeyExpression expression);
    public abstract T Visit(CastExpression expression);
    public abstract T Visit(DerefExpression2 expression);
    public abstract T Visit(UnionAllExpression expression);
    public abstract T Visit(VariableReferenceExpression expression);
    public abstract T Visit(RawSqlExpression expression);

    /// <summary>
    /// The same rule holds for the overloads below. Adding a node class means adding an abstract
    /// overload here and in VoidExpressionVisitor, then implementing it in every concrete visitor.
    /// </summary>
    public abstract T Visit(BinaryExpression2 expression);

    public abstract T Visit(BindingExpression expression);

    public abstract T Visit(BoundedExpression expression);

    public abstract T Visit(CaseExpression expression);

    public abstract T Visit(CastExpression2 expression);

    public abstract T Visit(CollectionExpression expression);

    public abstract T Visit(FilterExpression expression);

    public abstract T Visit(GroupByExpression expression);

    public abstract T Visit(LikeExpression expression);

    public abstract T Visit(LimitExpression expression);

    public abstract T Visit(ParameterReferenceExpression expression);

    public abstract T Visit(ProjectExpression expression);

    public abstract T Visit(PropertyExpression expression);

    public abstract T Visit(ScanExpression expression);

    public abstract T Visit(SkipExpression expression);

    public abstract T Visit(SkipTakeExpression expression);

    public abstract T Visit(SortExpression expression);

    /// <summary>
    /// Not abstract: a node type without its own overload (the abstract bases) is not supported.
    /// </summary>
    public virtual T Visit(ExpressionNode expression)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// No abstract overload exists for lambdas. A visitor that must handle them overrides this
    /// method; otherwise visiting one throws.
    /// </summary>
    public virtual T Visit(LambdaExpression expression)
    {
      throw new NotSupportedException();
    }

    protected void Trace(object target, string message)
    {
    }
  }
}
