/*
 * Defines the visitor that acts on expression nodes without returning a value. A node's Accept
 * calls visitor.Visit(this), and C# binds that call to the overload for the node's own class at
 * compile time, so each concrete node lands in its matching abstract method here. A concrete
 * visitor must implement every abstract overload before it can be instantiated. The ExpressionNode
 * and LambdaExpression overloads are virtual and throw NotSupportedException, so a node whose
 * Accept binds to either one fails at run time unless a subclass overrides it.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class VoidExpressionVisitor
  {
    /// <summary>
    /// AND gets its own overload instead of sharing one with other binary nodes, so a visitor can
    /// write AND differently from OR, EXCEPT or INTERSECT.
    /// </summary>
    public abstract void Visit(AndExpression expression);

    /// <summary>
    /// One Visit overload per node type; each node's Accept calls the overload for its own type.
    /// </summary>
    public abstract void Visit(ArithmeticExpression expression);

    public abstract void Visit(EqualityExpression expression);

    public abstract void Visit(ConstantExpression expression);

    public abstract void Visit(CrossJoinExpression expression);

    public abstract void Visit(DerefExpression expression);

    public abstract void Visit(DistinctExpression expression);

    public abstract void Visit(ElementExpression expression);

    public abstract void Visit(EntityRefExpression expression);

    public abstract void Visit(ExceptExpression expression);


    public abstract void Visit(FunctionExpression expression);

    public abstract void Visit(IntersectExpression expression);

    public abstract void Visit(IsEmptyExpression expression);

    public abstract void Visit(IsNullExpression expression);

    public abstract void Visit(KindedUnaryExpression expression);

    public abstract void Visit(NewInstanceExpression expression);

    public abstract void Visit(NotExpression expression);

    public abstract void Visit(NullExpression expression);
    
    public abstract void Visit(TypedUnaryExpression expression);

    public abstract void Visit(OrExpression expression);

    public abstract void Visit(RefExpression expression);

    public abstract void Visit(RefKeyExpression expression);
    
    public abstract void Visit(CastExpression expression);

    public abstract void Visit(DerefExpression2 expression);

    public abstract void Visit(UnionAllExpression expression);

    public abstract void Visit(VariableReferenceExpression expression);

    public abstract void Visit(RawSqlExpression expression);

    /// <summary>
    /// Keep this list in step with ExpressionVisitor. A new node class needs an abstract overload
    /// in both visitors and an implementation in every concrete visitor of each kind.
    /// </summary>
    public abstract void Visit(BinaryExpression2 expression);

    public abstract void Visit(BindingExpression expression);

    public abstract void Visit(BoundedExpression expression);

    public abstract void Visit(CaseExpression expression);

    public abstract void Visit(CastExpression2 expression);

    public abstract void Visit(CollectionExpression expression);

    public abstract void Visit(FilterExpression expression);

    public abstract void Visit(GroupByExpression expression);

    public abstract void Visit(LikeExpression expression);

    public abstract void Visit(LimitExpression expression);

    public abstract void Visit(ParameterReferenceExpression expression);

    public abstract void Visit(ProjectExpression expression);

    public abstract void Visit(PropertyExpression expression);

    public abstract void Visit(ScanExpression expression);

    public abstract void Visit(SkipExpression expression);

    public abstract void Visit(SkipTakeExpression expression);

    public abstract void Visit(SortExpression expression);

    /// <summary>
    /// Not abstract: a node type without its own overload (the abstract bases) is not supported.
    /// </summary>
    public virtual void Visit(ExpressionNode expression)
    {
      // Throwing here makes a missing overload show up when the node is visited, not when the code
      // is compiled.
      throw new NotSupportedException();
    }

    /// <summary>
    /// No abstract overload exists for lambdas. A visitor that meets them must override this
    /// method; otherwise the visit throws.
    /// </summary>
    public virtual void Visit(LambdaExpression expression)
    {
      throw new NotSupportedException();
    }

    protected void Trace(object target, string message)
    {
    }
  }
}
