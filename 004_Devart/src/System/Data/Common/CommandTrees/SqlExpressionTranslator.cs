/*
 * Translates an Entity Framework command tree into the provider's own ExpressionNode tree. Each
 * DbExpression node is visited and the matching node is built, with local rewrites applied on the
 * way: OR chains become IN lists, comparisons are normalized, LIKE patterns are built and spatial
 * values are wrapped in conversion functions. Dictionaries keyed by the EF nodes make repeated
 * variable and parameter references reuse one translated node, and Parameters gathers each
 * distinct parameter name. The command kind must be set before translation, because write commands
 * change how Scan and Property nodes are built. Translate handles one root. Finish runs afterwards
 * to remove duplicate IN items and split large IN lists gathered in the lazily created
 * OrToInConverter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Spatial;
using System.Linq;
using Devart.Common.Entity;
using DbExpressionKind = Devart.Common.Entity.DbExpressionKind;
using PrimitiveTypeKind = Devart.Common.Entity.PrimitiveTypeKind;
using DbCommandTreeKind = Devart.Common.Entity.DbCommandTreeKind;
using EdmExpressionKind = System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind;

namespace System.Data.Common.CommandTrees
{
  /// <summary>
  /// Base command tree visitor.
  /// </summary>
  internal abstract partial class SqlExpressionTranslator : DbExpressionVisitor<ExpressionNode>
  {
    /// <summary>
    /// Text searched for inside a DefiningQuery; each scanned entity set whose defining query holds
    /// it raises the depth counter by one.
    /// </summary>
    private const string SentinelMarker = "{BFD32F32-EEE4-4826-9725-C489B0EE1ACC}";

    /// <summary>
    /// Counter exposed through GetDepth and SetDepth; in this class only BuildTableName changes it,
    /// and only upward.
    /// </summary>
    private int depth;
    /// <summary>
    /// Lets a variable reference reuse the node made at its first visit; entries are added with
    /// Dictionary.Add, so remembering the same key twice would throw.
    /// </summary>
    private Dictionary<DbVariableReferenceExpression, VariableReferenceExpression> mapVariableExpression;
    /// <summary>
    /// Lets a parameter reference reuse the node made at its first visit; filled by
    /// Visit(DbParameterReferenceExpression) through Remember.
    /// </summary>
    private Dictionary<DbParameterReferenceExpression, ParameterReferenceExpression> mapParameterExpression;
    /// <summary>
    /// Lookup from an EF property node to its translated node, read by FindPropertyExpression and
    /// filled by the private Remember overload.
    /// </summary>
    private Dictionary<DbPropertyExpression, PropertyExpression> mapPropertyExpression;
    /// <summary>
    /// Created on first use by GetContext; stays null when no OR or IN registration ever asked for
    /// it, and FormatInExpression then does nothing.
    /// </summary>
    private OrToInConverter context;
    /// <summary>
    /// Maps a binding variable name to the NewInstance row found under its source; the first
    /// registration for a name wins, because later ones are skipped by ContainsKey.
    /// </summary>
    private Dictionary<string, NewInstanceExpression> ty_All;
    /// <summary>
    /// Row shape built by the last BuildUnionAllRowSet call; RegisterUnionSource stores it for
    /// UNION ALL bindings only while it is non-null.
    /// </summary>
    private NewInstanceExpression unionResultType;
    /// <summary>
    /// Set once by the constructor; supplies the LIKE escaping rules, the default string size and
    /// the storage manifest.
    /// </summary>
    private ProviderManifestBase2 providerServices;
    /// <summary>
    /// Holds the enum's default value until SetCommandKind is called; IsWriteCommand and
    /// RewriteStringComparison read it.
    /// </summary>
    private DbCommandTreeKind commandKind;
    /// <summary>
    /// True only while TranslateInMarkingPass is translating; derived code reads it through
    /// IsInMarkingPass.
    /// </summary>
    private bool inMarkingPass;

    /// <summary>
    /// The namespace that TranslateFunction treats as built in and that the LIKE and boolean
    /// rewrites require on the provider function.
    /// </summary>
    protected abstract string GetProviderNamespace();

    /// <summary>
    /// Gives Parameters a fresh, empty list; the constructor calls it after the lookup dictionaries
    /// are created.
    /// </summary>
    private void InitCommandTreeVisitor()
    {
      Parameters = new List<ParameterReferenceExpression>();
    }

    /// <summary>
    /// Distinct parameter names in order of first visit; srid companion parameters are inserted
    /// ahead of the last entry, and the EndsWith rewrite can remove an entry.
    /// </summary>
    public List<ParameterReferenceExpression> Parameters { get; private set; }

    public int GetDepth()
    {
      return depth;
    }

    public void SetDepth(int value)
    {
      depth = value;
    }

    /// <summary>
    /// Only Insert and Update count here; Delete and Query trees get the query shapes for scans and
    /// properties.
    /// </summary>
    protected bool IsWriteCommand()
    {
      return GetCommandKind() == DbCommandTreeKind.Insert || GetCommandKind() == DbCommandTreeKind.Update;
    }

    /// <summary>
    /// Runs the steps in a fixed order: translate the whole tree, run ProcessExpression on the root
    /// (spatial column wrapping by default), then rewrite DISTINCT subqueries only when the
    /// SubQueryElimination flag is set. Finish is not called here.
    /// </summary>
    public ExpressionNode Translate(DbExpression expression)
    {
      ExpressionNode expr = TranslateExpression(expression);
      ProcessExpression(expr);
      if ((ProviderSettings.GetQueryOptions().Optimizations() & Devart.Data.Oracle.Entity.Configuration.QueryOptimizations.SubQueryElimination) != 0)
        expr = RewriteDistinctProjection(expr);

      return expr;
    }

    public override ExpressionNode Visit(DbAndExpression e)
    {
      // Both operands are translated first, so an IN already built from an inner OR is visible
      // when the AND registers its IN operands.
      AndExpression x = new AndExpression(TranslateExpression(e.Left), TranslateExpression(e.Right));
      CollectInExpressions(x);
      return x;
    }

    public override ExpressionNode Visit(DbExceptExpression e)
    {
      return new ExceptExpression(TranslateExpression(e.Left), TranslateExpression(e.Right));
    }

    public override ExpressionNode Visit(DbIntersectExpression e)
    {
      return new IntersectExpression(TranslateExpression(e.Left), TranslateExpression(e.Right));
    }

    public override ExpressionNode Visit(DbOrExpression e)
    {
      // RewriteOrExpression can hand back an IN node built by the converter in place of this OR.
      OrExpression y = new OrExpression(TranslateExpression(e.Left), TranslateExpression(e.Right));
      return RewriteOrExpression(y);
    }

    public override ExpressionNode Visit(DbUnionAllExpression e)
    {
      return new UnionAllExpression(TranslateExpression(e.Left), TranslateExpression(e.Right));
    }

    public override ExpressionNode Visit(DbExpression expression)
    {
      // Fallback for any expression type without its own overload.
      throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
    }

    public override ExpressionNode Visit(DbApplyExpression e)
    {
      // A missing Apply side becomes a null right binding and is not translated.
      return new BinaryExpression2(ToExpressionKind(e.ExpressionKind), CreateBinding(e.Input), e.Apply == null ? null : CreateBinding(e.Apply));
    }

    public override ExpressionNode Visit(DbArithmeticExpression e)
    {
      int size;
      // The result's primitive kind and size are read from the EF result type and stored on the
      // arithmetic node.
      PrimitiveTypeKind type = GetResultTypeInfo(e, out size);
      // FoldArithmetic may return a simplified node instead of the one built here.
      return EdmFunctionTranslator.FoldArithmetic(new ArithmeticExpression(ToExpressionKind(e.ExpressionKind), TranslateExpressions(e.Arguments), type, size));
    }

    public override ExpressionNode Visit(DbCaseExpression e)
    {
      // SimplifyCase edits this node in place and may drop its second WHEN branch.
      CaseExpression x = new CaseExpression(TranslateExpressions(e.When), TranslateExpressions(e.Then), TranslateExpression(e.Else));
      SimplifyCase(x);
      return x;
    }

    public override ExpressionNode Visit(DbCrossJoinExpression e)
    {
      return new CrossJoinExpression(CreateBindings(e.Inputs));
    }

    public override ExpressionNode Visit(DbFilterExpression e)
    {
      FilterExpression y = new FilterExpression(CreateBinding(e.Input), TranslateExpression(e.Predicate));
      CollectInExpressions(y);
      return y;
    }

    /// <summary>
    /// The result row lists the key properties first and the aggregate properties after them, by
    /// position. For example, 2 keys and 1 aggregate use Properties[0] and [1] for the keys and
    /// Properties[2] for the aggregate label.
    /// </summary>
    public override ExpressionNode Visit(DbGroupByExpression e)
    {
      // validate
      RowType rType = e.ResultType.EdmType as RowType;
      // The result type may be a row or a collection of rows; any other type is rejected.
      if (rType == null)
      {
        CollectionType cType = e.ResultType.EdmType as CollectionType;
        if (cType != null)
          rType = cType.TypeUsage.EdmType as RowType;

        if (rType == null)
          throw new NotSupportedException(string.Format("Unexpected MetadataType '{0}'.", e.ResultType));
      }

      // Keys and aggregates are translated in EF order, so their positions line up with the row's
      // properties.
      List<ExpressionNode> keys = TranslateExpressions(e.Keys);
      List<ExpressionCollectionBase> aggregates = CreateAggregates(e.Aggregates);

      List<VariableReference> fields = new List<VariableReference>(keys.Count);
      for (int i = 0; i < keys.Count; i++)
      {
        ExpressionNode expr = keys[i];
        EdmMember member = rType.Properties[i];
        VariableReference groupExpr = new VariableReference(expr, member.Name);
        fields.Add(groupExpr);
      }

      for (int i = 0; i < aggregates.Count; i++)
      {
        ExpressionCollectionBase expr = aggregates[i];
        // Offsetting by the key count skips the key properties; for example, aggregate 0 after 2
        // keys takes Properties[2].
        EdmMember member = rType.Properties[i + fields.Count];
        expr.SetLabel(member.Name);
      }

      // constant keys are moved to the aggregates
      for (int i = fields.Count - 1; i >= 0; i--)
      {
        VariableReference field = fields[i];
        if (field.Expression.IsKind(DbExpressionKind.Constant))
        {
          // A constant key is wrapped as a one-item select list and keeps the key's label, so the
          // output column name stays the same.
          ExpressionCollectionBase expr = new SelectListContainer(new List<ExpressionNode>() { field.Expression });
          expr.SetLabel(field.VariableName);
          aggregates.Insert(0, expr);
          fields.RemoveAt(i);
        }
      }

      return new GroupByExpression(CreateGroupBinding(e.Input), fields, aggregates);
    }

    public override ExpressionNode Visit(DbJoinExpression e)
    {
      // The join condition is part of the bounded node; Input() reads it back for the foreign-key
      // rewrite below.
      BoundedExpression y = new BoundedExpression(ToExpressionKind(e.ExpressionKind), CreateBinding(e.Left), CreateBinding(e.Right), TranslateExpression(e.JoinCondition));
      ExpressionNode rewrite = null;
      // When the condition has the nullable key-equality shape it is replaced by the bare
      // equality.
      if (TryRewriteForeignKeys(y.Input(), out rewrite))
      {
        y.Input(rewrite);
      }

      return y;
    }

    /// <summary>
    /// Matches an OR whose one side is an equality of two property nodes and whose other side is an
    /// AND of two IS NULL tests on property nodes. The operands may come in either order. On a
    /// match the existing equality node is returned; otherwise rewrite stays null and the result is
    /// false.
    /// </summary>
    private bool TryRewriteForeignKeys(ExpressionNode cond, out ExpressionNode rewrite)
    {
      /*
       * Rewrite:
       * From: ([Extent1].[CustomerNo] = [Extent2].[CustomerNo]) OR 
       *       (([Extent1].[CustomerNo] IS NULL) AND ([Extent2].[CustomerNo] IS NULL))
       *       
       * To:   ([Extent1].[CustomerNo] = [Extent2].[CustomerNo])
       */

      rewrite = null;
      if (!cond.IsKind(DbExpressionKind.Or))
        return false;

      OrExpression cOr = (OrExpression)cond;
      BinaryExpression eq = null;
      AndExpression and = null;

      if (cOr.GetLeft().IsKind(DbExpressionKind.Equals) && cOr.GetRight().IsKind(DbExpressionKind.And))
      {
        eq = (BinaryExpression)cOr.GetLeft();
        and = (AndExpression)cOr.GetRight();
      }
      else if (cOr.GetRight().IsKind(DbExpressionKind.Equals) && cOr.GetLeft().IsKind(DbExpressionKind.And))
      {
        eq = (BinaryExpression)cOr.GetRight();
        and = (AndExpression)cOr.GetLeft();
      }
      else
        return false;

      if (!eq.GetLeft().IsKind(DbExpressionKind.Property) || !eq.GetRight().IsKind(DbExpressionKind.Property))
        return false;

      PropertyExpression eqLeft = (PropertyExpression)eq.GetLeft();
      PropertyExpression eqRight = (PropertyExpression)eq.GetRight();

      if (!and.GetLeft().IsKind(DbExpressionKind.IsNull) || !and.GetRight().IsKind(DbExpressionKind.IsNull))
        return false;

      IsNullExpression andLeft = (IsNullExpression)and.GetLeft();
      IsNullExpression andRight = (IsNullExpression)and.GetRight();

      if (!andLeft.GetOperand().IsKind(DbExpressionKind.Property) || !andRight.GetOperand().IsKind(DbExpressionKind.Property))
        return false;

      PropertyExpression andLeft2 = (PropertyExpression)andLeft.GetOperand();
      PropertyExpression andRight2 = (PropertyExpression)andRight.GetOperand();
      // The IS NULL operands must name the same two properties as the equality, paired either way
      // round; any other pairing leaves the condition unchanged.
      if (eqLeft.Identity == andLeft2.Identity && eqRight.Identity == andRight2.Identity ||
        eqRight.Identity == andLeft2.Identity && eqLeft.Identity == andRight2.Identity)
      {
        rewrite = eq;
        return true;
      }

      return false;
    }

    public override ExpressionNode Visit(DbLikeExpression e)
    {
      // CreateLikeExpression applies the case-insensitive and null-escape query options.
      return CreateLikeExpression(TranslateExpression(e.Argument), TranslateExpression(e.Pattern), TranslateExpression(e.Escape));
    }

    public override ExpressionNode Visit(DbLimitExpression e)
    {
      // The WITH TIES flag is carried over unchanged.
      return new LimitExpression(TranslateExpression(e.Argument), TranslateExpression(e.Limit), e.WithTies);
    }

    /// <summary>
    /// Accepts a row type, a collection of rows, or a collection of a primitive type; any other
    /// result type throws before the arguments are translated.
    /// </summary>
    public override ExpressionNode Visit(DbNewInstanceExpression e)
    {
      CollectionType cType = null;
      RowType rType = e.ResultType.EdmType as RowType;
      if (rType == null)
      {
        cType = e.ResultType.EdmType as CollectionType;
        if (cType != null)
          rType = cType.TypeUsage.EdmType as RowType;

        if (rType == null && (cType == null || !(cType.TypeUsage.EdmType is PrimitiveType)))
          throw new NotSupportedException(string.Format("Unexpected MetadataType '{0}'.", e.ResultType));
      }

      List<ExpressionNode> args = TranslateExpressions(e.Arguments);
      List<VariableReference> fields = new List<VariableReference>(args.Count);
      // Column names come from the row properties by position. A primitive collection built from
      // one constant argument names that column "X"; every other column gets an empty name.
      for (int i = 0; i < args.Count; i++)
      {
        ExpressionNode expr = args[i];
        string name = string.Empty;
        if (rType != null)
          name = rType.Properties[i].Name;
        else if (cType != null && args.Count == 1)
          if (expr.ExpressionKind == DbExpressionKind.Constant)
            name = "X";

        VariableReference field = new VariableReference(expr, name);
        fields.Add(field);
      }

      return new NewInstanceExpression(fields);
    }

    public override ExpressionNode Visit(DbNullExpression e)
    {
      int size;
      return new NullExpression(GetResultTypeInfo(e, out size), size);
    }

    public override ExpressionNode Visit(DbProjectExpression e)
    {
      // SimplifyExistsProjection may trim the projected CASE after the node is built.
      ProjectExpression y = new ProjectExpression(CreateBinding(e.Input), TranslateExpression(e.Projection));
      SimplifyExistsProjection(y);
      return y;
    }

    public override ExpressionNode Visit(DbPropertyExpression e)
    {
      PropertyExpression x;
      // Write commands get a ColumnMetadata with no instance and full column metadata (key,
      // identity, computed, default) instead of an owner-qualified reference.
      if (IsWriteCommand())
      {
        x = new ColumnMetadata(e.Property.Name, null);
        UpdateExprProperties(x, e.Property);
        return x;
      }

      int size = 0;
      PrimitiveTypeKind primitiveTypeKind = PrimitiveTypeKind.Default;
      // Only primitive results carry a type; other results keep the Default kind and a size of 0.
      if (e.ResultType.EdmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
        primitiveTypeKind = GetPrimitiveTypeInfo(e.Property.TypeUsage, out size);

      // The instance is translated only when present, so a property with no instance gets a null
      // owner expression.
      x = new PropertyExpression(e.Property.Name, e.Instance == null ? null : TranslateExpression(e.Instance), primitiveTypeKind, size);
      x.IsNullable = EdmMetadataHelper.IsNullable(e.Property.TypeUsage);
      return x;
    }

    public override ExpressionNode Visit(DbQuantifierExpression e)
    {
      return new BindingExpression(ToExpressionKind(e.ExpressionKind), CreateBinding(e.Input), TranslateExpression(e.Predicate));
    }

    public override ExpressionNode Visit(DbRelationshipNavigationExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbRelationshipNavigationExpression.");
    }

    public override ExpressionNode Visit(DbScanExpression e)
    {
      ScanExpression x;
      // Write commands scan into a TableDefinition, so the same table name and column metadata end
      // up on a writable target.
      if (IsWriteCommand())
      {
        x = new TableDefinition();
      }
      else
      {
        x = new ScanExpression();
      }

      EntitySetBase es = e.Target;
      BuildTableName(x, es);
      // fill properties collection
      BuildProperties(x, es);

      return x;
    }

    /// <summary>
    /// Names the scan in one of two ways: a defining query sets the alias to the query text and the
    /// table to the set name; otherwise the Schema and Table metadata are used, falling back to the
    /// set name.
    /// </summary>
    private void BuildTableName(ScanExpression x, EntitySetBase es)
    {
      // fill name and schema
      MetadataProperty additionalProperty;
      string definingQuery = null;
      // The DefiningQuery metadata value is read as a string; a non-string value counts as no
      // defining query.
      es.MetadataProperties.TryGetValue("DefiningQuery", false, out additionalProperty);
      definingQuery = additionalProperty.Value as string;

      if (!string.IsNullOrEmpty(definingQuery))
      {
        x.SetAliasName(definingQuery);
        x.SetTableName(es.Name);

        // For texts longer than 120 characters only the first 120 are searched for the marker;
        // shorter texts are searched whole. Either way a hit raises the depth by one.
        if (definingQuery.Length > 120)
        {
          if (definingQuery.Substring(0, 120).Contains(SentinelMarker))
          {
            int val = GetDepth();
            SetDepth(val + 1);
          }
        }
        else if (definingQuery.Contains(SentinelMarker))
        {
          int val = GetDepth();
          SetDepth(val + 1);
        }
      }
      else
      {
        // The schema is set only when the Schema metadata exists and is not null; otherwise it is
        // left unset.
        if (es.MetadataProperties.TryGetValue("Schema", false, out additionalProperty) && additionalProperty.Value != null)
          x.SetSchemaName(additionalProperty.Value as string);

        string tableName = null;
        if (es.MetadataProperties.TryGetValue("Table", false, out additionalProperty) && additionalProperty.Value != null)
          tableName = additionalProperty.Value as string;

        // An absent or empty Table value falls back to the entity set name.
        if (!string.IsNullOrEmpty(tableName))
          x.SetTableName(tableName);
        else
          x.SetTableName(es.Name);

        // With a custom history table and migration history enabled, the default history table
        // name is replaced by the configured prefix value.
        if (ProviderSettings.CodeFirstOptions.UseCustomHistoryTable() && MigrationDefaults.IsHistoryEnabled && x.GetTableName() == MigrationDefaults.MigrationHistoryTable)
          x.SetTableName(MigrationDefaults.MigrationHistoryPrefix);
      }
    }

    /// <summary>
    /// Adds one column per member of the set's element type, in declared order, each with its type,
    /// size and nullability.
    /// </summary>
    private void BuildProperties(ScanExpression entitySet, EntitySetBase es)
    {
      foreach (EdmMember member in es.ElementType.Members)
      {
        PropertyExpression prop = entitySet.AddColumn(member.Name);
        UpdateExprProperties(prop, member);
      }
    }

    /// <summary>
    /// Sets type, size and nullability on any column. Key, identity, computed and default details
    /// are filled only for a ColumnMetadata backed by an EdmProperty, which means only in write
    /// commands.
    /// </summary>
    private void UpdateExprProperties(PropertyExpression expr, EdmMember member)
    {
      int size = 0;
      PrimitiveTypeKind t = GetPrimitiveTypeInfo(member.TypeUsage, out size);

      expr.SetTypeKind(t);
      expr.SetSize(size);
      expr.IsNullable = EdmMetadataHelper.IsNullable(member.TypeUsage);

      ColumnMetadata prop = expr as ColumnMetadata;
      EdmProperty edmProp = member as EdmProperty;
      if (edmProp != null && prop != null)
      {
        EntityType entityType = edmProp.DeclaringType as EntityType;
        // The key flag is set only when the declaring type is an entity type; otherwise
        // IsPrimaryKey keeps its default.
        if (entityType != null)
          prop.IsPrimaryKey = entityType.KeyMembers.Contains(member);

        // fill identity and computed
        StoreGeneratedPattern pattern = EdmMetadataExtensions.GetStoreGeneratedPattern(edmProp);
        // Identity and Computed are exclusive here; any other pattern leaves both flags unset.
        if (pattern == StoreGeneratedPattern.Identity)
          prop.IsIdentity = true;
        else if (pattern == StoreGeneratedPattern.Computed)
          prop.IsComputed = true;

        // default value constraint
        prop.DefaultValue = EdmMetadataExtensions.GetDefaultValueText(member);
      }
    }

    public override ExpressionNode Visit(DbSkipExpression e)
    {
      // Skip keeps its sort keys, which are needed to order the rows before skipping.
      return new SkipExpression(CreateBinding(e.Input), CreateSortKeys(e.SortOrder), TranslateExpression(e.Count));
    }

    public override ExpressionNode Visit(DbSortExpression e)
    {
      return new SortExpression(CreateBinding(e.Input), CreateSortKeys(e.SortOrder));
    }

    public override ExpressionNode Visit(DbVariableReferenceExpression e)
    {
      // A repeated reference to the same EF variable node returns the node built at its first
      // visit.
      VariableReferenceExpression x = FindVariable(e);
      if (x != null)
        return x;

      x = new VariableReferenceExpression(e.VariableName);
      Remember(x, e);
      return x;
    }

    public override ExpressionNode Visit(DbCastExpression e)
    {
      int size;
      PrimitiveTypeKind type = GetResultTypeInfo(e, out size);
      // Type and size come from the cast's result type.
      CastExpression2 x = new CastExpression2(TranslateExpression(e.Argument), type, size);
      // Hook for derived translators; by default the cast is returned unchanged.
      return RewriteCast(x);
    }

    public override ExpressionNode Visit(DbDerefExpression e)
    {
      return new DerefExpression(TranslateExpression(e.Argument));
    }

    public override ExpressionNode Visit(DbDistinctExpression e)
    {
      return new DistinctExpression(TranslateExpression(e.Argument));
    }

    public override ExpressionNode Visit(DbElementExpression e)
    {
      ElementExpression x;
      ExpressionNode argument = TranslateExpression(e.Argument);
      // A GROUP BY argument is wrapped directly; anything else is limited to one row so that the
      // element yields a single value.
      if (argument.IsKind(DbExpressionKind.GroupBy))
      {
        x = new ElementExpression(argument);
      }
      else
      {
        // The constant 1 used as the row limit for the non-GROUP BY case.
        ConstantExpression constant = new ConstantExpression(1, PrimitiveTypeKind.Int32);
        x = new ElementExpression(new LimitExpression(argument, constant, false));
      }

      return x;
    }

    public override ExpressionNode Visit(DbEntityRefExpression e)
    {
      return new EntityRefExpression(TranslateExpression(e.Argument));
    }

    public override ExpressionNode Visit(DbIsEmptyExpression e)
    {
      return new IsEmptyExpression(TranslateExpression(e.Argument));
    }

    public override ExpressionNode Visit(DbIsNullExpression e)
    {
      return new IsNullExpression(TranslateExpression(e.Argument));
    }

    public override ExpressionNode Visit(DbIsOfExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbIsOfExpression.");
    }

    public override ExpressionNode Visit(DbNotExpression e)
    {
      ExpressionNode argument = TranslateExpression(e.Argument);
      // NOT over a LIKE toggles the LIKE's negation flag rather than wrapping it, so NOT(NOT LIKE)
      // yields a plain LIKE again.
      if (argument.IsKind(DbExpressionKind.Like))
      {
        LikeExpression like = (LikeExpression)argument;
        like.SetIsNegated(!like.IsNegated());
        return like;
      }
      NotExpression y = new NotExpression(argument);
      // An IN operand under NOT is registered so it can be split later.
      CollectInExpressions(y);
      return y;
    }

    public override ExpressionNode Visit(DbOfTypeExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbOfTypeExpression.");
    }

    public override ExpressionNode Visit(DbRefExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbRefExpression.");
    }

    public override ExpressionNode Visit(DbRefKeyExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbRefKeyExpression.");
    }

    public override ExpressionNode Visit(DbTreatExpression e)
    {
      // should never be called
      throw new NotSupportedException("Unexpected DbTreatExpression.");
    }

    public override ExpressionNode Visit(DbInExpression e)
    {
      // The item and its list become a CollectionExpression, the IN node that the converter and
      // FormatInExpression work on.
      return new CollectionExpression(TranslateExpression(e.Item), TranslateExpressions(e.List));
    }

    public DbExpressionKind ToExpressionKind(EdmExpressionKind expressionKind)
    {
      // The two enums name the same kinds in another order (EF's InnerJoin is the provider's In
      // by number), so a kind is matched by its name.
      return (DbExpressionKind)Enum.Parse(typeof(DbExpressionKind), expressionKind.ToString());
    }

    public virtual VariableReference CreateBinding(DbExpressionBinding element)
    {
      // The variable goes through the visitor, so a repeated variable maps to the same node; the
      // cast requires the variable to translate to a VariableReferenceExpression.
      return new VariableReference(TranslateExpression(element.Expression), (VariableReferenceExpression)TranslateExpression(element.Variable));
    }

    /// <summary>
    /// Keeps the input order; an empty input gives an empty list.
    /// </summary>
    public List<VariableReference> CreateBindings(IList<DbExpressionBinding> element)
    {
      List<VariableReference> list = new List<VariableReference>();
      foreach (DbExpressionBinding bind in element)
        list.Add(CreateBinding(bind));

      return list;
    }

    /// <summary>
    /// Function aggregates keep their function and DISTINCT flag; group aggregates become a plain
    /// select list; any other aggregate type throws.
    /// </summary>
    public ExpressionCollectionBase CreateAggregate(DbAggregate element)
    {
      ExpressionCollectionBase x;
      if (element is DbFunctionAggregate)
      {
        DbFunctionAggregate funcAggregate = (DbFunctionAggregate)element;
        x = new TypedExpressionContainer(TranslateExpressions(funcAggregate.Arguments), TranslateFunction(funcAggregate.Function), funcAggregate.Distinct);
      }
      else if (element is DbGroupAggregate)
      {
        DbGroupAggregate groupAggregate = (DbGroupAggregate)element;
        x = new SelectListContainer(TranslateExpressions(groupAggregate.Arguments));
      }
      else
        throw new NotSupportedException(string.Format("Unexpected expression type {0}.", element.GetType().FullName));

      return x;
    }

    public List<ExpressionCollectionBase> CreateAggregates(IList<DbAggregate> element)
    {
      List<ExpressionCollectionBase> list = new List<ExpressionCollectionBase>();
      foreach (DbAggregate el in element)
        list.Add(CreateAggregate(el));

      return list;
    }

    public SortClause CreateSortKey(DbSortClause element)
    {
      return new SortClause(TranslateExpression(element.Expression), element.Ascending, element.Collation);
    }

    public List<SortClause> CreateSortKeys(IList<DbSortClause> element)
    {
      List<SortClause> list = new List<SortClause>();
      foreach (DbSortClause el in element)
        list.Add(CreateSortKey(el));

      return list;
    }

    /// <summary>
    /// The group aggregate is cast to SelectListContainer, which CreateAggregate returns only for a
    /// DbGroupAggregate.
    /// </summary>
    public RelationshipEndpoints CreateGroupBinding(DbGroupExpressionBinding element)
    {
      return new RelationshipEndpoints(TranslateExpression(element.Expression), (VariableReferenceExpression)TranslateExpression(element.Variable), (VariableReferenceExpression)TranslateExpression(element.GroupVariable), (SelectListContainer)CreateAggregate(element.GroupAggregate));
    }

    /// <summary>
    /// Only SET clauses are handled: the property and its value are translated into a pair; any
    /// other clause type throws.
    /// </summary>
    public virtual ExpressionBase CreateModificationClause(DbModificationClause element)
    {
      ExpressionBase x;
      if (element is DbSetClause)
      {
        DbSetClause dbSetClauseExpr = (DbSetClause)element;
        x = new PropertyValuePair(TranslateExpression(dbSetClauseExpr.Property), TranslateExpression(dbSetClauseExpr.Value));
      }
      else
        throw new NotSupportedException(string.Format("Unexpected modification clause type {0}.", element.GetType().FullName));

      return x;
    }

    public List<ExpressionBase> CreateModificationClauses(IList<DbModificationClause> element)
    {
      List<ExpressionBase> list = new List<ExpressionBase>();
      foreach (DbModificationClause el in element)
        list.Add(CreateModificationClause(el));

      return list;
    }

    /// <summary>
    /// Returns null for an EF node that has not been visited yet.
    /// </summary>
    protected ParameterReferenceExpression FindParameter(DbParameterReferenceExpression rowBinding)
    {
      ParameterReferenceExpression valueExpr;
      mapParameterExpression.TryGetValue(rowBinding, out valueExpr);
      return valueExpr;
    }

    private void Remember(ParameterReferenceExpression value, DbParameterReferenceExpression rowBinding)
    {
      mapParameterExpression.Add(rowBinding, value);
    }

    protected PropertyExpression FindPropertyExpression(DbPropertyExpression property)
    {
      PropertyExpression value;
      mapPropertyExpression.TryGetValue(property, out value);
      return value;
    }

    private void Remember(PropertyExpression value, DbPropertyExpression property)
    {
      mapPropertyExpression.Add(property, value);
    }

    protected VariableReferenceExpression FindVariable(DbVariableReferenceExpression rowBinding)
    {
      VariableReferenceExpression valueExpr;
      mapVariableExpression.TryGetValue(rowBinding, out valueExpr);
      return valueExpr;
    }

    private void Remember(VariableReferenceExpression value, DbVariableReferenceExpression rowBinding)
    {
      mapVariableExpression.Add(rowBinding, value);
    }

    /// <summary>
    /// Functions in Edm, in the provider namespace or in SqlServer become canonical calls; any
    /// other namespace is treated as a store function.
    /// </summary>
    public FunctionExpression TranslateFunction(EdmFunction function)
    {
      // builtin functions
      if (function.NamespaceName == "Edm" || function.NamespaceName == GetProviderNamespace() || function.NamespaceName == "SqlServer")
        return CreateCanonicalFunction(function);

      // custom functions
      return TranslateStoreFunction(function);
    }

    /// <summary>
    /// A store (non-canonical) function call: its store name (StoreFunctionName, else its name) in
    /// its schema.
    /// </summary>
    public virtual Devart.Common.Entity.DbFunctionExpression TranslateStoreFunction(EdmFunction function)
    {
      // Hook for derived translators; by default builds the call from the function's store name
      // and schema.
      return CreateStoreFunction(function);
    }

    /// <summary>
    /// A function import's call: the store function with a parameter reference for each of its
    /// parameters (name, direction, type).
    /// </summary>
    public Devart.Common.Entity.DbFunctionExpression TranslateFunctionValue(EdmFunction function)
    {
      // Argument order follows the function's parameter order; each argument keeps the parameter's
      // direction in Mode.
      Devart.Common.Entity.DbFunctionExpression result = TranslateStoreFunction(function);
      foreach (FunctionParameter parameter in function.Parameters)
      {
        int size;
        PrimitiveTypeKind type = GetPrimitiveTypeInfo(parameter.TypeUsage, out size);
        result.Arguments.Add(new ParameterReferenceExpression(parameter.Name, type, size) { Mode = parameter.Mode });
      }
      return result;
    }

    protected Devart.Common.Entity.DbFunctionExpression CreateStoreFunction(EdmFunction function)
    {
      Devart.Common.Entity.DbFunctionExpression result = Devart.Common.Entity.DbFunctionExpression.Create();
      // An empty or missing StoreFunctionName falls back to the function's own name.
      result.SetName(string.IsNullOrEmpty(function.StoreFunctionNameAttribute) ? function.Name : function.StoreFunctionNameAttribute);
      result.SetSchema(function.Schema);
      return result;
    }

    public TypedMemberInfo CreateCanonicalFunction(EdmFunction function)
    {
      // The flags are filled from metadata helpers: built-in, aggregate, built-in attribute and
      // niladic.
      TypedMemberInfo x = TypedMemberInfo.Create();
      x.SetName(function.Name);
      x.Name2 = function.NamespaceName;
      x.IsRequired = EdmMetadataHelper.IsBuiltInFunction(function);
      x.IsUnicode = EdmMetadataHelper.IsAggregate(function);
      x.IsStoreGenerated = EdmMetadataHelper.IsBuiltInAttribute(function);
      x.IsNiladic = function.NiladicFunctionAttribute;

      // SqlServer functions get a prefixed name, so Abs in that namespace becomes SqlServer_Abs;
      // the namespace in Name2 stays SqlServer.
      if (function.NamespaceName == "SqlServer")
        x.SetName("SqlServer_" + x.Name);

      return x;
    }

    /// <summary>
    /// Builds a row of typed, unowned columns for a result type. A type with Members metadata gives
    /// one column per primitive member. A collection is unwrapped recursively. A bare primitive
    /// gives one column named "Transient.collection.item". Anything else gives null.
    /// </summary>
    public NewInstanceExpression CreateRowSetFromType(TypeUsage collectionType)
    {
      // Types without Members metadata take the recursive or single-column path below.
      if (!collectionType.EdmType.MetadataProperties.Contains("Members"))
      {
        CollectionType cType = collectionType.EdmType as CollectionType;
        if (cType != null)
          return CreateRowSetFromType(cType.TypeUsage);

        if (collectionType.EdmType is PrimitiveType)
        {
          NewInstanceExpression collection = new NewInstanceExpression();
          string itemName = "Transient.collection.item";
          PropertyExpression item = new PropertyExpression(itemName, (ExpressionNode)null);
          int size;
          PrimitiveTypeKind type = GetPrimitiveTypeInfo(collectionType, out size);
          item.SetTypeKind(type);
          item.SetSize(size);
          VariableReference fieldExpr = new VariableReference(item, itemName);
          collection.GetArguments().Add(fieldExpr);
          return collection;
        }

        return null;
      }

      // collection of primitive types
      IEnumerable itemMembers = collectionType.EdmType.MetadataProperties["Members"].Value as IEnumerable;
      // A Members value that is not enumerable yields no row.
      if (itemMembers == null)
        return null;

      NewInstanceExpression existingCollection = new NewInstanceExpression();

      // add members to row type
      foreach (EdmMember member in itemMembers)
      {
        // A single non-primitive member drops every column already added, so the count check below
        // returns null rather than a partial row.
        if (!(member.TypeUsage.EdmType is PrimitiveType))
        {
          existingCollection.GetArguments().Clear();
          break;
        }

        PropertyExpression em = new PropertyExpression(member.Name, (ExpressionNode)null);
        int size;
        PrimitiveTypeKind type = GetPrimitiveTypeInfo(member.TypeUsage, out size);

        em.SetTypeKind(type);
        em.SetSize(size);
        VariableReference field = new VariableReference(em, member.Name);
        existingCollection.GetArguments().Add(field);
      }

      // Returns null both for an empty member list and after a non-primitive member.
      if (existingCollection.GetArguments().Count == 0)
        return null;

      return existingCollection;
    }

    /// <summary>
    /// Returns the primitive type for primitive usages and null for collections, reporting the
    /// built-in kind through the out parameter; any other kind throws NotSupportedException.
    /// </summary>
    private PrimitiveType GetPrimitiveType(TypeUsage typeUsage, out BuiltInTypeKind builtInTypeKind)
    {
      if (typeUsage == null)
        throw new ArgumentNullException("typeUsage");
      EdmType edmType = typeUsage.EdmType;
      builtInTypeKind = edmType.BuiltInTypeKind;
      if (edmType == null)
        throw new NotSupportedException(string.Format("Unexpected TypeUsage '{0}'.", typeUsage));

      if (edmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
        return (PrimitiveType)edmType;

      if (edmType.BuiltInTypeKind == BuiltInTypeKind.CollectionType)
        return null;

      throw new NotSupportedException(string.Format("Unexpected TypeUsage '{0}' and BuiltInTypeKind '{1}'.", typeUsage, edmType.BuiltInTypeKind));
    }

    private PrimitiveTypeKind GetPrimitiveType(PrimitiveType type, BuiltInTypeKind builtInTypeKind)
    {
      // Collections map to the CollectionType kind, whose primitive type is null.
      if (builtInTypeKind == BuiltInTypeKind.CollectionType)
        return PrimitiveTypeKind.CollectionType;

      // The provider enum value is the EF kind's value plus one; for example, EF value 0 becomes
      // provider value 1.
      return (PrimitiveTypeKind)((int)type.PrimitiveTypeKind + 1);
    }

    /// <summary>
    /// In this class the size is always DefaultSize; derived translators override this to read
    /// facets.
    /// </summary>
    protected virtual PrimitiveTypeKind GetPrimitiveTypeInfo(TypeUsage typeUsage, out int size)
    {
      BuiltInTypeKind builtInTypeKind;
      PrimitiveType primitiveType = GetPrimitiveType(typeUsage, out builtInTypeKind);
      size = TypedValueExpression.DefaultSize;
      return GetPrimitiveType(primitiveType, builtInTypeKind);
    }

    protected virtual PrimitiveTypeKind GetStorageTypeInfo(TypeUsage typeUsage, out int size)
    {
      // Only Binary types reach the adjustment hook, which gets the store type name and may change
      // both size and kind.
      PrimitiveTypeKind type = GetPrimitiveTypeInfo(typeUsage, out size);
      if (type == PrimitiveTypeKind.Binary)
      {
        string typeName = typeUsage.EdmType.Name;
        AdjustBinaryTypeInfo(typeName, ref size, ref type);
      }

      return type;
    }

    /// <summary>
    /// Empty by default, so binary kinds pass through unchanged.
    /// </summary>
    protected virtual void AdjustBinaryTypeInfo(string typeName, ref int databaseType, ref PrimitiveTypeKind t)
    {
    }

    /// <summary>
    /// Turns a provider function call compared equal to true, such as LIKE(a, b[, esc]) = true,
    /// into a LikeExpression with the escape kind chosen by TryGetLikeEscape. Any mismatch returns
    /// without touching expression.
    /// </summary>
    protected void RewriteEscapedLike(EqualityExpression expr, ref ExpressionNode expression)
    {
      if (expr.ExpressionKind != DbExpressionKind.Equals)
        return;

      TypedMemberInfo func = expr.GetLeft() as TypedMemberInfo;
      if (func == null || func.Name2 != GetProviderNamespace())
        return;

      // The name is upper-cased before lookup, so "like" and "LIKE" match alike.
      string funcName = func.Name.ToUpperInvariant();
      LikeEscapeKind escapeKind;
      if (!TryGetLikeEscape(funcName, out escapeKind))
        return;

      ConstantExpression constant = expr.GetRight() as ConstantExpression;
      // Only a boolean constant true on the right qualifies; false or a parameter keeps the call
      // as it is.
      if (constant == null || !(constant.Value is bool) || !(bool)constant.Value)
        return;

      ExpressionNode escape;
      // A third argument is the escape; with two arguments the escape is a null expression.
      if (func.Arguments.Count == 3)
        escape = func.Arguments[2];
      else
        escape = new NullExpression();

      LikeExpression like = CreateLikeExpression(func.Arguments[0], func.Arguments[1], escape);
      like.SetMatchMode(escapeKind);
      expression = like;
    }

    /// <summary>
    /// The base version accepts only LIKE, with the Default escape kind.
    /// </summary>
    protected virtual bool TryGetLikeEscape(string functionName, out LikeEscapeKind escapeKind)
    {
      escapeKind = LikeEscapeKind.Default;
      return functionName == "LIKE";
    }

    protected virtual ExpressionNode RewriteOrExpression(OrExpression expr)
    {
      // Starts from the OR itself, so the result is unchanged when no conversion applies.
      ExpressionNode expression = expr;
      RewriteOrOperands(expr, ref expression);

      return expression;
    }

    /// <summary>
    /// The converter first tries to turn the OR into an IN; when that fails and splitting is
    /// enabled, any IN operands of the OR are registered instead.
    /// </summary>
    protected void RewriteOrOperands(OrExpression expr, ref ExpressionNode expression)
    {
      OrToInConverter converter = GetContext();
      if (converter.TryConvert(expr))
      {
        // The IN built by the converter replaces the OR as the result.
        expression = converter.GetCurrentIn();
        return;
      }

      if (converter.IsSplitEnabled())
        CollectInExpressions((BinaryExpression)expr);
    }

    /// <summary>
    /// AND shares the binary registration of IN operands.
    /// </summary>
    private void CollectInExpressions(AndExpression expr)
    {
      CollectInExpressions((BinaryExpression)expr);
    }

    /// <summary>
    /// Each side that is an IN is registered with its parent only while splitting is enabled; both
    /// sides can be registered.
    /// </summary>
    private void CollectInExpressions(BinaryExpression expr)
    {
      if (expr.GetLeft().IsKind(DbExpressionKind.In))
      {
        OrToInConverter converter = GetContext();
        if (converter.IsSplitEnabled())
          converter.RegisterCollection(expr, (CollectionExpression)expr.GetLeft());
      }

      if (expr.GetRight().IsKind(DbExpressionKind.In))
      {
        OrToInConverter converter = GetContext();
        if (converter.IsSplitEnabled())
          converter.RegisterCollection(expr, (CollectionExpression)expr.GetRight());
      }
    }

    private void CollectInExpressions(NotExpression expr)
    {
      if (expr.GetOperand().IsKind(DbExpressionKind.In))
      {
        OrToInConverter converter = GetContext();
        if (converter.IsSplitEnabled())
          converter.RegisterCollection(expr, (CollectionExpression)expr.GetOperand());
      }
    }

    /// <summary>
    /// Registers a filter whose whole predicate is an IN, keyed by the filter node.
    /// </summary>
    private void CollectInExpressions(FilterExpression expr)
    {
      if (expr.GetPredicate().IsKind(DbExpressionKind.In))
      {
        OrToInConverter converter = GetContext();
        if (converter.IsSplitEnabled())
          converter.RegisterCollection(expr, (CollectionExpression)expr.GetPredicate());
      }
    }

    /// <summary>
    /// Creates the converter on first use, so every later call shares one instance and one set of
    /// registered IN lists.
    /// </summary>
    protected OrToInConverter GetContext()
    {
      if (context == null)
        context = CreateContext();

      return context;
    }

    /// <summary>
    /// Hook for derived translators to supply their own converter.
    /// </summary>
    protected virtual OrToInConverter CreateContext()
    {
      return new OrToInConverter();
    }

    /// <summary>
    /// Removes repeated constant items from each IN list the converter holds, then splits large
    /// lists when splitting is enabled. Each argument is cast to ConstantExpression and its Value
    /// is hashed, so the lists are expected to hold constants with non-null values.
    /// </summary>
    private void FormatInExpression()
    {
      if (context == null)
        return;

      // remove duplicates in In (...) items
      int capacity = 1024;
      List<int> hashItems = new List<int>(capacity);
      List<object> valueItems = new List<object>(capacity);
      // Starts with room for 1024 >> 5 = 32 duplicates.
      List<ConstantExpression> duplicateParams = new List<ConstantExpression>(capacity >> 5);
      foreach (CollectionExpression inExpr in context.GetInExpressions())
      {
        hashItems.Clear();
        duplicateParams.Clear();
        foreach (ConstantExpression item in inExpr.GetArguments())
        {
          object value = item.Value;
          int hashValue = item.Value.GetHashCode();
          // A hash seen before is only a hint; the value lookup confirms the duplicate. Items 1,
          // 2, 1 mark the third item, because hash and value of 1 were both recorded.
          if (hashItems.Contains(hashValue))
          {
            if (valueItems.Contains(value))
              duplicateParams.Add(item);
            else
              valueItems.Add(value);
          }
          else
          {
            hashItems.Add(hashValue);
            valueItems.Add(value);
          }
        }

        // Removal happens after the scan, because removing inside the foreach would break the
        // enumeration.
        foreach (ConstantExpression duplicate in duplicateParams)
          inExpr.GetArguments().Remove(duplicate);
      }

      // Splitting runs after deduplication, so it works on the trimmed lists.
      if (context.IsSplitEnabled())
        context.SplitLargeCollections();
    }

    /// <summary>
    /// Matches a projection over a binding whose name starts with SingleRowTable and whose source
    /// is a one-constant row. It projects one CASE WHEN NOT IsEmpty THEN true WHEN IsEmpty THEN
    /// false ELSE NULL, and the second branch is folded into ELSE to give CASE WHEN NOT IsEmpty
    /// THEN true ELSE false.
    /// </summary>
    private void SimplifyExistsProjection(ProjectExpression expr)
    {
      if (!expr.GetProjection().IsKind(DbExpressionKind.NewInstance))
        return;

      NewInstanceExpression instance = (NewInstanceExpression)expr.GetProjection();
      if (instance.GetArguments().Count != 1 || !instance.GetArguments()[0].Expression.IsKind(DbExpressionKind.Case))
        return;

      CaseExpression caseCmd = (CaseExpression)instance.GetArguments()[0].Expression;
      if (caseCmd.WhenExpressions().Count != 2 || !caseCmd.ElseExpression().IsKind(DbExpressionKind.Null))
        return;

      ExpressionNode left = caseCmd.WhenExpressions()[0];
      ExpressionNode right = caseCmd.WhenExpressions()[1];
      if (!left.IsKind(DbExpressionKind.Not) || !right.IsKind(DbExpressionKind.IsEmpty))
        return;

      if (!((NotExpression)left).GetOperand().IsKind(DbExpressionKind.IsEmpty))
        return;

      ExpressionNode t1 = caseCmd.ThenExpressions()[0];
      ExpressionNode t2 = caseCmd.ThenExpressions()[1];
      if (!t1.IsKind(DbExpressionKind.Constant) || !t2.IsKind(DbExpressionKind.Constant))
        return;

      ConstantExpression c1 = (ConstantExpression)t1;
      ConstantExpression c2 = (ConstantExpression)t2;

      if (c1.GetTypeKind() != PrimitiveTypeKind.Boolean || c2.GetTypeKind() != PrimitiveTypeKind.Boolean)
        return;

      // The first THEN must be true and the second false; nulls or swapped values leave the CASE
      // unchanged.
      if (c1.Value == null || c2.Value == null || !(bool)c1.Value || (bool)c2.Value)
        return;

      if (!expr.GetInput().Expression.IsKind(DbExpressionKind.NewInstance))
        return;

      if (!expr.GetInput().VariableName.StartsWith("SingleRowTable"))
        return;

      NewInstanceExpression input = (NewInstanceExpression)expr.GetInput().Expression;
      if (input.GetArguments().Count != 1 || !input.GetArguments()[0].Expression.IsKind(DbExpressionKind.Constant))
        return;

      // ELSE is taken from the second THEN before both second-branch lists lose that entry,
      // keeping WHEN and THEN aligned.
      caseCmd.SetElseExpression(caseCmd.ThenExpressions()[1]);
      caseCmd.ThenExpressions().RemoveAt(1);
      caseCmd.WhenExpressions().RemoveAt(1);
    }

    /// <summary>
    /// Picks the branch whose type best describes a CASE result, in tiers: a property ELSE, then
    /// the first property THEN, then a typed ELSE or THEN with a non-default database type, then a
    /// typed ELSE or THEN with a non-default kind. It returns null when no tier matches.
    /// </summary>
    protected static TypedExpression FindSpatialProperty(CaseExpression cmd)
    {
      if (cmd.ElseExpression() != null && cmd.ElseExpression().IsKind(DbExpressionKind.Property))
      {
        TypedExpression propertyElse = (TypedExpression)cmd.ElseExpression();
        return propertyElse;
      }

      foreach (ExpressionNode item in cmd.ThenExpressions())
      {
        if (item.IsKind(DbExpressionKind.Property))
        {
          TypedExpression propertyThen = (TypedExpression)item;
          return propertyThen;
        }
      }

      if (cmd.ElseExpression() != null)
      {
        TypedExpression propertyElse = cmd.ElseExpression() as TypedExpression;
        if (propertyElse != null && propertyElse.DatabaseSpecificType != TypedValueExpression.DefaultSize)
          return propertyElse;
      }

      foreach (ExpressionNode item in cmd.ThenExpressions())
      {
        TypedExpression property = item as TypedExpression;
        if (property != null && property.DatabaseSpecificType != TypedValueExpression.DefaultSize)
          return property;
      }

      if (cmd.ElseExpression() != null)
      {
        TypedExpression propertyElse = cmd.ElseExpression() as TypedExpression;
        if (propertyElse != null && propertyElse.PrimitiveTypeKind != PrimitiveTypeKind.Default)
          return propertyElse;
      }

      foreach (ExpressionNode item in cmd.ThenExpressions())
      {
        TypedExpression property = item as TypedExpression;
        if (property != null && property.PrimitiveTypeKind != PrimitiveTypeKind.Default)
          return property;
      }

      return null;
    }

    /// <summary>
    /// Folds CASE WHEN c THEN true WHEN NOT c THEN false ELSE NULL, or the form with NOT first,
    /// into CASE WHEN c THEN true ELSE false. Both conditions must be negated forms of each other
    /// under ExpressionComparer.
    /// </summary>
    private void SimplifyCase(CaseExpression expr)
    {
      if (expr.WhenExpressions().Count != 2 || !expr.ElseExpression().IsKind(DbExpressionKind.Null))
        return;

      ExpressionNode t1 = expr.ThenExpressions()[0];
      ExpressionNode t2 = expr.ThenExpressions()[1];
      if (!t1.IsKind(DbExpressionKind.Constant) || !t2.IsKind(DbExpressionKind.Constant))
        return;

      ConstantExpression c1 = (ConstantExpression)t1;
      ConstantExpression c2 = (ConstantExpression)t2;

      if (c1.GetTypeKind() != PrimitiveTypeKind.Boolean || c2.GetTypeKind() != PrimitiveTypeKind.Boolean)
        return;

      // The first THEN must be true and the second false, the same as in the EXISTS form.
      if (c1.Value == null || c2.Value == null || !(bool)c1.Value || (bool)c2.Value)
        return;

      ExpressionNode when1 = expr.WhenExpressions()[0];
      ExpressionNode when2 = expr.WhenExpressions()[1];
      // The order is one plain condition and one NOT; two NOTs or two plain conditions fall to the
      // final else and return.
      if (!when1.IsKind(DbExpressionKind.Not) && when2.IsKind(DbExpressionKind.Not))
      {
        // When the condition and the operand of the negation are found to differ, the method
        // returns without changes; otherwise the rewrite proceeds.
        if (!ExpressionComparer.AreEqual(when1, ((NotExpression)when2).GetOperand()))
          return;
      }
      else if (when1.IsKind(DbExpressionKind.Not) && !when2.IsKind(DbExpressionKind.Not))
      {
        if (!ExpressionComparer.AreEqual(((NotExpression)when1).GetOperand(), when2))
          return;
      }
      else
        return;

      // The rewrite edits the CASE node in place; the visitor returns the same node.
      expr.SetElseExpression(expr.ThenExpressions()[1]);
      expr.ThenExpressions().RemoveAt(1);
      expr.WhenExpressions().RemoveAt(1);
    }

    /// <summary>
    /// For a root projection of a row, every column of spatial kind is wrapped in an Edm function
    /// that converts the provider value back. Simple handling uses the simple-value function and
    /// embedded or native handling the extended one. It does nothing unless a spatial
    /// transformation is needed.
    /// </summary>
    private void WrapSpatialColumns(ExpressionNode expr)
    {
      if (!EntitySpatialServices.Default.SqlTransformationNeeded)
        return;

      if (!expr.IsKind(DbExpressionKind.Project))
        return;

      ProjectExpression project = (ProjectExpression)expr;
      if (!project.GetProjection().IsKind(DbExpressionKind.NewInstance))
        return;

      foreach (VariableReference field in ((NewInstanceExpression)project.GetProjection()).GetArguments())
      {
        ExpressionNode value = field.Expression;
        TypedExpression typed = value as TypedExpression;
        if (typed != null && PrimitiveTypeKindExtensions.IsSpatialKind(typed.PrimitiveTypeKind))
        {
          // Result columns are resolved with isResult true, so native extended support does not
          // short-cut the choice.
          SpatialHandling handling = GetSpatialHandling(typed, true);
          string functionName;
          switch (handling)
          {
            case SpatialHandling.ProviderObject:
            case SpatialHandling.ExplicitParameter:
              functionName = EntitySpatialServices.Default.FromProviderValueAsSimpleValueEdmFunction;
              break;
            case SpatialHandling.EmbeddedInText:
            case SpatialHandling.NativeExtended:
              functionName = EntitySpatialServices.Default.FromProviderValueAsExtendedValueEdmFunction;
              break;
            default:
              throw new InvalidOperationException();
          }

          TypedMemberInfo function = TypedMemberInfo.Create("Edm", functionName, typed.PrimitiveTypeKind);
          function.Arguments.Add(value);
          // The column keeps its name; only its expression is replaced by the wrapping call.
          field.Expression = function;
        }
      }
    }

    /// <summary>
    /// Wraps a spatial constant or parameter in an Edm function that converts it to the provider
    /// value. The SRID handling decides between the simple and the extended function and whether an
    /// SRID argument follows the value.
    /// </summary>
    protected virtual ExpressionNode RewriteSpatialValue(TypedValueExpression value)
    {
      SpatialHandling handling = GetSpatialHandling(value, false);
      string functionName;
      ExpressionNode srid;
      switch (handling)
      {
        case SpatialHandling.ProviderObject:
          functionName = EntitySpatialServices.Default.SimpleValueToProviderValueEdmFunction;
          srid = null;
          break;

        // Embedded handling reads the SRID from the value itself for constants and write commands,
        // or from a companion parameter otherwise.
        case SpatialHandling.EmbeddedInText:
          if (IsWriteCommand() || value.IsKind(DbExpressionKind.Constant))
          {
            ConstantExpression constant = (ConstantExpression)value;
            int sridValue = 0;
            // The SRID is read from the constant's DbGeography or DbGeometry; a null value leaves
            // it at 0.
            if (constant.Value != null)
            {
              DbGeography geography = constant.Value as DbGeography;
              if (geography != null)
                sridValue = geography.CoordinateSystemId;
              else
                sridValue = ((DbGeometry)constant.Value).CoordinateSystemId;
            }

            // An SRID of 0 or -1 uses the simple conversion with no SRID argument; an SRID of
            // 4326, for example, uses the extended one with a constant 4326.
            if (sridValue == 0 || sridValue == -1)
            {
              functionName = EntitySpatialServices.Default.SimpleValueToProviderValueEdmFunction;
              srid = null;
            }
            else
            {
              functionName = EntitySpatialServices.Default.ExtendedValueToProviderValueEdmFunction;
              srid = new ConstantExpression(sridValue, PrimitiveTypeKind.Int32);
            }
          }
          else
          {
            functionName = EntitySpatialServices.Default.ExtendedValueToProviderValueEdmFunction;
            // The companion parameter is named after the value parameter plus "_srid", so p0 uses
            // p0_srid.
            string sridName = ((ParameterReferenceExpression)value).ParameterName + "_srid";
            // An existing companion is reused, so several uses of one parameter add a single srid
            // parameter.
            ParameterReferenceExpression sridParameter = Parameters.FirstOrDefault(p => p.ParameterName == sridName);
            if (sridParameter == null)
            {
              sridParameter = new ParameterReferenceExpression(sridName, PrimitiveTypeKind.Int32, 8002);
              // The new Int32 parameter is inserted ahead of the last entry in Parameters, not
              // appended.
              Parameters.Insert(Parameters.Count - 1, sridParameter);
            }
            srid = sridParameter;
          }
          break;

        // Explicit handling takes the configured default SRID for the value's kind; kinds other
        // than Geometry and Geography throw.
        case SpatialHandling.ExplicitParameter:
          {
            int defaultSrid;
            switch (value.GetTypeKind())
            {
              case PrimitiveTypeKind.Geometry:
                defaultSrid = ProviderSettings.GetInstance().GetGeometryDefaultSrid();
                break;
              case PrimitiveTypeKind.Geography:
                defaultSrid = ProviderSettings.GetInstance().GetGeographyDefaultSrid();
                break;
              default:
                throw new InvalidOperationException();
            }

            // As for constants, a default of 0 or -1 means the simple conversion; any other
            // default becomes a constant SRID argument.
            if (defaultSrid == 0 || defaultSrid == -1)
            {
              functionName = EntitySpatialServices.Default.SimpleValueToProviderValueEdmFunction;
              srid = null;
            }
            else
            {
              functionName = EntitySpatialServices.Default.ExtendedValueToProviderValueEdmFunction;
              srid = new ConstantExpression(defaultSrid, PrimitiveTypeKind.Int32);
            }
            break;
          }

        // Native extended values use the extended function with no SRID argument.
        case SpatialHandling.NativeExtended:
          functionName = EntitySpatialServices.Default.ExtendedValueToProviderValueEdmFunction;
          srid = null;
          break;

        default:
          throw new InvalidOperationException();
      }

      TypedMemberInfo function = TypedMemberInfo.Create("Edm", functionName, value.GetTypeKind());
      function.Arguments.Add(value);
      // The SRID, when there is one, is the second argument after the value.
      if (srid != null)
        function.Arguments.Add(srid);

      return function;
    }

    /// <summary>
    /// Inputs (isResult false) go to NativeExtended at once when the services support it. Otherwise
    /// the configured handling is used, and EmbeddedInText, or NativeExtended for results, switches
    /// to ExplicitParameter when the matching use-default-SRID setting is on.
    /// </summary>
    private static SpatialHandling GetSpatialHandling(TypedExpression expr, bool isResult)
    {
      SpatialHandling handling = EntitySpatialServices.Default.SridValueHandling;
      if (!isResult && EntitySpatialServices.Default.SupportsNativeExtendedValue)
        return SpatialHandling.NativeExtended;

      if (handling == SpatialHandling.EmbeddedInText || isResult && handling == SpatialHandling.NativeExtended)
      {
        // Only Geometry and Geography are valid in this branch; other kinds throw
        // InvalidOperationException.
        switch (expr.PrimitiveTypeKind)
        {
          case PrimitiveTypeKind.Geometry:
            if (ProviderSettings.GetInstance().UseGeometryDefaultSrid())
              handling = SpatialHandling.ExplicitParameter;
            break;
          case PrimitiveTypeKind.Geography:
            if (ProviderSettings.GetInstance().UseGeographyDefaultSrid())
              handling = SpatialHandling.ExplicitParameter;
            break;
          default:
            throw new InvalidOperationException();
        }
      }

      return handling;
    }

    /// <summary>
    /// Builds the result row of a UNION ALL and collects its branch projections by column. For each
    /// column position it copies the string database type of the first property (or converted CASE)
    /// found there onto that position's nulls, nested-union columns and result-row column.
    /// </summary>
    protected void BuildUnionAllRowSet(UnionAllExpression cmd, TypeUsage resultType)
    {
      unionResultType = CreateRowSetFromType(resultType);
      // A result type that yields no row throws before any branch is read.
      if (unionResultType == null)
        throw new InvalidOperationException("Unexpected DbUnionAll empty TypeUsage result set.");

      List<List<ExpressionNode>> items = new List<List<ExpressionNode>>();
      List<List<ExpressionNode>> collections = new List<List<ExpressionNode>>();
      int treeSize = BuildUnionRows(cmd, items, collections);
      // 0 or -1 from BuildUnionRows means the branches had no usable projection shape, so nothing
      // is propagated.
      if (treeSize > 0)
      {
        // jRow runs over column positions and iColumn over the per-branch column lists in items,
        // so items[iColumn][jRow] is one branch's value for that column.
        for (int jRow = 0; jRow < treeSize; jRow++)
        {
          List<ExpressionNode> list = new List<ExpressionNode>();
          List<ExpressionNode> props = new List<ExpressionNode>();
          for (int iColumn = 0; iColumn < items.Count; iColumn++)
          {
            ExpressionNode expression = items[iColumn][jRow];
            if (expression.IsKind(DbExpressionKind.Null))
            {
              list.Add((NullExpression)expression);
            }
            else if (expression.IsKind(DbExpressionKind.Property))
            {
              props.Add((PropertyExpression)expression);
            }
            else if (expression.IsKind(DbExpressionKind.Case))
            {
              // A CASE counts as a type source only when ExpressionCaster.Convert gives a non-null
              // node.
              ExpressionNode caseProp = ExpressionCaster.Convert(expression) as ExpressionNode;
              if (caseProp != null)
              {
                props.Add(caseProp);
              }
            }
          }

          foreach (List<ExpressionNode> nextList in collections)
          {
            // Nested-union lists shorter than this position add nothing for it.
            if (nextList.Count >= (jRow + 1))
            {
              ExpressionNode nextList2 = nextList[jRow];
              list.Add(nextList2);
            }
          }

          // The result row's column at this position is always a target, so the result row needs
          // at least as many columns as the branches.
          list.Add(unionResultType.GetArguments()[jRow].Expression);

          // list always holds at least the result column here, so the copy happens whenever a
          // property or converted CASE was found.
          if (list.Count > 0 && props.Count > 0)
          {
            ExpressionNode toType = props[0];
            foreach (ExpressionNode fromType in list)
            {
              PropagateDatabaseType(toType, fromType);
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets fromType's DatabaseSpecificType to the one on toType's type usage, but only when both
    /// sides are strings; otherwise it leaves fromType unchanged.
    /// </summary>
    protected virtual void PropagateDatabaseType(ExpressionNode toType, ExpressionNode fromType)
    {
      TypedExpression type = GetCommonStringType(fromType, toType);
      if (type != null)
      {
        ((TypedExpression)fromType).DatabaseSpecificType = type.DatabaseSpecificType;
      }
    }

    /// <summary>
    /// Returns 0 when either side is not a projection, -1 when the projections are not rows or
    /// their column counts are 0 or differ, and otherwise the column count. Plain branches add
    /// their columns to list, while a branch over a nested UNION ALL recurses and adds its own
    /// projection to collections.
    /// </summary>
    private int BuildUnionRows(UnionAllExpression cmd, List<List<ExpressionNode>> list, List<List<ExpressionNode>> collections)
    {
      if (!cmd.GetLeft().IsKind(DbExpressionKind.Project) || !cmd.GetRight().IsKind(DbExpressionKind.Project))
        return 0;

      ProjectExpression left = (ProjectExpression)cmd.GetLeft();
      ProjectExpression right = (ProjectExpression)cmd.GetRight();

      if (!left.GetProjection().IsKind(DbExpressionKind.NewInstance) || !right.GetProjection().IsKind(DbExpressionKind.NewInstance))
        return -1;

      NewInstanceExpression p0 = (NewInstanceExpression)left.GetProjection();
      NewInstanceExpression p2 = (NewInstanceExpression)right.GetProjection();

      if (p0.GetArguments().Count == 0 || p0.GetArguments().Count != p2.GetArguments().Count)
        return -1;

      int columnCount = p0.GetArguments().Count;
      if (left.GetInput().Expression.IsKind(DbExpressionKind.UnionAll))
      {
        // The nested union is merged only when it has the same column count as this level.
        BuildUnionRows(columnCount, (UnionAllExpression)left.GetInput().Expression, list, collections);
        collections.Add(p0.GetArguments().Select(t => t.Expression).ToList());
      }
      else
        list.Add(p0.GetArguments().Select(t => t.Expression).ToList());

      if (right.GetInput().Expression.IsKind(DbExpressionKind.UnionAll))
      {
        BuildUnionRows(columnCount, (UnionAllExpression)right.GetInput().Expression, list, collections);
        collections.Add(p2.GetArguments().Select(t => t.Expression).ToList());
      }
      else
        list.Add(p2.GetArguments().Select(t => t.Expression).ToList());

      return columnCount;
    }

    /// <summary>
    /// Collects the nested union into temporary lists and merges them only when its column count
    /// equals count, so a mismatched or unshaped nested union adds nothing.
    /// </summary>
    private void BuildUnionRows(int count, UnionAllExpression cmd, List<List<ExpressionNode>> list, List<List<ExpressionNode>> collections)
    {
      var tmpList = new List<List<ExpressionNode>>();
      var tmpCollections = new List<List<ExpressionNode>>();
      int next = BuildUnionRows(cmd, tmpList, tmpCollections);
      if (count == next)
      {
        list.AddRange(tmpList);
        collections.AddRange(tmpCollections);
      }
    }

    /// <summary>
    /// Records the last built union row for a UNION ALL binding, unless that name is already
    /// registered.
    /// </summary>
    protected void RegisterUnionSource(VariableReference element)
    {
      if (element.Expression.IsKind(DbExpressionKind.UnionAll) && unionResultType != null && !ty_All.ContainsKey(element.VariableName))
      {
        ty_All.Add(element.VariableName, unionResultType);
      }
    }

    /// <summary>
    /// Records the row found under the binding's source by FindNewInstance, unless that name is
    /// already registered.
    /// </summary>
    protected void RegisterSource(VariableReference element)
    {
      NewInstanceExpression function = FindNewInstance(element.Expression);
      if (function != null && !ty_All.ContainsKey(element.VariableName))
      {
        ty_All.Add(element.VariableName, function);
      }
    }

    /// <summary>
    /// Walks down through Skip, SkipTake, Limit, Filter, Sort, Project, UnionAll and Distinct to
    /// the first NewInstance. A kind not listed leaves cmd unchanged, so cmd equals last and the
    /// loop stops with null.
    /// </summary>
    private NewInstanceExpression FindNewInstance(ExpressionNode cmd)
    {
      ExpressionNode last = null;

      while (!cmd.IsKind(DbExpressionKind.NewInstance) && cmd != last)
      {
        last = cmd;
        switch (cmd.ExpressionKind)
        {
          case DbExpressionKind.Skip:
            cmd = ((SkipExpression)cmd).Source().Expression;
            break;
          case DbExpressionKind.SkipTake:
            cmd = ((SkipTakeExpression)cmd).Source().Source().Expression;
            break;
          case DbExpressionKind.Limit:
            cmd = ((LimitExpression)cmd).Argument();
            break;

          case DbExpressionKind.Filter:
            cmd = ((FilterExpression)cmd).GetBinding().Expression;
            break;
          case DbExpressionKind.Sort:
            cmd = ((SortExpression)cmd).Source().Expression;
            break;

          // A projection leads to its projected expression, not to its input.
          case DbExpressionKind.Project:
            cmd = ((ProjectExpression)cmd).GetProjection();
            break;
          case DbExpressionKind.UnionAll:
            UnionAllExpression union = (UnionAllExpression)cmd;

            // A UNION ALL is followed down its left side when that side is a projection, and down
            // its right side otherwise.
            if (union.GetLeft().ExpressionKind == DbExpressionKind.Project)
              cmd = union.GetLeft();
            else
              cmd = union.GetRight();
            break;
          case DbExpressionKind.Distinct:
            cmd = ((DistinctExpression)cmd).GetOperand();
            break;
        }
      }

      if (cmd.IsKind(DbExpressionKind.NewInstance))
        return (NewInstanceExpression)cmd;

      return null;
    }

    /// <summary>
    /// Gives a property the size of the matching column in its source row. The instance must be a
    /// property whose name is a key in ty_All, and the column is found by the property's name. A
    /// CASE source uses FindSpatialProperty's database type; a typed value uses its size.
    /// </summary>
    protected void PropagateSourceDatabaseType(PropertyExpression element, DbPropertyExpression prop)
    {
      // With nothing registered there is no source row to read.
      if (ty_All.Count == 0)
        return;

      if (prop.Instance.ExpressionKind != EdmExpressionKind.Property)
        return;

      string name = ((DbPropertyExpression)prop.Instance).Property.Name;
      NewInstanceExpression declInstance;
      if (!ty_All.TryGetValue(name, out declInstance))
        return;

      VariableReference field = declInstance.GetArguments().FirstOrDefault(p => p.VariableName == element.PropertyName);
      if (field == null)
        return;

      ExpressionNode expr = field.Expression;
      // When FindSpatialProperty finds nothing, the code falls through to the typed-value check
      // below.
      if (expr is CaseExpression)
      {
        TypedExpression caseProperty = FindSpatialProperty((CaseExpression)expr);
        if (caseProperty != null)
        {
          element.SetSize(caseProperty.DatabaseSpecificType);
          return;
        }
      }

      if (expr is TypedValueExpression)
      {
        TypedValueExpression typedValue = (TypedValueExpression)expr;
        element.SetSize(typedValue.GetSize());
      }
    }

    /// <summary>
    /// Hook run on the translated root; by default only wraps spatial result columns.
    /// </summary>
    protected virtual void ProcessExpression(ExpressionNode expr)
    {
      WrapSpatialColumns(expr);
    }

    /// <summary>
    /// Called after translation; deduplicates IN lists and splits large ones when splitting is
    /// enabled.
    /// </summary>
    public virtual void Finish()
    {
      FormatInExpression();
    }

    /// <summary>
    /// Drops an outer projection that only re-selects columns of a DISTINCT projection. The inner
    /// columns are reordered to the outer order, references are redirected with PropertyRewriter,
    /// and the inner projection is marked DISTINCT and returned. For example, outer B, A over
    /// DISTINCT A, B, C gives inner columns B, A, C.
    /// </summary>
    private ExpressionNode RewriteDistinctProjection(ExpressionNode expr)
    {
      if (!expr.IsKind(DbExpressionKind.Project))
        return expr;

      ProjectExpression project = (ProjectExpression)expr;
      if (!project.GetProjection().IsKind(DbExpressionKind.NewInstance))
        return expr;

      NewInstanceExpression instance = (NewInstanceExpression)project.GetProjection();
      if (project.GetInput().Expression.IsKind(DbExpressionKind.Distinct))
      {
        DistinctExpression distinct = (DistinctExpression)project.GetInput().Expression;
        string owner = project.GetInput().VariableName;

        // every column must be a plain reference to the distinct input
        foreach (VariableReference field in instance.GetArguments())
        {
          if (field.Expression.IsKind(DbExpressionKind.Property))
          {
            PropertyExpression property = (PropertyExpression)field.Expression;
            // Each outer column must be a property of the DISTINCT binding that keeps its name;
            // any other column leaves the tree unchanged.
            if (property.Owner == owner && property.PropertyName == field.VariableName)
              continue;
          }

          return expr;
        }

        if (distinct.GetOperand().IsKind(DbExpressionKind.Project))
        {
          ProjectExpression innerProject = (ProjectExpression)distinct.GetOperand();
          if (!innerProject.GetProjection().IsKind(DbExpressionKind.NewInstance))
            return expr;

          NewInstanceExpression innerInstance = (NewInstanceExpression)innerProject.GetProjection();
          Dictionary<string, VariableReference> map = new Dictionary<string, VariableReference>(innerInstance.GetArguments().Count);
          // An outer projection with more columns than the inner one cannot be matched and is
          // kept.
          if (instance.GetArguments().Count > innerInstance.GetArguments().Count)
            return expr;

          List<VariableReference> remaining = innerInstance.GetArguments().ToList();
          List<VariableReference> ordered = new List<VariableReference>(remaining.Count);
          foreach (VariableReference field in instance.GetArguments())
          {
            PropertyExpression property = (PropertyExpression)field.Expression;
            // Each inner column can be matched once, because matches are removed from remaining; a
            // name with no match keeps the tree unchanged.
            VariableReference match = remaining.Where(p => p.VariableName == property.PropertyName).FirstOrDefault();
            if (match == null)
              return expr;

            remaining.Remove(match);
            ordered.Add(match);
            map.Add(field.VariableName, match);
          }

          // The matched columns come first in outer order, followed by the unmatched inner columns
          // in their old order.
          innerInstance.GetArguments().Clear();
          innerInstance.GetArguments().AddRange(ordered);
          innerInstance.GetArguments().AddRange(remaining);

          PropertyRewriter rewriter = new PropertyRewriter(owner, map);
          rewriter.ApplyProjection(innerProject);
          innerProject.SetDistinct(true);
          // Recurses so that a chain of such projections collapses level by level.
          return RewriteDistinctProjection(innerProject);
        }
      }

      return expr;
    }

    /// <summary>
    /// Creates the lookup dictionaries and the source map before Parameters; the command kind is
    /// not set here and must be set before translation.
    /// </summary>
    protected SqlExpressionTranslator(ProviderManifestBase2 providerServices)
    {
      mapParameterExpression = new Dictionary<DbParameterReferenceExpression, ParameterReferenceExpression>();
      mapPropertyExpression = new Dictionary<DbPropertyExpression, PropertyExpression>();
      mapVariableExpression = new Dictionary<DbVariableReferenceExpression, VariableReferenceExpression>();
      ty_All = new Dictionary<string, NewInstanceExpression>();
      SetProviderServices(providerServices);
      InitCommandTreeVisitor();
    }

    public override ExpressionNode Visit(DbComparisonExpression e)
    {
      EqualityExpression x = new EqualityExpression(ToExpressionKind(e.ExpressionKind), TranslateExpression(e.Left), TranslateExpression(e.Right));
      // The comparison kind comes from the name-based enum mapping; RewriteComparison may swap its
      // sides.
      return RewriteComparison(x);
    }

    /// <summary>
    /// For = and &lt;&gt;, a constant or parameter on the left is moved right when the right side
    /// is neither, so 5 = x becomes x = 5. Ordering operators are never swapped, because that would
    /// change their meaning.
    /// </summary>
    protected virtual ExpressionNode RewriteComparison(EqualityExpression expr)
    {
      // constants and parameters go to the right side
      if (expr.IsAnyKind(new[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals })
        && expr.GetLeft().IsAnyKind(new[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference })
        && !expr.GetRight().IsAnyKind(new[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
      {
        ExpressionNode left = expr.GetLeft();
        expr.SetLeft(expr.GetRight());
        expr.SetRight(left);
      }

      return expr;
    }

    /// <summary>
    /// Puts the argument and the pattern in the same case: both go through ToUpper, or through
    /// ToLower when either side is already an Edm ToLower call.
    /// </summary>
    protected virtual LikeExpression RewriteLike(LikeExpression like)
    {
      ExpressionNode argument = like.Argument();
      ExpressionNode pattern = like.Pattern();
      bool flag = CanRewriteFunctionArguments(argument, pattern);
      argument = WrapWithCaseFunction(argument, flag);
      pattern = WrapWithCaseFunction(pattern, flag);
      like.SetArgument(argument);
      like.SetPattern(pattern);
      return like;
    }

    /// <summary>
    /// Returns false when either side is an Edm ToLower call, so callers wrap both sides in ToLower
    /// rather than mixing the two case functions.
    /// </summary>
    protected bool CanRewriteFunctionArguments(ExpressionNode left, ExpressionNode right)
    {
      if (left.IsKind(DbExpressionKind.Function))
      {
        FunctionCall func = left as FunctionCall;
        if (func != null && func.Name2 == "Edm" && func.Name == "ToLower")
          return false;
      }

      if (right.IsKind(DbExpressionKind.Function))
      {
        FunctionCall func = right as FunctionCall;
        if (func != null && func.Name2 == "Edm" && func.Name == "ToLower")
          return false;
      }

      return true;
    }

    /// <summary>
    /// Applies only to query trees with case-insensitive comparison turned on, to = or &lt;&gt;,
    /// and when both sides have a String type usage; both sides are then wrapped in one case
    /// function.
    /// </summary>
    protected void RewriteStringComparison(ref EqualityExpression compare, ref ExpressionNode expression)
    {
      if (GetCommandKind() != DbCommandTreeKind.Query)
        return;

      if (!ProviderSettings.GetQueryOptions().IsCaseInsensitiveComparison())
        return;

      if (!compare.IsAnyKind(new[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return;

      TypedExpression leftType = compare.GetLeft().GetTypeUsage();
      TypedExpression rightType = compare.GetRight().GetTypeUsage();
      if (leftType == null || rightType == null)
        return;

      if (leftType.PrimitiveTypeKind != PrimitiveTypeKind.String || rightType.PrimitiveTypeKind != PrimitiveTypeKind.String)
        return;

      bool flag = CanRewriteFunctionArguments(compare.GetLeft(), compare.GetRight());
      TypedMemberInfo left = WrapWithCaseFunction(compare.GetLeft(), flag);
      TypedMemberInfo right = WrapWithCaseFunction(compare.GetRight(), flag);

      compare.SetLeft(left);
      compare.SetRight(right);
    }

    /// <summary>
    /// An expression that is already an Edm call of the chosen function is returned as is, so
    /// wrapping twice yields no nested calls.
    /// </summary>
    protected TypedMemberInfo WrapWithCaseFunction(ExpressionNode expression, bool toUpper)
    {
      string funcName = toUpper ? "ToUpper" : "ToLower";
      if (expression.IsKind(DbExpressionKind.Function))
      {
        FunctionCall func = expression as FunctionCall;
        if (func != null && func.Name2 == "Edm" && func.Name == funcName)
          return (TypedMemberInfo)func;
      }

      // A new call has a String result and takes its size from the argument's database type when
      // the argument is typed.
      TypedMemberInfo x = TypedMemberInfo.Create("Edm", funcName, PrimitiveTypeKind.String);
      x.Arguments.Add(expression);

      TypedExpression typed = expression as TypedExpression;
      if (typed != null)
      {
        ((TypedValueExpression)x).SetSize(typed.DatabaseSpecificType);
      }

      return x;
    }

    public override ExpressionNode Visit(DbConstantExpression e)
    {
      int size;
      PrimitiveTypeKind type = GetResultTypeInfo(e, out size);
      Type clrType = null;
      // The CLR type passed is null.
      ConstantExpression x = ConstantExpression.Create(e.Value, type, size, clrType);
      // A spatial constant is returned wrapped in its conversion call instead of as a bare
      // constant.
      if (EntitySpatialServices.Default.SqlTransformationNeeded && PrimitiveTypeKindExtensions.IsSpatialKind(x.GetTypeKind()))
        return RewriteSpatialValue(x);

      return x;
    }

    public override ExpressionNode Visit(DbParameterReferenceExpression e)
    {
      // A repeated reference to the same EF node reuses the node and does not touch Parameters
      // again.
      ParameterReferenceExpression x = FindParameter(e);
      if (x == null)
      {
        int size;
        PrimitiveTypeKind type = GetResultTypeInfo(e, out size);
        x = new ParameterReferenceExpression(e.ParameterName, type, size);

        // canAdd turns true when the name is already listed, and the new node is then not added;
        // only a new name is appended.
        bool canAdd = false;
        foreach (ParameterReferenceExpression item in Parameters)
          if (item.ParameterName == x.ParameterName)
          {
            canAdd = true;
            break;
          }

        if (canAdd == false)
          Parameters.Add(x);

        Remember(x, e);
      }

      // The spatial wrap runs on every visit, so each use gets its own conversion call around the
      // shared parameter node.
      if (EntitySpatialServices.Default.SqlTransformationNeeded && PrimitiveTypeKindExtensions.IsSpatialKind(x.GetTypeKind()))
        return RewriteSpatialValue(x);

      return x;
    }

    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbFunctionExpression e)
    {
      int size;
      PrimitiveTypeKind type = GetResultTypeInfo(e, out size);

      // Arguments are translated before the function node exists and then replace any arguments it
      // started with.
      List<ExpressionNode> args = TranslateExpressions(e.Arguments);
      FunctionExpression x = TranslateFunction(e.Function);
      x.Arguments.Clear();
      x.Arguments.AddRange(args);
      // The result row comes from CreateRowSetFromType and is null for non-row result types.
      x.SetResultType(CreateRowSetFromType(e.ResultType));
      x.SetTypeKind(type);
      x.SetSize(size);

      // FoldConstants may return a computed node in place of the call.
      return EdmFunctionTranslator.FoldConstants(x);
    }

    protected virtual ExpressionNode RewriteCast(CastExpression2 cast)
    {
      return cast;
    }

    public ExpressionNode TranslateInMarkingPass(DbExpression expression)
    {
      // The flag is raised only for this translation and cleared after it returns normally.
      SetInMarkingPass(true);
      ExpressionNode x = TranslateExpression(expression);
      SetInMarkingPass(false);
      return x;
    }

    public ExpressionNode TranslateExpression(DbExpression expression)
    {
      // Double dispatch: Accept calls the Visit overload matching the node's runtime type.
      return expression.Accept(this);
    }

    public List<ExpressionNode> TranslateExpressions(IList<DbExpression> args)
    {
      List<ExpressionNode> list = new List<ExpressionNode>();
      foreach (DbExpression item in args)
      {
        list.Add(TranslateExpression(item));
      }
      return list;
    }

    protected virtual PrimitiveTypeKind GetResultTypeInfo(DbExpression expression, out int size)
    {
      // The result type is read through GetPrimitiveTypeInfo, so derived overrides of that method
      // also apply here.
      return GetPrimitiveTypeInfo(expression.ResultType, out size);
    }

    /// <summary>
    /// Turns string-search comparisons into LIKE. IndexOf(p, s) = 1 gives StartsWith, IndexOf(p, s)
    /// &gt; 0 gives Contains, Right(s, n) = v gives EndsWith, and IndexOf over two Reverse calls =
    /// 1 gives EndsWith. The left side must be a two-argument function; any other shape leaves
    /// expression unchanged.
    /// </summary>
    protected void RewriteIndexOfComparison(EqualityExpression expr, ref ExpressionNode expression)
    {
      if (!expr.IsAnyKind(new[] { DbExpressionKind.Equals, DbExpressionKind.GreaterThan }))
        return;

      if (!expr.GetLeft().IsKind(DbExpressionKind.Function))
        return;

      FunctionExpression function = expr.GetLeft() as FunctionExpression;
      if (function == null || function.Arguments.Count != 2)
        return;

      LikeType like = LikeType.None;

      switch (expr.ExpressionKind)
      {
        case DbExpressionKind.Equals:
          if (function.Name == "IndexOf")
          {
            like = LikeType.StartsWith;
            break;
          }
          else if (function.Name == "Right")
          {
            like = LikeType.EndsWith;
            break;
          }

          // An Equals over any other function is not a search shape.
          return;

        case DbExpressionKind.GreaterThan:
          if (function.Name == "IndexOf")
          {
            like = LikeType.Contains;
            break;
          }

          return;
      }

      if (like == LikeType.None)
        return;

      if (like == LikeType.StartsWith || like == LikeType.Contains)
      {
        if (!expr.GetRight().IsKind(DbExpressionKind.Constant))
          return;

        ConstantExpression right = (ConstantExpression)expr.GetRight();
        if (right.Value == null)
          return;

        string value = right.Value.ToString();
        // The constant is compared by its text, so StartsWith needs "1" and Contains needs "0";
        // for example, IndexOf('ab', Name) = 1 becomes Name LIKE 'ab%'.
        if (like == LikeType.StartsWith && !value.Equals("1"))
          return;

        if (like == LikeType.Contains && !value.Equals("0"))
          return;
      }

      ExpressionNode arg1 = function.Arguments[0];
      ExpressionNode arg2 = function.Arguments[1];

      // Reversing both strings turns a starts-with test into an ends-with test, so
      // IndexOf(Reverse(p), Reverse(s)) = 1 becomes s LIKE '%p' with the Reverse calls removed.
      if (like == LikeType.StartsWith && arg1.IsKind(DbExpressionKind.Function) && arg2.IsKind(DbExpressionKind.Function))
      {
        TypedMemberInfo func1 = arg1 as TypedMemberInfo;
        TypedMemberInfo func2 = arg2 as TypedMemberInfo;
        if (func1.Name == "Reverse" && func2.Name == "Reverse")
        {
          like = LikeType.EndsWith;
          arg1 = func1.Arguments[0];
          arg2 = func2.Arguments[0];

          expression = CreateLikePattern(arg2, arg1, like);
          return;
        }
      }

      switch (like)
      {
        case LikeType.StartsWith:
        case LikeType.Contains:
          {
            // The searched string (second argument) is the LIKE argument and the searched-for text
            // (first argument) builds the pattern.
            expression = CreateLikePattern(arg2, arg1, like);

            break;
          }

        case LikeType.EndsWith:
          {
            // remove constant parameter for like expression
            FunctionExpression parameterExpr = arg2 as FunctionExpression;
            if (parameterExpr != null && parameterExpr.Arguments.Count > 0)
            {
              ParameterReferenceExpression param = parameterExpr.Arguments[0] as ParameterReferenceExpression;
              ParameterReferenceExpression compared = expr.GetRight() as ParameterReferenceExpression;
              if (param != null && (compared == null || compared.ParameterName != param.ParameterName))
              {
                // The parameter used as the Right length argument is dropped from Parameters by
                // reference, since it no longer appears in the rewritten LIKE, unless the compared
                // value is a parameter of the same name.
                ParameterReferenceExpression removeParam = Parameters.FirstOrDefault(p => (object)p == param);
                if (removeParam != null)
                  Parameters.Remove(removeParam);
              }
            }

            // Right's string argument is matched against the compared value, so Right(Name,
            // Length('xy')) = 'xy' becomes Name LIKE '%xy'.
            expression = CreateLikePattern(arg1, expr.GetRight(), like);

            break;
          }
      }
    }

    /// <summary>
    /// A non-empty string constant has its wildcards escaped when the manifest supports it, and %
    /// is added in place on the constant. Any other right side (a parameter, a column, an empty
    /// string) is wrapped in Edm Concat calls with '%' and keeps a null escape.
    /// </summary>
    protected virtual LikeExpression CreateLikePattern(ExpressionNode left, ExpressionNode right, LikeType likeType)
    {
      ExpressionNode escape = new NullExpression();
      ExpressionNode rexpr = right;
      if (rexpr.IsKind(DbExpressionKind.Constant))
      {
        ConstantExpression con = (ConstantExpression)rexpr;
        string value = con.Value as string;
        if (!string.IsNullOrEmpty(value))
        {
          // Wildcards in the searched text match themselves, escaped as the manifest escapes a
          // LIKE argument.
          char escapeChar;
          // The escape character is attached only when escaping changes the text, so text without
          // wildcards keeps a null escape.
          if (GetProviderServices().SupportsEscapingLikeArgument(out escapeChar) && GetProviderServices().EscapeLikeArgument(value) != value)
          {
            value = GetProviderServices().EscapeLikeArgument(value);
            escape = ConstantExpression.Create(escapeChar.ToString(), PrimitiveTypeKind.String, GetProviderServices().DefaultSize, typeof(string));
          }
          switch (likeType)
          {
            case LikeType.StartsWith:
              // For example, 'ab' becomes 'ab%' for StartsWith, '%ab%' for Contains and '%ab' for
              // EndsWith.
              value += "%";
              break;
            case LikeType.Contains:
              value = "%" + value + "%";
              break;
            case LikeType.EndsWith:
              value = "%" + value;
              break;
          }

          con.Value = value;

          return CreateLikeExpression(left, rexpr, escape);
        }
      }

      TypedMemberInfo concat = TypedMemberInfo.Create("Edm", "Concat", PrimitiveTypeKind.String);
      ConstantExpression like = ConstantExpression.Create("%", PrimitiveTypeKind.String, GetProviderServices().DefaultSize, typeof(string));

      switch (likeType)
      {
        case LikeType.StartsWith:
          concat.Arguments.Add(rexpr);
          concat.Arguments.Add(like);
          break;

        // Contains nests one Concat inside another, giving Concat('%', Concat(x, '%')).
        case LikeType.Contains:
          concat.Arguments.Add(like);
          TypedMemberInfo func = TypedMemberInfo.Create("Edm", "Concat", PrimitiveTypeKind.String);
          func.Arguments.Add(rexpr);
          func.Arguments.Add(like);
          concat.Arguments.Add(func);
          break;

        case LikeType.EndsWith:
          concat.Arguments.Add(like);
          concat.Arguments.Add(rexpr);
          break;
      }

      return CreateLikeExpression(left, concat, escape);
    }

    /// <summary>
    /// Applies the query options in order: the case-insensitive rewrite first, then the null-escape
    /// option, which replaces any escape set earlier, including one added by CreateLikePattern.
    /// </summary>
    protected virtual LikeExpression CreateLikeExpression(ExpressionNode argument, ExpressionNode pattern, ExpressionNode escape)
    {
      LikeExpression x = LikeExpression.Create(argument, pattern, escape);
      if (ProviderSettings.GetQueryOptions().IsCaseInsensitiveLike())
      {
        x = RewriteLike(x);
      }

      if (ProviderSettings.GetQueryOptions().UseNullEscape())
      {
        x.SetEscape(new NullExpression());
      }

      return x;
    }

    /// <summary>
    /// A boolean provider function compared with true, or not-equal to false, is replaced by the
    /// function itself. Every other boolean comparison becomes the negation of the function.
    /// Returns false and changes nothing when the shape does not match.
    /// </summary>
    protected bool RewriteBooleanEquality(EqualityExpression expr, ref ExpressionNode expression)
    {
      if (!expr.IsAnyKind(new[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return false;

      TypedMemberInfo func = expr.GetLeft() as TypedMemberInfo;
      if (func == null || func.Name2 != GetProviderNamespace())
        return false;

      if (func.GetTypeKind() != PrimitiveTypeKind.Boolean)
        return false;

      ConstantExpression constant = expr.GetRight() as ConstantExpression;
      if (constant == null || !(constant.Value is bool))
        return false;

      // For example, f = false and f <> true both become NOT f, while f = true and f <> false
      // become f.
      if (expr.IsKind(DbExpressionKind.Equals) && (bool)constant.Value
        || expr.IsKind(DbExpressionKind.NotEquals) && !(bool)constant.Value)
      {
        expression = func;
      }
      else
      {
        expression = new NotExpression(func);
      }

      return true;
    }

    protected void RewriteNullComparison(EqualityExpression expr, ref ExpressionNode expression)
    {
      if (!ProviderSettings.GetQueryOptions().UseNullComparison())
        return;

      if (!expr.IsKind(DbExpressionKind.Equals))
        return;

      // The right side is searched through CASE branches and through arithmetic and function
      // wrappers with a constant operand, so @p + 1 still counts as a parameter.
      if (!FindOperand(expr.GetRight(), DbExpressionKind.ParameterReference).IsKind(DbExpressionKind.ParameterReference))
        return;

      ExpressionNode left = FindOperand(expr.GetLeft(), DbExpressionKind.Property);
      if (left.IsKind(DbExpressionKind.Constant))
        return;

      if (left.IsKind(DbExpressionKind.Property) && !((PropertyExpression)left).IsNullable)
        return;

      // The IS NULL operands are found again with the All kind, which peels wrappers but skips the
      // CASE search.
      left = FindOperand(expr.GetLeft(), DbExpressionKind.All);
      IsNullExpression left2 = ExpressionFactory.IsNull(left);
      IsNullExpression right = ExpressionFactory.IsNull(FindOperand(expr.GetRight(), DbExpressionKind.All));
      AndExpression newExpr = ExpressionFactory.And(left2, right);
      // The OR wraps the current value of expression, so earlier rewrites of the comparison are
      // kept.
      OrExpression orExpr = ExpressionFactory.Or(expression, newExpr);
      expression = orExpr;
    }

    /// <summary>
    /// Peels wrappers to reach an operand. A two-argument arithmetic or function with one constant
    /// side gives the other side, and a one-argument arithmetic or function gives its argument. For
    /// a ParameterReference search, CASE branches are searched ELSE first, then each THEN.
    /// Otherwise the expression itself is returned.
    /// </summary>
    private ExpressionNode FindOperand(ExpressionNode expr, DbExpressionKind expressionKind)
    {
      if (expressionKind == DbExpressionKind.ParameterReference)
      {
        CaseExpression caseExpr = expr as CaseExpression;
        if (caseExpr != null)
        {
          if (caseExpr.ElseExpression() != null)
          {
            ExpressionNode found = FindOperand(caseExpr.ElseExpression(), expressionKind);
            if (found != null && found.IsKind(expressionKind))
              return found;
          }

          foreach (ExpressionNode item in caseExpr.ThenExpressions())
          {
            ExpressionNode found = FindOperand(item, expressionKind);
            if (found != null && found.IsKind(expressionKind))
              return found;
          }

          // A CASE with no parameter branch is returned as it is.
          return expr;
        }
      }

      ArithmeticExpression arithmetic = expr as ArithmeticExpression;
      if (arithmetic != null && arithmetic.IsAnyKind(new[] { DbExpressionKind.Plus, DbExpressionKind.Minus, DbExpressionKind.Multiply, DbExpressionKind.Divide, DbExpressionKind.UnaryMinus }))
      {
        // With both arguments constant, or neither, no side is chosen and the expression itself is
        // returned.
        if (arithmetic.GetArguments().Count == 2)
        {
          ExpressionNode first = arithmetic.GetArguments()[0];
          ExpressionNode second = arithmetic.GetArguments()[1];
          if (first.IsKind(DbExpressionKind.Constant))
            return FindOperand(second, expressionKind);

          if (second.IsKind(DbExpressionKind.Constant))
            return FindOperand(first, expressionKind);
        }
        else if (arithmetic.GetArguments().Count == 1)
        {
          return FindOperand(arithmetic.GetArguments()[0], expressionKind);
        }
      }

      TypedMemberInfo function = expr as TypedMemberInfo;
      if (function != null)
      {
        if (function.Arguments.Count == 1)
          return FindOperand(function.Arguments[0], expressionKind);

        if (function.Arguments.Count == 2)
        {
          ExpressionNode first = function.Arguments[0];
          ExpressionNode second = function.Arguments[1];
          if (first.IsKind(DbExpressionKind.Constant))
            return FindOperand(second, expressionKind);

          if (second.IsKind(DbExpressionKind.Constant))
            return FindOperand(first, expressionKind);
        }
      }

      return expr;
    }

    /// <summary>
    /// Returns the right side's type usage when both sides are String, and null when either is not
    /// or has no type usage.
    /// </summary>
    protected TypedExpression GetCommonStringType(ExpressionNode left, ExpressionNode right)
    {
      if (!IsStringType(left.GetTypeUsage()) || !IsStringType(right.GetTypeUsage()))
        return null;

      return right.GetTypeUsage();
    }

    protected bool IsStringType(TypedExpression type)
    {
      if (type == null)
        return false;

      if (type.PrimitiveTypeKind != PrimitiveTypeKind.String)
        return false;

      return true;
    }

    /// <summary>
    /// The binary counterpart of GetCommonStringType: it returns the right side's type usage only
    /// when both sides are Binary.
    /// </summary>
    protected TypedExpression GetCommonBinaryType(ExpressionNode left, ExpressionNode right)
    {
      if (!IsBinaryType(left.GetTypeUsage()) || !IsBinaryType(right.GetTypeUsage()))
        return null;

      return right.GetTypeUsage();
    }

    protected bool IsBinaryType(TypedExpression type)
    {
      if (type == null)
        return false;

      if (type.PrimitiveTypeKind != PrimitiveTypeKind.Binary)
        return false;

      return true;
    }

    public ProviderManifestBase2 GetProviderServices()
    {
      return providerServices;
    }

    private void SetProviderServices(ProviderManifestBase2 value)
    {
      providerServices = value;
    }

    public DbCommandTreeKind GetCommandKind()
    {
      return commandKind;
    }

    public void SetCommandKind(DbCommandTreeKind value)
    {
      commandKind = value;
    }

    /// <summary>
    /// The storage manifest is reached through the provider services set in the constructor.
    /// </summary>
    protected ProviderManifestBase GetProviderManifest()
    {
      return GetProviderServices().GetStorage();
    }

    protected bool IsInMarkingPass()
    {
      return inMarkingPass;
    }

    private void SetInMarkingPass(bool value)
    {
      inMarkingPass = value;
    }

    /// <summary>
    /// Redirects references to the DISTINCT binding after RewriteDistinctProjection merges two
    /// projections. A property owned by that binding whose name maps to an inner column that is a
    /// property takes that column's instance. Other properties are returned after the base visit,
    /// unchanged.
    /// </summary>
    private class PropertyRewriter : DbExpressionRewriter
    {
      private string owner;
      private Dictionary<string, VariableReference> map;

      public PropertyRewriter(string owner, Dictionary<string, VariableReference> map)
      {
        this.owner = owner;
        this.map = map;
      }

      public void ApplyProjection(ProjectExpression project)
      {
        Visit(project);
      }

      public override ExpressionNode Visit(PropertyExpression property)
      {
        PropertyExpression x = (PropertyExpression)base.Visit(property);
        VariableReference field;
        // Lookup uses the reference's property name, which equals the outer column name because
        // RewriteDistinctProjection only accepts name-preserving columns.
        if (x.Owner == owner && map.TryGetValue(x.PropertyName, out field) && field.Expression.IsKind(DbExpressionKind.Property))
        {
          PropertyExpression source = (PropertyExpression)field.Expression;
          // A source column with no instance leaves the reference's instance as it was.
          if (source.Instance != null)
            x.Instance = source.Instance;
        }

        return x;
      }
    }
  }
}
