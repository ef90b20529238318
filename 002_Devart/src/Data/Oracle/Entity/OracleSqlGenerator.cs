/*
 * Translates query expression trees into Oracle SQL text by overriding a shared generator base, so
 * that each visited node yields SQL fragments that are appended to select statements. Server info
 * picks the dialect. On 12c and later, row limits use a Limit clause with offset and fetch, and
 * APPLY joins are allowed. Older servers fall back to ROWNUM filters and a numbered subquery. The
 * TimesTen server type gets CAST forms where Oracle gets TO_NUMBER or TO_CHAR. Visitors that build
 * nested queries push the statement being filled onto selectStatementStack and open a symbolTable
 * scope, then close both in reverse order before returning.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Runtime.CompilerServices;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
    internal class OracleSqlGenerator : IMetadataContext
    {
        /// <summary>
        /// Filled on the first GetInstance call and reused by every later call.
        /// </summary>
        private static OracleSqlGenerator _instance;

        public OracleSqlGenerator(OracleServerVersionBase serverVersion)
            : base(serverVersion)
        {
        }
        
        /// <summary>
        /// Returns the shared generator, building it on first use from the provider manifest
        /// fetched for the "Oracle" token.
        /// </summary>
        internal static OracleSqlGenerator GetInstance()
        {
            if (_instance == null)
                _instance = new OracleSqlGenerator(OracleProviderServices.Instance.GetProviderManifest("Oracle"));
            return _instance;
        }
        #region System.Data.Entity compatible

        protected override SqlStatement CreateSqlSelectStatement(DbStatement statement, out List<ColumnMapping> resultAlreadyBuilt)
        {
            SqlStatement result = base.CreateSqlSelectStatement(statement, out resultAlreadyBuilt);

            // Casting through object lets the compiler accept a conversion between unrelated
            // types. At run time it throws InvalidCastException if the statement is not an
            // EntityDescriptor.
            EntityDescriptor descriptor = (EntityDescriptor)(object)statement;
            if (!String.IsNullOrEmpty(descriptor.GetSchemaName()))
                result.SelectClause.PrependFragment("/*+ " + descriptor.GetSchemaName() + " */");

            return result;
        }

        /// <summary>
        /// Visits the specified parameter reference expression.
        /// </summary>
        /// <param name="parameter">The parameter expression.</param>
        public override ISqlNode Visit(DbParameter2 parameter)
        {
            SqlFragmentList parameterName = this.NewStringBuilder();
            string name = parameter.ParameterName;
            // Names longer than 30 characters are cut to their first 30 and are then never quoted.
            // Shorter names get double quotes only when IsQuoted is set. For example, a
            // 35-character name becomes its first 30 characters.
            if (name.Length > 30)
                name = name.Substring(0, 30);
            else if (parameter.IsQuoted)
                name = "\"" + name + "\"";
            // The leading colon makes the name an Oracle bind placeholder, so p1 is written as
            // :p1, or as :"p1" when quoted.
            parameterName.AppendFragment(":" + name);
            return parameterName;
        }

        /// <summary>
        /// Adds the symbol to FROM unless it is already the first FROM symbol. It is written after
        /// a space, and its name is recorded in allExtentNames with the value 0. When addColumns is
        /// true, the variable name is also bound to the symbol in the current symbolTable scope, so
        /// that later column references under that name resolve to it.
        /// </summary>
        protected override void AddFromItem(SqlStatement result, string variableName, TableAlias symbol, bool addColumns)
        {
            if (result.FromSymbols.Count == 0 || symbol != result.FromSymbols[0])
            {
                result.FromSymbols.Add(symbol);
                result.From.AppendFragment(" ");
                result.From.AppendFragment(symbol);
                allExtentNames[symbol.Name] = 0;
            }
            if (addColumns)
            {
                symbolTable.Add(variableName, symbol);
            }
        }

        protected override ISqlNode GenerateCollection(BindingListExpression constantExpr)
        {
            // A lone Element binding is translated as a subquery over its operand rather than as a
            // list of constant selects.
            if (constantExpr.Bindings.Count == 1 && constantExpr.Bindings[0].Expression.ExpressionKind == ExpressionKind2.Element)
            {
                ElementExpression dbCollectionex = (constantExpr.Bindings[0].Expression) as ElementExpression;
                SqlStatement result = ExpressionResolution(dbCollectionex.GetOperand());

                // A wrapper select is pushed only when the operand's statement cannot take the
                // element projection directly.
                if (!this.CanOmitProjection(result, ExpressionKind2.Element))
                {
                    TableAlias newSymbol;
                    result = PushSelectStatement(result, "element", dbCollectionex.GetOperand(), out newSymbol);
                    // Passing false puts the new symbol into FROM without binding "element" in
                    // symbolTable.
                    this.AddFromItem(result, "element", newSymbol, false);
                }
                return result;
            }

            SqlFragmentList query = base.NewStringBuilder();

            // This check comes after the single-Element branch, so it only rejects a list with no
            // bindings, and it does so before any SQL is written.
            if (constantExpr.Bindings.Count == 0)
                throw new NotSupportedException("Unexpected empty collection.");

            // The separator starts empty so the first SELECT has no leading UNION ALL, and every
            // later one does. Two bindings a and b give " SELECT a AS X UNION ALL  SELECT b AS X"
            // before the trailing text.
            string separator = String.Empty;
            foreach (VariableBinding e in constantExpr.Bindings)
            {

                query.AppendFragment(separator);
                query.AppendFragment(" SELECT ");
                query.AppendFragment(e.Expression.Accept<ISqlNode>(this));
                // Only value-node expressions get the column alias X.
                if (e.Expression is ValueNodeBase)
                {
                    query.AppendFragment(" AS X");
                }
                separator = " UNION ALL ";
            }
            query.AppendFragment(" FROM DUAL");
            return query;
        }

        /// <summary>
        /// Maps the OuterApply and CrossApply kinds to their SQL keywords, and any other kind
        /// throws InvalidOperationException.
        /// </summary>
        public override ISqlNode Visit(RangeExpression expression)
        {
            string txt;
            if (expression.ExpressionKind == ExpressionKind2.OuterApply)
                txt = "OUTER APPLY";
            else if (expression.ExpressionKind == ExpressionKind2.CrossApply)
                txt = "CROSS APPLY";
            else
                throw new InvalidOperationException();

            // APPLY joins exist in Oracle only from 12c, so on older servers this throws before
            // any SQL is built.
            if (!this.GetServerInfo.IsOracle12OrLater)
                throw new NotSupportedException(txt + " is not supported by Oracle Database 11g and lower. Oracle 12c or higher is required to run this LINQ statement correctly. If you need to run this statement with Oracle Database 11g or lower, rewrite it so that it can be converted to SQL, supported by the version of Oracle you use.");

            // The two operands go to the shared join visitor as a cross join, with the APPLY
            // keyword as the join text.
            List<VariableBinding> inputs = new List<VariableBinding>() { expression.LeftOperand(), expression.RightOperand() };
            return VisitJoinExpression(inputs, ExpressionKind2.CrossJoin, txt, null);
        }

        public override ISqlNode Visit(InListExpression expression)
        {
            ExpressionKind2 kind = expression.ExpressionKind;
            // Oracle writes modulo as the MOD function, so the first two Items become MOD(a, b),
            // with the context separator between them; for example, x and 3 give MOD(x, 3). Every
            // other kind is handled by the base visitor.
            if (kind == ExpressionKind2.Modulo)
            {
                SqlFragmentList result = NewStringBuilder();
                result.AppendFragment("MOD(");
                result.AppendFragment(expression.Items()[0].Accept<ISqlNode>(this));
                result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
                result.AppendFragment(expression.Items()[1].Accept<ISqlNode>(this));
                result.AppendFragment(")");
                return result;
            }
            return base.Visit(expression);

        }

        /// <summary>
        /// Delegates unchanged to the base generator.
        /// </summary>
        protected override SqlFragmentList GenerateFunction(string alias, DbExpression2 left, DbExpression2 right)
        {
            return base.GenerateFunction(alias, left, right);
        }


        /// <summary>
        /// Applies a row limit: the left operand is the input query, and the right operand is the
        /// row count. The 12c path and the older ROWNUM path are chosen from server info.
        /// </summary>
        public override ISqlNode Visit(BinaryExpression limitExpr)
        {
            // The cast relies on VisitInputExpression returning the statement type that
            // CreateStatement builds.
            OracleSelectStatement source = (OracleSelectStatement)VisitInputExpression(limitExpr.GetLeft(), false);

            if (this.GetServerInfo.IsOracle12OrLater)
            {
                OracleLimitClause result;
                // Wraps the input in a new select when its statement cannot take the limit
                // directly.
                if (!CanOmitProjection(source, limitExpr.ExpressionKind))
                {
                    TableAlias newSymbol;
                    source = (OracleSelectStatement)PushSelectStatement(source, "top", limitExpr.GetLeft(), out newSymbol);
                    AddFromItem(source, "top", newSymbol, false);
                }
                // OracleLimitClause takes the offset first and the fetch count second. An earlier
                // skip keeps its offset here, so a skip followed by a take ends up in one clause.
                if (source.Limit == null)
                {
                    result = new OracleLimitClause(null, GetNameListString(limitExpr.GetRight()));
                }
                else
                {
                    result = new OracleLimitClause(source.Limit.Offset, GetNameListString(limitExpr.GetRight()));
                }
                // The expression's negation flag is used as the WITH TIES setting.
                result.WithTies = limitExpr.GetIsNegated();
                source.Limit = result;
                return source;
            }

            // ROWNUM is assigned before ORDER BY and DISTINCT are applied. A sorted or distinct
            // select is therefore wrapped first, so that ROWNUM counts rows after sorting and
            // duplicate removal.
            if (!source.OrderBy.IsEmpty || source.IsDistinct)
            {
                TableAlias newSymbol;
                OracleSelectStatement pushed = (OracleSelectStatement)PushSelectStatement(source, "top", limitExpr.GetLeft(), out newSymbol);
                AddFromItem(pushed, "top", newSymbol, false);
                source = pushed;
            }

            // The existing condition is parenthesised and joined with AND, so the ROWNUM test
            // applies to all of it. For example, "a = 1 OR b = 2" becomes "(a = 1 OR b = 2) AND
            // ROWNUM <= 10".
            if (!source.Where.IsEmpty)
            {
                source.Where.PrependFragment("(");
                source.Where.AppendFragment(") AND");
            }

            source.Where.AppendFragment(" ROWNUM");
            source.Where.AppendFragment(ComponentRegistry.ContextSettings.GetLessOrEqual());

            // The count is wrapped in parentheses when IsNullableOperand reports true for it,
            // which gives "ROWNUM <= (count) ".
            bool needParentheses = IsNullableOperand(limitExpr.GetRight());
            if (needParentheses)
                source.Where.AppendFragment("(");

            source.Where.AppendFragment(GetNameListString(limitExpr.GetRight()));

            if (needParentheses)
                source.Where.AppendFragment(") ");
            return source;
        }

        public override ISqlNode Visit(NestedSelectExpression expression)
        {
            // A skip with no upper bound, so keyExpr is null.
            return GenerateNestedSelect(expression, null);
        }

        /// <summary>
        /// Skips expression.Count rows of the input. When keyExpr is given, it also keeps only the
        /// next keyExpr rows; when it is null, no upper bound is written.
        /// </summary>
        private ISqlNode GenerateNestedSelect(NestedSelectExpression expression, DbExpression2 keyExpr)
        {
            TableAlias newSymbol;
            // The input is wrapped in its own select, and newSymbol names it. It is wrapped a
            // second time when the skip cannot be applied to that select directly.
            OracleSelectStatement result = (OracleSelectStatement)this.PushSelectStatement(expression.Input.Expression, expression.Input.VariableName, expression.Input.Expression, out newSymbol);
            if (!this.CanOmitProjection(result, expression.ExpressionKind))
            {
                result = (OracleSelectStatement)this.PushSelectStatement(result, expression.Input.VariableName, expression.Input.Expression, out newSymbol);
            }
            // On 12c and later the skip becomes the OFFSET of the Limit, and any existing fetch
            // count is preserved. Older servers instead number the rows in an inner select and
            // filter on that number in an outer one.
            if (this.GetServerInfo.IsOracle12OrLater)
            {
                OracleLimitClause sqlResult;
                if (result.Limit == null)
                {
                    // The skip count becomes the offset, with no fetch count.
                    sqlResult = new OracleLimitClause(GetNameListString(expression.Count), null);
                }
                else
                {
                    // The existing fetch count is kept, and only the offset is set from the skip
                    // count.
                    sqlResult = new OracleLimitClause(GetNameListString(expression.Count), result.Limit.Fetch);
                }
                result.Limit = sqlResult;
                // Sort keys are resolved with the input variable registered in a fresh scope. The
                // statement is pushed and the scope opened before ORDER BY is written, and both
                // are undone in reverse order afterwards.
                if (expression.SortClauses.Count > 0)
                {
                    selectStatementStack.Push(result);
                    symbolTable.BeginScope();
                    this.AddFromItem(result, expression.Input.VariableName, newSymbol);
                    this.Visit(result.OrderBy, expression.SortClauses);
                    symbolTable.EndScope();
                    selectStatementStack.Pop();
                }
                return result;
            }
            // The pre-12c path builds an inner select with a row number column and an outer select
            // that filters on it.
            selectStatementStack.Push(result);
            symbolTable.BeginScope();
            this.AddFromItem(result, expression.Input.VariableName, newSymbol);
            // The inner select's columns are collected here so the outer symbol can expose the
            // same columns.
            List<TableAlias> columnList = this.GetColumns(result);

            result.SelectClause.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
            result.SelectClause.AppendSpace();

            // Without sort clauses, ROWNUM serves as the row number. With sort clauses,
            // row_number() OVER (ORDER BY ...) numbers the rows in sort order.
            if (expression.SortClauses.Count == 0)
            {
                result.SelectClause.AppendFragment("ROWNUM");
            }
            else
            {
                result.SelectClause.AppendFragment("row_number()");
                result.SelectClause.AppendFragment(" OVER (ORDER BY ");
                Visit(result.SelectClause, expression.SortClauses, true);
                // The inner select also gets the ORDER BY only when no upper bound key is given.
                if (keyExpr == null)
                    Visit(result.OrderBy, expression.SortClauses);
                result.SelectClause.AppendFragment(")");
            }


            result.SelectClause.AppendFragment(" AS ");
            // One alias object is written both in the inner select list and in the outer WHERE, so
            // both places print the same column name.
            TableAlias rowNumAlias = new TableAlias("row_number", null);
            result.SelectClause.AppendFragment(rowNumAlias);

            // The inner scope is closed before the outer select is built, and the outer select
            // reads from the inner select in parentheses.
            symbolTable.EndScope();
            selectStatementStack.Pop();
            SqlStatement projectStatement = CreateStatement();
            projectStatement.From.AppendFragment("(");
            projectStatement.From.AppendSpace();
            projectStatement.From.AppendFragment(result);
            projectStatement.From.AppendSpace();
            projectStatement.From.AppendFragment(")");

            TableAlias projectSymbol = null;
            // When the inner select reads from a single extent, the outer symbol is an ExtentAlias
            // that copies the extent's target, annotation and the collected columns. Columns then
            // still resolve as they did on that extent. In every other case a plain TableAlias is
            // used.
            if (result.FromSymbols.Count == 1)
            {
                ExtentAlias visitFrom = result.FromSymbols[0] as ExtentAlias;
                if (visitFrom != null)
                {
                    ExtentAlias projectFrom = new ExtentAlias(expression.Input.VariableName, expression.Input.Expression, visitFrom.Target)
                    {
                        IsFromExtent = true
                    };
                    projectFrom.SetColumns(columnList);
                    projectFrom.Annotation = visitFrom.Annotation;
                    projectSymbol = projectFrom;
                }
            }
            if (projectSymbol == null)
            {
                projectSymbol = new TableAlias(expression.Input.VariableName, expression.Input.Expression);
            }

            selectStatementStack.Push(projectStatement);
            symbolTable.BeginScope();
            this.AddFromItem(projectStatement, expression.Input.VariableName, projectSymbol);

            // Row numbers start at 1, so "row_number > count" with a count of 10 keeps rows 11 and
            // onward.
            projectStatement.Where.AppendFragment(projectSymbol);
            projectStatement.Where.AppendFragment(".");
            projectStatement.Where.AppendFragment(rowNumAlias);
            projectStatement.Where.AppendFragment(ComponentRegistry.ContextSettings.GetGreater());
            projectStatement.Where.AppendFragment(GetNameListString(expression.Count));

            // With a key, an upper bound of count plus key is added. For example, a count of 10
            // and a key of 5 give "> 10 AND <= (10 + 5)", which keeps rows 11 to 15.
            if (keyExpr != null)
            {
                projectStatement.Where.AppendFragment(" AND ");
                projectStatement.Where.AppendFragment(projectSymbol);
                projectStatement.Where.AppendFragment(".");
                projectStatement.Where.AppendFragment(rowNumAlias);
                projectStatement.Where.AppendFragment(ComponentRegistry.ContextSettings.GetLessOrEqual());
                projectStatement.Where.AppendFragment("(");
                projectStatement.Where.AppendFragment(GetNameListString(expression.Count));
                projectStatement.Where.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());

                bool parenthesis = IsNullableOperand(keyExpr);
                if (parenthesis) projectStatement.Where.AppendFragment("(");
                projectStatement.Where.AppendFragment(GetNameListString(keyExpr));
                if (parenthesis) projectStatement.Where.AppendFragment(")");
                projectStatement.Where.AppendFragment(")");
            }


            // The outer select repeats the sort, because the row order coming out of a subquery is
            // not guaranteed in SQL.
            Visit(projectStatement.OrderBy, expression.SortClauses);


            // The outer scope and statement are released in the reverse order of their opening.
            symbolTable.EndScope();
            selectStatementStack.Pop();

            return projectStatement;
        }

        public override ISqlNode Visit(NestedAccess limitExpr)
        {
            // Member limits the rows of Instance (the translator walks Instance as the input).
            return Visit(new BinaryExpression(limitExpr.Instance, limitExpr.Member, false));
        }

        /// <summary>
        /// Emits a set difference using MINUS, the Oracle keyword for this operation.
        /// </summary>
        public override ISqlNode Visit(ComparisonExpression expression)
        {
            return VisitSetOperation(expression.GetLeft(), expression.GetRight(), "MINUS");
        }

        public override ISqlNode Visit(ParameterReference expression)
        {
            SqlFragmentList result = NewStringBuilder();
            // A null that is typed as an XmlType string is written as a bare NULL. Every other
            // null is passed to AppendCast as the string "NULL", so the null carries its column's
            // type.
            if (expression.GetValueType() == PrimitiveKind.String && expression.GetFlags() == (int)OracleStoreType.XmlType)
            {
                result.AppendFragment("NULL");
            }
            else
            {
                this.AppendCast(result, "NULL", expression);
            }
            return result;
        }

        public override ISqlNode Visit(CastExpression2 expression)
        {
            SqlFragmentList result = NewStringBuilder();
            // Unary string casts go straight to the string conversion; every other cast, including
            // the remaining string cases, goes through AppendCast.
            if (expression.IsUnary && expression.GetValueType() == PrimitiveKind.String)
            {
                this.CastStringExpression(result, expression.CastArgument.Accept<ISqlNode>(this), expression);
                return result;
            }
            this.AppendCast(result, expression.CastArgument.Accept<ISqlNode>(this), expression);
            return result;
        }

        /// <summary>
        /// Acts only when the upper operand is a ColumnMapping. It changes that mapping's store
        /// type in place, so the change stays on the object for any later use.
        /// </summary>
        protected override void AppendTypedParameter(SqlFragmentList result, BetweenExpression parameter)
        {
            ColumnMapping typed = parameter.GetUpper() as ColumnMapping;
            if (typed != null)
            {
                OracleStoreType kind = (OracleStoreType)typed.DatabaseSpecificType;
                // National-character and unset string types are replaced with store type VarChar
                // before the base class writes the parameter.
                if (kind == OracleStoreType.NVarChar || kind == OracleStoreType.NChar || kind == OracleStoreType.NClob || kind == OracleStoreType.Default)
                {
                    typed.DatabaseSpecificType = (int)OracleStoreType.VarChar;
                }
            }
            base.AppendTypedParameter(result, parameter);
        }

        /// <summary>
        /// On 12c, a filter may be merged into its source only when that source has no offset and
        /// no fetch count. WHERE is evaluated before OFFSET and FETCH, so merging would change
        /// which rows the limit keeps.
        /// </summary>
        protected override bool CanOmitProjection(SqlStatement source, ExpressionKind2 expressionKind)
        {
            bool isComp = base.CanOmitProjection(source, expressionKind);
            if (isComp && expressionKind == ExpressionKind2.Filter && this.GetServerInfo.IsOracle12OrLater)
            {
                OracleSelectStatement selectStatement = (OracleSelectStatement)source;
                // This assumes Limit is non-null whenever the base check succeeds for a filter
                // on 12c.
                return selectStatement.Limit.Fetch == null && selectStatement.Limit.Offset == null;
            }
            return isComp;
        }

        #endregion System.Data.Entity compatible

        /// <summary>
        /// Tells the base generator that every subquery in FROM needs an alias.
        /// </summary>
        protected override bool RequiresSubqueryAlias
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Every statement is built as an OracleSelectStatement, and the casts in this class depend
        /// on that.
        /// </summary>
        protected override SqlStatement CreateStatement()
        {
            return new OracleSelectStatement(this);
        }

        /// <summary>
        /// Chooses an Oracle conversion by the mapping's primitive kind. Most cases write their
        /// full form and return. Cases that set format fall through to the shared CAST tail at the
        /// end, where format carries the closing parenthesis.
        /// </summary>
        protected override void AppendCast(SqlFragmentList result, object value, ColumnMapping expression)
        {
            OracleStoreType kind = (OracleStoreType)expression.DatabaseSpecificType;

            string format = null;
            switch (expression.PrimitiveTypeKind)
            {
                case PrimitiveKind.Binary:
                    // This is a reference comparison, so it matches only the exact "NULL" string
                    // instance passed in by Visit(ParameterReference), not an equal string built
                    // elsewhere.
                    bool isNull = value is string && object.ReferenceEquals(value, "NULL");
                    // The Raw store type with that NULL gives CAST(NULL AS RAW(1)), and every
                    // other binary value gives TO_BLOB(value).
                    if (kind == OracleStoreType.Raw && isNull)
                    {
                        format = " AS RAW(1))";
                    }
                    else
                    {
                        result.AppendFragment("TO_BLOB(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                        return;
                    }
                    break;
                case PrimitiveKind.String:
                    CastStringExpression(result, value, expression);
                    return;
                case PrimitiveKind.DateTime:
                    result.AppendFragment("CAST(");
                    AppendLiteralValue(result, value);
                    // TIMESTAMP(9) keeps nine fractional second digits.
                    result.AppendFragment(" AS TIMESTAMP(9))");
                    return;

                case PrimitiveKind.Time:
                    result.AppendFragment("CAST(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(" AS INTERVAL DAY TO SECOND)");
                    return;

                case PrimitiveKind.DateTimeOffset:
                    result.AppendFragment("CAST(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(" AS TIMESTAMP WITH TIME ZONE)");
                    return;
                case PrimitiveKind.Boolean:
                case PrimitiveKind.Int16:
                case PrimitiveKind.Int32:
                case PrimitiveKind.Int64:
                case PrimitiveKind.Decimal:
                case PrimitiveKind.Single:
                case PrimitiveKind.Double:
                case PrimitiveKind.Byte:
                case PrimitiveKind.SByte:
                    // Oracle converts with TO_NUMBER, and TimesTen falls through to CAST(value AS
                    // NUMBER). Any other server type throws.
                    if (this.GetServerInfo.ServerType == OracleServerType.Oracle)
                    {
                        result.AppendFragment("TO_NUMBER(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                        return;
                    }
                    else if (this.GetServerInfo.ServerType == OracleServerType.TimesTen)
                    {
                        format = " AS NUMBER)";
                    }
                    else
                    {
                        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.GetServerInfo.ServerType);
                    }
                    break;
                case PrimitiveKind.Guid:
                    // RAW(16) holds the 16 bytes of a GUID.
                    format = " AS RAW(16))";
                    break;
                case PrimitiveKind.Geometry:
                case PrimitiveKind.Geography:
                    format = " AS SDO_GEOMETRY)";
                    break;
                default:
                    // Kinds not listed, for example any kind added later, throw
                    // NotSupportedException naming the kind.
                    throw new NotSupportedException(string.Format("Casting to '{0}' is not supported.", expression.PrimitiveTypeKind));
            }
            // Shared tail for cases that set format. For example, a Guid gives "CAST(" + value + "
            // AS RAW(16))".
            result.AppendFragment("CAST(");
            AppendLiteralValue(result, value);
            result.AppendFragment(format);
        }

        /// <summary>
        /// Writes a string conversion chosen by the mapping's store type. A store type of zero is
        /// rejected before the switch.
        /// </summary>
        private void CastStringExpression(SqlFragmentList result, object value, ColumnMapping expression)
        {
            OracleStoreType kind = (OracleStoreType)expression.DatabaseSpecificType;
            if ((int)kind == 0)
            {
                throw new InvalidOperationException("String cast processing failed: Non-empty OracleEntityDbType waiting, but default found.");
            }

            switch (kind)
            {
                // The four fixed and variable character types differ by server. Oracle uses
                // TO_CHAR or TO_NCHAR. TimesTen uses CAST to VARCHAR2 or NVARCHAR2, with a length
                // read from a server-info property, and any other server type throws.
                case OracleStoreType.Char:
                    if (this.GetServerInfo.ServerType == OracleServerType.Oracle)
                    {
                        result.AppendFragment("TO_CHAR(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                    }
                    else if (this.GetServerInfo.ServerType == OracleServerType.TimesTen)
                    {
                        result.AppendFragment("CAST(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(" AS ");
                        result.AppendFragment("VARCHAR2");
                        result.AppendFragment("(");
                        // Invariant culture keeps the length free of locale digit grouping.
                        result.AppendFragment(this.GetServerInfo.NumberPrecision.ToString(CultureInfo.InvariantCulture));
                        result.AppendFragment("))");
                    }
                    else
                    {
                        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.GetServerInfo.ServerType);
                    }
                    break;
                case OracleStoreType.VarChar:
                    if (this.GetServerInfo.ServerType == OracleServerType.Oracle)
                    {
                        result.AppendFragment("TO_CHAR(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                    }
                    else if (this.GetServerInfo.ServerType == OracleServerType.TimesTen)
                    {
                        result.AppendFragment("CAST(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(" AS ");
                        result.AppendFragment("VARCHAR2");
                        result.AppendFragment("(");
                        result.AppendFragment(this.GetServerInfo.MaxVarcharLength.ToString(CultureInfo.InvariantCulture));
                        result.AppendFragment("))");
                    }
                    else
                    {
                        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.GetServerInfo.ServerType);
                    }
                    break;
                case OracleStoreType.NChar:
                    if (this.GetServerInfo.ServerType == OracleServerType.Oracle)
                    {
                        result.AppendFragment("TO_NCHAR(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                    }
                    else if (this.GetServerInfo.ServerType == OracleServerType.TimesTen)
                    {
                        result.AppendFragment("CAST(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(" AS ");
                        result.AppendFragment("NVARCHAR2");
                        result.AppendFragment("(");
                        result.AppendFragment(this.GetServerInfo.NumericScale.ToString(CultureInfo.InvariantCulture));
                        result.AppendFragment("))");
                    }
                    else
                    {
                        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.GetServerInfo.ServerType);
                    }
                    break;
                case OracleStoreType.NVarChar:
                    if (this.GetServerInfo.ServerType == OracleServerType.Oracle)
                    {
                        result.AppendFragment("TO_NCHAR(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(")");
                    }
                    else if (this.GetServerInfo.ServerType == OracleServerType.TimesTen)
                    {
                        result.AppendFragment("CAST(");
                        AppendLiteralValue(result, value);
                        result.AppendFragment(" AS ");
                        result.AppendFragment("NVARCHAR2");
                        result.AppendFragment("(");
                        result.AppendFragment(this.GetServerInfo.DateScale.ToString(CultureInfo.InvariantCulture));
                        result.AppendFragment("))");
                    }
                    else
                    {
                        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.GetServerInfo.ServerType);
                    }
                    break;
                // The large object types, LongVarChar and XmlType each have a single form that
                // does not depend on the server type.
                case OracleStoreType.NClob:
                    result.AppendFragment("TO_NCLOB(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(")");
                    break;
                case OracleStoreType.Clob:
                    result.AppendFragment("TO_CLOB(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(")");
                    break;
                case OracleStoreType.LongVarChar:
                    result.AppendFragment("TO_CHAR(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(")");
                    break;
                case OracleStoreType.XmlType:
                    result.AppendFragment("XMLTYPE(");
                    AppendLiteralValue(result, value);
                    result.AppendFragment(")");
                    break;
                case OracleStoreType.Bfile:
                    // Bfile values are written as the bare literal with no conversion.
                    AppendLiteralValue(result, value);
                    break;
                default:
                    // Store types not listed throw InvalidOperationException naming the type.
                    throw new InvalidOperationException(string.Format("Unexpected OracleEntityDbType '{0}'.", kind));
            }
        }

        protected override bool IsNullableOperand(DbExpression2 expression)
        {
            // Delegates unchanged to the base generator.
            return base.IsNullableOperand(expression);
        }

        protected override LiteralFormatter GetFunctionMap()
        {
            // Supplies the shared OracleLiteralFormatter instance to the base generator.
            return OracleLiteralFormatter.Instance;
        }

        protected override IdentifierFormatter GetTypeMap()
        {
            // Supplies the shared OracleIdentifierFormatter instance to the base generator.
            return OracleIdentifierFormatter.Instance;
        }

        protected override SqlFunctionTranslator CreateClauseWriter()
        {
            // Creates a new OracleFunctionTranslator bound to this generator on each call.
            return new OracleFunctionTranslator(this);
        }

        /// <summary>
        /// Hides the base property so that callers see the Oracle version type and can use flags
        /// such as IsOracle12OrLater. The cast throws if the base info is of another type.
        /// </summary>
        internal new OracleServerVersionBase GetServerInfo
        {
            get
            {
                return (OracleServerVersionBase)base.GetServerInfo;
            }
        }

        /// <summary>
        /// Gives 30 before 12.2 and 128 from 12.2 on. Parameter names in Visit(DbParameter2) are
        /// cut at a fixed 30 characters regardless of this value.
        /// </summary>
        public override int MaxIdentifierLength
        {
            get
            {
                if (!this.GetServerInfo.IsOracle12R2OrLater)
                    return 30;
                else
                    return 128;
            }
        }
    }
}
