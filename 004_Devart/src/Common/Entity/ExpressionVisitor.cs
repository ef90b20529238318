using System;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Visitor that returns a value; it mirrors the no-result visitor method for method.
  /// </summary>
  internal abstract class ExpressionVisitor<T>
  {
    public abstract T VisitAnd(AndExpression expression);
    /// <summary>
    /// Method names do not always match the parameter type; dispatch goes by the type, so keep the
    /// two visitors in step when adding a node.
    /// </summary>
    public abstract T VisitColumn(ArithmeticExpression expression);
    public abstract T VisitConstant(EqualityExpression expression);
    public abstract T VisitScan(ConstantExpression expression);
    public abstract T VisitCrossJoin(CrossJoinExpression expression);
    public abstract T VisitDeref(DerefExpression expression);
    public abstract T VisitDistinct(DistinctExpression expression);
    public abstract T VisitElement(ElementExpression expression);
    public abstract T VisitEntityRef(EntityRefExpression expression);
    public abstract T VisitExcept(ExceptExpression expression);
    public abstract T VisitName(ExpressionNode expression);
    public abstract T VisitFunction(FunctionExpression expression);
    public abstract T VisitIntersect(IntersectExpression expression);
    public abstract T VisitIsEmpty(IsEmptyExpression expression);
    public abstract T VisitIsNull(IsNullExpression expression);
    public abstract T VisitKindedUnary(KindedUnaryExpression expression);
    public abstract T VisitTypeUsage(NewInstanceExpression expression);
    public abstract T VisitNot(NotExpression expression);
    public abstract T VisitOracleFormatter(NullExpression expression);
    public abstract T VisitTypedUnary(TypedUnaryExpression expression);
    public abstract T VisitLiteral(OrExpression expression);
    public abstract T VisitRef(RefExpression expression);
    public abstract T VisitRefKey(RefKeyExpression expression);
    public abstract T VisitCast(CastExpression expression);
    public abstract T VisitOrderBy(DerefExpression2 expression);
    public abstract T VisitParameter(UnionAllExpression expression);
    public abstract T VisitSet(VariableReferenceExpression expression);
    public abstract T VisitRawSql(RawSqlExpression expression);

    /// <summary>
    /// Not abstract: visitors that do not handle lambdas get NotSupportedException by default.
    /// </summary>
    public virtual T VisitUnknown(LambdaExpression expression)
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
