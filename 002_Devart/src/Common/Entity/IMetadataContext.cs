namespace Devart.Common.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Base of the SQL generators that turn a translated command (DbStatement and its
    /// DbExpression2 tree) into SQL text (OracleSqlGenerator): the server version the text is
    /// written for, the identifier quoting, and the alias and column name counters that keep the
    /// names of one statement unique.
    /// </summary>
    internal abstract class IMetadataContext : ResultExpressionVisitor<ISqlNode>
    {
        private readonly ProviderVersionBase serverInfo;
        private readonly Dictionary<string, int> aliasCounters = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
        // Names of the FROM extents in use; SqlStatement renames an extent whose name repeats.
        protected Dictionary<string, int> allExtentNames = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
        protected ScopeStack symbolTable = new ScopeStack();
        protected Stack<SqlStatement> selectStatementStack = new Stack<SqlStatement>();
        private readonly Stack<bool> isParentAJoinStack = new Stack<bool>();
        private SqlFunctionTranslator clauseWriter;
        private readonly List<string> dropParameters = new List<string>();
        private readonly List<string> removeParameters = new List<string>();

        protected IMetadataContext(ProviderVersionBase serverVersion)
        {
            ArgumentValidator.ThrowIfNull(serverVersion, "serverVersion");
            this.serverInfo = serverVersion;
        }

        internal ProviderVersionBase GetServerInfo
        {
            get { return serverInfo; }
        }

        /// <summary>
        /// Last suffix given to each table alias; TableAlias adds the next one to a repeated alias.
        /// </summary>
        internal Dictionary<string, int> AliasCounters
        {
            get { return aliasCounters; }
        }

        /// <summary>
        /// Last suffix given to each column name of a select list (SqlStatement).
        /// </summary>
        internal Dictionary<string, int> ColumnNameCounters
        {
            get { return allExtentNames; }
        }

        /// <summary>
        /// Longest identifier the server accepts; 0 or less means no limit.
        /// </summary>
        public virtual int MaxIdentifierLength
        {
            get { return 0; }
        }

        internal IdentifierFormatter Quoter
        {
            get { return GetTypeMap(); }
        }

        /// <summary>
        /// Quoted name of a table for FROM and for the DML statements: schema.table, or the table
        /// alone when no schema is set; an entity set with a defining query is that query.
        /// </summary>
        internal string GenerateTableName(TableDefinition table)
        {
            if (!string.IsNullOrEmpty(table.GetComment()))
                return "(" + table.GetComment() + ")";
            string name = Quoter.QuoteIdentifier(table.GetName());
            if (string.IsNullOrEmpty(table.GetSchema()))
                return name;
            return Quoter.QuoteIdentifier(table.GetSchema()) + "." + name;
        }

        /// <summary>
        /// Pieces of SQL text are gathered in one fragment list per clause.
        /// </summary>
        internal SqlFragmentList NewStringBuilder()
        {
            return new SqlFragmentList(this);
        }

        internal LiteralFormatter Formatter
        {
            get { return GetFunctionMap(); }
        }

        internal SqlFunctionTranslator ClauseWriter
        {
            get { return clauseWriter ?? (clauseWriter = CreateClauseWriter()); }
        }

        private SqlStatement CurrentStatement
        {
            get { return selectStatementStack.Peek(); }
        }

        private bool IsParentAJoin
        {
            get { return isParentAJoinStack.Count != 0 && isParentAJoinStack.Peek(); }
        }

        /// <summary>
        /// Oracle always needs an alias on a subquery in FROM; other servers may not.
        /// </summary>
        protected virtual bool RequiresSubqueryAlias
        {
            get { return false; }
        }

        protected abstract SqlStatement CreateStatement();

        protected abstract SqlFunctionTranslator CreateClauseWriter();

        protected abstract void AppendCast(SqlFragmentList result, object value, ColumnMapping expression);

        protected abstract IdentifierFormatter GetTypeMap();

        protected abstract LiteralFormatter GetFunctionMap();

        /// <summary>
        /// Translates the statement's expression into one select statement; the per-query naming
        /// and scope state starts empty, so one generator serves queries one after another.
        /// resultAlreadyBuilt receives the column types the projection recorded.
        /// </summary>
        protected virtual SqlStatement CreateSqlSelectStatement(DbStatement statement, out List<ColumnMapping> resultAlreadyBuilt)
        {
            selectStatementStack.Clear();
            isParentAJoinStack.Clear();
            symbolTable = new ScopeStack();
            allExtentNames.Clear();
            AliasCounters.Clear();
            SqlStatement result = ExpressionResolution(statement.Expression);
            resultAlreadyBuilt = result.Parameters;
            return result;
        }

        /// <summary>
        /// Quoted identifiers the executor renames in the text (to R1, R2...), and parameter names
        /// it removes from the command, after GenerateSql.
        /// </summary>
        internal List<string> DropParameters
        {
            get { return dropParameters; }
        }

        internal List<string> RemoveParameters
        {
            get { return removeParameters; }
        }

        /// <summary>
        /// The SQL text of the statement; columns receives the types of the result columns.
        /// </summary>
        internal string GenerateSql(DbStatement statement, out List<ColumnMapping> columns)
        {
            SqlStatement result = CreateSqlSelectStatement(statement, out columns);
            StringBuilder builder = new StringBuilder(1024);
            using (IndentedSqlWriter writer = new IndentedSqlWriter(builder))
                result.WriteSelect(writer, this);
            return builder.ToString();
        }

        #region Statement building

        protected SqlStatement ExpressionResolution(DbExpression2 expression)
        {
            return VisitInputExpression(expression, true);
        }

        /// <summary>
        /// The expression as a select statement: query nodes give their own statement; any other
        /// node becomes the FROM of a new one under the variable "c". With addDefaultColumns an
        /// empty select list is filled with the columns of the FROM items.
        /// </summary>
        protected SqlStatement VisitInputExpression(DbExpression2 expression, bool addDefaultColumns)
        {
            SqlStatement result;
            switch (expression.ExpressionKind)
            {
                case ExpressionKind2.Set:
                case ExpressionKind2.Select:
                case ExpressionKind2.Assignment:
                case ExpressionKind2.Sort:
                    result = expression.Accept<ISqlNode>(this) as SqlStatement;
                    break;
                default:
                    TableAlias fromSymbol;
                    string inputVarName = "c";
                    symbolTable.BeginScope();
                    result = PushSelectStatement(expression, inputVarName, expression, out fromSymbol);
                    AddFromItem(result, inputVarName, fromSymbol);
                    symbolTable.EndScope();
                    break;
            }
            if (addDefaultColumns && result.SelectClause.IsEmpty)
                GetColumns(result);
            return result;
        }

        /// <summary>
        /// The statement the input yields, or a new one with the input in its FROM, and the symbol
        /// that names the input there: a new one, the single FROM item, or one CompositeColumn
        /// over all items of a join.
        /// </summary>
        protected SqlStatement PushSelectStatement(DbExpression2 input, string inputVarName, DbExpression2 inputVarType, out TableAlias fromSymbol)
        {
            ISqlNode node = input.Accept<ISqlNode>(this);
            SqlStatement result = node as SqlStatement;
            if (result == null)
            {
                result = CreateStatement();
                // A function result goes into FROM as is; anything else as a derived table.
                if (input.ExpressionKind == ExpressionKind2.Function || input is TableDefinition)
                    result.From.AppendFragment(node);
                else
                {
                    result.From.AppendFragment(" (");
                    result.From.AppendFragment(node);
                    result.From.AppendFragment(")");
                }
            }
            if (result.FromSymbols.Count == 0)
            {
                TableDefinition table = input as TableDefinition;
                if (table != null)
                    fromSymbol = new ExtentAlias(inputVarName, inputVarType, table) { IsFromExtent = true };
                else
                    fromSymbol = new TableAlias(inputVarName, inputVarType);
            }
            else if (result.FromSymbols.Count == 1)
                fromSymbol = result.FromSymbols[0];
            else
            {
                CompositeColumn joinSymbol = new CompositeColumn(inputVarName, inputVarType, result.FromSymbols);
                joinSymbol.GroupedColumns = result.Columns;
                fromSymbol = joinSymbol;
                result.FromSymbols.Clear();
                result.FromSymbols.Add(fromSymbol);
            }
            return result;
        }

        /// <summary>
        /// Wraps oldStatement as a derived table in the FROM of a new statement. The caller adds
        /// fromSymbol itself.
        /// </summary>
        protected SqlStatement PushSelectStatement(SqlStatement oldStatement, string inputVarName, DbExpression2 inputVarType, out TableAlias fromSymbol)
        {
            fromSymbol = null;
            if (oldStatement.SelectClause.IsEmpty)
            {
                List<TableAlias> columns = GetColumns(oldStatement);
                CompositeColumn oldJoin = oldStatement.FromSymbols[0] as CompositeColumn;
                if (oldJoin != null)
                {
                    CompositeColumn newJoin = new CompositeColumn(inputVarName, inputVarType, oldJoin.MemberColumns);
                    newJoin.IsExpanded = true;
                    newJoin.OutputColumns = columns;
                    newJoin.GroupedColumns = oldJoin.GroupedColumns;
                    fromSymbol = newJoin;
                }
            }
            if (fromSymbol == null)
            {
                // Renamed output columns go with the symbol, so outer references use the new names.
                if (oldStatement.AliasesResolved)
                    fromSymbol = new TableAlias(inputVarName, inputVarType, oldStatement.ColumnsByName);
                else
                    fromSymbol = new TableAlias(inputVarName, inputVarType);
            }
            SqlStatement result = CreateStatement();
            result.From.AppendFragment("(");
            result.From.AppendSpace();
            result.From.AppendFragment(oldStatement);
            result.From.AppendSpace();
            result.From.AppendFragment(")");
            return result;
        }

        protected void AddFromItem(SqlStatement result, string variableName, TableAlias symbol)
        {
            AddFromItem(result, variableName, symbol, true);
        }

        /// <summary>
        /// Adds the symbol to FROM once (the single item a statement already reads from is not
        /// repeated) and, with addColumns, binds the variable name to it in the current scope.
        /// </summary>
        protected virtual void AddFromItem(SqlStatement result, string variableName, TableAlias symbol, bool addColumns)
        {
            if (result.FromSymbols.Count == 0 || symbol != result.FromSymbols[0])
            {
                result.FromSymbols.Add(symbol);
                result.From.AppendFragment(" AS ");
                result.From.AppendFragment(symbol);
                allExtentNames[symbol.Name] = 0;
            }
            if (addColumns)
                symbolTable.Add(variableName, symbol);
        }

        /// <summary>
        /// Whether a clause of the kind can join the statement without changing its meaning;
        /// false makes the caller wrap the statement in a new one.
        /// </summary>
        protected virtual bool CanOmitProjection(SqlStatement source, ExpressionKind2 expressionKind)
        {
            switch (expressionKind)
            {
                case ExpressionKind2.Skip:
                    return source.SelectClause.IsEmpty && source.GroupBy.IsEmpty && source.OrderBy.IsEmpty && !source.IsDistinct;
                case ExpressionKind2.Sort:
                    return source.SelectClause.IsEmpty && source.GroupBy.IsEmpty && source.OrderBy.IsEmpty;
                case ExpressionKind2.Project:
                    return source.SelectClause.IsEmpty && source.GroupBy.IsEmpty;
                case ExpressionKind2.Element:
                case ExpressionKind2.Limit:
                case ExpressionKind2.NestedAccess:
                    return true;
                case ExpressionKind2.Distinct:
                    return source.OrderBy.IsEmpty;
                case ExpressionKind2.Filter:
                    return source.SelectClause.IsEmpty && source.Where.IsEmpty && source.GroupBy.IsEmpty;
                case ExpressionKind2.GroupBy:
                    return source.SelectClause.IsEmpty && source.GroupBy.IsEmpty && source.OrderBy.IsEmpty;
                default:
                    throw new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", expressionKind));
            }
        }

        /// <summary>
        /// Fills the select list with the columns of every FROM item ("alias.column") and returns
        /// their symbols in order; a name already in the list gets a new alias.
        /// </summary>
        protected List<TableAlias> GetColumns(SqlStatement statement)
        {
            List<TableAlias> columnList = new List<TableAlias>();
            Dictionary<string, TableAlias> columnDictionary = new Dictionary<string, TableAlias>(StringComparer.OrdinalIgnoreCase);
            string separator = statement.SelectClause.IsEmpty ? "" : ComponentRegistry.ContextSettings.GetSeparator();
            foreach (TableAlias symbol in statement.FromSymbols)
                AddColumns(statement, symbol, columnList, columnDictionary, ref separator);
            return columnList;
        }

        private void AddColumns(SqlStatement statement, TableAlias symbol, List<TableAlias> columnList, Dictionary<string, TableAlias> columnDictionary, ref string separator)
        {
            CompositeColumn joinSymbol = symbol as CompositeColumn;
            if (joinSymbol != null)
            {
                if (!joinSymbol.IsExpanded)
                {
                    foreach (TableAlias member in joinSymbol.MemberColumns)
                        AddColumns(statement, member, columnList, columnDictionary, ref separator);
                    return;
                }
                foreach (TableAlias column in joinSymbol.OutputColumns)
                    AddColumn(statement, symbol, column.Alias, column, columnList, columnDictionary, ref separator);
                return;
            }
            ExtentAlias extent = symbol as ExtentAlias;
            if (extent != null && extent.GetColumns() != null)
            {
                foreach (TableAlias column in extent.GetColumns())
                    AddColumn(statement, symbol, column.Name, column, columnList, columnDictionary, ref separator);
                return;
            }
            foreach (string name in GetColumnNames(symbol.Source))
            {
                TableAlias inner;
                symbol.ChildColumns.TryGetValue(name, out inner);
                AddColumn(statement, symbol, name, inner, columnList, columnDictionary, ref separator);
            }
        }

        private void AddColumn(SqlStatement statement, TableAlias symbol, string name, TableAlias inner, List<TableAlias> columnList, Dictionary<string, TableAlias> columnDictionary, ref string separator)
        {
            statement.SelectClause.AppendFragment(separator);
            statement.SelectClause.AppendFragment(symbol);
            statement.SelectClause.AppendFragment(".");
            if (inner != null)
                statement.SelectClause.AppendFragment(inner);
            else
                statement.SelectClause.AppendFragment(Quoter.QuoteIdentifier(name));
            TableAlias column;
            if (columnDictionary.TryGetValue(name, out column))
            {
                // A repeated name is renamed when written, and the symbols that point at it follow.
                column = new TableAlias(name, null) { NeedsRename = true };
                statement.AliasesResolved = true;
                columnDictionary[symbol.Name + "." + name] = column;
            }
            else
            {
                column = new TableAlias(name, null);
                columnDictionary[name] = column;
            }
            statement.SelectClause.AppendFragment(" AS ");
            statement.SelectClause.AppendFragment(column);
            if (statement.ColumnsByName == null)
                statement.ColumnsByName = new Dictionary<string, TableAlias>(StringComparer.OrdinalIgnoreCase);
            if (!statement.ColumnsByName.ContainsKey(name))
                statement.ColumnsByName[name] = column;
            columnList.Add(column);
            separator = ComponentRegistry.ContextSettings.GetSeparator();
        }

        /// <summary>
        /// Column names of the rows an input yields: the table's columns, or the names a
        /// projection gives, found by walking down through the query nodes over them.
        /// </summary>
        private IEnumerable<string> GetColumnNames(DbExpression2 source)
        {
            while (source != null)
            {
                TableDefinition table = source as TableDefinition;
                if (table != null)
                {
                    foreach (PropertyReference column in table.GetColumns())
                        yield return column.PropertyName;
                    yield break;
                }
                BindingListExpression row = source as BindingListExpression;
                if (row != null)
                {
                    foreach (VariableBinding binding in row.Bindings)
                        yield return binding.VariableName;
                    yield break;
                }
                if (source is AssignmentExpression)
                    source = ((AssignmentExpression)source).Value;
                else if (source is SetClause)
                    source = ((SetClause)source).GetProperty().Expression;
                else if (source is SortExpression)
                    source = ((SortExpression)source).Input.Expression;
                else if (source is NestedSelectExpression)
                    source = ((NestedSelectExpression)source).Input.Expression;
                else if (source is BinaryExpression)
                    source = ((BinaryExpression)source).GetLeft();
                else
                    throw new InvalidOperationException(string.Format("Column addition failed for expression '{0}'.", source.ExpressionKind));
            }
        }

        /// <summary>
        /// Writes the sort keys ("key ASC|DESC", comma separated). startNew leaves out the leading
        /// separator even when the list already holds text.
        /// </summary>
        protected void Visit(SqlFragmentList builder, List<SortClause> sortKeys)
        {
            Visit(builder, sortKeys, false);
        }

        protected void Visit(SqlFragmentList builder, List<SortClause> sortKeys, bool startNew)
        {
            string separator = (!builder.IsEmpty && !startNew) ? ComponentRegistry.ContextSettings.GetSeparator() : "";
            foreach (SortClause sortClause in sortKeys)
            {
                builder.AppendFragment(separator);
                builder.AppendFragment(sortClause.Expression.Accept<ISqlNode>(this));
                if (!string.IsNullOrEmpty(sortClause.Collation))
                {
                    builder.AppendFragment(" COLLATE ");
                    builder.AppendFragment(sortClause.Collation);
                }
                builder.AppendFragment(sortClause.Ascending ? " ASC" : " DESC");
                separator = ComponentRegistry.ContextSettings.GetSeparator();
            }
        }

        /// <summary>
        /// A row count (limit, skip): a constant is written as its plain number.
        /// </summary>
        protected ISqlNode GetNameListString(DbExpression2 expression)
        {
            ConstantExpression constant = expression as ConstantExpression;
            if (constant != null)
            {
                SqlFragmentList result = NewStringBuilder();
                result.AppendFragment(Convert.ToString(constant.Value, CultureInfo.InvariantCulture));
                return result;
            }
            return expression.Accept<ISqlNode>(this);
        }

        protected void AppendLiteralValue(SqlFragmentList result, object value)
        {
            result.AppendFragment(value);
        }

        /// <summary>
        /// Whether an operand is written in parentheses: anything but a constant, parameter or
        /// column reference.
        /// </summary>
        protected virtual bool IsNullableOperand(DbExpression2 expression)
        {
            return !expression.IsAnyKind(ExpressionKind2.Constant, ExpressionKind2.ParameterReference, ExpressionKind2.DbParameter, ExpressionKind2.Property, ExpressionKind2.PropertyReference);
        }

        /// <summary>
        /// "left op right", each operand parenthesized where IsNullableOperand says so.
        /// </summary>
        protected virtual SqlFragmentList GenerateFunction(string alias, DbExpression2 left, DbExpression2 right)
        {
            SqlFragmentList result = NewStringBuilder();
            AppendOperand(result, left);
            result.AppendFragment(alias);
            AppendOperand(result, right);
            return result;
        }

        private void AppendOperand(SqlFragmentList result, DbExpression2 operand)
        {
            bool wrap = IsNullableOperand(operand);
            if (wrap)
                result.AppendFragment("(");
            result.AppendFragment(operand.Accept<ISqlNode>(this));
            if (wrap)
                result.AppendFragment(")");
        }

        /// <summary>
        /// Set operation of two queries; when the left one renamed its columns, the whole is
        /// wrapped as a derived table so outer references use the new names.
        /// </summary>
        protected ISqlNode VisitSetOperation(DbExpression2 left, DbExpression2 right, string separator)
        {
            SqlStatement leftStatement = ExpressionResolution(left);
            SqlStatement rightStatement = ExpressionResolution(right);
            SqlFragmentList setStatement = NewStringBuilder();
            setStatement.AppendFragment(leftStatement);
            setStatement.AppendSpace();
            setStatement.AppendFragment(separator);
            setStatement.AppendSpace();
            setStatement.AppendFragment(rightStatement);
            if (!leftStatement.AliasesResolved)
                return setStatement;
            SqlStatement result = CreateStatement();
            result.From.AppendFragment("(");
            result.From.AppendSpace();
            result.From.AppendFragment(setStatement);
            result.From.AppendSpace();
            result.From.AppendFragment(")");
            TableAlias fromSymbol = new TableAlias("X", left, leftStatement.ColumnsByName);
            AddFromItem(result, null, fromSymbol, false);
            return result;
        }

        /// <summary>
        /// A join of the inputs; only the outermost join creates and pushes a statement, nested
        /// joins add to it, so a chain of joins becomes one FROM clause.
        /// </summary>
        protected ISqlNode VisitJoinExpression(IList<VariableBinding> inputs, ExpressionKind2 joinKind, string joinString, DbExpression2 joinCondition)
        {
            SqlStatement result;
            if (!IsParentAJoin)
            {
                result = CreateStatement();
                result.Columns = new List<TableAlias>();
                selectStatementStack.Push(result);
            }
            else
                result = CurrentStatement;
            symbolTable.BeginScope();
            string separator = "";
            bool isLeftMostInput = true;
            foreach (VariableBinding input in inputs)
            {
                if (separator.Length != 0)
                    result.From.AppendSpace();
                result.From.AppendFragment(separator);
                int fromSymbolStart = result.FromSymbols.Count;
                // Only the left-most input of an inner, left or full join continues the chain; a
                // table input is written as a plain FROM item of this join.
                isParentAJoinStack.Push(input.Expression is TableDefinition || IsJoinKind(input.Expression) && (isLeftMostInput || joinKind == ExpressionKind2.CrossJoin));
                ISqlNode fromExtent = input.Expression.Accept<ISqlNode>(this);
                isParentAJoinStack.Pop();
                ProcessJoinInputResult(fromExtent, result, input, fromSymbolStart);
                separator = joinString;
                isLeftMostInput = false;
            }
            if (joinCondition != null)
            {
                result.From.AppendFragment(" ON ");
                isParentAJoinStack.Push(false);
                result.From.AppendFragment(joinCondition.Accept<ISqlNode>(this));
                isParentAJoinStack.Pop();
            }
            symbolTable.EndScope();
            if (!IsParentAJoin)
                selectStatementStack.Pop();
            return result;
        }

        private static bool IsJoinKind(DbExpression2 expression)
        {
            // CrossJoin stands as GroupByClause, the other joins as PairExpression.
            return expression is GroupByClause || expression is PairExpression;
        }

        private void ProcessJoinInputResult(ISqlNode fromExtent, SqlStatement result, VariableBinding input, int fromSymbolStart)
        {
            TableAlias fromSymbol = null;
            if (result != fromExtent)
            {
                SqlStatement statement = fromExtent as SqlStatement;
                if (statement != null)
                {
                    if (statement.SelectClause.IsEmpty)
                    {
                        List<TableAlias> columns = GetColumns(statement);
                        CompositeColumn oldJoin = statement.FromSymbols[0] as CompositeColumn;
                        if (oldJoin != null)
                        {
                            CompositeColumn newJoin = new CompositeColumn(input.VariableName, input.Expression, oldJoin.MemberColumns);
                            newJoin.IsExpanded = true;
                            newJoin.OutputColumns = columns;
                            newJoin.GroupedColumns = oldJoin.GroupedColumns;
                            fromSymbol = newJoin;
                        }
                        else if (statement.AliasesResolved)
                            fromSymbol = new TableAlias(input.VariableName, input.Expression, statement.ColumnsByName);
                    }
                    result.From.AppendFragment(" (");
                    result.From.AppendFragment(statement);
                    result.From.AppendFragment(" )");
                }
                // A table or a function result joins as is; anything else (a set operation) as a
                // derived table.
                else if (input.Expression.ExpressionKind == ExpressionKind2.Function || input.Expression is TableDefinition)
                {
                    if (fromSymbolStart > 0)
                        result.From.AppendFragment(" ");
                    result.From.AppendFragment(fromExtent);
                }
                else
                {
                    result.From.AppendFragment(" (");
                    result.From.AppendFragment(fromExtent);
                    result.From.AppendFragment(")");
                }
                if (fromSymbol == null)
                {
                    TableDefinition table = input.Expression as TableDefinition;
                    fromSymbol = table != null ? new ExtentAlias(input.VariableName, input.Expression, table) { IsFromExtent = true } : new TableAlias(input.VariableName, input.Expression);
                }
                AddFromItem(result, input.VariableName, fromSymbol, false);
                result.Columns.Add(fromSymbol);
            }
            else
            {
                // A nested join wrote its items into result itself; they are gathered under one
                // symbol for the input variable.
                List<TableAlias> members = result.FromSymbols.GetRange(fromSymbolStart, result.FromSymbols.Count - fromSymbolStart);
                CompositeColumn joinSymbol = new CompositeColumn(input.VariableName, input.Expression, members);
                result.FromSymbols.RemoveRange(fromSymbolStart, members.Count);
                result.FromSymbols.Add(joinSymbol);
                fromSymbol = joinSymbol;
            }
            symbolTable.Add(input.VariableName, fromSymbol);
        }

        private SqlStatement VisitFilter(VariableBinding input, DbExpression2 predicate, bool negatePredicate)
        {
            TableAlias fromSymbol;
            SqlStatement result = PushSelectStatement(input.Expression, input.VariableName, input.Expression, out fromSymbol);
            if (!CanOmitProjection(result, ExpressionKind2.Filter))
                result = PushSelectStatement(result, input.VariableName, input.Expression, out fromSymbol);
            selectStatementStack.Push(result);
            symbolTable.BeginScope();
            AddFromItem(result, input.VariableName, fromSymbol);
            if (negatePredicate)
                result.Where.AppendFragment("NOT (");
            result.Where.AppendFragment(predicate.Accept<ISqlNode>(this));
            if (negatePredicate)
                result.Where.AppendFragment(")");
            symbolTable.EndScope();
            selectStatementStack.Pop();
            return result;
        }

        /// <summary>
        /// The select list of a projection: "expression AS name" per binding.
        /// </summary>
        private SqlFragmentList VisitNewInstance(BindingListExpression expression, List<ColumnMapping> columnTypes)
        {
            SqlFragmentList result = NewStringBuilder();
            string separator = "";
            foreach (VariableBinding binding in expression.Bindings)
            {
                result.AppendFragment(separator);
                result.AppendFragment(binding.Expression.Accept<ISqlNode>(this));
                result.AppendFragment(" AS ");
                result.AppendFragment(Quoter.QuoteIdentifier(binding.VariableName));
                ColumnMapping typed = binding.Expression as ColumnMapping;
                if (columnTypes != null && typed != null)
                    columnTypes.Add(typed);
                separator = ComponentRegistry.ContextSettings.GetSeparator();
            }
            return result;
        }

        #endregion

        #region Visit

        /// <summary>
        /// Scan: the table, as the FROM of a new statement, or its bare name inside a join, where
        /// the join adds the alias.
        /// </summary>
        public override ISqlNode Visit(TableDefinition expression)
        {
            if (IsParentAJoin)
            {
                SqlFragmentList result = NewStringBuilder();
                result.AppendFragment(GenerateTableName(expression));
                return result;
            }
            SqlStatement statement = CreateStatement();
            statement.From.AppendFragment(GenerateTableName(expression));
            return statement;
        }

        /// <summary>
        /// Filter (WHERE).
        /// </summary>
        public override ISqlNode Visit(SetClause expression)
        {
            return VisitFilter(expression.GetProperty(), expression.GetValue(), false);
        }

        /// <summary>
        /// Project (the select list).
        /// </summary>
        public override ISqlNode Visit(AssignmentExpression expression)
        {
            TableAlias fromSymbol;
            VariableBinding input = expression.Target;
            SqlStatement result = PushSelectStatement(input.Expression, input.VariableName, input.Expression, out fromSymbol);
            if (!CanOmitProjection(result, ExpressionKind2.Project))
                result = PushSelectStatement(result, input.VariableName, input.Expression, out fromSymbol);
            // SimplifyDistinctProjection marks a projection that took over a DISTINCT as deferred.
            if (expression.IsDeferred)
                result.IsDistinct = true;
            selectStatementStack.Push(result);
            symbolTable.BeginScope();
            AddFromItem(result, input.VariableName, fromSymbol);
            BindingListExpression newInstance = expression.Value as BindingListExpression;
            if (newInstance != null)
                result.SelectClause.AppendFragment(VisitNewInstance(newInstance, result.Parameters));
            else
                result.SelectClause.AppendFragment(expression.Value.Accept<ISqlNode>(this));
            symbolTable.EndScope();
            selectStatementStack.Pop();
            return result;
        }

        /// <summary>
        /// NewInstance outside a projection (where a row is written as the select list) is a
        /// collection.
        /// </summary>
        public override ISqlNode Visit(BindingListExpression expression)
        {
            return GenerateCollection(expression);
        }

        /// <summary>
        /// Sort (ORDER BY).
        /// </summary>
        public override ISqlNode Visit(SortExpression expression)
        {
            TableAlias fromSymbol;
            VariableBinding input = expression.Input;
            SqlStatement result = PushSelectStatement(input.Expression, input.VariableName, input.Expression, out fromSymbol);
            if (!CanOmitProjection(result, ExpressionKind2.Sort))
                result = PushSelectStatement(result, input.VariableName, input.Expression, out fromSymbol);
            selectStatementStack.Push(result);
            symbolTable.BeginScope();
            AddFromItem(result, input.VariableName, fromSymbol);
            Visit(result.OrderBy, expression.SortClauses);
            symbolTable.EndScope();
            selectStatementStack.Pop();
            return result;
        }

        /// <summary>
        /// A variable stands for its symbol; one not bound in the current statement's FROM belongs
        /// to an enclosing query and is recorded as an outer reference.
        /// </summary>
        public override ISqlNode Visit(VariableReference expression)
        {
            TableAlias symbol = symbolTable.Lookup(expression.Name);
            if (symbol == null)
                throw new InvalidOperationException(string.Format("Variable '{0}' is not defined.", expression.Name));
            if (selectStatementStack.Count != 0 && !CurrentStatement.FromSymbols.Contains(symbol))
                CurrentStatement.ColumnFlags[symbol] = true;
            return symbol;
        }

        /// <summary>
        /// Property: "alias.column"; a member of a join symbol picks that member, and a column
        /// renamed inside a derived table is written with its new name.
        /// </summary>
        public override ISqlNode Visit(PropertyReference expression)
        {
            ISqlNode instance = expression.Instance.Accept<ISqlNode>(this);
            CompositeColumn joinSymbol = instance as CompositeColumn;
            if (joinSymbol != null)
            {
                TableAlias member;
                if (joinSymbol.MemberIndex.TryGetValue(expression.PropertyName, out member))
                    return member;
            }
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(instance);
            result.AppendFragment(".");
            TableAlias symbol = instance as TableAlias;
            TableAlias column;
            if (symbol != null && symbol.ChildColumns.TryGetValue(expression.PropertyName, out column))
                result.AppendFragment(column);
            else
                result.AppendFragment(Quoter.QuoteIdentifier(expression.PropertyName));
            return result;
        }

        public override ISqlNode Visit(ConstantExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(Formatter.FormatParameter(expression));
            return result;
        }

        /// <summary>
        /// Comparison (=, <>, <, <=, >, >=).
        /// </summary>
        public override ISqlNode Visit(ComparisonExpression2 expression)
        {
            switch (expression.ExpressionKind)
            {
                case ExpressionKind2.Equals:
                    return GenerateFunction(" = ", expression.GetLeft(), expression.GetRight());
                case ExpressionKind2.NotEquals:
                    return GenerateFunction(" <> ", expression.GetLeft(), expression.GetRight());
                case ExpressionKind2.LessThan:
                    return GenerateFunction(" < ", expression.GetLeft(), expression.GetRight());
                case ExpressionKind2.LessThanOrEquals:
                    return GenerateFunction(" <= ", expression.GetLeft(), expression.GetRight());
                case ExpressionKind2.GreaterThan:
                    return GenerateFunction(" > ", expression.GetLeft(), expression.GetRight());
                case ExpressionKind2.GreaterThanOrEquals:
                    return GenerateFunction(" >= ", expression.GetLeft(), expression.GetRight());
                default:
                    throw new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", expression.ExpressionKind));
            }
        }

        /// <summary>
        /// And.
        /// </summary>
        public override ISqlNode Visit(EqualityExpression expression)
        {
            return GenerateFunction(" AND ", expression.GetLeft(), expression.GetRight());
        }

        /// <summary>
        /// Or.
        /// </summary>
        public override ISqlNode Visit(LogicalExpression expression)
        {
            return GenerateFunction(" OR ", expression.GetLeft(), expression.GetRight());
        }

        /// <summary>
        /// Not; NOT over IS NULL is written IS NOT NULL.
        /// </summary>
        public override ISqlNode Visit(NotExpression2 expression)
        {
            NotExpression3 isNull = expression.GetOperand() as NotExpression3;
            if (isNull != null)
                return VisitIsNull(isNull, true);
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment("NOT (");
            result.AppendFragment(expression.GetOperand().Accept<ISqlNode>(this));
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// IsNull.
        /// </summary>
        public override ISqlNode Visit(NotExpression3 expression)
        {
            return VisitIsNull(expression, false);
        }

        private SqlFragmentList VisitIsNull(NotExpression3 expression, bool negate)
        {
            SqlFragmentList result = NewStringBuilder();
            AppendOperand(result, expression.GetOperand());
            result.AppendFragment(negate ? " IS NOT NULL" : " IS NULL");
            return result;
        }

        /// <summary>
        /// Arithmetic (+, -, *, /, unary minus); Oracle writes modulo itself.
        /// </summary>
        public override ISqlNode Visit(InListExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case ExpressionKind2.Plus:
                    return GenerateFunction(" + ", expression.Items()[0], expression.Items()[1]);
                case ExpressionKind2.Minus:
                    return GenerateFunction(" - ", expression.Items()[0], expression.Items()[1]);
                case ExpressionKind2.Multiply:
                    return GenerateFunction(" * ", expression.Items()[0], expression.Items()[1]);
                case ExpressionKind2.Divide:
                    return GenerateFunction(" / ", expression.Items()[0], expression.Items()[1]);
                case ExpressionKind2.Modulo:
                    return GenerateFunction(" % ", expression.Items()[0], expression.Items()[1]);
                case ExpressionKind2.UnaryMinus:
                    SqlFragmentList result = NewStringBuilder();
                    // The space and parentheses keep "- -x" from becoming a "--" comment.
                    result.AppendFragment(" -(");
                    result.AppendFragment(expression.Items()[0].Accept<ISqlNode>(this));
                    result.AppendFragment(")");
                    return result;
                default:
                    throw new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", expression.ExpressionKind));
            }
        }

        /// <summary>
        /// UnionAll.
        /// </summary>
        public override ISqlNode Visit(QualifiedExpression expression)
        {
            return VisitSetOperation(expression.GetLeft(), expression.GetRight(), "UNION ALL");
        }

        /// <summary>
        /// Intersect.
        /// </summary>
        public override ISqlNode Visit(ArithmeticExpression expression)
        {
            return VisitSetOperation(expression.GetLeft(), expression.GetRight(), "INTERSECT");
        }

        /// <summary>
        /// CrossJoin.
        /// </summary>
        public override ISqlNode Visit(GroupByClause expression)
        {
            return VisitJoinExpression(expression.GetItems(), ExpressionKind2.CrossJoin, "CROSS JOIN", null);
        }

        /// <summary>
        /// Inner, left outer and full outer join.
        /// </summary>
        public override ISqlNode Visit(PairExpression expression)
        {
            string joinString;
            switch (expression.ExpressionKind)
            {
                case ExpressionKind2.FullOuterJoin:
                    joinString = "FULL OUTER JOIN";
                    break;
                case ExpressionKind2.InnerJoin:
                    joinString = "INNER JOIN";
                    break;
                case ExpressionKind2.LeftOuterJoin:
                    joinString = "LEFT OUTER JOIN";
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", expression.ExpressionKind));
            }
            List<VariableBinding> inputs = new List<VariableBinding> { expression.GetFirst(), expression.GetSecond() };
            return VisitJoinExpression(inputs, expression.ExpressionKind, joinString, expression.GetExpression());
        }

        /// <summary>
        /// Function calls go to the server's function translator.
        /// </summary>
        public override ISqlNode Visit(FunctionDefinition2 expression)
        {
            return ClauseWriter.TranslateFunction(expression);
        }

        /// <summary>
        /// Nodes with no overload of their own; none of them has SQL here.
        /// </summary>
        public override ISqlNode Visit(DbExpression2 expression)
        {
            throw new NotSupportedException(string.Format("The expression kind '{0}' is not supported.", expression.ExpressionKind));
        }

        public override ISqlNode Visit(DerefExpression expression)
        {
            throw new NotSupportedException(string.Format("The expression kind '{0}' is not supported.", expression.ExpressionKind));
        }

        public override ISqlNode Visit(EntityRefExpression expression)
        {
            throw new NotSupportedException(string.Format("The expression kind '{0}' is not supported.", expression.ExpressionKind));
        }

        /// <summary>
        /// A grouped input stands in SQL only through the aggregates over it.
        /// </summary>
        public override ISqlNode Visit(GroupByExpression expression)
        {
            throw new NotSupportedException(string.Format("The expression kind '{0}' is not supported.", expression.ExpressionKind));
        }

        public override ISqlNode Visit(CaseExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment("CASE");
            for (int i = 0; i < expression.GetWhens().Count; i++)
            {
                result.AppendFragment(" WHEN (");
                result.AppendFragment(expression.GetWhens()[i].Accept<ISqlNode>(this));
                result.AppendFragment(") THEN ");
                result.AppendFragment(expression.GetThens()[i].Accept<ISqlNode>(this));
            }
            if (expression.GetElse() != null)
            {
                result.AppendFragment(" ELSE ");
                result.AppendFragment(expression.GetElse().Accept<ISqlNode>(this));
            }
            result.AppendFragment(" END");
            return result;
        }

        /// <summary>
        /// Like: "value [NOT] LIKE pattern [ESCAPE escape]".
        /// </summary>
        public override ISqlNode Visit(BetweenExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(expression.GetValue().Accept<ISqlNode>(this));
            result.AppendFragment(expression.IsNegated() ? " NOT LIKE " : " LIKE ");
            result.AppendFragment(expression.GetLower().Accept<ISqlNode>(this));
            if (expression.GetUpper() != null && !expression.GetUpper().IsKind(ExpressionKind2.Null))
            {
                result.AppendFragment(" ESCAPE ");
                AppendTypedParameter(result, expression);
            }
            return result;
        }

        /// <summary>
        /// The escape character of a LIKE.
        /// </summary>
        protected virtual void AppendTypedParameter(SqlFragmentList result, BetweenExpression parameter)
        {
            result.AppendFragment(parameter.GetUpper().Accept<ISqlNode>(this));
        }

        public override ISqlNode Visit(DistinctExpression expression)
        {
            SqlStatement result = VisitInputExpression(expression.GetOperand(), false);
            if (!CanOmitProjection(result, ExpressionKind2.Distinct))
            {
                TableAlias fromSymbol;
                result = PushSelectStatement(result, "distinct", expression.GetOperand(), out fromSymbol);
                AddFromItem(result, "distinct", fromSymbol, false);
            }
            result.IsDistinct = true;
            if (result.SelectClause.IsEmpty)
                GetColumns(result);
            return result;
        }

        /// <summary>
        /// Element: the single row of a query, as a scalar subquery.
        /// </summary>
        public override ISqlNode Visit(ElementExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment("(");
            result.AppendFragment(ExpressionResolution(expression.GetOperand()));
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// IsEmpty: NOT EXISTS (query).
        /// </summary>
        public override ISqlNode Visit(IsEmptyExpression expression)
        {
            return VisitIsEmpty(expression, false);
        }

        private SqlFragmentList VisitIsEmpty(IsEmptyExpression expression, bool negate)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(negate ? "EXISTS (" : "NOT EXISTS (");
            result.AppendFragment(ExpressionResolution(expression.GetOperand()));
            result.AppendSpace();
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// Quantifier: Any is EXISTS over the rows that pass the predicate, All is NOT EXISTS
        /// over the rows that fail it.
        /// </summary>
        public override ISqlNode Visit(JoinExpression expression)
        {
            bool negatePredicate = expression.ExpressionKind == ExpressionKind2.All;
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(negatePredicate ? "NOT EXISTS (" : "EXISTS (");
            SqlStatement filter = VisitFilter(expression.GetTable(), expression.GetCondition(), negatePredicate);
            if (filter.SelectClause.IsEmpty)
                GetColumns(filter);
            result.AppendFragment(filter);
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// Negate.
        /// </summary>
        public override ISqlNode Visit(UnaryExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(" -(");
            result.AppendFragment(expression.GetOperand().Accept<ISqlNode>(this));
            result.AppendFragment(")");
            return result;
        }

        public override ISqlNode Visit(NotExpression expression)
        {
            IsEmptyExpression isEmpty = expression.GetOperand() as IsEmptyExpression;
            if (isEmpty != null)
                return VisitIsEmpty(isEmpty, true);
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment("NOT (");
            result.AppendFragment(expression.GetOperand().Accept<ISqlNode>(this));
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// Convert keeps the operand's SQL; the value converts on reading.
        /// </summary>
        public override ISqlNode Visit(CastExpression expression)
        {
            return expression.GetOperand().Accept<ISqlNode>(this);
        }

        public override ISqlNode Visit(ReturnExpression expression)
        {
            return expression.GetOperand().Accept<ISqlNode>(this);
        }

        public override ISqlNode Visit(OperandExpression expression)
        {
            return expression.Operand.Accept<ISqlNode>(this);
        }

        public override ISqlNode Visit(ParameterNameExpression expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(":" + expression.ParameterName);
            return result;
        }

        /// <summary>
        /// "item IN (value, ...)".
        /// </summary>
        public override ISqlNode Visit(ConstantGroup expression)
        {
            SqlFragmentList result = NewStringBuilder();
            result.AppendFragment(expression.Item.Accept<ISqlNode>(this));
            result.AppendFragment(" IN (");
            string separator = "";
            foreach (DbExpression2 value in expression.GetValues())
            {
                result.AppendFragment(separator);
                result.AppendFragment(value.Accept<ISqlNode>(this));
                separator = ComponentRegistry.ContextSettings.GetSeparator();
            }
            result.AppendFragment(")");
            return result;
        }

        /// <summary>
        /// GroupBy: the keys go to GROUP BY and, with the aggregates, to the select list under
        /// their names; the group variable names the same input as the input variable.
        /// </summary>
        public override ISqlNode Visit(SelectExpression expression)
        {
            JoinDefinition binding = expression.GetJoin();
            DbExpression2 input = binding.GetCondition();
            string varName = binding.GetRightAlias();
            TableAlias fromSymbol;
            SqlStatement result = PushSelectStatement(input, varName, input, out fromSymbol);
            if (!CanOmitProjection(result, ExpressionKind2.GroupBy))
                result = PushSelectStatement(result, varName, input, out fromSymbol);
            selectStatementStack.Push(result);
            symbolTable.BeginScope();
            AddFromItem(result, varName, fromSymbol);
            symbolTable.Add(binding.GetLeftAlias(), fromSymbol);
            string separator = "";
            foreach (VariableBinding key in expression.GetProjections())
            {
                ISqlNode keySql = key.Expression.Accept<ISqlNode>(this);
                result.GroupBy.AppendFragment(separator);
                result.GroupBy.AppendFragment(keySql);
                result.SelectClause.AppendFragment(separator);
                result.SelectClause.AppendFragment(keySql);
                result.SelectClause.AppendFragment(" AS ");
                result.SelectClause.AppendFragment(Quoter.QuoteIdentifier(key.VariableName));
                separator = ComponentRegistry.ContextSettings.GetSeparator();
            }
            foreach (NamedExpressionList aggregate in expression.GetSources())
            {
                result.SelectClause.AppendFragment(separator);
                FunctionAggregate function = aggregate as FunctionAggregate;
                if (function != null)
                    result.SelectClause.AppendFragment(ClauseWriter.TranslateAggregate(function));
                else
                    result.SelectClause.AppendFragment(aggregate.GetExpressions()[0].Accept<ISqlNode>(this));
                result.SelectClause.AppendFragment(" AS ");
                result.SelectClause.AppendFragment(Quoter.QuoteIdentifier(aggregate.GetAlias()));
                separator = ComponentRegistry.ContextSettings.GetSeparator();
            }
            symbolTable.EndScope();
            selectStatementStack.Pop();
            return result;
        }

        /// <summary>
        /// A collection of values: the query of a single Element, else one "SELECT value" row per
        /// item joined by UNION ALL.
        /// </summary>
        protected virtual ISqlNode GenerateCollection(BindingListExpression constantExpr)
        {
            if (constantExpr.Bindings.Count == 1 && constantExpr.Bindings[0].Expression.ExpressionKind == ExpressionKind2.Element)
                return ExpressionResolution(((ElementExpression)constantExpr.Bindings[0].Expression).GetOperand());
            if (constantExpr.Bindings.Count == 0)
                throw new NotSupportedException("Unexpected empty collection.");
            SqlFragmentList query = NewStringBuilder();
            string separator = "";
            foreach (VariableBinding item in constantExpr.Bindings)
            {
                query.AppendFragment(separator);
                query.AppendFragment("SELECT ");
                query.AppendFragment(item.Expression.Accept<ISqlNode>(this));
                query.AppendFragment(" AS X");
                separator = " UNION ALL ";
            }
            return query;
        }

        #endregion
    }
}

namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Symbol of a FROM item that reads a table (Target): a scan, or a derived table over one
    /// whose columns (SetColumns) carry the names the inner select gave them.
    /// </summary>
    internal class ExtentAlias : TableAlias
    {
        private List<TableAlias> columns;

        public ExtentAlias(string name, DbExpression2 source, TableDefinition target)
            : base(name, source)
        {
            Target = target;
        }

        internal TableDefinition Target { get; private set; }

        internal bool IsFromExtent { get; set; }

        /// <summary>
        /// Carried over to the symbol of a derived table made over this one.
        /// </summary>
        internal object Annotation { get; set; }

        internal List<TableAlias> GetColumns()
        {
            return columns;
        }

        internal void SetColumns(List<TableAlias> value)
        {
            columns = value;
            foreach (TableAlias column in value)
                ChildColumns[column.Name] = column;
        }
    }
}
