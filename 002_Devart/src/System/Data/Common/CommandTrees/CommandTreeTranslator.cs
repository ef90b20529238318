#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using System.Linq;
using Devart.Common.Entity;

#endregion

namespace System.Data.Common.CommandTrees
{
    /// <summary>
    /// Represents an abstract expression visitor that translates canonical expressions into database specific ones.
    /// </summary>
    internal abstract class CommandTreeTranslator : DbExpressionVisitor<DbExpression2>
    {
        #region Fields

        /// <summary>
        /// Parameters gathered across every translation on this instance, one entry per distinct
        /// parameter name, in the order the names are first met. The constructor creates it empty,
        /// so it is never null once construction finishes.
        /// </summary>
        private List<DbParameter2> _parameters;
        /// <summary>
        /// Counter behind VisitDepth. CreateScanExpression raises it by one for each scanned
        /// defining query that contains its marker string, and the public setter lets callers read
        /// or reset it between translations.
        /// </summary>
        private int _visitDepth;
        /// <summary>
        /// Backing field of Collector. It stays null until a constant group or an OR rewrite first
        /// needs a normalizer, which lets DeduplicateConstantGroups return at once when no grouping
        /// was ever attempted.
        /// </summary>
        private ConditionNormalizer _collector;
        /// <summary>
        /// Column bindings of a UNION ALL result type, set by InitializeUnion and later attached to
        /// union variables by RegisterBinding. Only the most recently initialized union is held,
        /// not one set per union.
        /// </summary>
        private BindingListExpression _unionBindings;
        private ProviderInfo _providerInfo;
        /// <summary>
        /// Decides what kind of tree is built: RowIdentity and RowCount make IsRootMode true, while
        /// RewriteCaseInsensitiveComparison acts only when this is Query.
        /// </summary>
        private ReturnMode _targetDialect;
        /// <summary>
        /// True only while TranslateInPredicate visits its operand, so any Visit override reached
        /// from there can tell that it is inside an IN predicate.
        /// </summary>
        private bool _isInPredicate;

        /// <summary>
        /// Storage for the parameter info per DbParameterReferenceExpression.
        /// </summary>
        private Dictionary<DbParameterReferenceExpression, DbParameter2> _parametersDict = new Dictionary<DbParameterReferenceExpression, DbParameter2>();

        /// <summary>
        /// Storage for the property info per DbPropertyExpression.
        /// </summary>
        private Dictionary<DbPropertyExpression, PropertyReference> _propertiesDict = new Dictionary<DbPropertyExpression, PropertyReference>();

        /// <summary>
        /// Storage for the DbVariableReferenceExpression to its VariableReference analogy.
        /// </summary>
        private Dictionary<DbVariableReferenceExpression, VariableReference> _sqlVariableReferencesDict = new Dictionary<DbVariableReferenceExpression, VariableReference>();

        /// <summary>
        /// Storage for the binding variable name to its row of bindings.
        /// </summary>
        private Dictionary<string, BindingListExpression> _sqlSelectDic = new Dictionary<string, BindingListExpression>();

        #endregion

