using System;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Visitor with no result; one abstract method per node type so adding a node type forces every
  /// visitor to handle it.
  /// </summary>
  internal abstract class VoidExpressionVisitor
  {
    public abstract void VisitAnd(AndExpression expression);

    /// <summary>
    /// Method names do not always match the parameter type; dispatch goes by the type, so keep each
    /// node's Accept call paired with the method that takes that type.
    /// </summary>
    public abstract void VisitColumn(ArithmeticExpression expression);

    public abstract void VisitConstant(EqualityExpression expression);

    public abstract void VisitScan(ConstantExpression expression);

    public abstract void VisitCrossJoin(CrossJoinExpression expression);

    public abstract void VisitDeref(DerefExpression expression);

    public abstract void VisitDistinct(DistinctExpression expression);

    public abstract void VisitElement(ElementExpression expression);

    public abstract void VisitEntityRef(EntityRefExpression expression);

    public abstract void VisitExcept(ExceptExpression expression);

    public abstract void VisitName(ExpressionNode expression);

    public abstract void VisitFunction(FunctionExpression expression);

    public abstract void VisitIntersect(IntersectExpression expression);

    public abstract void VisitIsEmpty(IsEmptyExpression expression);

    public abstract void VisitIsNull(IsNullExpression expression);

    public abstract void VisitKindedUnary(KindedUnaryExpression expression);

    public abstract void VisitTypeUsage(NewInstanceExpression expression);

    public abstract void VisitNot(NotExpression expression);

    public abstract void VisitOracleFormatter(NullExpression expression);
    
    public abstract void VisitTypedUnary(TypedUnaryExpression expression);

    public abstract void VisitLiteral(OrExpression expression);

    public abstract void VisitRef(RefExpression expression);

    public abstract void VisitRefKey(RefKeyExpression expression);
    
    public abstract void VisitCast(CastExpression expression);

    public abstract void VisitOrderBy(DerefExpression2 expression);

    public abstract void VisitParameter(UnionAllExpression expression);

    public abstract void VisitSet(VariableReferenceExpression expression);

    public abstract void VisitRawSql(RawSqlExpression expression);

    /// <summary>
    /// Not abstract: visitors that do not handle lambdas get NotSupportedException by default.
    /// </summary>
    public virtual void VisitUnknown(LambdaExpression expression)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Empty body; calls to it have no effect.
    /// </summary>
    protected void Trace(object target, string message)
    {
    }
  }
}
