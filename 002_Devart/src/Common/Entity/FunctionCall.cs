namespace Devart.Common.Entity
{
    /// <summary>
    /// Call of a canonical (Edm) or store built-in function, named by namespace and name.
    /// </summary>
    internal sealed class FunctionCall : FunctionDefinition2, NamedFunctionCall
    {
        private string functionNamespace;
        private bool niladic;
        private bool aggregate;
        private bool builtIn;
        private bool distinct;

        private FunctionCall()
        {
        }

        public static FunctionCall Create()
        {
            return new FunctionCall();
        }

        public static FunctionCall Create(string functionNamespace, string name, PrimitiveKind valueType)
        {
            FunctionCall result = new FunctionCall();
            result.SetNamespace(functionNamespace);
            result.SetName(name);
            result.SetValueType(valueType);
            result.SetBuiltIn(true);
            return result;
        }

        public string GetNamespace()
        {
            return functionNamespace;
        }

        public void SetNamespace(string value)
        {
            functionNamespace = value;
        }

        public string GetQualifier()
        {
            return functionNamespace;
        }

        public void SetQualifier(string value)
        {
            functionNamespace = value;
        }

        public string GetQualifiedName()
        {
            return string.IsNullOrEmpty(functionNamespace) ? GetName() : functionNamespace + "." + GetName();
        }

        public bool IsDistinct()
        {
            return distinct;
        }

        public void SetDistinct(bool value)
        {
            distinct = value;
        }

        /// <summary>
        /// A niladic function is written without parentheses (CURRENT_DATE).
        /// </summary>
        public bool IsNiladic()
        {
            return niladic;
        }

        public void SetNiladic(bool value)
        {
            niladic = value;
        }

        public bool IsAggregate()
        {
            return aggregate;
        }

        public void SetAggregate(bool value)
        {
            aggregate = value;
        }

        public bool IsBuiltIn()
        {
            return builtIn;
        }

        public void SetBuiltIn(bool value)
        {
            builtIn = value;
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