        #region Contructors
        /// <summary>
        /// Initializes new intance of the CommandTreeTranslator class.
        /// </summary>
        /// <param name="providerInfo">The provider information.</param>
        protected CommandTreeTranslator(ProviderInfo providerInfo)
        {
            // ProviderInfo is stored before anything else because ProviderSettings reads it on
            // every access.
            ProviderInfo = providerInfo;
            // The list is created here so Visit(DbParameterReferenceExpression) can append to
            // Parameters without a null check.
            InitializeParameters();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Namespace name of store functions. ResolveFunction treats it as built-in alongside Edm,
        /// and RewriteLikeFunction and TryRewriteBooleanFunction rewrite only calls that carry this
        /// namespace.
        /// </summary>
        protected abstract string StoreNamespace { get; }

        public List<DbParameter2> Parameters
        {
            get { return _parameters; }
            private set { _parameters = value; }
        }

        /// <summary>
        /// Plain counter with no bounds check; in this class only CreateScanExpression changes it.
        /// </summary>
        public int VisitDepth
        {
            get { return _visitDepth; }
            set { _visitDepth = value; }
        }

        /// <summary>
        /// Row identity and row count translations describe target columns rather than query
        /// values, so the property and scan visitors build ColumnProperty and EntityTableDefinition
        /// nodes carrying key and store-generation flags when this is true.
        /// </summary>
        protected bool IsRootMode
        {
            get { return TargetDialect == ReturnMode.RowIdentity || TargetDialect == ReturnMode.RowCount; }
        }

        public ProviderInfo ProviderInfo
        {
            get { return _providerInfo; }
            private set { _providerInfo = value; }
        }

        public ReturnMode TargetDialect
        {
            get { return _targetDialect; }
            set { _targetDialect = value; }
        }

        /// <summary>
        /// Fetched through ProviderInfo.GetStorage on every read; nothing is cached in this class.
        /// </summary>
        protected ProviderVersionBase ProviderSettings
        {
            get { return ProviderInfo.GetStorage(); }
        }

        protected bool IsInPredicate
        {
            get { return _isInPredicate; }
            private set { _isInPredicate = value; }
        }

        /// <summary>
        /// Built on first access through the virtual CreateCollector, so a subclass can supply its
        /// own normalizer. All constant-group registration and OR normalization on this instance go
        /// to this one object.
        /// </summary>
        protected ConditionNormalizer Collector
        {
            get
            {
                if (_collector == null)
                {
                    _collector = CreateCollector();
                }
                return _collector;
            }
        }

        #endregion

        /// <summary>
        /// Replaces the list with a new empty one; the constructor is its only caller.
        /// </summary>
        private void InitializeParameters()
        {
            Parameters = new List<DbParameter2>();
        }

        /// <summary>
        /// Translates the specified expression tree and applies the post-processing steps.
        /// </summary>
        public DbExpression2 TranslateExpression(DbExpression expression)
        {
            // The hook runs on the raw visitor result before the optional DISTINCT simplification,
            // so a subclass sees the tree exactly as the visitors built it. The simplified result
            // can be a different root node from the one the hook received.
            DbExpression2 result = VisitExpression(expression);
            OnExpressionVisited(result);
            // SimplifyDistinctProjection changes only a top-level projection over DISTINCT. Any
            // other root comes back unchanged.
            if (ComponentRegistry.GenerationOptions.HasFlag(OptionFlags.SimplifyDistinctProjection))
            {
                result = SimplifyDistinctProjection(result);
            }
            return result;
        }

        #region Visitor

        public override DbExpression2 Visit(DbAndExpression expression)
        {
            // The left operand is visited before the right. The finished node is then offered to
            // the collector, so a constant group on either side is recorded for later
            // deduplication.
            EqualityExpression result = new EqualityExpression(VisitExpression(expression.Left), VisitExpression(expression.Right));
            CollectConstants(result);
            return result;
        }

        public override DbExpression2 Visit(DbExceptExpression expression)
        {
            // EXCEPT becomes a ComparisonExpression over both translated inputs. No rewrite is
            // applied, so code walking the result must expect that node type for this set
            // operation.
            return new ComparisonExpression(VisitExpression(expression.Left), VisitExpression(expression.Right));
        }

        public override DbExpression2 Visit(DbIntersectExpression expression)
        {
            // INTERSECT becomes an ArithmeticExpression over both translated inputs, again with no
            // further rewrite.
            return new ArithmeticExpression(VisitExpression(expression.Left), VisitExpression(expression.Right));
        }

        public override DbExpression2 Visit(DbOrExpression expression)
        {
            LogicalExpression result = new LogicalExpression(VisitExpression(expression.Left), VisitExpression(expression.Right));
            // The virtual RewriteOrExpression can return a different root than this node. Its
            // default tries the condition normalizer first.
            return RewriteOrExpression(result);
        }

        public override DbExpression2 Visit(DbUnionAllExpression expression)
        {
            // UNION ALL becomes a QualifiedExpression. InitializeUnion and FindBindingList later
            // recognise it by the UnionAll kind and read its two sides.
            return new QualifiedExpression(VisitExpression(expression.Left), VisitExpression(expression.Right));
        }

        public override DbExpression2 Visit(DbExpression expression)
        {
            // Fallback for any expression type without its own overload. Translation stops with
            // NotSupportedException naming the concrete type.
            throw new NotSupportedException(String.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
        }

        public override DbExpression2 Visit(DbApplyExpression expression)
        {
            // Both APPLY kinds share this node and differ only in the kind passed through
            // ToExpressionKind. A missing apply binding yields a null operand instead of a visit.
            return new RangeExpression(ToExpressionKind(expression.ExpressionKind), TranslateBinding(expression.Input), expression.Apply == null ? null : TranslateBinding(expression.Apply));
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbArithmeticExpression"/> expression, determines the resultant database type and precedence of operations.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbArithmeticExpression expression)
        {
            int precedence;
            // Type and precedence come from the arithmetic expression's own result type, not from
            // its arguments.
            PrimitiveKind sqlType = GetExpressionType(expression, out precedence);
            // FoldArithmetic receives the finished node and may return a simpler replacement, so
            // the result is not necessarily an InListExpression.
            return SqlFunctionTranslator.FoldArithmetic(new InListExpression(ToExpressionKind(expression.ExpressionKind), TranslateExpressions(expression.Arguments), sqlType, precedence));
        }

        public override DbExpression2 Visit(DbCaseExpression expression)
        {
            // WHEN and THEN lists are translated in order and ELSE last. SimplifyCase then edits
            // this same object, so the returned node may have one branch fewer.
            CaseExpression result = new CaseExpression(TranslateExpressions(expression.When), TranslateExpressions(expression.Then), VisitExpression(expression.Else));
            SimplifyCase(result);
            return result;
        }

        public override DbExpression2 Visit(DbCrossJoinExpression expression)
        {
            // Every input of the cross join is translated through TranslateBinding, in input
            // order.
            return new GroupByClause(TranslateBindings(expression.Inputs));
        }

        public override DbExpression2 Visit(DbFilterExpression expression)
        {
            // The input binding is translated before the predicate. The clause is then offered to
            // the collector in case the predicate is a constant group.
            SetClause result = new SetClause(TranslateBinding(expression.Input), VisitExpression(expression.Predicate));
            CollectConstants(result);
            return result;
        }

        public override DbExpression2 Visit(DbGroupByExpression expression)
        {
            // The result is either a row or a collection of rows. The row's properties supply all
            // output names, with keys first and aggregates after them.
            RowType rowType = expression.ResultType.EdmType as RowType;
            if (rowType == null)
            {
                CollectionType entityCollection = expression.ResultType.EdmType as CollectionType;
                if (entityCollection != null)
                {
                    rowType = entityCollection.TypeUsage.EdmType as RowType;
                }
                if (rowType == null)
                {
                    // Any other result type leaves no names for the keys and aggregates, so
                    // translation stops.
                    throw new NotSupportedException(String.Format("Unexpected MetadataType '{0}'.", expression.ResultType));
                }
            }
            List<DbExpression2> keys = TranslateExpressions(expression.Keys);
            List<NamedExpressionList> aggregates = TranslateAggregates(expression.Aggregates);

            // Keys are named by position: key i takes the name of row property i.
            List<VariableBinding> SQLkeys = new List<VariableBinding>(keys.Count);
            for (int i = 0; i < keys.Count; i++)
            {
                DbExpression2 key = keys[i];
                EdmMember property = rowType.Properties[i];
                VariableBinding SQLkey = new VariableBinding(key, property.Name);
                SQLkeys.Add(SQLkey);
            }

            // Aggregate i takes the name of row property keys.Count + i. With two keys and one
            // aggregate, the aggregate is named after property 2.
            for (int i = 0; i < aggregates.Count; i++)
            {
                NamedExpressionList aggregate = aggregates[i];
                EdmMember property = rowType.Properties[i + SQLkeys.Count];
                aggregate.SetAlias(property.Name);
            }

            // Constant keys move into the aggregate list as one-item projections that keep their
            // key name. Walking backwards keeps RemoveAt from shifting keys not yet checked, and
            // inserting each at position 0 keeps their original order. Keys c0, x, c2 with
            // aggregate a give the keys [x] and the aggregates [c0, c2, a].
            for (int i = SQLkeys.Count - 1; i >= 0; i--)
            {
                VariableBinding SQLkey = SQLkeys[i];
                if (SQLkey.Expression.IsKind(ExpressionKind2.Constant))
                {
                    NamedExpressionList argpreg = new ProjectionList(new List<DbExpression2>() { SQLkey.Expression });
                    argpreg.SetAlias(SQLkey.VariableName);
                    aggregates.Insert(0, argpreg);
                    SQLkeys.RemoveAt(i);
                }
            }
            // The group binding supplies both the input and the group variable names for the
            // SELECT node.
            return new SelectExpression(TranslateGroupBinding(expression.Input), SQLkeys, aggregates);
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbJoinExpression"/> expression and simplifies its condition where possible.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbJoinExpression expression)
        {
            // Both bindings are translated before the condition. Only the condition can be
            // replaced afterwards; the join node itself is always the one built here.
            PairExpression join = new PairExpression(ToExpressionKind(expression.ExpressionKind), TranslateBinding(expression.Left),
              TranslateBinding(expression.Right), VisitExpression(expression.JoinCondition));
            DbExpression2 simplifiedCondition = null;
            if (TrySimplifyJoinCondition(join.GetExpression(), out simplifiedCondition))
            {
                join.SetExpression(simplifiedCondition);
            }
            return join;
        }

        /// <summary>
        /// Replaces the condition "(a = b) OR (a IS NULL AND b IS NULL)" by "a = b" when both sides refer to the same properties.
        /// </summary>
        private bool TrySimplifyJoinCondition(DbExpression2 originalCondition, out DbExpression2 conditionResult)
        {
            // Returns false and leaves conditionResult null unless the condition is an OR of an
            // equality and an AND of two null tests. The two OR operands may appear in either
            // order.
            conditionResult = null;
            if (!originalCondition.IsKind(ExpressionKind2.Or))
                return false;

            LogicalExpression or = (LogicalExpression)originalCondition;
            BinaryExpression2 equality = null;
            EqualityExpression andCondition = null;
            if (or.GetLeft().IsKind(ExpressionKind2.Equals) && or.GetRight().IsKind(ExpressionKind2.And))
            {
                equality = (BinaryExpression2)or.GetLeft();
                andCondition = (EqualityExpression)or.GetRight();
            }
            else if (or.GetRight().IsKind(ExpressionKind2.Equals) && or.GetLeft().IsKind(ExpressionKind2.And))
            {
                equality = (BinaryExpression2)or.GetRight();
                andCondition = (EqualityExpression)or.GetLeft();
            }
            else
            {
                return false;
            }

            // Both sides of the equality must be property references so their Identity values can
            // be compared with the null-tested operands.
            if (!equality.GetLeft().IsKind(ExpressionKind2.Property) || !equality.GetRight().IsKind(ExpressionKind2.Property))
                return false;
            PropertyReference left = (PropertyReference)equality.GetLeft();
            PropertyReference right = (PropertyReference)equality.GetRight();

            // IS NULL arrives as NotExpression3, the node Visit(DbIsNullExpression) builds. Both
            // AND operands must be of that kind and test plain properties.
            if (!andCondition.GetLeft().IsKind(ExpressionKind2.IsNull) || !andCondition.GetRight().IsKind(ExpressionKind2.IsNull))
                return false;
            NotExpression3 compNullLeft = (NotExpression3)andCondition.GetLeft();
            NotExpression3 compNullRight = (NotExpression3)andCondition.GetRight();

            if (!compNullLeft.GetOperand().IsKind(ExpressionKind2.Property) || !compNullRight.GetOperand().IsKind(ExpressionKind2.Property))
                return false;
            PropertyReference nullLeft = (PropertyReference)compNullLeft.GetOperand();
            PropertyReference nullRight = (PropertyReference)compNullRight.GetOperand();

            // Each side of the equality needs its own null test, in either order. For x.A = y.B OR
            // (y.B IS NULL AND x.A IS NULL) the second pairing matches, and the equality node
            // itself becomes the result.
            if (left.Identity == nullLeft.Identity && right.Identity == nullRight.Identity || right.Identity == nullLeft.Identity && left.Identity == nullRight.Identity)
            {
                conditionResult = equality;
                return true;
            }
            return false;
        }

        public override DbExpression2 Visit(DbLikeExpression expression)
        {
            // Argument, pattern and escape are all visited. CreatePredicate may then wrap the
            // first two in case conversion or attach the UseAliases placeholder.
            return CreatePredicate(VisitExpression(expression.Argument), VisitExpression(expression.Pattern), VisitExpression(expression.Escape));
        }

        public override DbExpression2 Visit(DbLimitExpression expression)
        {
            // The WithTies flag is copied into the node. Visit(DbElementExpression) builds the
            // same node type with WithTies false.
            return new BinaryExpression(VisitExpression(expression.Argument), VisitExpression(expression.Limit), expression.WithTies);
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbNewInstanceExpression"/> expression, determines whether it is a row, or scalar-based new instance and the corresponding row members/columns.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbNewInstanceExpression expression)
        {
            CollectionType collectionType = null;
            // Three result types are accepted: a row, a collection of rows, or a collection of
            // primitives. The last leaves rowType null, and the names are worked out per argument
            // below.
            RowType rowType = expression.ResultType.EdmType as RowType;
            if (rowType == null)
            {
                collectionType = expression.ResultType.EdmType as CollectionType;
                if (collectionType != null)
                {
                    rowType = collectionType.TypeUsage.EdmType as RowType;
                }
                if (rowType == null && (collectionType == null || !(collectionType.TypeUsage.EdmType is PrimitiveType)))
                {
                    throw new NotSupportedException(String.Format("Unexpected MetadataType '{0}'.", expression.ResultType));
                }
            }

            List<DbExpression2> arguments = TranslateExpressions(expression.Arguments);
            List<VariableBinding> names = new List<VariableBinding>(arguments.Count);
            for (int ordinal = 0; ordinal < arguments.Count; ordinal++)
            {
                DbExpression2 argument = arguments[ordinal];
                // A row names argument i after row property i. In a primitive collection, a single
                // constant argument is named X, so a collection built from the constant 5 yields
                // one binding named X. Any other argument keeps an empty name.
                string column = "";
                if (rowType != null)
                    column = rowType.Properties[ordinal].Name;
                else if (collectionType != null && arguments.Count == 1 && argument.ExpressionKind == ExpressionKind2.Constant)
                    column = "X";

                VariableBinding name = new VariableBinding(argument, column);
                names.Add(name);
            }

            // The bindings stay in argument order. FindBindingList and SimplifyDistinctProjection
            // depend on this node kind to reach a row's columns.
            return new BindingListExpression(names);
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbNullExpression"/> expression, determines it's type.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbNullExpression expression)
        {
            int precedence;
            // A typed null becomes a ParameterReference that carries the null's result type. The
            // LIKE helpers use the same node type, built without a type, as the empty escape
            // placeholder.
            return new ParameterReference(GetExpressionType(expression, out precedence), precedence);
        }

        public override DbExpression2 Visit(DbProjectExpression expression)
        {
            // Both parts are translated before SimplifyProjection edits the CASE inside the row,
            // so the returned node is always the AssignmentExpression built here.
            AssignmentExpression result = new AssignmentExpression(TranslateBinding(expression.Input), VisitExpression(expression.Projection));
            SimplifyProjection(result);
            return result;
        }

        public override DbExpression2 Visit(DbPropertyExpression expression)
        {
            PropertyReference result;
            // In root mode the result is a ColumnProperty with no instance. The EdmMember overload
            // of SetPropertyExpression fills in type, nullability, key, identity, computed and
            // default value. Neither path adds anything to the property dictionary.
            if (IsRootMode)
            {
                result = new ColumnProperty(expression.Property.Name, null);
                SetPropertyExpression(result, expression.Property);
                return result;
            }
            int precedence = 0;
            PrimitiveKind sqlType = PrimitiveKind.Unknown;
            // Only primitive results get a storage type. Other results keep PrimitiveKind.Unknown
            // and precedence 0, because GetStorageType accepts only primitive and collection
            // types.
            if (expression.ResultType.EdmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
            {
                sqlType = GetStorageType(expression.Property.TypeUsage, out precedence);
            }
            result = new PropertyReference(expression.Property.Name,
                                               expression.Instance == null ? null : VisitExpression(expression.Instance), sqlType, precedence);
            // Nullability comes from the property's declared type. RewriteNullComparison reads it
            // to decide whether a null-safe equality is needed.
            result.IsNullable = MetadataHelper.IsNullable(expression.Property.TypeUsage);
            return result;
        }

        public override DbExpression2 Visit(DbQuantifierExpression expression)
        {
            // ANY and ALL share this node and differ only in the mapped kind.
            return new JoinExpression(ToExpressionKind(expression.ExpressionKind), TranslateBinding(expression.Input), VisitExpression(expression.Predicate));
        }

        public override DbExpression2 Visit(DbRelationshipNavigationExpression expression)
        {
            throw new NotSupportedException("Unexpected DbRelationshipNavigationExpression.");
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbScanExpression"/> expression, constructs the corresponding table definition.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbScanExpression expression)
        {
            TableDefinition scanExpression;
            // Root mode builds an EntityTableDefinition so that SetPropertyExpression can set
            // column key and store-generation flags. Queries use a plain TableDefinition.
            if (IsRootMode)
            {
                scanExpression = new EntityTableDefinition();
            }
            else
            {
                scanExpression = new TableDefinition();
            }
            EntitySetBase expr = expression.Target;
            // Naming has to happen before the columns are added. Both steps fill the same table
            // node.
            CreateScanExpression(scanExpression, expr);
            BuildTypedScanExpression(scanExpression, expr);
            return scanExpression;
        }

        private void CreateScanExpression(TableDefinition scanExpression, EntitySetBase expression)
        {
            // A non-empty DefiningQuery makes the table a named inline query, kept as the node's
            // comment. Without one, schema and table name come from the store metadata.
            MetadataProperty property;
            string definingQuery = null;
            expression.MetadataProperties.TryGetValue("DefiningQuery", false, out property);
            definingQuery = property.Value as string;

            if (!string.IsNullOrEmpty(definingQuery))
            {
                scanExpression.SetComment(definingQuery);
                scanExpression.SetName(expression.Name);
                // In a query longer than 120 characters the marker string is searched only in the
                // first 120 characters; a shorter query is searched in full. Each scan that finds
                // the marker raises VisitDepth by one.
                if (definingQuery.Length > 120)
                {
                    if (definingQuery.Substring(0, 120).Contains("{BFD32F32-EEE4-4826-9725-C489B0EE1ACC}"))
                    {
                        int tmp = VisitDepth;
                        VisitDepth = tmp + 1;
                    }
                }
                else
                    if (definingQuery.Contains("{BFD32F32-EEE4-4826-9725-C489B0EE1ACC}"))
                    {
                        int tmp = VisitDepth;
                        VisitDepth = tmp + 1;
                    }
            }
            else
            {
                // A table with no defining query is named from its Table metadata and falls back
                // to the entity set name when that is empty. Its schema comes from Schema, as the
                // workarounds IgnoreSchemaName and IgnoreDboSchemaName leave it (EdmExtensions).
                EntitySet entitySet = expression as EntitySet;
                // EntitySet instances take their schema from GetSchemaName. Other entity set kinds
                // read the Schema metadata directly and leave the schema unset when it is absent
                // or null.
                if (entitySet != null)
                    scanExpression.SetSchema(entitySet.GetSchemaName());
                else if (expression.MetadataProperties.TryGetValue("Schema", false, out property))
                    if (property.Value != null)
                        scanExpression.SetSchema(property.Value as string);
                string tableName = null;
                if (expression.MetadataProperties.TryGetValue("Table", false, out property))
                    if (property.Value != null)
                        tableName = property.Value as string;
                // An empty or missing Table value falls back to the entity set name. With no Table
                // value and a set named Orders, the node is named Orders.
                if (!string.IsNullOrEmpty(tableName))
                    scanExpression.SetName(tableName);
                else
                    scanExpression.SetName(expression.Name);
                // With the custom history table workaround enabled on a runtime that passes the
                // version check, a scan of the default history table name is redirected to the
                // configured HistoryTablePrefix name.
                if (ComponentRegistry.Workarounds.UseCustomHistoryTable && EntityFrameworkEnvironment.IsVersion43OrHigher() && scanExpression.GetName() == EntityFrameworkEnvironment.HistoryTableName)
                {
                    scanExpression.SetName(EntityFrameworkEnvironment.HistoryTablePrefix);
                }
            }
        }

        private void BuildTypedScanExpression(TableDefinition scanExpression, EntitySetBase expression)
        {
            // One column per element type member, in member order, each given its type and flags
            // by SetPropertyExpression.
            foreach (EdmMember member in expression.ElementType.Members)
            {
                PropertyReference column = scanExpression.AddColumn(member.Name);
                SetPropertyExpression(column, member);
            }
        }

        private void SetPropertyExpression(PropertyReference column, EdmMember member)
        {
            // Storage type, precedence and nullability apply to every column. Key, identity,
            // computed and default value are set only when the column is a ColumnProperty and the
            // member is an EdmProperty.
            int precedence = 0;

            PrimitiveKind resultType = GetStorageType(member.TypeUsage, out precedence);

            column.SetValueType(resultType);
            column.SetFlags(precedence);
            column.IsNullable = MetadataHelper.IsNullable(member.TypeUsage);
            ColumnProperty columnPk = column as ColumnProperty;
            EdmProperty edmProperty = member as EdmProperty;
            if (edmProperty != null && columnPk != null)
            {
                EntityType entityType = edmProperty.DeclaringType as EntityType;
                // Key membership is checked only when the declaring type is an entity type. For
                // any other declaring type, IsPrimaryKey keeps whatever value it had.
                if (entityType != null)
                    columnPk.IsPrimaryKey = entityType.KeyMembers.Contains(member);
                StoreGeneratedPattern sgPattern = EdmExtensions.GetStoreGeneratedPattern(edmProperty);
                // Identity and Computed are set exclusively. Any other pattern leaves both flags
                // as they were.
                if (sgPattern == StoreGeneratedPattern.Identity)
                {
                    columnPk.IsIdentity = true;
                }
                else if (sgPattern == StoreGeneratedPattern.Computed)
                {
                    columnPk.IsComputed = true;
                }
                // The default value is copied for every EdmProperty on a ColumnProperty, whatever
                // its store-generation pattern.
                columnPk.DefaultValue = EdmExtensions.GetDefaultValue(member);
            }
        }

        public override DbExpression2 Visit(DbSkipExpression expression)
        {
            // SKIP keeps its sort order with it, because the sort clauses are translated into the
            // same node as the input and the count.
            return new NestedSelectExpression(TranslateBinding(expression.Input), TranslateSortClauses(expression.SortOrder), VisitExpression(expression.Count));
        }

        public override DbExpression2 Visit(DbSortExpression expression)
        {
            // The sort clauses are translated in the order given, so ORDER BY priority is
            // preserved.
            return new SortExpression(TranslateBinding(expression.Input), TranslateSortClauses(expression.SortOrder));
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbVariableReferenceExpression"/> expression, constructs the corresponding variable reference and keeps it in the storage if it does not exist.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbVariableReferenceExpression expression)
        {
            // The cache is keyed by the visited node, so visiting the same node twice returns the
            // same VariableReference object. Separate nodes with the same name get separate
            // objects.
            VariableReference result = FindVariable(expression);
            if (result != null)
            {
                return result;
            }
            result = new VariableReference(expression.VariableName);
            SetVariableReferenceExpression(result, expression);
            return result;
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbCastExpression"/> and type data.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbCastExpression expression)
        {
            int precedence;
            PrimitiveKind sqlType = GetExpressionType(expression, out precedence);
            // Type and precedence come from the cast's result type. The virtual RewriteCast may
            // replace the node; its default returns it unchanged.
            CastExpression2 result = new CastExpression2(VisitExpression(expression.Argument), sqlType, precedence);
            return RewriteCast(result);
        }

        public override DbExpression2 Visit(DbDerefExpression expression)
        {
            return new DerefExpression(VisitExpression(expression.Argument));
        }

        public override DbExpression2 Visit(DbDistinctExpression expression)
        {
            return new DistinctExpression(VisitExpression(expression.Argument));
        }

        public override DbExpression2 Visit(DbElementExpression expression)
        {
            ElementExpression result;
            DbExpression2 collection = VisitExpression(expression.Argument);

            // An element taken from a GROUP BY result is wrapped directly. Any other collection is
            // first limited to one row by the node Visit(DbLimitExpression) builds, here with the
            // constant 1 and WithTies false.
            if (collection.IsKind(ExpressionKind2.GroupBy))
                result = new ElementExpression(collection);
            else
            {
                ConstantExpression takeIndex = new ConstantExpression(1, PrimitiveKind.Int32);
                result = new ElementExpression(new BinaryExpression(collection, takeIndex, false));
            }
            return result;
        }

        public override DbExpression2 Visit(DbEntityRefExpression expression)
        {
            return new EntityRefExpression(VisitExpression(expression.Argument));
        }

        public override DbExpression2 Visit(DbIsEmptyExpression expression)
        {
            return new IsEmptyExpression(VisitExpression(expression.Argument));
        }

        public override DbExpression2 Visit(DbIsNullExpression expression)
        {
            // IS NULL is represented by NotExpression3. TrySimplifyJoinCondition and
            // RewriteNullComparison match null tests by this node type.
            return new NotExpression3(VisitExpression(expression.Argument));
        }

        public override DbExpression2 Visit(DbIsOfExpression expression)
        {
            throw new NotSupportedException("Unexpected DbIsOfExpression.");
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbNotExpression"/> expression; a negated LIKE expression is inverted in place.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbNotExpression expression)
        {
            NotExpression2 result;
            DbExpression2 expr = VisitExpression(expression.Argument);
            // A negated LIKE flips the flag on the translated BetweenExpression and returns that
            // node, so NOT NOT LIKE comes back to a plain LIKE without adding any NOT node.
            if (expr.IsKind(ExpressionKind2.Like))
            {
                BetweenExpression like = (BetweenExpression)expr;
                like.SetNegated(!like.IsNegated());
                return like;
            }
            result = new NotExpression2(expr);
            // Other negations are wrapped and offered to the collector in case the operand is a
            // constant group.
            CollectConstants(result);
            return result;
        }

        public override DbExpression2 Visit(DbOfTypeExpression expression)
        {
            throw new NotSupportedException("Unexpected DbOfTypeExpression.");
        }

        public override DbExpression2 Visit(DbRefExpression expression)
        {
            throw new NotSupportedException("Unexpected DbRefExpression.");
        }

        public override DbExpression2 Visit(DbRefKeyExpression expression)
        {
            throw new NotSupportedException("Unexpected DbRefKeyExpression.");
        }

        public override DbExpression2 Visit(DbTreatExpression expression)
        {
            throw new NotSupportedException("Unexpected DbTreatExpression.");
        }

        public override DbExpression2 Visit(DbComparisonExpression expression)
        {
            // The kind is mapped numerically, and the node is handed to the virtual
            // RewriteComparison, whose default only moves a constant or parameter to the right
            // side.
            ComparisonExpression2 result = new ComparisonExpression2(ToExpressionKind(expression.ExpressionKind), VisitExpression(expression.Left), VisitExpression(expression.Right));
            return RewriteComparison(result);
        }

        public override DbExpression2 Visit(DbConstantExpression expression)
        {
            int precedence;
            PrimitiveKind sqlType = GetExpressionType(expression, out precedence);
            Type valueType = null;

            // No CLR type is passed, so ConstantExpression.Create works only from the value, the
            // store kind and the precedence.
            return ConstantExpression.Create(expression.Value, sqlType, precedence, valueType);
        }

        /// <summary>
        /// Visits the specified <see cref="System.Data.Common.CommandTrees.DbParameterReferenceExpression"/> expression, constructs the parameter-related info if it does not exist and keeps it in the corresponding storage.
        /// </summary>
        /// <returns>The visitor result.</returns>
        public override DbExpression2 Visit(DbParameterReferenceExpression expression)
        {
            // The cache is keyed by the reference node, so a node that was already visited gets
            // its earlier DbParameter2 back and is not checked against Parameters again.
            DbParameter2 SQLparameter = FindParameter(expression);
            if (SQLparameter == null)
            {
                int precedence;
                PrimitiveKind sqlType = GetExpressionType(expression, out precedence);
                SQLparameter = new DbParameter2(expression.ParameterName, sqlType, precedence);
                bool found = false;
                // Parameters is kept unique by name. A second reference node with a listed name
                // gets its own DbParameter2, cached for that node, but the list keeps only the
                // first. RewriteStringFunctions removes by reference, so it can only drop the
                // listed instance.
                foreach (DbParameter2 pListItem in Parameters)
                    if (pListItem.ParameterName == SQLparameter.ParameterName)
                    {
                        found = true;
                        break;
                    }
                if (!found)
                    Parameters.Add(SQLparameter);
                SetParameterExpression(SQLparameter, expression);
            }

            return SQLparameter;
        }

        public override DbExpression2 Visit(DbFunctionExpression expression)
        {
            int precedence;
            // The type comes from the call's result type and is written over the one
            // ResolveFunction set. Arguments are translated before the function is resolved.
            PrimitiveKind sqlType = GetExpressionType(expression, out precedence);
            List<DbExpression2> visitedArguments = TranslateExpressions(expression.Arguments);
            FunctionDefinition2 result = ResolveFunction(expression.Function);
            // ResolveFunction builds a new object on each call. Clearing its arguments discards
            // the parameter descriptors CreateStoreFunction added, and the translated call
            // arguments take their place.
            result.GetArguments().Clear();
            result.GetArguments().AddRange(visitedArguments);
            // The result bindings describe the columns of the call's result type, or null when
            // TranslateTypeUsage cannot describe them.
            result.SetResultBindings(TranslateTypeUsage(expression.ResultType));
            result.SetValueType(sqlType);
            result.SetFlags(precedence);
            // SimplifyFunction may return a node other than the resolved function.
            return SqlFunctionTranslator.SimplifyFunction(result);
        }

        #endregion

        #region Bindings and clauses

        public ExpressionKind2 ToExpressionKind(DbExpressionKind expressionKind)
        {
            // A plain numeric cast, so each DbExpressionKind must have an ExpressionKind2 member
            // with the same value. A kind without one produces an unnamed enum value and no error.
            return (ExpressionKind2)expressionKind;
        }

        public virtual VariableBinding TranslateBinding(DbExpressionBinding element)
        {
            // A new variable reference is made for each binding. It is not put into the cache used
            // by Visit(DbVariableReferenceExpression).
            VariableReference identifier = new VariableReference(element.VariableName);

            return new VariableBinding(VisitExpression(element.Expression), identifier);
        }

        public List<VariableBinding> TranslateBindings(IList<DbExpressionBinding> elements)
        {
            // Bindings are translated in input order, and an empty input yields an empty list.
            List<VariableBinding> sqlElements = new List<VariableBinding>();
            foreach (DbExpressionBinding element in elements)
            {
                sqlElements.Add(TranslateBinding(element));
            }
            return sqlElements;
        }

        public NamedExpressionList TranslateAggregate(DbAggregate element)
        {
            NamedExpressionList result;
            // Only function aggregates are supported; the DISTINCT flag is copied with them. Any
            // other DbAggregate type stops translation with NotSupportedException.
            if (element is DbFunctionAggregate)
            {
                DbFunctionAggregate expression = (DbFunctionAggregate)element;
                result = new FunctionAggregate(TranslateExpressions(expression.Arguments), ResolveFunction(expression.Function), expression.Distinct);
            }
            else
                throw new NotSupportedException(String.Format("Unexpected expression type {0}.", element.GetType().FullName));
            return result;
        }

        public List<NamedExpressionList> TranslateAggregates(IList<DbAggregate> elements)
        {
            List<NamedExpressionList> sqlElements = new List<NamedExpressionList>();
            foreach (DbAggregate element in elements)
            {
                sqlElements.Add(TranslateAggregate(element));
            }
            return sqlElements;
        }

        public SortClause TranslateSortClause(DbSortClause element)
        {
            // The ascending flag and the collation are copied unchanged.
            return new SortClause(VisitExpression(element.Expression), element.Ascending, element.Collation);
        }

        public List<SortClause> TranslateSortClauses(IList<DbSortClause> elements)
        {
            List<SortClause> sqlElements = new List<SortClause>();
            foreach (DbSortClause element in elements)
            {
                sqlElements.Add(TranslateSortClause(element));
            }
            return sqlElements;
        }

        public JoinDefinition TranslateGroupBinding(DbGroupExpressionBinding element)
        {
            // The input variable and the group variable each get their own reference. The last
            // JoinDefinition argument is left null.
            VariableReference variableName = new VariableReference(element.VariableName);
            VariableReference groupVariableName = new VariableReference(element.GroupVariableName);
            return new JoinDefinition(VisitExpression(element.Expression), variableName, groupVariableName, null);
        }

        public virtual AbstractClause TranslateModificationClause(DbModificationClause element)
        {
            AbstractClause result;
            // Only SET clauses are supported; the property and the value are visited in that
            // order. Any other clause type stops translation.
            if (element is DbSetClause)
            {
                DbSetClause expression = (DbSetClause)element;
                result = new SetClause2(VisitExpression(expression.Property), VisitExpression(expression.Value));
            }
            else
                throw new NotSupportedException(String.Format("Unexpected modification clause type {0}.", element.GetType().FullName));
            return result;
        }

        public List<AbstractClause> TranslateModificationClauses(IList<DbModificationClause> elements)
        {
            // Clauses are translated in the order given, so the SET list keeps its column order.
            List<AbstractClause> sqlElements = new List<AbstractClause>();
            foreach (DbModificationClause element in elements)
            {
                sqlElements.Add(TranslateModificationClause(element));
            }
            return sqlElements;
        }

        #endregion

        #region Properties/Parameters

        /// <summary>
        /// Gets the value of a parameter constructed by the <see cref="System.Data.Common.CommandTrees.DbParameterReferenceExpression"/> expression.
        /// </summary>
        /// <param name="key">The DbParameterReferenceExpression object.</param>
        /// <returns>The DbParameter2 object storing the parameter info.</returns>
        protected DbParameter2 FindParameter(DbParameterReferenceExpression key)
        {
            // Returns null for a node that has no entry yet; TryGetValue leaves the out value at
            // its default.
            DbParameter2 value;
            _parametersDict.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Sets the value of a parameter constructed by the <see cref="System.Data.Common.CommandTrees.DbParameterReferenceExpression"/> expression.
        /// </summary>
        /// <param name="value">The DbParameter2 object storing the parameter info.</param>
        /// <param name="key">The DbParameterReferenceExpression object.</param>
        private void SetParameterExpression(DbParameter2 value, DbParameterReferenceExpression key)
        {
            // Dictionary.Add throws on a key already present.
            // Visit(DbParameterReferenceExpression) calls this only after FindParameter returned
            // null.
            _parametersDict.Add(key, value);
        }

        /// <summary>
        /// Gets the value of a property constructed by the <see cref="System.Data.Common.CommandTrees.DbPropertyExpression"/> expression.
        /// </summary>
        /// <param name="key">The DbPropertyExpression object.</param>
        /// <returns>The PropertyReference object storing the property info.</returns>
        protected PropertyReference FindProperty(DbPropertyExpression key)
        {
            // Returns null for a node with no stored entry.
            PropertyReference value;
            _propertiesDict.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Sets the value of a property constructed by the <see cref="System.Data.Common.CommandTrees.DbPropertyExpression"/> expression.
        /// </summary>
        /// <param name="value">The PropertyReference object storing the property info.</param>
        /// <param name="key">The DbPropertyExpression object.</param>
        private void SetPropertyExpression(PropertyReference value, DbPropertyExpression key)
        {
            // Dictionary.Add throws if the same DbPropertyExpression is stored twice.
            _propertiesDict.Add(key, value);
        }

        /// <summary>
        /// Gets the value of a variable constructed by the <see cref="System.Data.Common.CommandTrees.DbVariableReferenceExpression"/> expression.
        /// </summary>
        /// <param name="key">The DbVariableReferenceExpression object.</param>
        /// <returns>The VariableReference object storing the variable info.</returns>
        protected VariableReference FindVariable(DbVariableReferenceExpression key)
        {
            // Returns null for a node with no stored entry, which is how
            // Visit(DbVariableReferenceExpression) recognises a first visit.
            VariableReference value;
            _sqlVariableReferencesDict.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Sets the value of a variable constructed by the <see cref="System.Data.Common.CommandTrees.DbVariableReferenceExpression"/> expression.
        /// </summary>
        /// <param name="value">The VariableReference object storing the variable info.</param>
        /// <param name="key">The DbVariableReferenceExpression object.</param>
        private void SetVariableReferenceExpression(VariableReference value, DbVariableReferenceExpression key)
        {
            // Called only after FindVariable returned null, so Dictionary.Add does not meet a
            // duplicate key here.
            _sqlVariableReferencesDict.Add(key, value);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Creates a built-in function call for canonical and store namespaces, otherwise a store function.
        /// </summary>
        public FunctionDefinition2 ResolveFunction(EdmFunction function)
        {
            // Canonical functions, store-namespace functions and one further fixed namespace
            // become built-in calls. Every other namespace, such as a user-defined store
            // function's schema namespace, becomes a stored procedure node.
            if (function.NamespaceName == "Edm" || function.NamespaceName == StoreNamespace || function.NamespaceName == "SqlServer")
            {
                return CreateBuiltInFunction(function);
            }
            return CreateStoreFunction(function);
        }

        public FunctionCall CreateBuiltInFunction(EdmFunction function)
        {
            // Niladic, aggregate and built-in flags are read from the function metadata, so the
            // call renders with or without parentheses as that metadata says.
            FunctionCall result = FunctionCall.Create();
            result.SetName(function.Name);
            result.SetNamespace(function.NamespaceName);
            result.SetNiladic(MetadataHelper.IsNiladic(function));
            result.SetAggregate(MetadataHelper.IsAggregate(function));
            result.SetBuiltIn(MetadataHelper.IsBuiltIn(function));
            // Functions from the extra fixed namespace get that namespace name and an underscore
            // put in front of their names. This keeps them distinct from canonical functions with
            // the same short name.
            if (function.NamespaceName == "SqlServer")
            {
                result.SetName("SqlServer_" + result.GetName());
            }
            return result;
        }

        /// <summary>
        /// Creates a store function; if IsConcealedFunction="True" is specified in the metadata, the ReturnType of the metadata is applied.
        /// </summary>
        public virtual StoredProcedure2 CreateStoreFunction(EdmFunction function)
        {
            StoredProcedure2 result = StoredProcedure2.Create();
            // The name starts as the EDM function name and is replaced by the store name from
            // metadata when one is given. Schema and command text come from metadata as well.
            result.SetName(function.Name);
            string realName = MetadataHelper.GetStoreFunctionName(function);
            if (!string.IsNullOrEmpty(realName))
                result.SetName(realName);
            result.Schema = MetadataHelper.GetSchema(function);
            result.CommandText = MetadataHelper.GetCommandText(function);

            bool isConcealedFunction;
            string sIsConcealedFunction = MetadataHelper.GetMetadataProperty<string>(function, "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:IsConcealedFunction");
            // The concealed flag must parse as a boolean and be true, and a ReturnType must be
            // present. Only then is the function marked read-only, with its type and precedence
            // passed through ApplyTypeOverride starting from the values the new procedure already
            // holds.
            if (!string.IsNullOrEmpty(sIsConcealedFunction) && bool.TryParse(sIsConcealedFunction, out isConcealedFunction))
            {
                string sReturnType = MetadataHelper.GetMetadataProperty<string>(function, "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ReturnType");
                if (isConcealedFunction && !string.IsNullOrEmpty(sReturnType))
                {
                    result.IsReadOnly = true;
                    int precedence = result.GetFlags();
                    PrimitiveKind sqlType = result.GetValueType();
                    ApplyTypeOverride(sReturnType, ref precedence, ref sqlType);
                    result.SetFlags(precedence);
                    result.SetValueType(sqlType);
                }
            }

            // Parameter descriptors are added in declaration order, with their mode and a
            // facet-aware type. Visit(DbFunctionExpression) clears them again and puts the call's
            // arguments in their place.
            foreach (FunctionParameter param in function.Parameters)
            {
                DbParameter2 parameter = new DbParameter2(param.Name);
                parameter.Mode = (Devart.Common.Entity.ParameterMode)param.Mode;
                int precedence;
                PrimitiveKind resultType = GetTypeWithFacets(param.TypeUsage, out precedence);
                parameter.SetValueType(resultType);
                parameter.SetFlags(precedence);
                result.GetArguments().Add(parameter);
            }
            return result;
        }

        #endregion

        #region Types

        /// <summary>
        /// Builds the row of bindings that describes the members of the specified type.
        /// </summary>
        public BindingListExpression TranslateTypeUsage(TypeUsage typeUsage)
        {
            // Types without a Members metadata entry are either collections, which recurse on
            // their element type, or primitives, which give a single binding. Anything else
            // returns null.
            if (!typeUsage.EdmType.MetadataProperties.Contains("Members"))
            {
                CollectionType collectionType = typeUsage.EdmType as CollectionType;
                if (collectionType != null)
                {
                    return TranslateTypeUsage(collectionType.TypeUsage);
                }
                if (typeUsage.EdmType is PrimitiveType)
                {
                    // A primitive element is described by one binding under a fixed name, typed
                    // from the element type. A collection of Int32 therefore yields one Int32
                    // column.
                    BindingListExpression item = new BindingListExpression();
                    string itemName = "Transient.collection.item";
                    PropertyReference itemProperty = new PropertyReference(itemName, (DbExpression2)null);
                    int itemPrecedence;
                    PrimitiveKind itemType = GetStorageType(typeUsage, out itemPrecedence);
                    itemProperty.SetValueType(itemType);
                    itemProperty.SetFlags(itemPrecedence);
                    VariableBinding itemBinding = new VariableBinding(itemProperty, itemName);
                    item.Bindings.Add(itemBinding);
                    return item;
                }
                return null;
            }

            IEnumerable membersEnumerable = typeUsage.EdmType.MetadataProperties["Members"].Value as IEnumerable;
            if (membersEnumerable == null)
                return null;

            BindingListExpression result = new BindingListExpression();
            foreach (EdmMember member in membersEnumerable)
            {
                // A single non-primitive member empties the list and ends the loop, which makes
                // the method return null. A row {Id:int, Name:string} yields two bindings, while a
                // row holding a nested complex member yields null.
                if (!(member.TypeUsage.EdmType is PrimitiveType))
                {
                    result.Bindings.Clear();
                    break;
                }
                PropertyReference property = new PropertyReference(member.Name, (DbExpression2)null);
                int precedence;
                PrimitiveKind resultType = GetStorageType(member.TypeUsage, out precedence);
                property.SetValueType(resultType);
                property.SetFlags(precedence);
                VariableBinding binding = new VariableBinding(property, member.Name);
                result.Bindings.Add(binding);
            }
            // A type with no members also comes back as null, so callers never receive an empty
            // binding list.
            if (result.Bindings.Count == 0)
                return null;
            return result;
        }

        /// <summary>
        /// Gets the primitive type of the specified <see cref="TypeUsage"/>.
        /// </summary>
        private PrimitiveType GetPrimitiveType(TypeUsage typeUsage, out BuiltInTypeKind builtInTypeKind)
        {
            // Returns the primitive type, or null for a collection type while builtInTypeKind
            // reports the collection so the caller can map it. Every other kind stops translation
            // with NotSupportedException.
            if (typeUsage == null)
            {
                throw new ArgumentNullException("typeUsage");
            }

            EdmType type = typeUsage.EdmType;
            builtInTypeKind = type.BuiltInTypeKind;

            if (type == null)
            {
                throw new NotSupportedException(String.Format("Unexpected TypeUsage '{0}'.", typeUsage));
            }

            if (type.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
            {
                return (PrimitiveType)type;
            }

            if (type.BuiltInTypeKind == BuiltInTypeKind.CollectionType)
            {
                return null;
            }

            throw new NotSupportedException(String.Format("Unexpected TypeUsage '{0}' and BuiltInTypeKind '{1}'.", typeUsage, type.BuiltInTypeKind));
        }

        private PrimitiveKind ToPrimitiveKind(PrimitiveType primitiveType, BuiltInTypeKind builtInKind)
        {
            // Collections map to PrimitiveKind.Collection before primitiveType is touched, since
            // GetPrimitiveType returns null for them.
            if (builtInKind == BuiltInTypeKind.CollectionType)
            {
                return PrimitiveKind.Collection;
            }

            // The kinds are offset by one from the EDM enum, so an underlying PrimitiveTypeKind
            // value of 3 becomes PrimitiveKind value 4.
            return (PrimitiveKind)((int)primitiveType.PrimitiveTypeKind + 1);
        }

        protected virtual PrimitiveKind GetStorageType(TypeUsage typeUsage, out int precedence)
        {
            BuiltInTypeKind builtInKind;
            PrimitiveType primitiveType = GetPrimitiveType(typeUsage, out builtInKind);
            // The default precedence is always ValueNodeBase.DefaultFlags. Overrides can supply a
            // store specific value based on facets.
            precedence = ValueNodeBase.DefaultFlags;
            return ToPrimitiveKind(primitiveType, builtInKind);
        }

        protected virtual PrimitiveKind GetTypeWithFacets(TypeUsage typeUsage, out int precedence)
        {
            PrimitiveKind sqlType = GetStorageType(typeUsage, out precedence);
            // Only Binary-kind types go through ApplyTypeOverride, using the EDM type name. Every
            // other kind keeps the plain storage mapping.
            if (sqlType == PrimitiveKind.Binary)
            {
                string typeName = typeUsage.EdmType.Name;
                ApplyTypeOverride(typeName, ref precedence, ref sqlType);
            }
            return sqlType;
        }

        /// <summary>
        /// Applies a database specific type by its name.
        /// </summary>
        protected virtual void ApplyTypeOverride(string typeName, ref int precedence, ref PrimitiveKind sqlType)
        {
        }

        protected virtual PrimitiveKind GetExpressionType(DbExpression expression, out int precedence)
        {
            // Defaults to the expression's result type. Every typed visitor here goes through this
            // hook, so one override changes them all.
            return GetStorageType(expression.ResultType, out precedence);
        }

        #endregion

        #region LIKE conversion

        /// <summary>
        /// Converts the comparison "LIKE(argument, pattern[, escape]) = true" of a store function into a LIKE predicate.
        /// </summary>
        protected void RewriteLikeFunction(ComparisonExpression2 comparison, ref DbExpression2 result)
        {
            // Matches a store-namespace function compared for equality with true. Its name is
            // upper-cased before TryGetLikeOperator sees it, so mixed-case names match as well.
            if (comparison.ExpressionKind == ExpressionKind2.Equals)
            {
                FunctionCall function = comparison.GetLeft() as FunctionCall;
                if (function == null || function.GetNamespace() != StoreNamespace)
                    return;
                string functionName = function.GetName().ToUpperInvariant();
                LikeOperatorKind likeKind;
                if (!TryGetLikeOperator(functionName, out likeKind))
                    return;
                ConstantExpression constant = comparison.GetRight() as ConstantExpression;
                // The right side must be the boolean constant true. A comparison with false or a
                // non-boolean constant leaves result untouched.
                if (constant == null || !(constant.Value is bool) || !(bool)constant.Value)
                    return;
                DbExpression2 escape;
                // A third argument is the escape. With two arguments an empty ParameterReference
                // stands in for the escape, as in BuildLikePattern.
                if (function.GetArguments().Count == 3)
                {
                    escape = function.GetArguments()[2];
                }
                else
                {
                    escape = new ParameterReference();
                }
                // CreatePredicate may apply case normalization, and the operator kind from
                // TryGetLikeOperator is set afterwards, so it survives that step.
                BetweenExpression like = CreatePredicate(function.GetArguments()[0], function.GetArguments()[1], escape);
                like.SetMode(likeKind);
                result = like;
            }
        }

        protected virtual bool TryGetLikeOperator(string functionName, out LikeOperatorKind likeKind)
        {
            // By default only the upper-cased name LIKE is recognised, and it always reports the
            // plain Like operator. Overrides can map other store names to other operator kinds.
            likeKind = LikeOperatorKind.Like;
            return functionName == "LIKE";
        }

        /// <summary>
        /// Converts StartsWith, Contains and EndsWith comparisons built on IndexOf and Right into LIKE predicates.
        /// </summary>
        protected void RewriteStringFunctions(ComparisonExpression2 comparison, ref DbExpression2 result)
        {
            // Only = and > comparisons whose left side is a two-argument function are considered;
            // every other shape leaves result untouched.
            if (!comparison.IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Equals, ExpressionKind2.GreaterThan }))
                return;
            if (!comparison.GetLeft().IsKind(ExpressionKind2.Function))
                return;
            FunctionDefinition2 function = comparison.GetLeft() as FunctionDefinition2;
            if (function == null || function.GetArguments().Count != 2)
                return;

            StringFunctionKind kind = StringFunctionKind.None;
            switch (comparison.ExpressionKind)
            {
                case ExpressionKind2.Equals:
                    // IndexOf = 1 means the text occurs at the start, so it becomes StartsWith;
                    // Right = value becomes EndsWith. Under >, only IndexOf > 0 is accepted, and
                    // it becomes Contains.
                    if (function.GetName() == "IndexOf")
                        kind = StringFunctionKind.StartsWith;
                    else if (function.GetName() == "Right")
                        kind = StringFunctionKind.EndsWith;
                    break;
                case ExpressionKind2.GreaterThan:
                    if (function.GetName() == "IndexOf")
                        kind = StringFunctionKind.Contains;
                    else
                        return;
                    break;
                default:
                    return;
            }
            if (kind == StringFunctionKind.None)
                return;

            if (kind == StringFunctionKind.StartsWith || kind == StringFunctionKind.Contains)
            {
                if (!comparison.GetRight().IsKind(ExpressionKind2.Constant))
                    return;
                ConstantExpression constant = (ConstantExpression)comparison.GetRight();
                if (constant.Value == null)
                    return;
                // The constant is compared as text, so IndexOf compared with the integer 1 matches
                // through ToString. Any other position, such as 2, leaves the comparison as it is.
                string text = constant.Value.ToString();
                switch (kind)
                {
                    case StringFunctionKind.StartsWith:
                        if (text != "1")
                            return;
                        break;
                    case StringFunctionKind.Contains:
                        if (text != "0")
                            return;
                        break;
                }
            }

            DbExpression2 first = function.GetArguments()[0];
            DbExpression2 second = function.GetArguments()[1];
            if (kind == StringFunctionKind.StartsWith || kind == StringFunctionKind.Contains)
            {
                // IndexOf takes the searched-for text first and the searched string second, so the
                // two arguments are passed swapped. IndexOf('ab', Name) = 1 becomes Name LIKE
                // 'ab%'.
                result = BuildLikePattern(second, first, kind);
                return;
            }

            // In the EndsWith case the second argument is the length expression. When that
            // expression's first argument is a registered parameter instance and the compared
            // value is not a parameter of the same name, the parameter is removed from Parameters
            // because the LIKE no longer references it.
            FunctionDefinition2 lengthFunction = second as FunctionDefinition2;
            if (lengthFunction != null && lengthFunction.GetArguments().Count > 0)
            {
                DbParameter2 parameter = lengthFunction.GetArguments()[0] as DbParameter2;
                DbParameter2 compared = comparison.GetRight() as DbParameter2;
                if (parameter != null && (compared == null || compared.ParameterName != parameter.ParameterName))
                {
                    DbParameter2 registered = Parameters.FirstOrDefault(p => ReferenceEquals(p, parameter));
                    if (registered != null)
                    {
                        Parameters.Remove(registered);
                    }
                }
            }
            // For Right(Name, n) = v the first argument is the searched string and the compared
            // value becomes the pattern, giving Name LIKE '%' followed by v.
            result = BuildLikePattern(first, comparison.GetRight(), kind);
        }

        protected virtual BetweenExpression BuildLikePattern(DbExpression2 argument, DbExpression2 pattern, StringFunctionKind kind)
        {
            // The escape starts as the empty placeholder and becomes '~' only when a constant
            // pattern needed escaping.
            DbExpression2 escape = new ParameterReference();
            DbExpression2 value = pattern;
            if (value.IsKind(ExpressionKind2.Constant))
            {
                ConstantExpression constant = (ConstantExpression)value;
                string text = constant.Value as string;
                if (!string.IsNullOrEmpty(text))
                {
                    // Wildcards in the searched text match themselves, escaped with '~', unless
                    // NoEscapeLike (UseAliases) leaves the text as it is.
                    if (!ComponentRegistry.GenerationOptions.UseAliases() && text.IndexOfAny(new[] { '%', '_', '~' }) >= 0)
                    {
                        // Every '~' is doubled first, so escapes added for '%' and '_' are not
                        // escaped again. For StartsWith on 50%_off the pattern becomes 50~%~_off%
                        // with '~' as the escape.
                        text = text.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
                        escape = ConstantExpression.Create("~", PrimitiveKind.String, constant.GetFlags(), typeof(string));
                    }
                    // Contains on abc gives %abc%, and EndsWith gives %abc.
                    switch (kind)
                    {
                        case StringFunctionKind.StartsWith:
                            text += "%";
                            break;
                        case StringFunctionKind.Contains:
                            text = "%" + text + "%";
                            break;
                        case StringFunctionKind.EndsWith:
                            text = "%" + text;
                            break;
                    }
                    // The constant is edited in place, so that ConstantExpression object now holds
                    // the finished pattern and becomes the predicate's pattern.
                    constant.Value = text;
                    return CreatePredicate(argument, value, escape);
                }
            }

            // Non-constant or empty patterns are built at run time with Edm.Concat. Wildcard
            // characters inside the value are not escaped on this path.
            FunctionCall concat = FunctionCall.Create("Edm", "Concat", PrimitiveKind.String);
            // The wildcard literal takes the store type of the pattern, else of the searched value.
            ColumnMapping typed = value.ToSql() ?? argument.ToSql();
            // The wildcard literal takes the store type of the pattern, else that of the searched
            // value, else the default flags. Concatenating two differently typed strings is
            // avoided where a type is known.
            ConstantExpression wildcard = ConstantExpression.Create("%", PrimitiveKind.String, typed != null ? typed.DatabaseSpecificType : ValueNodeBase.DefaultFlags, typeof(string));
            switch (kind)
            {
                case StringFunctionKind.StartsWith:
                    concat.GetArguments().Add(value);
                    concat.GetArguments().Add(wildcard);
                    break;
                case StringFunctionKind.Contains:
                    concat.GetArguments().Add(wildcard);
                    // Contains nests two Concat calls, giving Concat('%', Concat(value, '%')).
                    FunctionCall innerConcat = FunctionCall.Create("Edm", "Concat", PrimitiveKind.String);
                    innerConcat.GetArguments().Add(value);
                    innerConcat.GetArguments().Add(wildcard);
                    concat.GetArguments().Add(innerConcat);
                    break;
                case StringFunctionKind.EndsWith:
                    concat.GetArguments().Add(wildcard);
                    concat.GetArguments().Add(value);
                    break;
            }
            return CreatePredicate(argument, concat, escape);
        }

        protected virtual BetweenExpression CreatePredicate(DbExpression2 argument, DbExpression2 pattern, DbExpression2 escape)
        {
            // The QuoteNames option turns on case normalization of both sides. The UseAliases
            // option attaches an empty placeholder as the predicate's upper operand.
            BetweenExpression like = BetweenExpression.Create(argument, pattern, escape);
            if (ComponentRegistry.GenerationOptions.QuoteNames())
            {
                like = NormalizeCaseSensitivity(like);
            }
            if (ComponentRegistry.GenerationOptions.UseAliases())
            {
                like.SetUpper(new ParameterReference());
            }
            return like;
        }

        protected virtual BetweenExpression NormalizeCaseSensitivity(BetweenExpression like)
        {
            // Value and lower bound hold the argument and the pattern of the LIKE. Both go into
            // the same case function, ToUpper unless one side already calls Edm.ToLower.
            DbExpression2 argument = like.GetValue();
            DbExpression2 pattern = like.GetLower();
            bool upper = CanUseDirectComparison(argument, pattern);
            argument = WrapWithCase(argument, upper);
            pattern = WrapWithCase(pattern, upper);
            like.SetValue(argument);
            like.SetLower(pattern);
            return like;
        }

        #endregion

        #region Conditions

        protected virtual DbExpression2 RewriteOrExpression(LogicalExpression expression)
        {
            // The default starts from the OR node itself and lets ApplyOrOptimization replace it.
            DbExpression2 result = expression;
            ApplyOrOptimization(expression, ref result);
            return result;
        }

        protected void ApplyOrOptimization(LogicalExpression expression, ref DbExpression2 result)
        {
            ConditionNormalizer collector = Collector;
            // If the normalizer can rewrite the OR, its root expression becomes the result and the
            // OR node is not registered. Otherwise the OR's operands may still be registered as
            // constant groups.
            if (collector.TryNormalize(expression))
            {
                result = collector.RootExpression();
                return;
            }
            if (collector.IsGroupingEnabled())
            {
                CollectConstants((BinaryExpression2)expression);
            }
        }

        private void CollectConstants(EqualityExpression expression)
        {
            CollectConstants((BinaryExpression2)expression);
        }

        private void CollectConstants(BinaryExpression2 expression)
        {
            // Each side is checked separately, so an expression with a constant group on both
            // sides is registered twice, once per group.
            if (expression.GetLeft().IsKind(ExpressionKind2.ConstantGroup))
            {
                ConditionNormalizer collector = Collector;
                if (collector.IsGroupingEnabled())
                {
                    collector.RegisterPending(expression, (ConstantGroup)expression.GetLeft());
                }
            }
            if (expression.GetRight().IsKind(ExpressionKind2.ConstantGroup))
            {
                ConditionNormalizer collector = Collector;
                if (collector.IsGroupingEnabled())
                {
                    collector.RegisterPending(expression, (ConstantGroup)expression.GetRight());
                }
            }
        }

        private void CollectConstants(NotExpression2 expression)
        {
            // Only the operand of the negation can hold a constant group.
            if (expression.GetOperand().IsKind(ExpressionKind2.ConstantGroup))
            {
                ConditionNormalizer collector = Collector;
                if (collector.IsGroupingEnabled())
                {
                    collector.RegisterPending(expression, (ConstantGroup)expression.GetOperand());
                }
            }
        }

        private void CollectConstants(SetClause expression)
        {
            // For a filter, only the predicate can hold a constant group.
            if (expression.GetValue().IsKind(ExpressionKind2.ConstantGroup))
            {
                ConditionNormalizer collector = Collector;
                if (collector.IsGroupingEnabled())
                {
                    collector.RegisterPending(expression, (ConstantGroup)expression.GetValue());
                }
            }
        }

        protected virtual ConditionNormalizer CreateCollector()
        {
            // Virtual factory called once by the Collector getter.
            return new ConditionNormalizer();
        }

        /// <summary>
        /// Removes duplicate constants from the collected constant groups and rewrites the groups.
        /// </summary>
        private void DeduplicateConstantGroups()
        {
            if (_collector == null)
                return;
            // The lists are created once and reused for every group. Their capacities are only
            // starting sizes, and lists grow past them as needed.
            List<int> hashes = new List<int>(1024);
            List<object> values = new List<object>(1024);
            List<ConstantExpression> duplicates = new List<ConstantExpression>(32);
            foreach (ConstantGroup group in _collector.ConditionList())
            {
                hashes.Clear();
                duplicates.Clear();
                foreach (ConstantExpression constant in group.GetConstants())
                {
                    object value = constant.Value;
                    int hash = constant.Value.GetHashCode();
                    // A constant counts as a duplicate when its hash was seen earlier in this
                    // group and its value is already in the values list. The hash check skips the
                    // slower value search for new hashes.
                    if (hashes.Contains(hash))
                    {
                        if (values.Contains(value))
                        {
                            duplicates.Add(constant);
                        }
                        else
                        {
                            values.Add(value);
                        }
                    }
                    else
                    {
                        hashes.Add(hash);
                        values.Add(value);
                    }
                }
                // Removal happens only after the group's constants have all been read. Each
                // duplicate object is removed from the group's value list.
                foreach (ConstantExpression duplicate in duplicates)
                {
                    group.GetValues().Remove(duplicate);
                }
            }
            // Groups are rewritten only when grouping is enabled; otherwise only the duplicates
            // are removed.
            if (_collector.IsGroupingEnabled())
            {
                _collector.RewriteGroups();
            }
        }

        /// <summary>
        /// Drops the redundant second branch of "CASE WHEN NOT IsEmpty THEN true WHEN IsEmpty THEN false END" over a single row table.
        /// </summary>
        private void SimplifyProjection(AssignmentExpression projection)
        {
            // Every test must pass for the rewrite. The projection must be a one-column row whose
            // value is a CASE with two branches and a NULL else, read from a variable whose name
            // starts with SingleRowTable over a one-constant row.
            if (!projection.Value.IsKind(ExpressionKind2.NewInstance))
                return;
            BindingListExpression row = (BindingListExpression)projection.Value;
            if (row.Bindings.Count != 1 || !row.Bindings[0].Expression.IsKind(ExpressionKind2.Case))
                return;
            CaseExpression caseExpression = (CaseExpression)row.Bindings[0].Expression;
            if (caseExpression.GetWhens().Count != 2 || !caseExpression.GetElse().IsKind(ExpressionKind2.Null))
                return;
            DbExpression2 firstWhen = caseExpression.GetWhens()[0];
            DbExpression2 secondWhen = caseExpression.GetWhens()[1];
            if (!firstWhen.IsKind(ExpressionKind2.Not) || !secondWhen.IsKind(ExpressionKind2.IsEmpty))
                return;
            if (!((NotExpression2)firstWhen).GetOperand().IsKind(ExpressionKind2.IsEmpty))
                return;
            DbExpression2 firstThen = caseExpression.GetThens()[0];
            DbExpression2 secondThen = caseExpression.GetThens()[1];
            if (!firstThen.IsKind(ExpressionKind2.Constant) || !secondThen.IsKind(ExpressionKind2.Constant))
                return;
            ConstantExpression consLeft = (ConstantExpression)firstThen;
            ConstantExpression consRight = (ConstantExpression)secondThen;
            if (consLeft.GetValueType() != PrimitiveKind.Boolean || consRight.GetValueType() != PrimitiveKind.Boolean)
                return;
            // The first THEN must be true and the second false; null values or any other pair
            // leave the CASE unchanged.
            if (consLeft.Value == null || consRight.Value == null || !(bool)consLeft.Value || (bool)consRight.Value)
                return;
            if (!projection.Target.Expression.IsKind(ExpressionKind2.NewInstance))
                return;
            if (!projection.Target.VariableName.StartsWith("SingleRowTable"))
                return;
            BindingListExpression source = (BindingListExpression)projection.Target.Expression;
            if (source.Bindings.Count != 1 || !source.Bindings[0].Expression.IsKind(ExpressionKind2.Constant))
                return;
            // The false branch becomes the ELSE, and its THEN and WHEN are removed at index 1,
            // which leaves CASE WHEN NOT IsEmpty THEN true ELSE false.
            caseExpression.SetElse(caseExpression.GetThens()[1]);
            caseExpression.GetThens().RemoveAt(1);
            caseExpression.GetWhens().RemoveAt(1);
        }

        /// <summary>
        /// Finds the typed value among the results of a CASE expression.
        /// </summary>
        protected static ColumnMapping FindCommonType(CaseExpression caseExpression)
        {
            // The candidates are tried in priority order: a property in ELSE, then the first
            // property among the THENs, then a value with a store specific type, then a value with
            // a known primitive kind, with ELSE checked before the THENs at each step. Null means
            // no branch carries type information.
            if (caseExpression.GetElse() != null && caseExpression.GetElse().IsKind(ExpressionKind2.Property))
            {
                return (ColumnMapping)caseExpression.GetElse();
            }
            foreach (DbExpression2 value in caseExpression.GetThens())
            {
                if (value.IsKind(ExpressionKind2.Property))
                {
                    return (ColumnMapping)value;
                }
            }
            if (caseExpression.GetElse() != null)
            {
                ColumnMapping elseValue = caseExpression.GetElse() as ColumnMapping;
                if (elseValue != null && elseValue.DatabaseSpecificType != ValueNodeBase.DefaultFlags)
                {
                    return elseValue;
                }
            }
            foreach (DbExpression2 value in caseExpression.GetThens())
            {
                ColumnMapping boundValue = value as ColumnMapping;
                if (boundValue != null && boundValue.DatabaseSpecificType != ValueNodeBase.DefaultFlags)
                {
                    return boundValue;
                }
            }
            if (caseExpression.GetElse() != null)
            {
                ColumnMapping elseValue = caseExpression.GetElse() as ColumnMapping;
                if (elseValue != null && elseValue.PrimitiveTypeKind != PrimitiveKind.Unknown)
                {
                    return elseValue;
                }
            }
            foreach (DbExpression2 value in caseExpression.GetThens())
            {
                ColumnMapping boundValue = value as ColumnMapping;
                if (boundValue != null && boundValue.PrimitiveTypeKind != PrimitiveKind.Unknown)
                {
                    return boundValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops the redundant second branch of "CASE WHEN c THEN true WHEN NOT c THEN false END".
        /// </summary>
        private void SimplifyCase(CaseExpression caseExpression)
        {
            // Two branches with a NULL else are required. The first THEN must be true and the
            // second false.
            if (caseExpression.GetWhens().Count != 2 || !caseExpression.GetElse().IsKind(ExpressionKind2.Null))
                return;
            DbExpression2 firstThen = caseExpression.GetThens()[0];
            DbExpression2 secondThen = caseExpression.GetThens()[1];
            if (!firstThen.IsKind(ExpressionKind2.Constant) || !secondThen.IsKind(ExpressionKind2.Constant))
                return;
            ConstantExpression consLeft = (ConstantExpression)firstThen;
            ConstantExpression consRight = (ConstantExpression)secondThen;
            if (consLeft.GetValueType() != PrimitiveKind.Boolean || consRight.GetValueType() != PrimitiveKind.Boolean)
                return;
            if (consLeft.Value == null || consRight.Value == null || !(bool)consLeft.Value || (bool)consRight.Value)
                return;
            DbExpression2 firstWhen = caseExpression.GetWhens()[0];
            DbExpression2 secondWhen = caseExpression.GetWhens()[1];
            // Exactly one of the WHENs must be a negation, and its operand must be equivalent to
            // the other WHEN. Two negations or none leave the CASE unchanged.
            if (!firstWhen.IsKind(ExpressionKind2.Not) && secondWhen.IsKind(ExpressionKind2.Not))
            {
                if (!EquivalenceChecker.AreEquivalent(firstWhen, ((NotExpression2)secondWhen).GetOperand()))
                    return;
            }
            else if (firstWhen.IsKind(ExpressionKind2.Not) && !secondWhen.IsKind(ExpressionKind2.Not))
            {
                if (!EquivalenceChecker.AreEquivalent(((NotExpression2)firstWhen).GetOperand(), secondWhen))
                    return;
            }
            else
            {
                return;
            }
            // The false branch becomes the ELSE, so CASE WHEN c THEN true WHEN NOT c THEN false
            // becomes CASE WHEN c THEN true ELSE false.
            caseExpression.SetElse(caseExpression.GetThens()[1]);
            caseExpression.GetThens().RemoveAt(1);
            caseExpression.GetWhens().RemoveAt(1);
        }

        protected virtual DbExpression2 RewriteComparison(ComparisonExpression2 comparison)
        {
            // A constant or parameter on the left of = or <> moves to the right, provided the
            // right side is neither, so 5 = x becomes x = 5. The helpers below expect the function
            // on the left and the constant on the right.
            if (comparison.IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Equals, ExpressionKind2.NotEquals })
                && comparison.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Constant, ExpressionKind2.ParameterReference })
                && !comparison.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Constant, ExpressionKind2.ParameterReference }))
            {
                DbExpression2 left = comparison.GetLeft();
                comparison.SetLeft(comparison.GetRight());
                comparison.SetRight(left);
            }
            return comparison;
        }

        /// <summary>
        /// Returns false if one of the expressions is already converted to lower case.
        /// </summary>
        protected bool CanUseDirectComparison(DbExpression2 leftParam, DbExpression2 rightParam)
        {
            // The result is used as the upper flag of WrapWithCase. When either side already calls
            // Edm.ToLower, both sides end up in ToLower and that side is not wrapped again.
            if (leftParam.IsKind(ExpressionKind2.Function))
            {
                NamedFunctionCall function = leftParam as NamedFunctionCall;
                if (function != null && function.GetQualifier() == "Edm" && function.GetName() == "ToLower")
                    return false;
            }
            if (rightParam.IsKind(ExpressionKind2.Function))
            {
                NamedFunctionCall function = rightParam as NamedFunctionCall;
                if (function != null && function.GetQualifier() == "Edm" && function.GetName() == "ToLower")
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Makes a string comparison case insensitive by wrapping both sides into the same case conversion.
        /// </summary>
        protected void RewriteCaseInsensitiveComparison(ref ComparisonExpression2 comparison, ref DbExpression2 result)
        {
            // The case-insensitive rewrite applies only to queries (not to the key predicates of
            // modifications) and only to = and <> between two string-typed sides.
            if (TargetDialect != ReturnMode.Query)
                return;
            // The Parameterized generation option must also be on.
            if (!ComponentRegistry.GenerationOptions.Parameterized())
                return;
            if (!comparison.IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Equals, ExpressionKind2.NotEquals }))
                return;
            // Both sides need a known mapping of PrimitiveKind.String; comparisons with an untyped
            // side are left as they are.
            ColumnMapping leftType = comparison.GetLeft().ToSql();
            ColumnMapping rightType = comparison.GetRight().ToSql();
            if (leftType == null || rightType == null)
                return;
            if (leftType.PrimitiveTypeKind != PrimitiveKind.String || rightType.PrimitiveTypeKind != PrimitiveKind.String)
                return;
            // a.Name = @p becomes ToUpper(a.Name) = ToUpper(@p). If the left side is already
            // ToLower(a.Name), it is kept and only @p is wrapped in ToLower.
            bool upper = CanUseDirectComparison(comparison.GetLeft(), comparison.GetRight());
            FunctionCall newLeft = WrapWithCase(comparison.GetLeft(), upper);
            FunctionCall newRight = WrapWithCase(comparison.GetRight(), upper);
            comparison.SetLeft(newLeft);
            comparison.SetRight(newRight);
        }

        protected FunctionCall WrapWithCase(DbExpression2 expression, bool upper)
        {
            string functionName = upper ? "ToUpper" : "ToLower";
            if (expression.IsKind(ExpressionKind2.Function))
            {
                NamedFunctionCall function = expression as NamedFunctionCall;
                // An operand already wrapped in the requested Edm function is returned as is, so
                // repeated normalization never nests the same call.
                if (function != null && function.GetQualifier() == "Edm" && function.GetName() == functionName)
                {
                    return (FunctionCall)function;
                }
            }
            FunctionCall result = FunctionCall.Create("Edm", functionName, PrimitiveKind.String);
            result.GetArguments().Add(expression);
            ColumnMapping boundValue = expression as ColumnMapping;
            if (boundValue != null)
            {
                // The wrapper takes the operand's store specific type as its flags, so the
                // converted value keeps the operand's store type.
                result.SetFlags(boundValue.DatabaseSpecificType);
            }
            return result;
        }

        protected virtual DbExpression2 RewriteCast(CastExpression2 expression)
        {
            // Default leaves the cast unchanged. Derived classes can drop or replace casts their
            // store does not need.
            return expression;
        }

        /// <summary>
        /// Replaces the comparison of a boolean store function with a boolean constant by the function itself or its negation.
        /// </summary>
        protected bool TryRewriteBooleanFunction(ComparisonExpression2 comparison, ref DbExpression2 result)
        {
            // Only = and <> between a store-namespace boolean function on the left and a boolean
            // constant on the right qualify; anything else returns false with result untouched.
            if (!comparison.IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Equals, ExpressionKind2.NotEquals }))
                return false;
            FunctionCall function = comparison.GetLeft() as FunctionCall;
            if (function == null || function.GetNamespace() != StoreNamespace)
                return false;
            if (function.GetValueType() != PrimitiveKind.Boolean)
                return false;
            ConstantExpression constExpr = comparison.GetRight() as ConstantExpression;
            if (constExpr == null || !(constExpr.Value is bool))
                return false;
            // f = true and f <> false both keep the function itself. f = false and f <> true use
            // the node ExpressionFactory.CreateNull builds over it. Either way the method returns
            // true.
            if (comparison.IsKind(ExpressionKind2.Equals) && (bool)constExpr.Value
              || comparison.IsKind(ExpressionKind2.NotEquals) && !(bool)constExpr.Value)
            {
                result = function;
            }
            else
            {
                result = ExpressionFactory.CreateNull(function);
            }
            return true;
        }

        /// <summary>
        /// Extends the equality of a nullable value with a parameter so that two nulls are treated as equal.
        /// </summary>
        protected void RewriteNullComparison(ComparisonExpression2 comparison, ref DbExpression2 result)
        {
            // The FullyQualified option must be on and the comparison must be an equality.
            if (!ComponentRegistry.GenerationOptions.FullyQualified())
                return;
            if (!comparison.IsKind(ExpressionKind2.Equals))
                return;
            // After peeling off CASE branches, arithmetic with a constant and single-argument
            // functions, the right side must be a parameter reference.
            if (!UnwrapOperand(comparison.GetRight(), ExpressionKind2.ParameterReference).IsKind(ExpressionKind2.ParameterReference))
                return;
            // The left side must not reduce to a constant, and a property found there must be
            // nullable. A non-nullable column can never equal a null parameter, so no extra branch
            // is needed.
            DbExpression2 operand = UnwrapOperand(comparison.GetLeft(), ExpressionKind2.Property);
            if (operand.IsKind(ExpressionKind2.Constant))
                return;
            if (operand.IsKind(ExpressionKind2.Property) && !((PropertyReference)operand).IsNullable)
                return;
            // Both null tests use the operands peeled with the All kind, which strips arithmetic
            // and functions but does not search CASE branches.
            operand = UnwrapOperand(comparison.GetLeft(), ExpressionKind2.All);
            NotExpression3 leftIsNull = ExpressionFactory.CreateSelector(operand);
            NotExpression3 rightIsNull = ExpressionFactory.CreateSelector(UnwrapOperand(comparison.GetRight(), ExpressionKind2.All));
            EqualityExpression bothNull = ExpressionFactory.CreateBinary(leftIsNull, rightIsNull);
            // The null tests are joined with the node type Visit(DbAndExpression) builds, and the
            // result with the type Visit(DbOrExpression) builds, giving (original) OR (left IS
            // NULL AND right IS NULL).
            LogicalExpression condition = ExpressionFactory.CreateAnd(result, bothNull);
            result = condition;
        }

        private DbExpression2 UnwrapOperand(DbExpression2 expression, ExpressionKind2 kind)
        {
            // CASE branches are searched only when looking for a parameter reference, ELSE first
            // and then each THEN. If no branch reduces to that kind, the CASE itself is returned.
            if (kind == ExpressionKind2.ParameterReference)
            {
                CaseExpression caseExpression = expression as CaseExpression;
                if (caseExpression != null)
                {
                    if (caseExpression.GetElse() != null)
                    {
                        DbExpression2 found = UnwrapOperand(caseExpression.GetElse(), kind);
                        if (found != null && found.IsKind(kind))
                        {
                            return found;
                        }
                    }
                    foreach (DbExpression2 value in caseExpression.GetThens())
                    {
                        DbExpression2 found = UnwrapOperand(value, kind);
                        if (found != null && found.IsKind(kind))
                        {
                            return found;
                        }
                    }
                    return expression;
                }
            }
            InListExpression arithmetic = expression as InListExpression;
            // Arithmetic with exactly one constant operand reduces to the other operand, and a
            // unary one reduces to its only item. With two constant items, the second is returned.
            // x + 1 becomes x.
            if (arithmetic != null && arithmetic.IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Plus, ExpressionKind2.Minus, ExpressionKind2.Multiply, ExpressionKind2.Divide, ExpressionKind2.UnaryMinus }))
            {
                if (arithmetic.Items().Count == 2)
                {
                    DbExpression2 first = arithmetic.Items()[0];
                    DbExpression2 second = arithmetic.Items()[1];
                    if (first.IsKind(ExpressionKind2.Constant))
                    {
                        return UnwrapOperand(second, kind);
                    }
                    if (second.IsKind(ExpressionKind2.Constant))
                    {
                        return UnwrapOperand(first, kind);
                    }
                }
                else if (arithmetic.Items().Count == 1)
                {
                    return UnwrapOperand(arithmetic.Items()[0], kind);
                }
            }
            FunctionCall function = expression as FunctionCall;
            if (function != null)
            {
                // A single-argument function reduces to its argument, so Upper(@p) becomes @p. A
                // two-argument function with a constant argument reduces to the other argument.
                if (function.GetArguments().Count == 1)
                {
                    return UnwrapOperand(function.GetArguments()[0], kind);
                }
                if (function.GetArguments().Count == 2)
                {
                    DbExpression2 first = function.GetArguments()[0];
                    DbExpression2 second = function.GetArguments()[1];
                    if (first.IsKind(ExpressionKind2.Constant))
                    {
                        return UnwrapOperand(second, kind);
                    }
                    if (second.IsKind(ExpressionKind2.Constant))
                    {
                        return UnwrapOperand(first, kind);
                    }
                }
            }
            // Anything not matched is returned unchanged. Callers then check its kind instead of
            // testing for null.
            return expression;
        }

        protected ColumnMapping ResolveCommonType(DbExpression2 target, DbExpression2 source)
        {
            // A common type exists only when both sides map to PrimitiveKind.String. The source's
            // mapping is then returned.
            if (!HasValidType(target.ToSql()) || !HasValidType(source.ToSql()))
                return null;
            return source.ToSql();
        }

        protected bool HasValidType(ColumnMapping value)
        {
            if (value == null)
                return false;
            if (value.PrimitiveTypeKind != PrimitiveKind.String)
                return false;
            return true;
        }

        protected ColumnMapping ResolveBooleanType(DbExpression2 target, DbExpression2 source)
        {
            // Both sides must map to PrimitiveKind.Binary; the source's mapping is returned,
            // otherwise null.
            if (!IsBooleanType(target.ToSql()) || !IsBooleanType(source.ToSql()))
                return null;
            return source.ToSql();
        }

        protected bool IsBooleanType(ColumnMapping value)
        {
            if (value == null)
                return false;
            if (value.PrimitiveTypeKind != PrimitiveKind.Binary)
                return false;
            return true;
        }

        #endregion

        #region Union columns

        /// <summary>
        /// Propagates the database specific types between the columns of the UNION ALL branches.
        /// </summary>
        protected void InitializeUnion(QualifiedExpression unionAll, TypeUsage typeUsage)
        {
            // The result type's column bindings are kept for RegisterBinding. A type that cannot
            // be described as columns stops translation with InvalidOperationException.
            _unionBindings = TranslateTypeUsage(typeUsage);
            if (_unionBindings == null)
            {
                throw new InvalidOperationException("Unexpected DbUnionAll empty TypeUsage result set.");
            }
            List<List<DbExpression2>> projections = new List<List<DbExpression2>>();
            List<List<DbExpression2>> nestedProjections = new List<List<DbExpression2>>();
            // A count of zero or less means the union sides are not plain projections of rows, and
            // then no types are passed on.
            int columnCount = CollectUnionColumns(unionAll, projections, nestedProjections);
            if (columnCount > 0)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    List<DbExpression2> targets = new List<DbExpression2>();
                    List<DbExpression2> sources = new List<DbExpression2>();
                    for (int row = 0; row < projections.Count; row++)
                    {
                        // Per column, NULL values are targets that need a type. Properties, and
                        // CASE values with a typed branch, are sources that can provide one.
                        DbExpression2 value = projections[row][column];
                        if (value.IsKind(ExpressionKind2.Null))
                        {
                            targets.Add((ParameterReference)value);
                        }
                        else if (value.IsKind(ExpressionKind2.Property))
                        {
                            sources.Add((PropertyReference)value);
                        }
                        else if (value.IsKind(ExpressionKind2.Case))
                        {
                            DbExpression2 source = FindCommonType((CaseExpression)value) as DbExpression2;
                            if (source != null)
                            {
                                sources.Add(source);
                            }
                        }
                    }
                    // Rows from nested unions are always targets, and only when they have at least
                    // column + 1 values.
                    foreach (List<DbExpression2> nestedRow in nestedProjections)
                    {
                        if (nestedRow.Count >= column + 1)
                        {
                            DbExpression2 nestedValue = nestedRow[column];
                            targets.Add(nestedValue);
                        }
                    }
                    // The union's own result binding for this column is always a target, so the
                    // outer column receives the type as well.
                    targets.Add(_unionBindings.Bindings[column].Expression);
                    // Only the first source's type is used. With sources [p1, p2] and targets
                    // [null1, bindingN], p1's type is offered to both targets.
                    if (targets.Count > 0 && sources.Count > 0)
                    {
                        DbExpression2 typeSource = sources[0];
                        foreach (DbExpression2 target in targets)
                        {
                            ApplyDatabaseType(typeSource, target);
                        }
                    }
                }
            }
        }

        protected virtual void ApplyDatabaseType(DbExpression2 source, DbExpression2 target)
        {
            // The type is copied only when ResolveCommonType accepts both sides, which by default
            // means two string values. The target is cast to ColumnMapping only after that check.
            ColumnMapping commonType = ResolveCommonType(target, source);
            if (commonType != null)
            {
                ((ColumnMapping)target).DatabaseSpecificType = commonType.DatabaseSpecificType;
            }
        }

        private int CollectUnionColumns(QualifiedExpression unionAll, List<List<DbExpression2>> projections, List<List<DbExpression2>> nestedProjections)
        {
            // Returns 0 when either side is not a projection and -1 when either side does not
            // project a row or the two rows differ in column count; otherwise the column count.
            if (!unionAll.GetLeft().IsKind(ExpressionKind2.Project) || !unionAll.GetRight().IsKind(ExpressionKind2.Project))
                return 0;
            AssignmentExpression left = (AssignmentExpression)unionAll.GetLeft();
            AssignmentExpression right = (AssignmentExpression)unionAll.GetRight();
            if (!left.Value.IsKind(ExpressionKind2.NewInstance) || !right.Value.IsKind(ExpressionKind2.NewInstance))
                return -1;
            BindingListExpression leftRow = (BindingListExpression)left.Value;
            BindingListExpression rightRow = (BindingListExpression)right.Value;
            if (leftRow.Bindings.Count == 0 || leftRow.Bindings.Count != rightRow.Bindings.Count)
                return -1;
            int count = leftRow.Bindings.Count;
            // A side that itself reads from a UNION ALL has its own projection rows collected as
            // nested targets, and the inner union's rows are gathered first.
            if (left.Target.Expression.IsKind(ExpressionKind2.UnionAll))
            {
                CollectNestedUnionColumns(count, (QualifiedExpression)left.Target.Expression, projections, nestedProjections);
                nestedProjections.Add(leftRow.Bindings.Select(binding => binding.Expression).ToList());
            }
            else
            {
                projections.Add(leftRow.Bindings.Select(binding => binding.Expression).ToList());
            }
            if (right.Target.Expression.IsKind(ExpressionKind2.UnionAll))
            {
                CollectNestedUnionColumns(count, (QualifiedExpression)right.Target.Expression, projections, nestedProjections);
                nestedProjections.Add(rightRow.Bindings.Select(binding => binding.Expression).ToList());
            }
            else
            {
                projections.Add(rightRow.Bindings.Select(binding => binding.Expression).ToList());
            }
            return count;
        }

        private void CollectNestedUnionColumns(int count, QualifiedExpression unionAll, List<List<DbExpression2>> projections, List<List<DbExpression2>> nestedProjections)
        {
            List<List<DbExpression2>> innerProjections = new List<List<DbExpression2>>();
            List<List<DbExpression2>> innerNestedProjections = new List<List<DbExpression2>>();
            int innerCount = CollectUnionColumns(unionAll, innerProjections, innerNestedProjections);
            // Inner rows are merged only when the inner union has the same column count as the
            // outer one; otherwise they are dropped and their columns get no type.
            if (count == innerCount)
            {
                projections.AddRange(innerProjections);
                nestedProjections.AddRange(innerNestedProjections);
            }
        }

        protected void RegisterBinding(VariableBinding binding)
        {
            // Only UNION ALL bindings are registered, and only after InitializeUnion has run. The
            // first registration for a variable name wins.
            if (binding.Expression.IsKind(ExpressionKind2.UnionAll) && _unionBindings != null && !_sqlSelectDic.ContainsKey(binding.VariableName))
            {
                _sqlSelectDic.Add(binding.VariableName, _unionBindings);
            }
        }

        protected void RegisterBindingRows(VariableBinding binding)
        {
            // The row reachable through the binding's expression is registered under the variable
            // name, unless that name already has one.
            BindingListExpression row = FindBindingList(binding.Expression);
            if (row != null && !_sqlSelectDic.ContainsKey(binding.VariableName))
            {
                _sqlSelectDic.Add(binding.VariableName, row);
            }
        }

        private BindingListExpression FindBindingList(DbExpression2 expression)
        {
            DbExpression2 previous = null;
            // The chain is followed through skip, nested access, limit, filter, sort, projection,
            // UNION ALL and DISTINCT until a row is found. An unlisted kind leaves expression
            // unchanged, so the loop ends when the step makes no progress.
            while (!expression.IsKind(ExpressionKind2.NewInstance) && !ReferenceEquals(expression, previous))
            {
                previous = expression;
                switch (expression.ExpressionKind)
                {
                    case ExpressionKind2.Skip:
                        expression = ((NestedSelectExpression)expression).GetInput().Expression;
                        break;
                    case ExpressionKind2.NestedAccess:
                        expression = ((NestedAccess)expression).Instance;
                        break;
                    case ExpressionKind2.Limit:
                        expression = ((BinaryExpression)expression).GetLeft();
                        break;
                    case ExpressionKind2.Filter:
                        expression = ((SetClause)expression).GetProperty().Expression;
                        break;
                    case ExpressionKind2.Sort:
                        expression = ((SortExpression)expression).GetInput().Expression;
                        break;
                    case ExpressionKind2.Project:
                        expression = ((AssignmentExpression)expression).Value;
                        break;
                    case ExpressionKind2.UnionAll:
                        QualifiedExpression unionAll = (QualifiedExpression)expression;
                        // A union is followed into its left side when that side is a projection,
                        // otherwise into its right side.
                        if (unionAll.GetLeft().ExpressionKind == ExpressionKind2.Project)
                        {
                            expression = unionAll.GetLeft();
                        }
                        else
                        {
                            expression = unionAll.GetRight();
                        }
                        break;
                    case ExpressionKind2.Distinct:
                        expression = ((DistinctExpression)expression).GetOperand();
                        break;
                }
            }
            if (expression.IsKind(ExpressionKind2.NewInstance))
            {
                return (BindingListExpression)expression;
            }
            return null;
        }

        /// <summary>
        /// Takes over the database specific type of the bound column for the specified property.
        /// </summary>
        protected void ApplyPropertyType(PropertyReference property, DbPropertyExpression expression)
        {
            // Nothing is done until a binding row has been registered, or when the property's
            // instance is not itself a property expression.
            if (_sqlSelectDic.Count == 0)
                return;
            if (expression.Instance.ExpressionKind != DbExpressionKind.Property)
                return;
            // The instance property's name is the variable name under which the row was
            // registered, and the property's own name selects the column in that row.
            string instanceName = ((DbPropertyExpression)expression.Instance).Property.Name;
            BindingListExpression row;
            if (!_sqlSelectDic.TryGetValue(instanceName, out row))
                return;
            VariableBinding binding = row.Bindings.FirstOrDefault(item => item.VariableName == property.PropertyName);
            if (binding == null)
                return;
            DbExpression2 value = binding.Expression;
            // A CASE column gives its common type's store type when one exists. Otherwise any
            // ValueNodeBase column passes its flags on directly.
            if (value is CaseExpression)
            {
                ColumnMapping commonType = FindCommonType((CaseExpression)value);
                if (commonType != null)
                {
                    property.SetFlags(commonType.DatabaseSpecificType);
                    return;
                }
            }
            if (value is ValueNodeBase)
            {
                ValueNodeBase node = (ValueNodeBase)value;
                property.SetFlags(node.GetFlags());
            }
        }

        #endregion

        /// <summary>
        /// Hook called once per TranslateExpression with the unsimplified result; the default does
        /// nothing.
        /// </summary>
        protected virtual void OnExpressionVisited(DbExpression2 expression)
        {
        }

        public virtual void FinishTranslation()
        {
            // Call this after the last TranslateExpression on the instance, since constant groups
            // from every translation are deduplicated here together.
            DeduplicateConstantGroups();
        }

        /// <summary>
        /// Removes a projection that only repeats the columns of a DISTINCT over another projection.
        /// </summary>
        private DbExpression2 SimplifyDistinctProjection(DbExpression2 expression)
        {
            // Returns the expression unchanged unless it is a row projection over DISTINCT.
            if (!expression.IsKind(ExpressionKind2.Project))
                return expression;
            AssignmentExpression projection = (AssignmentExpression)expression;
            if (!projection.Value.IsKind(ExpressionKind2.NewInstance))
                return expression;
            BindingListExpression row = (BindingListExpression)projection.Value;
            if (projection.Target.Expression.IsKind(ExpressionKind2.Distinct))
            {
                DistinctExpression distinct = (DistinctExpression)projection.Target.Expression;
                string variableName = projection.Target.VariableName;
                // Each column of the outer row must be a property of the DISTINCT variable under
                // its own name, such as a.X AS X. Any computed or renamed column keeps the outer
                // projection.
                foreach (VariableBinding binding in row.Bindings)
                {
                    if (binding.Expression.IsKind(ExpressionKind2.Property))
                    {
                        PropertyReference property = (PropertyReference)binding.Expression;
                        if (property.Owner == variableName && property.PropertyName == binding.VariableName)
                        {
                            continue;
                        }
                    }
                    return expression;
                }
                // Only a DISTINCT directly over a row projection can be collapsed; otherwise the
                // outer projection is kept.
                if (distinct.GetOperand().IsKind(ExpressionKind2.Project))
                {
                    AssignmentExpression innerProjection = (AssignmentExpression)distinct.GetOperand();
                    if (!innerProjection.Value.IsKind(ExpressionKind2.NewInstance))
                        return expression;
                    BindingListExpression innerRow = (BindingListExpression)innerProjection.Value;
                    Dictionary<string, VariableBinding> mapping = new Dictionary<string, VariableBinding>(innerRow.Bindings.Count);
                    // The inner row cannot be narrower than the outer row. Every outer column must
                    // then find an unused inner column with the same name, or nothing is changed.
                    // The inner row is edited only after all the matches are found.
                    if (row.Bindings.Count > innerRow.Bindings.Count)
                        return expression;
                    List<VariableBinding> remaining = innerRow.Bindings.ToList();
                    List<VariableBinding> ordered = new List<VariableBinding>(remaining.Count);
                    foreach (VariableBinding binding in row.Bindings)
                    {
                        PropertyReference property = (PropertyReference)binding.Expression;
                        VariableBinding match = remaining.Where(item => item.VariableName == property.PropertyName).FirstOrDefault();
                        if (match == null)
                            return expression;
                        remaining.Remove(match);
                        ordered.Add(match);
                        mapping.Add(binding.VariableName, match);
                    }
                    // Matched inner columns are placed in the outer column order and unmatched
                    // ones after them. Inner X, Y, Z under outer Z, X become Z, X, Y.
                    innerRow.Bindings.Clear();
                    innerRow.Bindings.AddRange(ordered);
                    innerRow.Bindings.AddRange(remaining);
                    // Properties of the inner projection that refer to the outer variable are
                    // pointed at the instances of the matched columns.
                    ProjectionPropertyRewriter rewriter = new ProjectionPropertyRewriter(variableName, mapping);
                    rewriter.VisitProjection(innerProjection);
                    innerProjection.IsDeferred = true;
                    // The inner projection, marked IsDeferred, becomes the new root and is
                    // simplified again, so a stack of such pairs collapses step by step.
                    return SimplifyDistinctProjection(innerProjection);
                }
            }
            return expression;
        }

        /// <summary>
        /// Translates the specified expression as the operand of an IN predicate.
        /// </summary>
        public DbExpression2 TranslateInPredicate(DbExpression element)
        {
            // The flag is true only for the duration of this visit. Any nested visit, including
            // deeper ones, sees it set.
            IsInPredicate = true;
            DbExpression2 result = VisitExpression(element);
            IsInPredicate = false;
            return result;
        }

        public DbExpression2 VisitExpression(DbExpression element)
        {
            // Double dispatch: Accept calls back the Visit overload matching the runtime type of
            // element.
            return element.Accept<DbExpression2>(this);
        }

        /// <summary>
        /// Constructs the list of the translated expressions from the <see cref="System.Data.Common.CommandTrees.DbExpression"/> objects.
        /// </summary>
        /// <param name="elements">An enumeration of DbExpression objects.</param>
        /// <returns>A list of the translated expressions.</returns>
        public List<DbExpression2> TranslateExpressions(IList<DbExpression> elements)
        {
            // Elements are translated in list order, and an empty input yields an empty list.
            List<DbExpression2> sqlElements = new List<DbExpression2>();
            foreach (DbExpression element in elements)
            {
                sqlElements.Add(VisitExpression(element));
            }
            return sqlElements;
        }

        #region Nested classes

        /// <summary>
        /// Redirects the properties of the removed projection to the instances of the bound columns.
        /// </summary>
        private class ProjectionPropertyRewriter : ExpressionRewriterBase
        {
            /// <summary>
            /// Variable name whose property references get redirected to new instances.
            /// </summary>
            private string _owner;
            /// <summary>
            /// Maps an outer column name to the inner binding it was matched with.
            /// </summary>
            private Dictionary<string, VariableBinding> _mapping;

            public ProjectionPropertyRewriter(string owner, Dictionary<string, VariableBinding> mapping)
            {
                _owner = owner;
                _mapping = mapping;
            }

            public void VisitProjection(AssignmentExpression projection)
            {
                // Walks the whole inner projection and rewrites each property reference in place.
                base.VisitExpression(projection);
            }

            public override DbExpression2 Rewrite(PropertyReference expression)
            {
                // The base rewrite runs first, so nested instances are handled before this
                // reference is checked.
                PropertyReference result = (PropertyReference)base.Rewrite(expression);
                VariableBinding binding;
                // Only references owned by the outer variable, whose name is mapped to a property
                // with an instance, take over that instance. Other references come back unchanged.
                if (result.Owner == _owner && _mapping.TryGetValue(result.PropertyName, out binding) && binding.Expression.IsKind(ExpressionKind2.Property))
                {
                    PropertyReference source = (PropertyReference)binding.Expression;
                    if (source.Instance != null)
                    {
                        result.Instance = source.Instance;
                    }
                }
                return result;
            }
        }

        #endregion
    }
}
