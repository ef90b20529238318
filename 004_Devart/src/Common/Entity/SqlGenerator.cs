/*
 * Translates a query expression tree into SQL text. It walks the tree as a visitor, building
 * SqlSelect objects whose From, Where, GroupBy, Having, OrderBy and Select builders fill up as the
 * nodes are visited. GenerateSql calls BuildSelect, which resets the per-query stacks and name
 * dictionaries, and then WriteSql renders the finished fragment tree. While visiting, the Symbols
 * scope table maps variable names to FROM aliases, SelectStack holds the select being filled, and
 * JoinScopes says whether a node is being visited as a join input. When a select has no explicit
 * column list, the column-collection helpers expand it from its FROM extents. Subclasses supply
 * the select type, value and cast formatting, identifier and literal formatters, and function
 * translation.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Entity
{
	internal abstract class SqlGenerator : ExpressionVisitor<SqlFragment>
	{
		#region Fields & Props

		#region Query Building

		/// <summary>
		/// Case-insensitive map that AddColumn resets to zero for each column name it emits;
		/// BuildSelect recreates it for every query, and GetNameCounts exposes it.
		/// </summary>
		protected Dictionary<string, int> NameCounts;

		/// <summary>
		/// Case-insensitive map of FROM alias names, filled by RegisterSymbol and recreated per
		/// query by BuildSelect; GetSymbolNames exposes it.
		/// </summary>
		protected Dictionary<string, int> SymbolNames;

		/// <summary>
		/// One entry per nested visit. The entry is true when the node is being visited directly as
		/// a join input, so scans return a bare table name and nested joins write into
		/// CurrentSelect instead of starting their own select. IsParentAJoin reads the top entry.
		/// </summary>
		protected Stack<bool> JoinScopes;
		#endregion

		/// <summary>
		/// Set when a variable reference is visited and cleared when a property access consumes it.
		/// A second variable reference while this is still set throws, and so does a query that
		/// ends with it set (checked in BuildSelect).
		/// </summary>
		private bool isVariableInUse;

		/// <summary>
		/// Innermost select being filled. Visit(VariableReferenceExpression) peeks it to decide
		/// whether a symbol is local or an outer, correlated reference.
		/// </summary>
		protected Stack<SqlSelect> SelectStack;

		protected EdmFunctionTranslator FunctionConverter;

		/// <summary>
		/// Scoped name-to-symbol table. Every EnterScope in the visitor is paired with an ExitScope
		/// before the method returns.
		/// </summary>
		protected SymbolTable Symbols = new SymbolTable();

		/// <summary>
		/// Column aliases longer than MaxIdentifierLength, collected by VisitNewInstance.
		/// BuildSelect does not reset this list, so it accumulates across queries on the same
		/// instance.
		/// </summary>
		private List<string> reservedNames = new List<string>();
		private List<string> columnNames = new List<string>();

		#region Service objects
		/// <summary>
		/// Set once by Initialize and read back through GetStorage, GetProviderManifest and
		/// GetTypeHelper.
		/// </summary>
		private ProviderManifestBase storage;
		private LiteralFormatter providerManifest;
		private IdentifierFormatter typeHelper;
		#endregion
		#endregion

		/// <summary>
		/// Factory for every new select the generator needs: wrapped subqueries, join roots, scans
		/// and set-operation wrappers.
		/// </summary>
		protected abstract SqlSelect CreateSelect();

		/// <summary>
		/// Used for casts and NULL literals. It writes the already-translated value, or the text
		/// "NULL", in the form the provider needs for the given target type.
		/// </summary>
		protected abstract void AppendValue(SqlBuilder builder, object value, TypedExpression type);

		/// <summary>
		/// The Create* factories are called from the base constructor through Initialize. Overrides
		/// therefore run before the derived class's constructor body and cannot rely on fields it
		/// sets.
		/// </summary>
		protected abstract LiteralFormatter CreateManifest();

		protected abstract IdentifierFormatter CreateTypeHelper();

		protected abstract EdmFunctionTranslator CreateFunctionConverter();

		protected SqlGenerator(ProviderManifestBase storage)
		{
			Initialize(storage);
		}

		#region Public methods

		/// <summary>
		/// Entry point. The returned column types are rebuilt as new PrimitiveTypeSpec objects
		/// carrying only the primitive kind and database type, and null entries stay null. Only the
		/// top-level select's ColumnTypes are reported.
		/// </summary>
		public string GenerateSql(QueryCommandTree commandTree, out List<TypedExpression> columnTypes)
		{
			SqlFragment fragment = BuildSelect(commandTree, out columnTypes);
			if (columnTypes != null)
			{
				columnTypes = columnTypes
					.Select<TypedExpression, TypedExpression>(type => type != null ? new PrimitiveTypeSpec(type.PrimitiveTypeKind, type.DatabaseSpecificType) : null)
					.ToList();
			}
			return WriteSql(fragment);
		}

		/// <summary>
		/// Doubles embedded single quotes and wraps the result in quotes, so O'Neil becomes
		/// 'O''Neil'. A null value throws a NullReferenceException from Replace.
		/// </summary>
		public static string QuoteString(string value)
		{
			return "'" + value.Replace("'", "''") + "'";
		}

		public List<string> GetReservedNames()
		{
			return reservedNames;
		}

		public List<string> GetColumnNames()
		{
			return columnNames;
		}

		/// <summary>
		/// A value of -1 or any other non-positive value means no limit; VisitNewInstance checks
		/// alias lengths only when this is greater than zero.
		/// </summary>
		public virtual int MaxIdentifierLength
		{
			get { return -1; }
		}

		public IdentifierFormatter GetTypeHelper()
		{
			return typeHelper;
		}
		#endregion

		#region Column collection

		/// <summary>
		/// Emits one "extent.column AS alias" item into select's column list and records its type.
		/// It also detects name clashes across the whole expansion, case-insensitively through
		/// columnDictionary, and marks both clashing symbols NeedsRenaming. The separator is passed
		/// by reference so consecutive calls continue the same comma-separated list.
		/// </summary>
		private void AddColumn(SqlSelect select, SymbolRef symbol, List<SymbolRef> columnList, Dictionary<string, SymbolRef> columnDictionary, ref string separator, string columnName, TypedExpression columnType)
		{
			NameCounts[columnName] = 0;

			SymbolRef columnSymbol;
			// Reuses the extent's existing column symbol if there is one, so every reference to
			// the same column shares one SymbolRef and a later rename reaches all of them.
			if (!symbol.Columns.TryGetValue(columnName, out columnSymbol))
			{
				columnSymbol = new SymbolRef(columnName, (ExpressionNode)null);
				symbol.Columns.Add(columnName, columnSymbol);
			}

			select.Select.AppendFragment(separator);
			if (ProviderSettings.SqlFormatting.ColumnsOnNewLines)
				select.Select.AppendSeparator();

			SqlBuilder columnBuilder = new SqlBuilder(null);
			columnBuilder.AppendFragment(symbol);
			columnBuilder.AppendFragment(".");
			// When the extent's own output columns were renamed, the column is referenced by its
			// symbol and recorded in the select's OutputColumns so outer queries can resolve it.
			// Otherwise the raw name is quoted.
			if (symbol.OutputColumnsRenamed)
			{
				columnBuilder.AppendFragment(columnSymbol);
				select.OutputColumns[columnSymbol.Name] = columnSymbol;
			}
			else
			{
				columnBuilder.AppendFragment(GetTypeHelper().QuoteIdentifier(columnName));
			}

			select.ColumnTypes.Add(columnType);

			// The first occurrence of a name is stored. A later one, for example "Id" from a
			// second joined extent, flags both the stored and the new symbol for renaming.
			if (columnDictionary.ContainsKey(columnName))
			{
				columnDictionary[columnName].NeedsRenaming = true;
				columnSymbol.NeedsRenaming = true;
			}
			else
			{
				columnDictionary[columnName] = symbol.Columns[columnName];
			}

			AliasedExpressionWriter column = new AliasedExpressionWriter();
			column.SetExpression(columnBuilder);
			column.SetAlias(columnSymbol);
			select.Select.AppendFragment(column);

			columnList.Add(columnSymbol);

			// From the first column on, the separator is "," when columns go on new lines, because
			// AppendSeparator supplies the line break; otherwise it is the configured list
			// separator.
			if (ProviderSettings.SqlFormatting.ColumnsOnNewLines)
			{
				separator = ",";
				return;
			}
			separator = ProviderSettings.SqlFormatting.ListSeparator;
		}

		/// <summary>
		/// Expands the columns contributed by one FROM symbol, dispatching on its shape: a flat
		/// join recurses into its extents, and a nested join reuses its precomputed ColumnList. A
		/// plain extent finds its columns by looking through its expression down to a Scan,
		/// NewInstance or GroupBy node.
		/// </summary>
		private void AddColumns(SqlSelect select, SymbolRef symbol, List<SymbolRef> columnList, Dictionary<string, SymbolRef> columnDictionary, ref string separator)
		{
			JoinSymbol joinSymbol = symbol as JoinSymbol;
			if (joinSymbol != null)
			{
				// A flat join recurses into each extent but skips extents with no expression or a
				// TypedValueExpression.
				if (!joinSymbol.IsNestedJoin)
				{
					foreach (SymbolRef extent in joinSymbol.ExtentList)
					{
						if (extent.Expression != null && !(extent.Expression is TypedValueExpression))
							AddColumns(select, extent, columnList, columnDictionary, ref separator);
					}
				}
				else
				{
					// A nested join's columns were collected when it was wrapped, so they are
					// written as join.column without a new alias. Duplicate names are still
					// flagged for renaming.
					foreach (SymbolRef column in joinSymbol.ColumnList)
					{
						select.Select.AppendFragment(separator);
						select.Select.AppendFragment(symbol);
						select.Select.AppendFragment(".");
						select.Select.AppendFragment(column);
						select.ColumnTypes.Add(ExpressionCaster.Convert(column.Expression));

						if (columnDictionary.ContainsKey(column.Name))
						{
							columnDictionary[column.Name].NeedsRenaming = true;
							column.NeedsRenaming = true;
						}
						else
						{
							columnDictionary[column.Name] = column;
						}

						columnList.Add(column);
						separator = ProviderSettings.SqlFormatting.ListSeparator;
					}
				}
				return;
			}

			// Renaming mode spreads upward: the first renamed source switches the select into
			// renamed mode and creates its OutputColumns map.
			if (symbol.OutputColumnsRenamed && !select.OutputColumnsRenamed)
			{
				select.OutputColumnsRenamed = true;
				select.OutputColumns = new Dictionary<string, SymbolRef>();
			}

			// An extent with no expression, or with a scalar value expression, is exposed as a
			// single column named "X". This matches the " AS X" alias written by
			// TranslateCollection.
			if (symbol.Expression == null)
			{
				AddColumn(select, symbol, columnList, columnDictionary, ref separator, "X", ExpressionCaster.Convert(symbol.Expression));
				return;
			}

			ExpressionNode current = symbol.Expression;
			if (symbol.Expression is TypedValueExpression)
			{
				DbFunctionExpression function = symbol.Expression as DbFunctionExpression;
				if (function != null && ((FunctionExpression)function).ResultType != null && ((FunctionExpression)function).ResultType.GetArguments().Count > 0)
				{
					current = ((FunctionExpression)function).ResultType;
				}
				else
				{
					AddColumn(select, symbol, columnList, columnDictionary, ref separator, "X", ExpressionCaster.Convert(symbol.Expression));
					return;
				}
			}

			// Descends through wrapper nodes to the node that defines the row shape. For example,
			// Filter over Project over Scan goes Filter, then Project, then its NewInstance
			// projection. If the switch does not handle a kind, current stays unchanged and the
			// ReferenceEquals check ends the loop; the exception at the end then reports it.
			ExpressionNode previous = null;
			while (!current.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Scan, DbExpressionKind.NewInstance, DbExpressionKind.GroupBy }) && !ReferenceEquals(current, previous))
			{
				previous = current;
				switch (current.ExpressionKind)
				{
					case DbExpressionKind.Skip:
						current = ((SkipExpression)current).Source().Expression;
						break;
					case DbExpressionKind.SkipTake:
						current = ((SkipTakeExpression)current).Source().Source().Expression;
						break;
					case DbExpressionKind.Limit:
						current = ((LimitExpression)current).Argument();
						break;
					case DbExpressionKind.Filter:
						current = ((FilterExpression)current).GetBinding().Expression;
						break;
					case DbExpressionKind.Sort:
						current = ((SortExpression)current).Source().Expression;
						break;
					case DbExpressionKind.Project:
						current = ((ProjectExpression)current).GetProjection();
						break;
					// For UNION ALL the column names come from the left input when it is a
					// projection, and from the right input otherwise.
					case DbExpressionKind.UnionAll:
						UnionAllExpression unionAll = (UnionAllExpression)current;
						if (unionAll.GetLeft().ExpressionKind == DbExpressionKind.Project)
							current = unionAll.GetLeft();
						else
							current = unionAll.GetRight();
						break;
					case DbExpressionKind.Distinct:
						current = ((DistinctExpression)current).GetOperand();
						break;
				}
			}

			DbExpressionKind kind = current.ExpressionKind;
			switch (kind)
			{
				case DbExpressionKind.NewInstance:
					foreach (VariableReference argument in ((NewInstanceExpression)current).GetArguments())
						AddColumn(select, symbol, columnList, columnDictionary, ref separator, argument.VariableName, ExpressionCaster.Convert(argument.Expression));
					return;
				// A GroupBy exposes its keys first and then its aggregates, in the same order
				// Visit(GroupByExpression) writes them. Only TypedExpressionContainer aggregates
				// are accepted here.
				case DbExpressionKind.GroupBy:
					{
						GroupByExpression groupBy = (GroupByExpression)current;
						foreach (VariableReference key in groupBy.Keys())
							AddColumn(select, symbol, columnList, columnDictionary, ref separator, key.VariableName, ExpressionCaster.Convert(key.Expression));
						foreach (ExpressionCollectionBase aggregate in groupBy.Aggregates())
						{
							TypedExpressionContainer functionAggregate = aggregate as TypedExpressionContainer;
							if (functionAggregate == null)
								throw new InvalidOperationException(string.Format("Unexpected DbAggregate type (symbol type '{0}' and current expression '{1}').", symbol.Expression, current));
							AddColumn(select, symbol, columnList, columnDictionary, ref separator, aggregate.GetLabel(), ExpressionCaster.Convert(functionAggregate.GetGeometryKind()));
						}
						return;
					}
			}

			if (kind == DbExpressionKind.Scan)
			{
				ScanExpression scan = (ScanExpression)current;
				// A scan with no columns cannot produce a select list, so it is rejected.
				if (scan.GetColumns().Count() == 0)
					throw new InvalidOperationException("There are not Columns in DbScanExpression.");
				foreach (PropertyExpression column in scan.GetColumns())
					AddColumn(select, symbol, columnList, columnDictionary, ref separator, column.PropertyName, (TypedExpression)column);
				return;
			}

			throw new InvalidOperationException(string.Format("Column addition failed for symbol type '{0}' and current expression '{1}'.", symbol.Expression, current));
		}

		/// <summary>
		/// Fills a select's own empty column list from its FROM extents, making the column list
		/// explicit before the select is nested or rendered.
		/// </summary>
		protected List<SymbolRef> GetSymbols(SqlSelect select)
		{
			return CollectSymbols(select, select);
		}

		/// <summary>
		/// Appends to target the columns of every FROM extent of source. Name clashes are detected
		/// with a culture-aware, case-insensitive comparer. When the target list already has
		/// content, the first new column is preceded by a separator.
		/// </summary>
		protected List<SymbolRef> CollectSymbols(SqlSelect source, SqlSelect target)
		{
			List<SymbolRef> columnList = new List<SymbolRef>();
			Dictionary<string, SymbolRef> columnDictionary = new Dictionary<string, SymbolRef>(StringComparer.CurrentCultureIgnoreCase);
			string separator = "";
			if (!target.Select.IsEmpty)
				separator = ProviderSettings.SqlFormatting.ListSeparator;
			foreach (SymbolRef symbol in source.FromExtents)
				AddColumns(target, symbol, columnList, columnDictionary, ref separator);
			return columnList;
		}
		#endregion

		#region Query Building

		protected void AddSymbol(SqlSelect select, string name, SymbolRef symbol)
		{
			RegisterSymbol(select, name, symbol, true);
		}

		/// <summary>
		/// Adds the symbol as a FROM extent and writes " AS alias" after the text already in From.
		/// This is skipped when the symbol is already FromExtents[0], as when AddProjection reused
		/// or collapsed the existing extent, so the alias is never written twice. addToSymbolTable
		/// is false for wrappers whose alias is never referenced by name.
		/// </summary>
		protected virtual void RegisterSymbol(SqlSelect select, string name, SymbolRef symbol, bool addToSymbolTable)
		{
			if (select.FromExtents.Count == 0 || !ReferenceEquals(symbol, select.FromExtents[0]))
			{
				select.FromExtents.Add(symbol);
				if (!symbol.OmitsAlias)
				{
					select.From.AppendFragment(" AS ");
					select.From.AppendFragment(symbol);
				}
				SymbolNames[symbol.Name] = 0;
			}
			if (addToSymbolTable)
				Symbols.Add(name, symbol);
		}

		protected void AppendSortKeys(SqlBuilder builder, IList<SortClause> sortKeys)
		{
			AppendSortKeys(builder, sortKeys, false);
		}

		/// <summary>
		/// With startNew, any existing content in the builder is ignored and no leading separator
		/// is written. NULLS FIRST or NULLS LAST is appended to each key only when that query
		/// option is set.
		/// </summary>
		protected void AppendSortKeys(SqlBuilder builder, IList<SortClause> sortKeys, bool startNew)
		{
			string separator = string.Empty;
			if (!builder.IsEmpty && !startNew)
				separator = ProviderSettings.SqlFormatting.ListSeparator;

			foreach (SortClause sortClause in sortKeys)
			{
				builder.AppendFragment(separator);
				builder.AppendFragment(sortClause.Expression.Accept<SqlFragment>(this));
				if (!string.IsNullOrEmpty(sortClause.Collation))
					AppendCollation(builder, sortClause.Collation);
				builder.AppendFragment(sortClause.Ascending ? " ASC" : " DESC");
				if (ProviderSettings.QueryOptions.NullsFirst.HasValue)
					builder.AppendFragment(ProviderSettings.QueryOptions.NullsFirst.Value ? " NULLS FIRST" : " NULLS LAST");
				separator = ProviderSettings.SqlFormatting.ListSeparator;
			}
		}

		protected virtual void AppendCollation(SqlBuilder builder, string collation)
		{
			builder.AppendFragment(" COLLATE ");
			builder.AppendFragment(collation);
		}

		/// <summary>
		/// Turns oldSelect into a derived table inside a new select's FROM, written as "( inner )".
		/// fromSymbol describes the derived table, but the caller must still register it to append
		/// the " AS alias" text.
		/// </summary>
		protected SqlSelect WrapSubquery(SqlSelect oldSelect, string inputVarName, ExpressionNode inputVarType, out SymbolRef fromSymbol)
		{
			fromSymbol = null;
			// An inner select with no column list is expanded first, so the derived table has
			// explicit columns. If it was a join, a nested JoinSymbol keeps those columns and the
			// original extents so outer property accesses can still find them.
			if (oldSelect.Select.IsEmpty)
			{
				List<SymbolRef> columns = GetSymbols(oldSelect);
				JoinSymbol oldJoinSymbol = oldSelect.FromExtents[0] as JoinSymbol;
				if (oldJoinSymbol != null)
				{
					JoinSymbol newJoinSymbol = new JoinSymbol(inputVarName, inputVarType, oldJoinSymbol.ExtentList);
					newJoinSymbol.IsNestedJoin = true;
					newJoinSymbol.ColumnList = columns;
					newJoinSymbol.FlattenedExtentList = oldJoinSymbol.FlattenedExtentList;
					fromSymbol = newJoinSymbol;
				}
			}

			if (fromSymbol == null)
			{
				// When the inner select renamed its outputs, the new alias carries that column map
				// so outer references use the renamed names.
				if (oldSelect.OutputColumnsRenamed)
					fromSymbol = new SymbolRef(inputVarName, inputVarType, oldSelect.OutputColumns);
				else
					fromSymbol = new SymbolRef(inputVarName, inputVarType);
			}

			SqlSelect selectStatement = CreateSelect();
			selectStatement.From.AppendFragment("( ");
			selectStatement.From.AppendFragment(oldSelect);
			selectStatement.From.AppendSeparator();
			selectStatement.From.AppendFragment(") ");
			return selectStatement;
		}

		/// <summary>
		/// Each call resets the select and join stacks and both name dictionaries, case-insensitive
		/// by ordinal. The top-level result is marked IsTopMost before it is returned.
		/// </summary>
		protected virtual SqlSelect BuildSelect(QueryCommandTree commandTree, out List<TypedExpression> columnTypes)
		{
			SelectStack = new Stack<SqlSelect>();
			JoinScopes = new Stack<bool>();
			SymbolNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			NameCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

			SqlSelect select = ToSelect(commandTree.GetExpression());
			columnTypes = select.ColumnTypes;
			select.IsTopMost = true;
			// A variable reference still unconsumed by a property access at the end of translation
			// is not supported.
			if (isVariableInUse)
				throw new NotSupportedException();
			return select;
		}

		/// <summary>
		/// A non-empty alias name is used verbatim inside parentheses. Otherwise the name is
		/// schema.table with each part quoted. The schema is dropped when the IgnoreSchemaName
		/// workaround is on, or when IgnoreDboSchemaName is on and the schema equals
		/// MigrationDefaults.DefaultSchema.
		/// </summary>
		internal string GetTableName(ScanExpression scan)
		{
			if (!string.IsNullOrEmpty(scan.GetAliasName()))
				return "(" + scan.GetAliasName() + ")";

			StringBuilder name = new StringBuilder(64);
			if (!string.IsNullOrEmpty(scan.GetSchemaName()) && !ProviderSettings.Workarounds().IgnoreSchemaName())
			{
				if (!ProviderSettings.Workarounds().IgnoreDboSchemaName() || !(scan.GetSchemaName() == MigrationDefaults.DefaultSchema))
				{
					name.Append(GetTypeHelper().QuoteIdentifier(scan.GetSchemaName()));
					name.Append('.');
				}
			}
			name.Append(GetTypeHelper().QuoteIdentifier(scan.GetTableName()));
			return name.ToString();
		}

		/// <summary>
		/// Constants are written with their raw ToString rather than through the literal formatter
		/// used by Visit(ConstantExpression). For example, the integer 5 becomes "5", and a string
		/// appears without quotes.
		/// </summary>
		protected SqlFragment ToFragment(ExpressionNode expression)
		{
			if (expression.ExpressionKind == DbExpressionKind.Constant)
			{
				SqlBuilder builder = CreateBuilder();
				builder.AppendFragment(((ConstantExpression)expression).Value.ToString());
				return builder;
			}
			return expression.Accept<SqlFragment>(this);
		}

		private bool IsApplyExpression(ExpressionNode expression)
		{
			return DbExpressionKind.CrossApply == expression.ExpressionKind || DbExpressionKind.OuterApply == expression.ExpressionKind;
		}

		/// <summary>
		/// Decides whether a new clause of the given kind can be added to an existing select
		/// without wrapping it in a subquery. For example, a Filter over a select that already has
		/// a WHERE returns false, so the caller wraps it. Element and Limit always fit, and any
		/// other kind throws.
		/// </summary>
		protected virtual bool CanFlattenInto(SqlSelect select, DbExpressionKind kind)
		{
			switch (kind)
			{
				case DbExpressionKind.Skip:
					if (!select.Select.IsEmpty || !select.GroupBy.IsEmpty || !select.OrderBy.IsEmpty)
						return false;
					return !select.IsDistinct;
				case DbExpressionKind.Sort:
					if (!select.Select.IsEmpty || !select.GroupBy.IsEmpty)
						return false;
					return select.OrderBy.IsEmpty;
				case DbExpressionKind.Project:
					return select.Select.IsEmpty && select.GroupBy.IsEmpty;
				case DbExpressionKind.Element:
				case DbExpressionKind.Limit:
					return true;
				case DbExpressionKind.Distinct:
					return select.OrderBy.IsEmpty;
				case DbExpressionKind.Filter:
					return select.Select.IsEmpty && select.Where.IsEmpty && select.GroupBy.IsEmpty;
				case DbExpressionKind.GroupBy:
					return select.Select.IsEmpty && select.GroupBy.IsEmpty && select.OrderBy.IsEmpty;
				default:
					throw ErrorFactory.Unexpected(kind);
			}
		}

		private bool IsJoinExpression(ExpressionNode expression)
		{
			return DbExpressionKind.CrossJoin == expression.ExpressionKind ||
				DbExpressionKind.FullOuterJoin == expression.ExpressionKind ||
				DbExpressionKind.InnerJoin == expression.ExpressionKind ||
				DbExpressionKind.LeftOuterJoin == expression.ExpressionKind;
		}

		/// <summary>
		/// Attaches one join input to result. If the input produced its own fragment, that fragment
		/// is written into FROM and aliased. If the input was a join visited in join context, it
		/// wrote straight into result, and the extents it added since fromSymbolStart are collapsed
		/// into one JoinSymbol.
		/// </summary>
		private void ProcessJoinInput(SqlFragment fromExtentFragment, SqlSelect result, VariableReference input, int fromSymbolStart)
		{
			SymbolRef fromSymbol = null;

			if (!ReferenceEquals(result, fromExtentFragment))
			{
				SqlSelect sqlSelect = fromExtentFragment as SqlSelect;
				if (sqlSelect != null)
				{
					// A subquery input with no column list gets its columns expanded. Inputs that
					// are themselves joins or applies become nested join symbols over all of their
					// extents.
					if (sqlSelect.Select.IsEmpty)
					{
						List<SymbolRef> columns = GetSymbols(sqlSelect);
						if (IsJoinExpression(input.Expression) || IsApplyExpression(input.Expression))
						{
							List<SymbolRef> extents = sqlSelect.FromExtents;
							JoinSymbol newJoinSymbol = new JoinSymbol(input.VariableName, input.Expression, extents);
							newJoinSymbol.IsNestedJoin = true;
							newJoinSymbol.ColumnList = columns;
							fromSymbol = newJoinSymbol;
						}
						else
						{
							JoinSymbol oldJoinSymbol = sqlSelect.FromExtents[0] as JoinSymbol;
							if (oldJoinSymbol != null)
							{
								JoinSymbol newJoinSymbol = new JoinSymbol(input.VariableName, input.Expression, oldJoinSymbol.ExtentList);
								newJoinSymbol.IsNestedJoin = true;
								newJoinSymbol.ColumnList = columns;
								newJoinSymbol.FlattenedExtentList = oldJoinSymbol.FlattenedExtentList;
								fromSymbol = newJoinSymbol;
							}
							else if (sqlSelect.FromExtents[0].OutputColumnsRenamed)
							{
								fromSymbol = new SymbolRef(input.VariableName, input.Expression, sqlSelect.FromExtents[0].Columns);
							}
						}
					}
					else if (sqlSelect.OutputColumnsRenamed)
					{
						fromSymbol = new SymbolRef(input.VariableName, input.Expression, sqlSelect.OutputColumns);
					}

					result.From.AppendFragment(" (");
					result.From.AppendFragment(sqlSelect);
					result.From.AppendFragment(" )");
				}
				else if (input.Expression is ScanExpression)
				{
					result.From.AppendFragment(fromExtentFragment);
				}
				else
				{
					AddFromFragment(result, fromExtentFragment, input.Expression.ExpressionKind);
				}

				// Any input not given a special symbol above is aliased by its variable name.
				if (fromSymbol == null)
					fromSymbol = new SymbolRef(input.VariableName, input.Expression);

				AddSymbol(result, input.VariableName, fromSymbol);
				result.AllJoinExtents.Add(fromSymbol);
				return;
			}

			// For example, with result extents [a] and a nested join that added [b, c],
			// fromSymbolStart is 1. Then b and c are removed and one JoinSymbol over [b, c] is
			// appended, giving [a, J]. The nested join text was written inline, so only the symbol
			// table entry is added and no " AS" text.
			List<SymbolRef> extentList = new List<SymbolRef>();
			for (int i = fromSymbolStart; i < result.FromExtents.Count; i++)
				extentList.Add(result.FromExtents[i]);
			result.FromExtents.RemoveRange(fromSymbolStart, result.FromExtents.Count - fromSymbolStart);
			fromSymbol = new JoinSymbol(input.VariableName, input.Expression, extentList);
			result.FromExtents.Add(fromSymbol);
			Symbols.Add(input.VariableName, fromSymbol);
		}
		#endregion

		#region Visitor

		public override SqlFragment Visit(AndExpression expression)
		{
			return BuildInfix(" AND ", expression.GetLeft(), expression.GetRight());
		}

		/// <summary>
		/// Both apply forms use the cross-join path with their own keyword and no ON condition.
		/// </summary>
		public override SqlFragment Visit(BinaryExpression2 expression)
		{
			List<VariableReference> inputs = new List<VariableReference> { expression.Left(), expression.Right() };
			switch (expression.ExpressionKind)
			{
				case DbExpressionKind.CrossApply:
					return JoinExpressions(inputs, DbExpressionKind.CrossJoin, "CROSS APPLY", null);
				case DbExpressionKind.OuterApply:
					return JoinExpressions(inputs, DbExpressionKind.CrossJoin, "OUTER APPLY", null);
			}
			throw new InvalidOperationException();
		}

		public override SqlFragment Visit(ArithmeticExpression expression)
		{
			switch (expression.ExpressionKind)
			{
				case DbExpressionKind.Plus:
					return BuildInfix(" + ", expression.Arguments[0], expression.Arguments[1]);
				case DbExpressionKind.UnaryMinus:
					SqlBuilder builder = CreateBuilder();
					builder.AppendFragment(" -(");
					builder.AppendFragment(expression.Arguments[0].Accept<SqlFragment>(this));
					builder.AppendFragment(")");
					return builder;
				case DbExpressionKind.Minus:
					return BuildInfix(" - ", expression.Arguments[0], expression.Arguments[1]);
				case DbExpressionKind.Modulo:
					return BuildInfix(" % ", expression.Arguments[0], expression.Arguments[1]);
				case DbExpressionKind.Multiply:
					return BuildInfix(" * ", expression.Arguments[0], expression.Arguments[1]);
				case DbExpressionKind.Divide:
					return BuildInfix(" / ", expression.Arguments[0], expression.Arguments[1]);
				default:
					throw ErrorFactory.Unexpected(expression.ExpressionKind);
			}
		}

		/// <summary>
		/// ELSE is left out when it is absent or a NullExpression, because a CASE with no matching
		/// branch yields NULL anyway.
		/// </summary>
		public override SqlFragment Visit(CaseExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment("CASE");
			for (int i = 0; i < expression.WhenExpressions().Count; i++)
			{
				builder.AppendFragment(" WHEN ");
				builder.AppendFragment(expression.WhenExpressions()[i].Accept<SqlFragment>(this));
				builder.AppendFragment(" THEN ");
				builder.AppendFragment(expression.ThenExpressions()[i].Accept<SqlFragment>(this));
			}
			if (expression.ElseExpression() != null && !(expression.ElseExpression() is NullExpression))
			{
				builder.AppendFragment(" ELSE ");
				builder.AppendFragment(expression.ElseExpression().Accept<SqlFragment>(this));
			}
			builder.AppendFragment(" END");
			return builder;
		}

		/// <summary>
		/// The operand is translated first and then handed to the provider's AppendValue with the
		/// cast node as the target type.
		/// </summary>
		public override SqlFragment Visit(CastExpression2 expression)
		{
			SqlBuilder builder = CreateBuilder();
			AppendValue(builder, expression.GetOperand().Accept<SqlFragment>(this), (TypedExpression)expression);
			return builder;
		}

		public override SqlFragment Visit(EqualityExpression expression)
		{
			switch (expression.ExpressionKind)
			{
				case DbExpressionKind.LessThan:
					return BuildInfix(" < ", expression.GetLeft(), expression.GetRight());
				case DbExpressionKind.LessThanOrEquals:
					return BuildInfix(" <= ", expression.GetLeft(), expression.GetRight());
				case DbExpressionKind.NotEquals:
					return BuildInfix(" <> ", expression.GetLeft(), expression.GetRight());
				case DbExpressionKind.GreaterThan:
					return BuildInfix(" > ", expression.GetLeft(), expression.GetRight());
				case DbExpressionKind.GreaterThanOrEquals:
					return BuildInfix(" >= ", expression.GetLeft(), expression.GetRight());
				case DbExpressionKind.Equals:
					return BuildInfix(" = ", expression.GetLeft(), expression.GetRight());
				default:
					throw ErrorFactory.Unexpected(expression.ExpressionKind);
			}
		}

		public override SqlFragment Visit(ConstantExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(GetProviderManifest().FormatValue(expression));
			return builder;
		}

		public override SqlFragment Visit(CrossJoinExpression expression)
		{
			return JoinExpressions(expression.JoinInputs(), expression.ExpressionKind, "CROSS JOIN", null);
		}

		/// <summary>
		/// DISTINCT stays on the same select unless that select already has an ORDER BY; in that
		/// case the select is wrapped in a subquery aliased "distinct".
		/// </summary>
		public override SqlFragment Visit(DistinctExpression expression)
		{
			SqlSelect result = ToSelect(expression.GetOperand());
			if (!CanFlattenInto(result, expression.ExpressionKind))
			{
				SymbolRef fromSymbol;
				result = WrapSubquery(result, "distinct", expression.GetOperand(), out fromSymbol);
				RegisterSymbol(result, "distinct", fromSymbol, false);
			}
			result.IsDistinct = true;
			return result;
		}

		/// <summary>
		/// Renders the operand as a parenthesized scalar subquery.
		/// </summary>
		public override SqlFragment Visit(ElementExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment("(");
			builder.AppendFragment(ToSelect(expression.GetOperand()));
			builder.AppendFragment(")");
			return builder;
		}

		public override SqlFragment Visit(ExceptExpression expression)
		{
			return BuildOperation(expression.GetLeft(), expression.GetRight(), "EXCEPT");
		}

		public override SqlFragment Visit(FilterExpression expression)
		{
			return VisitFilter(expression.GetBinding(), expression.GetPredicate(), false);
		}

		public override SqlFragment Visit(FunctionExpression expression)
		{
			return FunctionConverter.TranslateExpression(expression);
		}

		/// <summary>
		/// Every key is written both into GROUP BY and into the column list under its quoted name,
		/// followed by each aggregate under its label. A select that already has a column list,
		/// GROUP BY or ORDER BY is wrapped first.
		/// </summary>
		public override SqlFragment Visit(GroupByExpression expression)
		{
			SymbolRef fromSymbol;
			SqlSelect result = AddProjection(expression.Input().GetCondition(), expression.Input().GetRightEndName(), expression.Input().GetCondition(), out fromSymbol);
			if (!CanFlattenInto(result, expression.ExpressionKind))
				result = WrapSubquery(result, expression.Input().GetRightEndName(), expression.Input().GetCondition(), out fromSymbol);

			SelectStack.Push(result);
			Symbols.EnterScope();

			AddSymbol(result, expression.Input().GetRightEndName(), fromSymbol);
			// The group variable is bound to the same FROM symbol as the input variable, so
			// aggregate arguments that refer to it resolve to the same alias.
			Symbols.Add(expression.Input().GetLeftEndName(), fromSymbol);

			string separator = "";
			foreach (VariableReference key in expression.Keys())
			{
				result.GroupBy.AppendFragment(separator);
				result.Select.AppendFragment(separator);
				SqlFragment keySql = key.Expression.Accept<SqlFragment>(this);
				result.GroupBy.AppendFragment(keySql);
				result.Select.AppendFragment(keySql);
				result.Select.AppendFragment(" AS ");
				result.Select.AppendFragment(GetTypeHelper().QuoteIdentifier(key.VariableName));
				separator = ProviderSettings.SqlFormatting.ListSeparator;
			}

			foreach (ExpressionCollectionBase aggregate in expression.Aggregates())
			{
				result.Select.AppendFragment(separator);
				result.Select.AppendFragment(TranslateAggregate(aggregate));
				result.Select.AppendFragment(" AS ");
				result.Select.AppendFragment(GetTypeHelper().QuoteIdentifier(aggregate.GetLabel()));
				separator = ProviderSettings.SqlFormatting.ListSeparator;
			}

			if (expression.Having() != null)
			{
				SqlFragment having = expression.Having().Accept<SqlFragment>(this);
				result.Having.AppendFragment(having);
			}

			Symbols.ExitScope();
			SelectStack.Pop();
			return result;
		}

		public override SqlFragment Visit(IntersectExpression expression)
		{
			return BuildOperation(expression.GetLeft(), expression.GetRight(), "INTERSECT");
		}

		public override SqlFragment Visit(IsEmptyExpression expression)
		{
			return VisitIsEmpty(expression, false);
		}

		public override SqlFragment Visit(IsNullExpression expression)
		{
			return VisitIsNull(expression, false);
		}

		/// <summary>
		/// CROSS JOIN discards the join condition. A kind not listed here gets a null join keyword
		/// and no condition.
		/// </summary>
		public override SqlFragment Visit(BoundedExpression expression)
		{
			string joinString;
			ExpressionNode joinCondition = expression.Input();
			DbExpressionKind kind = expression.ExpressionKind;
			if (kind == DbExpressionKind.FullOuterJoin)
			{
				joinString = "FULL OUTER JOIN";
			}
			else if (kind == DbExpressionKind.InnerJoin)
			{
				joinString = "INNER JOIN";
			}
			else if (kind == DbExpressionKind.LeftOuterJoin)
			{
				joinString = "LEFT OUTER JOIN";
			}
			else if (kind == DbExpressionKind.CrossJoin)
			{
				joinString = "CROSS JOIN";
				joinCondition = null;
			}
			else
			{
				joinString = null;
				joinCondition = null;
			}

			List<VariableReference> inputs = new List<VariableReference>(2) { expression.Lower(), expression.Upper() };
			return JoinExpressions(inputs, expression.ExpressionKind, joinString, joinCondition);
		}

		public override SqlFragment Visit(NewInstanceExpression expression)
		{
			return TranslateCollection(expression);
		}

		/// <summary>
		/// Simplifies negations: NOT NOT x becomes x, NOT IsEmpty becomes EXISTS, and NOT IsNull
		/// becomes IS NOT NULL. NOT (a = b) becomes a &lt;&gt; b. All other operands are wrapped as
		/// NOT ( ... ).
		/// </summary>
		public override SqlFragment Visit(NotExpression expression)
		{
			NotExpression notExpression = expression.GetOperand() as NotExpression;
			if (notExpression != null)
				return notExpression.GetOperand().Accept<SqlFragment>(this);

			IsEmptyExpression isEmptyExpression = expression.GetOperand() as IsEmptyExpression;
			if (isEmptyExpression != null)
				return VisitIsEmpty(isEmptyExpression, true);

			IsNullExpression isNullExpression = expression.GetOperand() as IsNullExpression;
			if (isNullExpression != null)
				return VisitIsNull(isNullExpression, true);

			EqualityExpression comparison = expression.GetOperand() as EqualityExpression;
			if (comparison != null && comparison.ExpressionKind == DbExpressionKind.Equals)
			{
				ExpressionNode nullableParameter;
				FindNullComparand(comparison.GetLeft(), comparison.GetRight(), out nullableParameter);
				// When a nullable parameter is found, NOT (t.Name = :p) becomes "t.Name <> :p OR
				// (:p IS NULL)", so a null parameter still matches.
				SqlBuilder notEquals = BuildInfix(" <> ", comparison.GetLeft(), comparison.GetRight());
				if (nullableParameter != null)
				{
					notEquals.AppendFragment(" OR (");
					notEquals.AppendFragment(nullableParameter.Accept<SqlFragment>(this));
					notEquals.AppendFragment(" IS NULL)");
				}
				return notEquals;
			}

			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(" NOT (");
			builder.AppendFragment(expression.GetOperand().Accept<SqlFragment>(this));
			builder.AppendFragment(")");
			return builder;
		}

		/// <summary>
		/// Looks for a parameter compared against a non-nullable property, and only when the
		/// UseNullComparison option is on. A matching ToLower or ToUpper pair on both sides is
		/// unwrapped to its first arguments; any other pair of function calls stops the search. The
		/// parameter must be on the right side, and in every other case the out value stays null.
		/// </summary>
		private void FindNullComparand(ExpressionNode left, ExpressionNode right, out ExpressionNode nullableParameter)
		{
			nullableParameter = null;
			if (!ProviderSettings.QueryOptions.UseNullComparison())
				return;

			if (left.IsKind(DbExpressionKind.Function) && right.IsKind(DbExpressionKind.Function))
			{
				FunctionExpression leftFunction = (FunctionExpression)left;
				FunctionExpression rightFunction = (FunctionExpression)right;
				if (leftFunction.Name == "ToLower" && rightFunction.Name == "ToLower" || leftFunction.Name == "ToUpper" && rightFunction.Name == "ToUpper")
				{
					left = leftFunction.Arguments[0];
					right = rightFunction.Arguments[0];
				}
				else
				{
					return;
				}
			}

			if (!right.IsKind(DbExpressionKind.ParameterReference))
				return;

			if (left.IsKind(DbExpressionKind.Property) && !((PropertyExpression)left).IsNullable)
				nullableParameter = (ParameterReferenceExpression)right;
		}

		public override SqlFragment Visit(NullExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			AppendValue(builder, "NULL", (TypedExpression)expression);
			return builder;
		}

		public override SqlFragment Visit(OrExpression expression)
		{
			return BuildInfix(" OR ", expression.GetLeft(), expression.GetRight());
		}

		/// <summary>
		/// Parameters are written with a colon prefix, so p1 becomes ":p1".
		/// </summary>
		public override SqlFragment Visit(ParameterReferenceExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			string parameterName = expression.ParameterName;
			builder.AppendFragment(":" + parameterName);
			return builder;
		}

		/// <summary>
		/// A projection joins the existing select unless that select already has a column list or
		/// GROUP BY. A NewInstance projection becomes an aliased column list and records each
		/// column's type in the select's ColumnTypes; any other projection is written as a single
		/// expression.
		/// </summary>
		public override SqlFragment Visit(ProjectExpression expression)
		{
			SymbolRef fromSymbol;
			SqlSelect result = AddProjection(expression.GetInput().Expression, expression.GetInput().VariableName, expression.GetInput().Expression, out fromSymbol);
			if (!CanFlattenInto(result, expression.ExpressionKind))
				result = WrapSubquery(result, expression.GetInput().VariableName, expression.GetInput().Expression, out fromSymbol);

			if (expression.GetDistinct())
				result.IsDistinct = true;

			SelectStack.Push(result);
			Symbols.EnterScope();

			AddSymbol(result, expression.GetInput().VariableName, fromSymbol);

			NewInstanceExpression newInstance = expression.GetProjection() as NewInstanceExpression;
			if (newInstance != null)
				result.Select.AppendFragment(VisitNewInstance(newInstance, result.ColumnTypes));
			else
				result.Select.AppendFragment(expression.GetProjection().Accept<SqlFragment>(this));

			Symbols.ExitScope();
			SelectStack.Pop();
			return result;
		}

		/// <summary>
		/// The instance is translated first, and consuming a variable reference here clears
		/// isVariableInUse. A JoinSymbol instance resolves the property to one of its extents. For
		/// a nested join, that extent is paired with the join in a SqlJoinFragment, so the next
		/// property access can write join.column.
		/// </summary>
		public override SqlFragment Visit(PropertyExpression expression)
		{
			SqlBuilder builder;
			SqlFragment instanceSql = expression.Instance.Accept<SqlFragment>(this);

			if (expression.Instance is VariableReferenceExpression)
				isVariableInUse = false;

			JoinSymbol joinSymbol = instanceSql as JoinSymbol;
			if (joinSymbol != null)
			{
				if (joinSymbol.IsNestedJoin)
					return new SqlJoinFragment(joinSymbol, joinSymbol.NameToExtent[expression.PropertyName]);
				return joinSymbol.NameToExtent[expression.PropertyName];
			}

			// On a SqlJoinFragment from the previous step, a join on the right side is descended
			// one level further. A column the right side knows is written as leftAlias.column
			// through the column's symbol.
			SqlJoinFragment joinFragment = instanceSql as SqlJoinFragment;
			if (joinFragment != null)
			{
				JoinSymbol rightJoinSymbol = joinFragment.RightSource as JoinSymbol;
				if (rightJoinSymbol != null)
				{
					joinFragment.RightSource = rightJoinSymbol.NameToExtent[expression.PropertyName];
					return joinFragment;
				}
				if (joinFragment.RightSource.Columns.ContainsKey(expression.PropertyName))
				{
					builder = CreateBuilder();
					builder.AppendFragment(joinFragment.LeftSource);
					builder.AppendFragment(".");
					builder.AppendFragment(joinFragment.RightSource.Columns[expression.PropertyName]);
					return builder;
				}
			}

			// Otherwise the result is "instance.column", with no prefix when the symbol omits its
			// alias. The column's renamed symbol is used when the source renamed its outputs, and
			// its quoted name otherwise.
			SymbolRef symbol = instanceSql as SymbolRef;
			builder = CreateBuilder();
			if (symbol == null || !symbol.OmitsAlias)
			{
				builder.AppendFragment(instanceSql);
				builder.AppendFragment(".");
			}
			if (symbol != null && symbol.OutputColumnsRenamed)
			{
				builder.AppendFragment(symbol.Columns[expression.PropertyName]);
				return builder;
			}
			builder.AppendFragment(GetTypeHelper().QuoteIdentifier(expression.PropertyName));
			return builder;
		}

		/// <summary>
		/// Any becomes EXISTS over the filtered input. All becomes NOT EXISTS over rows that fail
		/// the predicate. For example, All(x =&gt; x.A &gt; 0) turns into NOT EXISTS (... WHERE NOT
		/// (x.A &gt; 0)). Any other kind gets NOT EXISTS without negating the predicate.
		/// </summary>
		public override SqlFragment Visit(BindingExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			bool negatePredicate = expression.ExpressionKind == DbExpressionKind.All;
			if (expression.ExpressionKind == DbExpressionKind.Any)
				builder.AppendFragment("EXISTS (");
			else
				builder.AppendFragment("NOT EXISTS (");

			SqlSelect filter = VisitFilter(expression.Variable(), expression.Body(), negatePredicate);
			if (filter.Select.IsEmpty)
				GetSymbols(filter);

			builder.AppendFragment(filter);
			builder.AppendFragment(")");
			return builder;
		}

		/// <summary>
		/// Inside join context a scan yields only the table name, which ProcessJoinInput writes
		/// into the join's FROM. Elsewhere it yields a new select over the table.
		/// </summary>
		public override SqlFragment Visit(ScanExpression expression)
		{
			string tableName = GetTableName(expression);
			if (IsParentAJoin)
			{
				SqlBuilder builder = CreateBuilder();
				builder.AppendFragment(tableName);
				return builder;
			}
			SqlSelect result = CreateSelect();
			result.From.AppendFragment(tableName);
			return result;
		}

		/// <summary>
		/// ORDER BY is added to the existing select unless that select already has a column list,
		/// GROUP BY or ORDER BY, in which case it is wrapped first.
		/// </summary>
		public override SqlFragment Visit(SortExpression expression)
		{
			SymbolRef fromSymbol;
			SqlSelect result = AddProjection(expression.Source().Expression, expression.Source().VariableName, expression.Source().Expression, out fromSymbol);
			if (!CanFlattenInto(result, expression.ExpressionKind))
				result = WrapSubquery(result, expression.Source().VariableName, expression.Source().Expression, out fromSymbol);

			SelectStack.Push(result);
			Symbols.EnterScope();

			AddSymbol(result, expression.Source().VariableName, fromSymbol);
			AppendSortKeys(result.OrderBy, expression.SortClauses());

			Symbols.ExitScope();
			SelectStack.Pop();
			return result;
		}

		public override SqlFragment Visit(UnionAllExpression expression)
		{
			return BuildOperation(expression.GetLeft(), expression.GetRight(), "UNION ALL");
		}

		/// <summary>
		/// A symbol that is not among the current select's FROM extents belongs to an enclosing
		/// query and is recorded as an outer, correlated extent. This needs a non-empty
		/// SelectStack, because Peek on an empty Stack throws.
		/// </summary>
		public override SqlFragment Visit(VariableReferenceExpression expression)
		{
			if (isVariableInUse)
				throw new NotSupportedException();
			isVariableInUse = true;

			SymbolRef symbol = Symbols.Lookup(expression.GetVariableName());
			if (!CurrentSelect.FromExtents.Contains(symbol))
				CurrentSelect.OuterExtents[symbol] = true;
			return symbol;
		}

		/// <summary>
		/// The raw SQL text is emitted unchanged.
		/// </summary>
		public override SqlFragment Visit(RawSqlExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(expression.Sql);
			return builder;
		}

		/// <summary>
		/// Produces "expr IN (a,b,...)". With no arguments the list is empty: "expr IN ()".
		/// </summary>
		public override SqlFragment Visit(CollectionExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(expression.GetExpression().Accept<SqlFragment>(this));
			builder.AppendFragment(" IN (");
			bool first = true;
			foreach (ExpressionNode argument in expression.GetArguments())
			{
				if (first)
					first = false;
				else
					builder.AppendFragment(",");
				builder.AppendFragment(argument.Accept<SqlFragment>(this));
			}
			builder.AppendFragment(")");
			return builder;
		}

		public override SqlFragment Visit(ExpressionNode expression)
		{
			throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: '{0}'.", expression.GetType().FullName));
		}

		/// <summary>
		/// Each of these node kinds is rejected with NotSupportedException.
		/// </summary>
		public override SqlFragment Visit(TypedUnaryExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(RefExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(RefKeyExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(CastExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(DerefExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(EntityRefExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(KindedUnaryExpression expression)
		{
			throw new NotSupportedException();
		}

		public override SqlFragment Visit(DerefExpression2 expression)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Produces "arg [NOT] LIKE pattern", plus an ESCAPE clause when an escape expression is
		/// present and is not a null literal.
		/// </summary>
		public override SqlFragment Visit(LikeExpression expression)
		{
			SqlBuilder builder = CreateBuilder();
			AppendExpression(expression.Argument(), builder);
			if (expression.IsNegated())
				builder.AppendFragment(" NOT");
			WriteLikeOperator(builder, expression);
			AppendExpression(expression.Pattern(), builder);
			if (expression.Escape() != null && !expression.Escape().IsKind(DbExpressionKind.Null))
				WriteTypeSpecifier(builder, expression);
			return builder;
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Function aggregates go to the function translator. A group aggregate must have exactly
		/// one item and renders as that item's SQL; any other aggregate type throws.
		/// </summary>
		private SqlFragment TranslateAggregate(ExpressionCollectionBase aggregate)
		{
			TypedExpressionContainer functionAggregate = aggregate as TypedExpressionContainer;
			if (functionAggregate != null)
				return FunctionConverter.TranslateAggregateCall(functionAggregate);

			SelectListContainer groupAggregate = aggregate as SelectListContainer;
			if (groupAggregate != null)
			{
				if (groupAggregate.GetItems().Count != 1)
					throw new InvalidOperationException(string.Format("Unexpected argument count ({0}) of group aggregate.", groupAggregate.GetItems().Count));

				SqlBuilder builder = CreateBuilder();
				ExpressionNode argument = aggregate.GetItems()[0];
				builder.AppendFragment(argument.Accept<SqlFragment>(this));
				return builder;
			}

			throw new InvalidOperationException("Unexpected DbAggregate type.");
		}

		/// <summary>
		/// A single Element argument becomes a subquery select, wrapped under the alias "element"
		/// if it cannot be flattened. Otherwise each argument becomes " SELECT value", joined by
		/// UNION ALL. Scalar values get the alias X, which matches the "X" column that AddColumns
		/// assumes. Two arguments give " SELECT 1 AS X UNION ALL  SELECT 2 AS X".
		/// </summary>
		protected virtual SqlFragment TranslateCollection(NewInstanceExpression expression)
		{
			if (expression.GetArguments().Count == 1 && expression.GetArguments()[0].Expression.ExpressionKind == DbExpressionKind.Element)
			{
				ElementExpression element = expression.GetArguments()[0].Expression as ElementExpression;
				SqlSelect result = ToSelect(element.GetOperand());
				if (!CanFlattenInto(result, DbExpressionKind.Element))
				{
					SymbolRef fromSymbol;
					result = WrapSubquery(result, "element", element.GetOperand(), out fromSymbol);
					RegisterSymbol(result, "element", fromSymbol, false);
				}
				return result;
			}

			SqlBuilder builder = CreateBuilder();
			if (expression.GetArguments().Count == 0)
				throw new NotSupportedException("Unexpected empty collection.");

			string separator = "";
			foreach (VariableReference argument in expression.GetArguments())
			{
				builder.AppendFragment(separator);
				builder.AppendFragment(" SELECT ");
				builder.AppendFragment(argument.Expression.Accept<SqlFragment>(this));
				if (argument.Expression is TypedValueExpression)
					builder.AppendFragment(" AS X");
				separator = " UNION ALL ";
			}
			return builder;
		}

		protected SqlSelect ToSelect(ExpressionNode expression)
		{
			SymbolRef fromSymbol;
			return ToSelectStatement(expression, true, out fromSymbol);
		}

		protected SqlSelect ToSelectStatement(ExpressionNode expression, bool addDefaultColumns)
		{
			SymbolRef fromSymbol;
			return ToSelectStatement(expression, addDefaultColumns, out fromSymbol);
		}

		/// <summary>
		/// Filter, GroupBy, Project and Sort visitors already return a select. Any other node is
		/// placed into a new select's FROM under the variable name "c", in a scope of its own. With
		/// addDefaultColumns, an empty column list is then expanded explicitly.
		/// </summary>
		protected SqlSelect ToSelectStatement(ExpressionNode expression, bool addDefaultColumns, out SymbolRef fromSymbol)
		{
			fromSymbol = null;
			SqlSelect result;
			switch (expression.ExpressionKind)
			{
				case DbExpressionKind.Filter:
				case DbExpressionKind.GroupBy:
				case DbExpressionKind.Project:
				case DbExpressionKind.Sort:
					result = expression.Accept<SqlFragment>(this) as SqlSelect;
					break;
				default:
					string inputVarName = "c";
					Symbols.EnterScope();
					result = AddProjection(expression, inputVarName, expression, out fromSymbol);
					AddSymbol(result, inputVarName, fromSymbol);
					Symbols.ExitScope();
					break;
			}

			if (addDefaultColumns && result.Select.IsEmpty)
				GetSymbols(result);
			return result;
		}

		/// <summary>
		/// The predicate goes into WHERE, wrapped in NOT ( ) when negatePredicate is set. The input
		/// is wrapped first if it already has a column list, WHERE or GROUP BY.
		/// </summary>
		private SqlSelect VisitFilter(VariableReference input, ExpressionNode predicate, bool negatePredicate)
		{
			SymbolRef fromSymbol;
			SqlSelect result = AddProjection(input.Expression, input.VariableName, input.Expression, out fromSymbol);
			if (!CanFlattenInto(result, DbExpressionKind.Filter))
				result = WrapSubquery(result, input.VariableName, input.Expression, out fromSymbol);

			SelectStack.Push(result);
			Symbols.EnterScope();

			AddSymbol(result, input.VariableName, fromSymbol);

			if (negatePredicate)
				result.Where.AppendFragment("NOT (");
			result.Where.AppendFragment(predicate.Accept<SqlFragment>(this));
			if (negatePredicate)
				result.Where.AppendFragment(")");

			Symbols.ExitScope();
			SelectStack.Pop();
			return result;
		}

		/// <summary>
		/// Visits the input and makes sure a select holds it; a non-select fragment is placed into
		/// a new select's FROM. fromSymbol depends on the FROM extent count. With zero, a fresh
		/// symbol is returned and the caller's registration writes " AS name". With one, the
		/// existing extent is reused. With several, as after a join, they are collapsed into one
		/// JoinSymbol that becomes the only extent.
		/// </summary>
		protected SqlSelect AddProjection(ExpressionNode input, string inputVarName, ExpressionNode inputVarType, out SymbolRef fromSymbol)
		{
			SqlFragment fragment = input.Accept<SqlFragment>(this);
			SqlSelect result = fragment as SqlSelect;
			if (result == null)
			{
				result = CreateSelect();
				AddFromFragment(result, fragment, input.ExpressionKind);
			}

			if (result.FromExtents.Count == 0)
			{
				fromSymbol = new SymbolRef(inputVarName, inputVarType);
				return result;
			}

			if (result.FromExtents.Count == 1)
			{
				fromSymbol = result.FromExtents[0];
				return result;
			}

			JoinSymbol joinSymbol = new JoinSymbol(inputVarName, inputVarType, result.FromExtents);
			joinSymbol.FlattenedExtentList = result.AllJoinExtents;
			fromSymbol = joinSymbol;
			result.FromExtents.Clear();
			result.FromExtents.Add(fromSymbol);
			return result;
		}

		/// <summary>
		/// negate is true when the caller already stripped a NOT, so it yields EXISTS; the plain
		/// IsEmpty form yields NOT EXISTS.
		/// </summary>
		private SqlBuilder VisitIsEmpty(IsEmptyExpression expression, bool negate)
		{
			SqlBuilder builder = CreateBuilder();
			if (!negate)
				builder.AppendFragment(" NOT");
			builder.AppendFragment(" EXISTS (");
			builder.AppendFragment(ToSelect(expression.GetOperand()));
			builder.AppendSeparator();
			builder.AppendFragment(")");
			return builder;
		}

		private SqlBuilder VisitIsNull(IsNullExpression expression, bool negate)
		{
			SqlBuilder builder = CreateBuilder();
			bool wrap = NeedsParentheses(expression.GetOperand());
			if (wrap)
				builder.AppendFragment("(");
			builder.AppendFragment(expression.GetOperand().Accept<SqlFragment>(this));
			if (wrap)
				builder.AppendFragment(")");
			if (negate)
				builder.AppendFragment(" IS NOT NULL");
			else
				builder.AppendFragment(" IS NULL");
			return builder;
		}

		protected virtual bool NeedsParentheses(ExpressionNode expression)
		{
			return false;
		}

		/// <summary>
		/// A join that is not itself a join input starts a new select and pushes it. A nested join
		/// visited in join context writes into CurrentSelect, so a left-deep chain of joins ends up
		/// in one flat FROM. The pop at the end checks IsParentAJoin again; by then every
		/// JoinScopes push made here has been popped, so it matches the push decision.
		/// </summary>
		protected SqlFragment JoinExpressions(IList<VariableReference> inputs, DbExpressionKind joinKind, string joinString, ExpressionNode joinCondition)
		{
			SqlSelect result;
			if (!IsParentAJoin)
			{
				result = CreateSelect();
				result.AllJoinExtents = new List<SymbolRef>();
				SelectStack.Push(result);
			}
			else
			{
				result = CurrentSelect;
			}

			Symbols.EnterScope();

			string separator = "";
			int count = inputs.Count;
			bool isLeftMostInput = true;
			for (int i = 0; i < count; i++)
			{
				VariableReference input = inputs[i];
				if (separator != "")
					result.From.AppendSeparator();
				result.From.AppendFragment(separator + " ");

				// Scans and the leftmost input that is itself a join or apply are visited in join
				// context so they write directly into this select. Any other input, including a
				// join on the right side, produces its own fragment that becomes a parenthesized
				// subquery.
				bool needsJoinContext = input.Expression.ExpressionKind == DbExpressionKind.Scan ||
					isLeftMostInput && (IsJoinExpression(input.Expression) || IsApplyExpression(input.Expression));

				JoinScopes.Push(needsJoinContext);
				// Records where this input's extents start, so ProcessJoinInput can collapse
				// whatever a nested join adds.
				int fromSymbolStart = result.FromExtents.Count;
				SqlFragment fromExtentFragment = input.Expression.Accept<SqlFragment>(this);
				JoinScopes.Pop();

				ProcessJoinInput(fromExtentFragment, result, input, fromSymbolStart);
				separator = joinString;
				isLeftMostInput = false;
			}

			if (joinCondition != null)
			{
				result.From.AppendFragment(" ON ");
				// The ON condition is visited outside join context, so subqueries inside it build
				// their own selects.
				JoinScopes.Push(false);
				result.From.AppendFragment(joinCondition.Accept<SqlFragment>(this));
				JoinScopes.Pop();
			}

			Symbols.ExitScope();

			if (!IsParentAJoin)
				SelectStack.Pop();
			return result;
		}

		/// <summary>
		/// Writes each argument as "value AS quotedName" and appends its type to columnTypes in the
		/// same order. The separator is set once after the first item because it never changes
		/// afterwards.
		/// </summary>
		private SqlFragment VisitNewInstance(NewInstanceExpression expression, List<TypedExpression> columnTypes)
		{
			SqlBuilder result = CreateBuilder();
			string separator = string.Empty;
			for (int i = 0; i < expression.GetArguments().Count; i++)
			{
				VariableReference argument = expression.GetArguments()[i];
				ExpressionNode value = argument.Expression;

				result.AppendFragment(separator);
				if (ProviderSettings.SqlFormatting.ColumnsOnNewLines)
					result.AppendSeparator();

				AliasedExpressionWriter column = new AliasedExpressionWriter();
				column.SetExpression(value.Accept<SqlFragment>(this));
				column.SetAlias(GetTypeHelper().QuoteIdentifier(argument.VariableName));
				result.AppendFragment(column);

				if (MaxIdentifierLength > 0 && argument.VariableName.Length > MaxIdentifierLength && !GetReservedNames().Contains(argument.VariableName))
					GetReservedNames().Add(argument.VariableName);

				columnTypes.Add(ExpressionCaster.Convert(value));

				if (i == 0)
				{
					if (ProviderSettings.SqlFormatting.ColumnsOnNewLines)
						separator = ",";
					else
						separator = ProviderSettings.SqlFormatting.ListSeparator;
				}
			}
			return result;
		}

		/// <summary>
		/// Both sides become full selects with explicit columns and are written as "left OP right",
		/// each in parentheses when RequiresParentheses is true. If the left side renamed its
		/// outputs, the combination is wrapped as a derived table aliased X that carries the left
		/// side's column map. Otherwise the bare builder is returned, and ToSelectStatement places
		/// it into a select's FROM.
		/// </summary>
		protected SqlFragment BuildOperation(ExpressionNode left, ExpressionNode right, string setOperator)
		{
			SqlSelect leftSelect = ToSelect(left);
			SqlSelect rightSelect = ToSelect(right);

			SqlBuilder builder = CreateBuilder();
			if (RequiresParentheses)
				builder.AppendFragment("(");
			builder.AppendFragment(leftSelect);
			if (RequiresParentheses)
				builder.AppendFragment(")");
			builder.AppendSeparator();
			builder.AppendFragment(setOperator);
			builder.AppendSeparator();
			if (RequiresParentheses)
				builder.AppendFragment("(");
			builder.AppendFragment(rightSelect);
			if (RequiresParentheses)
				builder.AppendFragment(")");

			if (!leftSelect.OutputColumnsRenamed)
				return builder;

			SqlSelect result = CreateSelect();
			result.From.AppendFragment("( ");
			result.From.AppendFragment(builder);
			result.From.AppendSeparator();
			result.From.AppendFragment(") ");

			SymbolRef fromSymbol = new SymbolRef("X", left, leftSelect.OutputColumns);
			RegisterSymbol(result, null, fromSymbol, false);
			return result;
		}

		protected virtual bool RequiresParentheses
		{
			get { return false; }
		}

		/// <summary>
		/// Function results go into FROM as they are; any other fragment is parenthesized as a
		/// derived table.
		/// </summary>
		private void AddFromFragment(SqlSelect result, SqlFragment fragment, DbExpressionKind kind)
		{
			if (kind == DbExpressionKind.Function)
			{
				result.From.AppendFragment(fragment);
				return;
			}
			result.From.AppendFragment(" (");
			result.From.AppendFragment(fragment);
			result.From.AppendFragment(")");
		}

		/// <summary>
		/// Renders the fragment tree through an indenting writer that is disposed before the text
		/// is read back.
		/// </summary>
		private string WriteSql(SqlFragment fragment)
		{
			StringBuilder sql = new StringBuilder(1024);
			using (IndentingWriter writer = new IndentingWriter(sql))
			{
				fragment.WriteTo(writer, this);
			}
			return sql.ToString();
		}

		internal Dictionary<string, int> GetNameCounts()
		{
			return NameCounts;
		}

		internal Dictionary<string, int> GetSymbolNames()
		{
			return SymbolNames;
		}

		private SqlSelect CurrentSelect
		{
			get { return SelectStack.Peek(); }
		}

		/// <summary>
		/// False when no join scope has been pushed, which is the case at the top of a query.
		/// </summary>
		private bool IsParentAJoin
		{
			get { return JoinScopes.Count != 0 && JoinScopes.Peek(); }
		}

		/// <summary>
		/// Rejects a null storage argument. Storage is set before the factories run, so they can
		/// read it through GetStorage.
		/// </summary>
		private void Initialize(ProviderManifestBase storage)
		{
			ArgumentGuard.RequireNotNull(storage, "storage");
			SetStorage(storage);
			SetProviderManifest(CreateManifest());
			SetTypeHelper(CreateTypeHelper());
			FunctionConverter = CreateFunctionConverter();
		}

		/// <summary>
		/// Operands that are not constants, parameters, properties or raw SQL are parenthesized.
		/// For example, Plus(t.A, Multiply(t.B, t.C)) renders as "t.A + (t.B * t.C)".
		/// </summary>
		protected virtual SqlBuilder BuildInfix(string op, ExpressionNode left, ExpressionNode right)
		{
			SqlBuilder builder = CreateBuilder();

			bool wrapLeft = NeedsWrapping(left);
			if (wrapLeft)
				builder.AppendFragment("(");
			AppendExpression(left, builder);
			if (wrapLeft)
				builder.AppendFragment(")");

			builder.AppendFragment(op);

			bool wrapRight = NeedsWrapping(right);
			if (wrapRight)
				builder.AppendFragment("(");
			AppendExpression(right, builder);
			if (wrapRight)
				builder.AppendFragment(")");

			return builder;
		}

		protected virtual bool NeedsWrapping(ExpressionNode expression)
		{
			return !expression.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference, DbExpressionKind.Property, DbExpressionKind.Sql });
		}

		protected void AppendRaw(SqlBuilder builder, object value)
		{
			builder.AppendFragment(value);
		}

		/// <summary>
		/// Only the default match mode is supported here.
		/// </summary>
		protected virtual void WriteLikeOperator(SqlBuilder builder, LikeExpression expression)
		{
			if (expression.MatchMode() != LikeEscapeKind.Default)
				throw new InvalidOperationException("Unexpected LikeKind in SQL tree.");
			builder.AppendFragment(" LIKE ");
		}

		/// <summary>
		/// Appends the ESCAPE clause with the translated escape expression.
		/// </summary>
		protected virtual void WriteTypeSpecifier(SqlBuilder builder, LikeExpression expression)
		{
			builder.AppendFragment(" ESCAPE ");
			AppendExpression(expression.Escape(), builder);
		}

		/// <summary>
		/// Builders created here are bound to this generator.
		/// </summary>
		protected SqlBuilder CreateBuilder()
		{
			return new SqlBuilder(this);
		}

		protected void AppendExpression(ExpressionNode expression, SqlBuilder builder)
		{
			builder.AppendFragment(expression.Accept<SqlFragment>(this));
		}

		internal ProviderManifestBase GetStorage()
		{
			return storage;
		}

		private void SetStorage(ProviderManifestBase value)
		{
			storage = value;
		}

		internal LiteralFormatter GetProviderManifest()
		{
			return providerManifest;
		}

		private void SetProviderManifest(LiteralFormatter value)
		{
			providerManifest = value;
		}

		private void SetTypeHelper(IdentifierFormatter value)
		{
			typeHelper = value;
		}
		#endregion
	}
}
