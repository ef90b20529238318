namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Call of a function: a built-in one (FunctionCall) or a store function (StoredProcedure2).
    /// Its value type and flags are those of the call's result.
    /// </summary>
    internal abstract class FunctionDefinition2 : ValueNodeBase, NamedFunctionBase
    {
        private readonly List<DbExpression2> arguments = new List<DbExpression2>();
        private string name;

        protected FunctionDefinition2()
            : base(ExpressionKind2.Function, default(PrimitiveKind), ValueNodeBase.DefaultFlags)
        {
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string Name
        {
            get { return name; }
        }

        public List<DbExpression2> Arguments
        {
            get { return arguments; }
        }

        public List<DbExpression2> GetArguments()
        {
            return arguments;
        }

        List<DbExpression2> NamedFunctionBase.Arguments()
        {
            return arguments;
        }

        /// <summary>
        /// Row shape of the result when the function returns a row or collection; null otherwise.
        /// </summary>
        public BindingListExpression Bindings { get; set; }

        public void SetResultBindings(BindingListExpression value)
        {
            Bindings = value;
        }
    }
}
