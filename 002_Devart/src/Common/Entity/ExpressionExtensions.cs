/*
 * Extension helpers that inspect expression nodes without changing them. They peel off Cast-kind
 * wrappers, test for logical kinds, and pull out constant values or parameter names when a node
 * has the expected runtime type. Each Try method sets its out value to a default and returns false
 * on a mismatch, so callers can branch on the result alone.
 */
namespace Devart.Common.Entity
{
    internal static class ExpressionExtensions
    {
        public static DbExpression2 StripConversions(this DbExpression2 expression)
        {
            // Repeats while the current node reports the Cast kind. Each CastExpression2 layer is
            // replaced by its argument, which is stripped recursively, so a chain of casts reduces
            // to its innermost non-Cast node. A null input returns null.
            while ((expression != null) && expression.IsKind(global::Devart.Common.Entity.ExpressionKind2.Cast))
            {
                CastExpression2 castExpression;
                if ((castExpression = expression as CastExpression2) != null)
                {
                    expression = StripConversions(castExpression.GetArgument());
                }
            }
            return expression;
        }

        public static DbExpression2 Unwrap(this DbExpression2 expression)
        {
            return expression.StripConversions();
        }

        /// <summary>
        /// Checks the node after casts are removed, so a cast wrapped around an And, Or, Any or All
        /// node still counts as logical.
        /// </summary>
        public static bool IsLogical(this DbExpression2 expression)
        {
            return expression.Unwrap().IsAnyKind(new ExpressionKind2[] { global::Devart.Common.Entity.ExpressionKind2.And, global::Devart.Common.Entity.ExpressionKind2.Or, global::Devart.Common.Entity.ExpressionKind2.Any, global::Devart.Common.Entity.ExpressionKind2.All });
        }

        public static bool TryGetConstantValue(this DbExpression2 expression, out object value)
        {
            ConstantExpression constant;
            if ((constant = expression as ConstantExpression) != null)
            {
                value = constant.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static bool TryGetBoolean(this DbExpression2 expression, out bool value)
        {
            value = false;
            ConstantExpression constant;
            if ((constant = expression as ConstantExpression) != null)
            {
                // The declared primitive kind and the runtime type of Value must both agree. A
                // constant of kind Boolean that holds a non-bool value yields false, as does any
                // node that is not a constant.
                if ((constant.GetValueType() != PrimitiveKind.Boolean) || !(constant.Value is bool))
                {
                    return false;
                }
                value = (bool) constant.Value;
                return true;
            }
            return false;
        }

        public static bool TryGetString(this DbExpression2 expression, out string value)
        {
            value = null;
            ConstantExpression constant;
            if ((constant = expression as ConstantExpression) != null)
            {
                if ((constant.GetValueType() != PrimitiveKind.String) || !(constant.Value is string))
                {
                    return false;
                }
                value = (string) constant.Value;
                return true;
            }
            return false;
        }

        public static bool TryGetParameterName(this DbExpression2 expression, out string parameterName)
        {
            DbParameter2 parameter;
            if ((parameter = expression as DbParameter2) != null)
            {
                parameterName = parameter.ParameterName;
                return true;
            }
            parameterName = null;
            return false;
        }

        /// <summary>
        /// Returns the node itself when it is a ColumnMapping; any other node, or null, gives null.
        /// </summary>
        public static ColumnMapping AsSelect(this DbExpression2 expression)
        {
            if (expression == null)
            {
                return null;
            }
            ColumnMapping mapping;
            if ((mapping = expression as ColumnMapping) != null)
            {
                return mapping;
            }
            return null;
        }
    }

}
