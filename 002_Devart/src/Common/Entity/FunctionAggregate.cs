namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Aggregate of a GROUP BY (DbFunctionAggregate): Function over the element expressions,
    /// optionally DISTINCT.
    /// </summary>
    internal class FunctionAggregate : NamedExpressionList
    {
        public FunctionAggregate(List<DbExpression2> arguments, FunctionDefinition2 function, bool distinct)
            : base(arguments)
        {
            Function = function;
            Distinct = distinct;
        }

        public FunctionDefinition2 Function { get; set; }

        public bool Distinct { get; private set; }
    }
}
