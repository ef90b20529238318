namespace System.Data.Common.CommandTrees
{
    using System;
    using System.Data.Metadata.Edm;
    using Devart.Common.Entity;
    using Devart.Data.Oracle.Entity;

    /// <summary>
    /// The Oracle translator of query trees: store functions live in the namespace "Devart.Data.Oracle",
    /// and the hint pseudo-functions HINTS(text) and INDEX_HINT(text, column) are collected into the
    /// hint text that OracleSqlGenerator writes after SELECT; the call itself becomes the constant true.
    /// </summary>
    internal class QueryPlan : CommandTreeTranslator
    {
        private string hint;

        public QueryPlan(ProviderInfo providerInfo) : base(providerInfo)
        {
        }

        protected override string StoreNamespace
        {
            get { return "Devart.Data.Oracle"; }
        }

        /// <summary>
        /// Constants, parameters and columns carry their Oracle store type (OracleEntityTypeMapper)
        /// as the database-specific flags that the literal formatter and parameter builder read.
        /// </summary>
        protected override PrimitiveKind GetStorageType(TypeUsage typeUsage, out int precedence)
        {
            PrimitiveKind kind = base.GetStorageType(typeUsage, out precedence);
            if (kind != PrimitiveKind.Collection)
                precedence = (int)typeUsage.GetStoreType((OracleServerVersionBase)ProviderSettings);
            return kind;
        }

        /// <summary>
        /// The base translator's comparison rewrites, in turn: a LIKE store function compared with
        /// true becomes a LIKE predicate; IndexOf/Right comparisons (StartsWith, Contains, EndsWith)
        /// become LIKE; a boolean store function compared with a constant becomes the function; else
        /// string = and &lt;&gt; compare in one case under QueryOptions.CaseInsensitiveComparison, and
        /// an equality with a parameter also matches two nulls under UseCSharpNullComparisonBehavior.
        /// </summary>
        protected override DbExpression2 RewriteComparison(ComparisonExpression2 comparison)
        {
            DbExpression2 result = base.RewriteComparison(comparison);
            RewriteLikeFunction(comparison, ref result);
            if (result == comparison)
                RewriteStringFunctions(comparison, ref result);
            if (result == comparison && !TryRewriteBooleanFunction(comparison, ref result))
            {
                RewriteCaseInsensitiveComparison(ref comparison, ref result);
                RewriteNullComparison(comparison, ref result);
            }
            return result;
        }

        /// <summary>
        /// The collected hint text (several hints separated by a space), or null.
        /// </summary>
        public string GetSchemaName()
        {
            return hint;
        }

        public override DbExpression2 Visit(DbFunctionExpression expression)
        {
            string name = expression.Function.Name;
            if (expression.Function.NamespaceName != StoreNamespace
                || !(name == "HINTS" && expression.Arguments.Count == 1 || name == "INDEX_HINT" && expression.Arguments.Count == 2))
                return base.Visit(expression);

            DbConstantExpression constant = expression.Arguments[0] as DbConstantExpression;
            if (constant == null)
                throw new InvalidOperationException(string.Concat("Invalid first parameter value of Devart.Data.Oracle.", name, ": constant string argument waiting."));
            string text = constant.Value as string;
            if (!string.IsNullOrEmpty(text))
            {
                if (name == "INDEX_HINT")
                {
                    PropertyReference column = VisitExpression(expression.Arguments[1]) as PropertyReference;
                    if (column == null)
                        throw new InvalidOperationException("Invalid second argument value of Devart.Data.Oracle.INDEX_HINT: table column argument waiting.");
                    text = string.Format("INDEX(\"{0}\" {1})", column.Owner, text);
                }
                hint = hint == null ? text : string.Concat(hint, " ", text);
            }
            return new ConstantExpression(true, PrimitiveKind.Boolean);
        }
    }
}
