/*
 * A concrete named expression list with no behavior beyond NamedExpressionList.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    internal class ProjectionList : NamedExpressionList
    {
        internal ProjectionList(List<DbExpression2> expressions)
          : base(expressions)
        {
        }
    }
}
