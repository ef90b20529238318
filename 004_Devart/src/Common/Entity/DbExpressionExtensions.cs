/*
 * Extension helpers over ExpressionNode that strip cast wrappers and read constant or parameter
 * values without throwing. UnwrapCasts and Unwrap call each other, so each nested CastExpression2
 * layer is peeled in turn. IsSimpleValueExpression unwraps before it checks the node kind. The Try
 * methods look only at the node passed in and return false, with a default out value, when it does
 * not match.
 */
#nullable disable
using Devart.Common.Entity;
using System.Data.Entity.Core.Common.CommandTrees;

namespace Devart.Common.Entity
{
  internal static class DbExpressionExtensions
  {
    /// <summary>
    /// Null input returns null, and a node that is not a cast comes back unchanged.
    /// </summary>
    public static ExpressionNode UnwrapCasts(this ExpressionNode expression)
    {
      while (expression != null && expression.IsKind(DbExpressionKind.Cast))
      {
        // A Cast-kind node that is not a CastExpression2 cannot be unwrapped, so it is returned
        // as is.
        if (expression is CastExpression2 cast)
          expression = cast.GetOperand().Unwrap();
        else
          break;
      }
      return expression;
    }

    public static ExpressionNode Unwrap(this ExpressionNode expression) => expression.UnwrapCasts();

    /// <summary>
    /// Constants, parameter references, properties and property aliases count as simple even behind
    /// casts; for example, a Cast over a Constant is simple.
    /// </summary>
    public static bool IsSimpleValueExpression(this ExpressionNode expression) => expression.Unwrap().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference, DbExpressionKind.Property, DbExpressionKind.PropertyAlias });

    public static bool TryGetConstantValue(this ExpressionNode expression, out object value)
    {
      if (expression is ConstantExpression constant)
      {
        value = constant.Value;
        return true;
      }
      value = null;
      return false;
    }

    public static bool TryGetBooleanConstant(this ExpressionNode expression, out bool value)
    {
      value = false;
      if (expression is ConstantExpression constant)
      {
        // Both the declared type kind and the runtime value must be Boolean. A Boolean constant
        // holding null returns false, as does a non-Boolean constant holding a bool.
        if (constant.GetTypeKind() != PrimitiveTypeKind.Boolean || !(constant.Value is bool))
          return false;
        value = (bool) constant.Value;
        return true;
      }
      return false;
    }

    public static bool TryGetStringConstant(this ExpressionNode expression, out string value)
    {
      value = (string) null;
      if (expression is ConstantExpression constant)
      {
        if (constant.GetTypeKind() != PrimitiveTypeKind.String || !(constant.Value is string))
          return false;
        value = (string) constant.Value;
        return true;
      }
      return false;
    }

    public static bool TryGetParameterName(this ExpressionNode expression, out string parameterName)
    {
      if (expression is ParameterReferenceExpression parameter)
      {
        parameterName = parameter.ParameterName;
        return true;
      }
      parameterName = (string) null;
      return false;
    }

    /// <summary>
    /// A node that is not a TypedExpression yields null, just as null input does.
    /// </summary>
    public static TypedExpression AsResultExpression(this ExpressionNode expression) => expression == null ? (TypedExpression) null : expression as TypedExpression;
  }
}
