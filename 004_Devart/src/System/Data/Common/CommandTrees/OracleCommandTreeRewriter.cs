/*
 * Rewrites Entity Framework command-tree nodes into the provider's own expression nodes and
 * adjusts them for Oracle SQL, using the visitor hooks of SqlExpressionTranslator. Each Visit
 * override lets the base build the node first and then changes it. It copies Oracle
 * database-specific types between operands so that literals and parameters match the column types,
 * casts Guid values, and turns equality into IS NULL, LIKE or spatial function tests. Provider
 * HINTS and INDEX_HINT calls are removed from the tree and their text builds up in the hint field,
 * which GetHintText exposes. RewriteComparison runs its rewrites in a fixed order, and the first
 * rewrite that replaces the node ends the chain.
 */
namespace System.Data.Common.CommandTrees
{
  #region Using

  using System;
  using System.Globalization;

  using Devart.Common.Entity;
  using Devart.Data.Oracle;
  using Devart.Data.Oracle.Entity;
  using Devart.Data.Oracle.Entity.Configuration;

  using DbCommandTreeKind = Devart.Common.Entity.DbCommandTreeKind;
  using DbExpressionKind = Devart.Common.Entity.DbExpressionKind;
  using PrimitiveTypeKind = Devart.Common.Entity.PrimitiveTypeKind;
  using EdmFunction = System.Data.Entity.Core.Metadata.Edm.EdmFunction;
  using TypeUsage = System.Data.Entity.Core.Metadata.Edm.TypeUsage;

  #endregion

  /// <summary>
  /// Evaluates a System.Data.Entity.Core.Common.CommandTrees IEntityCommandTree instance 
  /// and produces System.Data.Common.CommandTrees equivalennt.
  /// </summary>
  internal partial class OracleCommandTreeRewriter : SqlExpressionTranslator
  {
    #region Private members

    /// <summary>
    /// HINTS.
    /// </summary>
    private string hint;

    #endregion

    #region Public members

    /// <summary>
    /// The manifest goes to the base unchanged. GetOracleTypeContext later casts the base's
    /// provider manifest to CommandContext, so methods that need server or type-mapping context
    /// depend on that cast succeeding.
    /// </summary>
    public OracleCommandTreeRewriter(ProviderManifestBase2 manifest) : base(manifest)
    {
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbModificationClause instance into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="clause">An instance of System.Data.Entity.Core.Common.CommandTrees DbModificationClause.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionBase CreateModificationClause(System.Data.Entity.Core.Common.CommandTrees.DbModificationClause clause)
    {
      // Only a property/value pair, the SET part of an update or insert, is accepted here; any
      // other clause the base produces throws.
      PropertyValuePair setClause = base.CreateModificationClause(clause) as PropertyValuePair;
      if (setClause == null)
      {
        throw new InvalidOperationException("Unexpected DbModificationClause.");
      }

      // Binding runs before the clause is returned, so the value side already carries the column's
      // Oracle type when SQL is generated.
      Bind(setClause);
      return setClause;
    }

    /// <summary>
    /// Gives a constant or parameter on the value side the database-specific type of the target
    /// property. For example, a String column typed NVarChar that is assigned a String parameter
    /// with the Default type leaves the parameter typed NVarChar. Each guard returns without a
    /// change: a value of another node kind, a value that already has an explicit type, a property
    /// that is not a TypedExpression, or differing primitive kinds such as Int32 against String.
    /// </summary>
    private void Bind(PropertyValuePair s)
    {
      // Property references, functions and other computed values keep the types they already have.
      if (!s.Value.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
      {
        return;
      }

      TypedExpression c = (TypedExpression)s.Value;
      // A value that already has an explicit Oracle type is never overridden by the column's type.
      if (c.DatabaseSpecificType != (int)OracleEntityDbType.Default)
      {
        return;
      }

      TypedExpression sp = s.Property as TypedExpression;
      if (sp == null)
      {
        return;
      }

      if (sp.PrimitiveTypeKind != c.PrimitiveTypeKind)
      {
        return;
      }

      c.DatabaseSpecificType = sp.DatabaseSpecificType;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbLimitExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbLimitExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbLimitExpression expression)
    {
      // When the limit applies to a skip, both are merged into one SkipTakeExpression that holds
      // the skip node and the limit node, so paging is produced as a single construct. A limit
      // without a skip is returned unchanged.
      LimitExpression e = (LimitExpression)base.Visit(expression);
      if (!e.Argument().IsKind(DbExpressionKind.Skip))
      {
        return e;
      }

      return new SkipTakeExpression((SkipExpression)e.Argument(), e);
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbUnionAllExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbUnionAllExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbUnionAllExpression expression)
    {
      UnionAllExpression e = (UnionAllExpression)base.Visit(expression);

      // The row set is built from the Entity Framework result type of the original expression, not
      // from the rewritten node.
      base.BuildUnionAllRowSet(e, expression.ResultType);

      return e;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbExpressionBinding into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expressionBinding">An instance of System.Data.Entity.Core.Common.CommandTrees DbExpressionBinding.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override VariableReference CreateBinding(System.Data.Entity.Core.Common.CommandTrees.DbExpressionBinding expressionBinding)
    {
      VariableReference e = base.CreateBinding(expressionBinding);

      // Every binding variable created during the rewrite is passed to RegisterUnionSource before
      // the caller can use it.
      base.RegisterUnionSource(e);

      return e;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbApplyExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbApplyExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbApplyExpression expression)
    {
      BinaryExpression2 apply = (BinaryExpression2)base.Visit(expression);

      // Both sides of an apply are registered as sources after the base has built the node, so the
      // left side is registered first.
      base.RegisterSource(apply.Left());
      base.RegisterSource(apply.Right());

      return apply;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbPropertyExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbPropertyExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression expression)
    {
      PropertyExpression dbProperty = (PropertyExpression)base.Visit(expression);

      // The original Entity Framework expression is passed along with the rewritten property, so
      // the base can take type information from the source that the property refers to.
      base.PropagateSourceDatabaseType(dbProperty, expression);

      return dbProperty;
    }

    /// <summary>
    /// Propagates metadata from source expression to target expression.
    /// </summary>
    /// <param name="source">The source expression.</param>
    /// <param name="target">The target expression.</param>
    protected override void PropagateDatabaseType(ExpressionNode source, ExpressionNode target)
    {
      // When GetCommonBinaryType finds a shared type for target and source, the target takes its
      // database type and the base logic is skipped. The target is cast to TypedExpression here,
      // so this path needs a typed target. When no shared type exists, the base propagation runs
      // instead.
      TypedExpression t = GetCommonBinaryType(target, source);
      if (t != null)
      {
        ((TypedExpression)target).DatabaseSpecificType = t.DatabaseSpecificType;
        return;
      }

      base.PropagateDatabaseType(source, target);
    }

    /// <summary>
    /// Specific instance of OrToInConverter.
    /// </summary>
    /// <returns>OracleOrToInConverter.</returns>
    protected override OrToInConverter CreateContext()
    {
      // The Oracle-specific OrToInConverter is returned as the context, so OR-to-IN conversion
      // follows Oracle rules.
      return new OracleOrToInConverter();
    }

    /// <summary>
    /// Handles the provider-namespace functions HINTS (one argument) and INDEX_HINT (two
    /// arguments). Their text is appended to the hint field, and the call is replaced by a constant
    /// true so the surrounding predicate still holds. For INDEX_HINT('IDX', t.Col), where the
    /// column's Owner is t, the text becomes INDEX("t" IDX), and with an earlier hint A the field
    /// becomes A INDEX("t" IDX). Any other function, or a wrong argument count, returns false so
    /// that Visit goes on with its other rewrites.
    /// </summary>
    private bool Function(FunctionExpression expression, ref ExpressionNode target)
    {
      TypedMemberInfo f = expression as TypedMemberInfo;
      if (f == null || f.Name2 != GetProviderNamespace())
        return false;
      // The call passes only as HINTS with exactly one argument or as INDEX_HINT with exactly two.
      // For example, HINTS with two arguments falls through to the INDEX_HINT test and fails it.
      if (!(f.Name == "HINTS") || f.Arguments.Count != 1)
      {
        if (!(f.Name == "INDEX_HINT") || f.Arguments.Count != 2)
          return false;
      }

      // A first argument that is not a constant throws. A constant whose value is null, empty or
      // not a string adds no text, but the call is still replaced by true.
      ConstantExpression constant = f.Arguments[0] as ConstantExpression;
      if (constant == null)
        throw new InvalidOperationException(string.Concat("Invalid first parameter value of Devart.Data.Oracle.", f.Name, ": constant string argument waiting."));

      string text = constant.Value as string;
      if (!string.IsNullOrEmpty(text))
      {
        if (f.Name == "INDEX_HINT")
        {
          // The second argument must be a column property; its Owner is written in double quotes
          // before the index text.
          PropertyExpression column = f.Arguments[1] as PropertyExpression;
          if (column == null)
            throw new InvalidOperationException("Invalid second argument value of Devart.Data.Oracle.INDEX_HINT: table column argument waiting.");

          text = string.Format("INDEX(\"{0}\" {1})", column.Owner, text);
        }

        // The first hint sets the field, and later hints are appended after a single space, so
        // hints appear in the order the functions are visited.
        if (GetHintText() == null)
          SetHintText(text);
        else
          SetHintText(string.Concat(GetHintText(), " ", text));
      }

      // The replacement constant takes the function's own type kind, so the node's type stays the
      // same where it is used.
      target = new ConstantExpression(true, f.GetTypeKind());

      return true;
    }

    /// <summary>
    /// Returns null until a HINTS or INDEX_HINT call with non-empty text is visited. Function only
    /// sets or extends the value, so hints build up across every function this instance visits.
    /// </summary>
    internal string GetHintText()
    {
      return hint;
    }

    private void SetHintText(string value)
    {
      hint = value;
    }

    /// <summary>
    /// The base may return either a bare parameter reference or a function whose arguments include
    /// parameters; both shapes pass through PrepareParameter. Function arguments are replaced in
    /// place in the argument list, so the function node itself is returned.
    /// </summary>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression expression)
    {
      ExpressionNode result = base.Visit(expression);
      if (result.IsKind(DbExpressionKind.ParameterReference))
      {
        result = PrepareParameter((ParameterReferenceExpression)result);
      }
      else if (result.IsKind(DbExpressionKind.Function))
      {
        FunctionExpression function = (FunctionExpression)result;
        for (int i = 0; i < function.Arguments.Count; i++)
        {
          ExpressionNode argument = function.Arguments[i];
          if (argument.IsKind(DbExpressionKind.ParameterReference))
          {
            function.Arguments[i] = PrepareParameter((ParameterReferenceExpression)argument);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Acts only when the parameter's Mode is 0; every other mode is returned untouched. The name
    /// is uppercased with the invariant culture, so the reserved-word check ignores case. A name
    /// found in OracleReservedWords.Words that IsNonReserved does not exempt is marked as quoted. A
    /// Guid parameter is replaced by a CastExpression2 with the same type kind and size, and the
    /// cast is returned instead of the parameter.
    /// </summary>
    private static ExpressionNode PrepareParameter(ParameterReferenceExpression parameter)
    {
      if ((int)parameter.Mode == 0)
      {
        string name = parameter.ParameterName.ToUpper(CultureInfo.InvariantCulture);
        if (OracleReservedWords.Words.ContainsKey(name) && !OracleReservedWords.IsNonReserved(name))
        {
          parameter.IsQuoted = true;
        }

        // The Guid check runs whether or not the name was marked quoted, so a quoted Guid
        // parameter is still wrapped.
        if (parameter.GetTypeKind() == PrimitiveTypeKind.Guid)
        {
          CastExpression2 cast = new CastExpression2(parameter);
          cast.SetTypeKind(parameter.GetTypeKind());
          cast.SetSize(parameter.GetSize());
          return cast;
        }
      }

      return parameter;
    }

    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression expression)
    {
      ExpressionNode result = base.Visit(expression);
      ConstantExpression constant = result as ConstantExpression;
      if (constant == null)
        return result;

      // A Guid constant is wrapped in a cast only if every guard passes: the command is an Update
      // or Delete, this is the marking pass, and the DML option KeepGuidConstants is off. Any
      // failed guard returns the constant unchanged.
      if (GetCommandKind() != DbCommandTreeKind.Update && GetCommandKind() != DbCommandTreeKind.Delete)
        return result;

      if (!IsInMarkingPass())
        return result;

      if (ProviderSettings.DmlOptions().KeepGuidConstants())
        return result;

      if (constant.GetTypeKind() != PrimitiveTypeKind.Guid)
        return result;

      CastExpression2 cast = new CastExpression2(constant);
      cast.SetTypeKind(constant.GetTypeKind());
      cast.SetSize(constant.GetSize());
      return cast;
    }

    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbIsNullExpression expression)
    {
      IsNullExpression isNull = (IsNullExpression)base.Visit(expression);
      // Only for one specific server type value is a parameter operand of IS NULL wrapped in a
      // cast carrying its type kind and size. Columns, constants and other operands are left as
      // they are, and so is every other server type.
      if (GetOracleTypeContext().ServerType == (OracleServerType)2)
      {
        ExpressionNode operand = isNull.GetOperand();
        ParameterReferenceExpression parameter = operand as ParameterReferenceExpression;
        if (parameter != null)
        {
          CastExpression2 cast = new CastExpression2(operand, parameter.GetTypeKind(), parameter.GetSize());
          isNull.SetOperand(cast);
        }
      }

      return isNull;
    }

    protected override PrimitiveTypeKind GetPrimitiveTypeInfo(TypeUsage typeUsage, out int databaseType)
    {
      PrimitiveTypeKind kind = base.GetPrimitiveTypeInfo(typeUsage, out databaseType);
      // For Boolean, Byte, DateTime and String, the database type from the base is replaced by the
      // Oracle type that EdmTypeDbTypeMapper picks using the command context. Other kinds keep the
      // base's value, and the primitive kind returned is always the base's.
      if (kind == PrimitiveTypeKind.Boolean || kind == PrimitiveTypeKind.Byte || kind == PrimitiveTypeKind.DateTime || kind == PrimitiveTypeKind.String)
      {
        OracleEntityDbType oracleType = EdmTypeDbTypeMapper.ToOracleEntityDbType(typeUsage, GetOracleTypeContext());
        databaseType = (int)oracleType;
      }

      return kind;
    }

    protected override void AdjustBinaryTypeInfo(string typeName, ref int databaseType, ref PrimitiveTypeKind kind)
    {
      // The store type name is lowered before lookup. A type code of 0 or less from the lookup
      // leaves the database type unchanged.
      typeName = typeName.ToLowerInvariant();
      int storeType = GetOracleProviderServices().GetDatabaseSpecificType(typeName);
      if (storeType > 0)
      {
        // The kind passed by reference is never changed here; only the database type can be
        // replaced.
        databaseType = storeType;
      }
    }

    public override DbFunctionExpression TranslateStoreFunction(EdmFunction function)
    {
      DbFunctionExpression result = base.CreateStoreFunction(function);
      // A function with a result-set parameter name in its storage metadata keeps that name for
      // its result-set parameter.
      string resultSetParameterName = EdmMetadataHelper.GetMetadata<string>(function, "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ResultSetParameterName");
      if (!string.IsNullOrEmpty(resultSetParameterName))
      {
        result.SetResultSetParameterName(resultSetParameterName);
      }

      return result;
    }

    protected override PrimitiveTypeKind GetStorageTypeInfo(TypeUsage typeUsage, out int databaseType)
    {
      // This calls this class's GetPrimitiveTypeInfo, so Boolean and Byte have already been
      // remapped once. For those two kinds the EDM type name then goes to AdjustBinaryTypeInfo,
      // whose positive lookup result replaces databaseType.
      PrimitiveTypeKind kind = GetPrimitiveTypeInfo(typeUsage, out databaseType);
      if (kind == PrimitiveTypeKind.Boolean || kind == PrimitiveTypeKind.Byte)
      {
        string typeName = typeUsage.EdmType.Name;
        AdjustBinaryTypeInfo(typeName, ref databaseType, ref kind);
      }

      return kind;
    }

    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbLikeExpression expression)
    {
      // When the LIKE argument has an explicit NChar, NClob or NVarChar type and the pattern is a
      // constant or parameter, the pattern's TypedExpression from GetTypeUsage is set to NVarChar
      // so both sides are national strings. An argument typed Default, or a pattern that is a
      // column or expression, leaves the pattern unchanged.
      LikeExpression like = (LikeExpression)base.Visit(expression);
      TypedExpression argumentType = like.Argument().GetTypeUsage();
      TypedExpression patternType = like.Pattern().GetTypeUsage();
      if (argumentType != null && patternType != null && argumentType.DatabaseSpecificType != (int)OracleEntityDbType.Default &&
          like.Pattern().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
      {
        OracleEntityDbType oracleType = (OracleEntityDbType)argumentType.DatabaseSpecificType;
        if (oracleType == OracleEntityDbType.NChar || oracleType == OracleEntityDbType.NClob || oracleType == OracleEntityDbType.NVarChar)
        {
          patternType.DatabaseSpecificType = (int)OracleEntityDbType.NVarChar;
        }
      }

      return like;
    }

    /// <summary>
    /// Runs the base rewrite first and returns at once if that result is no longer an equality.
    /// Comparison handles string Equals/NotEquals. When it replaces the node, with IS NULL or LIKE,
    /// the null-comparison rewrite is applied to that new node and returned. When Comparison
    /// returns false, the string rewrite runs early and may replace the comparison itself. After
    /// that, escaped LIKE, boolean equality and IndexOf rewrites each end the chain once they
    /// change the target. The remaining steps run in sequence.
    /// </summary>
    protected override ExpressionNode RewriteComparison(EqualityExpression comparison)
    {
      ExpressionNode target = base.RewriteComparison(comparison);
      if (target is EqualityExpression)
        comparison = (EqualityExpression)target;
      else
        return target;

      // The operands are captured before any rewrite, because later steps such as
      // RewriteSpatialComparison replace them on the comparison object itself.
      ExpressionNode left = comparison.GetLeft();
      ExpressionNode right = comparison.GetRight();
      if (Comparison(comparison, ref target))
      {
        if (comparison != target)
        {
          RewriteNullComparison(comparison, ref target);
          return target;
        }
      }
      else
      {
        // Both arguments are passed by reference, so this call can replace the comparison that the
        // following rewrites see.
        RewriteStringComparison(ref comparison, ref target);
      }

      RewriteEscapedLike(comparison, ref target);
      if (comparison != target)
        return target;

      if (RewriteBooleanEquality(comparison, ref target))
        return target;

      RewriteIndexOfComparison(comparison, ref target);
      if (comparison != target)
        return target;

      // On the path where Comparison returned false, this is the second RewriteStringComparison
      // call on the same comparison.
      RewriteStringComparison(ref comparison, ref target);
      RewriteSpatialComparison(comparison, ref target);
      // A new equality is built from the captured operands, so the null-comparison rewrite sees
      // the operands as they were before spatial or string rewrites changed them.
      EqualityExpression original = new EqualityExpression(comparison.ExpressionKind, left, right);
      RewriteNullComparison(original, ref target);
      return target;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbCaseExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbCaseExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbCaseExpression expression)
    {
      // The ELSE branch picks one of three type strategies. A string ELSE that is a parameter or
      // constant takes its type from the THEN branches. Any other ELSE gives its type to the THEN
      // branches, or causes a cast between property branches. Without an ELSE, one shared property
      // gives its type to every branch.
      CaseExpression before = (CaseExpression)base.Visit(expression);

      ExpressionNode constant = null;
      // A NULL literal in ELSE is treated as no ELSE at all.
      if (before.ElseExpression() != null && !(before.ElseExpression() is NullExpression))
        constant = before.ElseExpression();

      if (constant != null)
      {
        TypedExpression ct = constant as TypedExpression;

        // The exact shape CASE WHEN :p IS NULL THEN '' ELSE :p END collapses to :p. Oracle treats
        // an empty string as NULL, so both branches give the same value. Parameter names must
        // match, and the THEN constant must be a string equal to the empty string.
        if (before.ThenExpressions().Count == 1 && IsStringType(ct) && constant.IsKind(DbExpressionKind.ParameterReference))
        {
          ExpressionNode cond = before.WhenExpressions()[0];
          ExpressionNode r0 = before.ThenExpressions()[0];
          ParameterReferenceExpression pref = (ParameterReferenceExpression)constant;
          if (cond.IsKind(DbExpressionKind.IsNull) && r0.IsKind(DbExpressionKind.Constant))
          {
            ConstantExpression ce = (ConstantExpression)r0;
            if (IsStringType(ce) && ce.Value as string == string.Empty)
            {
              IsNullExpression isnull = (IsNullExpression)cond;
              if (isnull.GetOperand().IsKind(DbExpressionKind.ParameterReference))
              {
                ParameterReferenceExpression pref0 = (ParameterReferenceExpression)isnull.GetOperand();
                if (pref.ParameterName == pref0.ParameterName)
                {
                  return pref;
                }
              }
            }
          }
        }

        // The string parameter or constant in ELSE takes the database type of each typed THEN
        // branch that is not a constant. Every such branch is visited, so the last one wins: for
        // THEN t.A (VarChar) and THEN t.B (NVarChar), ELSE ends up NVarChar. The node is returned
        // without the later steps.
        if (IsStringType(ct) && constant.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.ParameterReference, DbExpressionKind.Constant }))
        {
          for (int i = 0; i < before.WhenExpressions().Count; i++)
          {
            ExpressionNode arg = before.ThenExpressions()[i];
            TypedExpression aconstant = arg as TypedExpression;
            if (aconstant != null && !arg.IsKind(DbExpressionKind.Constant))
            {
              ct.DatabaseSpecificType = aconstant.DatabaseSpecificType;
            }
          }
          return before;
        }

        // Each THEN branch that is a parameter, constant or NULL takes the common string type it
        // shares with ELSE, when GetCommonStringType finds one.
        for (int i = 0; i < before.WhenExpressions().Count; i++)
        {
          ExpressionNode arg = before.ThenExpressions()[i];
          if (arg.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.ParameterReference, DbExpressionKind.Constant, DbExpressionKind.Null }))
          {
            TypedExpression ac = GetCommonStringType(arg, constant);
            if (ac != null)
            {
              ((TypedExpression)arg).DatabaseSpecificType = ac.DatabaseSpecificType;
            }
          }
          else if (arg.IsKind(DbExpressionKind.Property) && constant.IsKind(DbExpressionKind.Property))
          {
            TypedExpression cperty = arg as TypedExpression;
            TypedExpression eperty = constant as TypedExpression;
            // When both THEN and ELSE are properties of string type and IsGuid is true for exactly
            // one of them, the other is wrapped in an explicit cast to that one's kind and
            // database type. The ELSE is replaced on the node, or THEN at index i is replaced in
            // place.
            if (IsStringType(cperty) && IsStringType(eperty))
            {
              bool thenC = IsGuid(cperty);
              bool elseC = IsGuid(eperty);
              if (thenC != elseC)
              {
                if (thenC)
                {
                  CastExpression2 elsec = new CastExpression2(constant, cperty.PrimitiveTypeKind, cperty.DatabaseSpecificType);
                  elsec.SetIsExplicit(true);
                  before.SetElseExpression(elsec);
                }
                else
                {
                  CastExpression2 thenc = new CastExpression2(arg, eperty.PrimitiveTypeKind, eperty.DatabaseSpecificType);
                  thenc.SetIsExplicit(true);
                  before.ThenExpressions()[i] = thenc;
                }
              }
            }
          }
        }

        return before;
      }

      // Without an ELSE, this counts distinct property THEN branches and ignores NULLs. Any
      // non-property, non-null THEN sets the count to -1 and stops. Identity is compared only with
      // the last property stored, so branches A, B, A count as 3 and not 2.
      int nonNullCount = 0;
      PropertyExpression property = null;
      for (int i = 0; i < before.WhenExpressions().Count; i++)
      {
        ExpressionNode _sthen = before.ThenExpressions()[i];
        if (!_sthen.IsKind(DbExpressionKind.Null))
        {
          if (_sthen.IsKind(DbExpressionKind.Property))
          {
            PropertyExpression sthen = (PropertyExpression)_sthen;
            // When the count is still 0, property is null, and the short-circuit keeps it from
            // being read.
            if (nonNullCount == 0 || property.Identity != sthen.Identity)
            {
              nonNullCount++;
              property = (PropertyExpression)_sthen;
            }
          }
          else
          {
            nonNullCount = -1;
            break;
          }
        }
      }

      // Only when exactly one property is found does every THEN branch take the common string type
      // it shares with that property. For example, WHEN c THEN NULL WHEN d THEN t.Name gives the
      // NULL branch t.Name's type.
      if (nonNullCount == 1)
      {
        for (int i = 0; i < before.WhenExpressions().Count; i++)
        {
          ExpressionNode carg = before.ThenExpressions()[i];
          TypedExpression cType = GetCommonStringType(carg, property);
          if (cType != null)
          {
            ((TypedExpression)carg).DatabaseSpecificType = cType.DatabaseSpecificType;
          }
        }
      }
      return before;
    }

    /// <summary>
    /// Returns false unless this is an Equals or NotEquals between two typed String operands;
    /// RewriteComparison then runs the string rewrite early. A right-side constant or parameter
    /// first takes the common string type it shares with the left, and finding none returns false.
    /// A right-side empty string becomes IS NULL, or NOT IS NULL, on the left. A CLOB or NCLOB left
    /// side becomes a LIKE with a null escape. Any other case returns true and leaves target
    /// unchanged.
    /// </summary>
    private bool Comparison(EqualityExpression apply, ref ExpressionNode target)
    {
      if (!apply.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return false;

      TypedExpression left = apply.GetLeft().GetTypeUsage();
      TypedExpression right = apply.GetRight().GetTypeUsage();

      if (left == null || right == null)
        return false;

      if (left.PrimitiveTypeKind != PrimitiveTypeKind.String || right.PrimitiveTypeKind != PrimitiveTypeKind.String)
        return false;

      // The right side's type is saved before the common-type step, so the LOB branch can restore
      // it afterward.
      OracleEntityDbType rightType = (OracleEntityDbType)right.DatabaseSpecificType;

      if (apply.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
      {
        TypedExpression argType = GetCommonStringType(apply.GetRight(), apply.GetLeft());
        if (argType == null)
          return false;
        // A common type of Default never overwrites the right side's existing type.
        if (argType.DatabaseSpecificType != (int)OracleEntityDbType.Default)
          right.DatabaseSpecificType = argType.DatabaseSpecificType;
      }

      // The test uses an as-string cast, so a null or non-string constant value is not treated as
      // empty.
      if (apply.GetRight().IsKind(DbExpressionKind.Constant) && ((ConstantExpression)apply.GetRight()).Value as string == "")
      {
        IsNullExpression isNull = ExpressionFactory.IsNull(apply.GetLeft());
        if (apply.IsKind(DbExpressionKind.Equals))
          target = isNull;
        else if (apply.IsKind(DbExpressionKind.NotEquals))
        {
          NotExpression notNull = ExpressionFactory.Not(isNull);
          target = notNull;
        }

        return true;
      }

      OracleEntityDbType leftType = (OracleEntityDbType)left.DatabaseSpecificType;
      if (leftType == OracleEntityDbType.Clob || leftType == OracleEntityDbType.NClob)
      {
        if (apply.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
        {
          // For LOB comparisons the right side goes back to its type from before the common-type
          // step, which undoes the change made above.
          right.DatabaseSpecificType = (int)rightType;
        }

        ExpressionNode lhs = apply.GetLeft();
        ExpressionNode rhs = apply.GetRight();
        // With the CompareLobAsString query option on, both operands are first passed to
        // WrapWithCaseFunction with true before the LIKE is built.
        if (ProviderSettings.QueryOptions.CompareLobAsString())
        {
          lhs = WrapWithCaseFunction(lhs, true);
          rhs = WrapWithCaseFunction(rhs, true);
        }

        LikeExpression comparison = CreateLikeExpression(lhs, rhs, new NullExpression());
        // NotEquals becomes a negated LIKE rather than a NOT around it.
        if (apply.IsKind(DbExpressionKind.NotEquals))
          comparison.SetIsNegated(true);

        target = comparison;
        return true;
      }

      return true;
    }

    /// <summary>
    /// Returns true only for a String-kind expression whose database type is NChar, NClob or
    /// NVarChar; null and every other type return false.
    /// </summary>
    private bool IsGuid(TypedExpression constant)
    {
      if (constant == null)
        return false;

      if (constant.PrimitiveTypeKind != PrimitiveTypeKind.String)
        return false;

      OracleEntityDbType cType = (OracleEntityDbType)constant.DatabaseSpecificType;
      return (cType == OracleEntityDbType.NChar || cType == OracleEntityDbType.NClob || cType == OracleEntityDbType.NVarChar);
    }

    /// <summary>
    /// After the base rewrite, a cast that is still present is first tested for removal as a
    /// numeric cast and then as a date cast. Cast reports its change only through target, so its
    /// return value is ignored, and target stays as the cast when neither applies.
    /// </summary>
    protected override ExpressionNode RewriteCast(CastExpression2 expression)
    {
      ExpressionNode result = base.RewriteCast(expression);
      CastExpression2 cast = result as CastExpression2;
      if (cast == null)
        return result;

      ExpressionNode target = cast;
      if (RemoveNumericCast(cast, ref target))
        return target;

      Cast(cast, ref target);
      return target;
    }

    /// <summary>
    /// A cast is dropped when its operand is a property, parameter or constant and both the cast
    /// and the operand are numeric. For example, a cast of an Int32 column to Int64 becomes the
    /// bare column. Other operand kinds keep their casts.
    /// </summary>
    private bool RemoveNumericCast(CastExpression2 expression, ref ExpressionNode target)
    {
      if (!expression.GetOperand().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Property, DbExpressionKind.ParameterReference, DbExpressionKind.Constant }))
        return false;

      if (!IsNumeric(expression) || !IsNumeric(expression.GetOperand() as TypedExpression))
        return false;

      target = expression.GetOperand();
      return true;
    }

    private bool IsNumeric(TypedExpression expression)
    {
      if (expression == null)
        return false;

      // Only Byte, Decimal, Double, SByte, Int16, Int32 and Int64 count as numeric; Single and
      // every other kind return false.
      switch (expression.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.Decimal:
        case PrimitiveTypeKind.Double:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Drops a cast on a property only when the operand and the cast are both DateTime or both
    /// DateTimeOffset. ExtractEdmKind maps every other kind to Binary, so two non-date kinds
    /// compare equal, but the switch below then rejects them.
    /// </summary>
    private bool Cast(CastExpression2 expression, ref ExpressionNode target)
    {
      if (!expression.GetOperand().IsKind(DbExpressionKind.Property))
        return false;

      PrimitiveTypeKind exPrimitiveTypeKind = ExtractEdmKind(expression.GetOperand() as TypedExpression);
      PrimitiveTypeKind typePrimitiveTypeKind = ExtractEdmKind(expression);

      if (exPrimitiveTypeKind != typePrimitiveTypeKind)
        return false;

      switch (exPrimitiveTypeKind)
      {
        case PrimitiveTypeKind.DateTime:
        case PrimitiveTypeKind.DateTimeOffset:
          break;
        default:
          return false;
      }

      target = expression.GetOperand();
      return true;
    }

    /// <summary>
    /// Binary acts only as a marker for a null expression or any kind other than DateTime and
    /// DateTimeOffset.
    /// </summary>
    private PrimitiveTypeKind ExtractEdmKind(TypedExpression constant)
    {
      if (constant == null)
        return PrimitiveTypeKind.Binary;

      PrimitiveTypeKind kind = constant.PrimitiveTypeKind;
      if (kind == PrimitiveTypeKind.DateTime || kind == PrimitiveTypeKind.DateTimeOffset)
        return constant.PrimitiveTypeKind;

      return PrimitiveTypeKind.Binary;
    }

    /// <summary>
    /// Converts System.Data.Entity.Core.Common.CommandTrees DbFunctionExpression into 
    /// System.Data.Entity.Core.Common.CommandTrees equivalent.
    /// </summary>
    /// <param name="expression">An instance of System.Data.Entity.Core.Common.CommandTrees DbFunctionExpression.</param>
    /// <returns>An instance of System.Data.Common.CommandTrees equivalent.</returns>
    public override ExpressionNode Visit(System.Data.Entity.Core.Common.CommandTrees.DbFunctionExpression expression)
    {
      ExpressionNode before = base.Visit(expression);

      // The order matters. Hint functions are replaced by a constant first. Provider conversion
      // functions then get fixed result types and skip the rest. Only other functions get the
      // derived String and DateTime result types and the Substring simplification.
      if (before.IsKind(DbExpressionKind.Function))
      {
        FunctionExpression te = (FunctionExpression)before;
        if (Function(te, ref before))
          return before;

        if (DbFunctionBindings(te))
          return te;

        TransformPrimitiveReturnType(te, PrimitiveTypeKind.String);
        TransformPrimitiveReturnType(te, PrimitiveTypeKind.DateTime);
        TransformIndexOf(te);
      }

      return before;
    }

    /// <summary>
    /// For a function returning the given kind, combines the Oracle types of its arguments of that
    /// kind with Cross and stores the result with SetSize. A CASE argument without a type is judged
    /// by its non-null ELSE. An argument with the Default type, or a Cross result of Default, stops
    /// without storing anything. For CONCAT of a Char column and an NVarChar column, Cross gives
    /// NVarChar. When no argument matches the kind, the loop ends and SetSize receives Default.
    /// </summary>
    private void TransformPrimitiveReturnType(FunctionExpression apply, PrimitiveTypeKind type)
    {
      if (apply.GetTypeKind() != type)
        return;

      OracleEntityDbType argType = OracleEntityDbType.Default;

      foreach (ExpressionNode arg in apply.Arguments)
      {
        TypedExpression cType = arg.GetTypeUsage();
        if (cType == null)
        {
          CaseExpression caseArg = arg as CaseExpression;
          if (caseArg != null)
          {
            ExpressionNode argp = caseArg.ElseExpression();
            if (argp != null && argp is TypedExpression && !argp.IsKind(DbExpressionKind.Null))
              cType = (TypedExpression)argp;
          }
        }
        if (cType != null && cType.PrimitiveTypeKind == type)
        {
          if (cType.DatabaseSpecificType == (int)OracleEntityDbType.Default)
          {
            argType = OracleEntityDbType.Default;
          }
          else
          {
            OracleEntityDbType argConverter = (OracleEntityDbType)cType.DatabaseSpecificType;
            if (argType == OracleEntityDbType.Default)
              argType = argConverter;
            else if (argType != argConverter)
            {
              argType = Cross(argType, argConverter);
            }
          }

          if (argType == OracleEntityDbType.Default)
            return;
        }
      }

      apply.SetSize((int)argType);
    }

    /// <summary>
    /// Merges two Oracle string or date types. National beats non-national, LOB beats non-LOB, and
    /// VarChar beats Char. For example, NChar with VarChar gives NVarChar, Clob with NVarChar gives
    /// NClob, and Char with Char stays Char. When the first type is TimeStamp or Date, the second
    /// is returned as is. Any pair not listed returns Default, which makes
    /// TransformPrimitiveReturnType stop.
    /// </summary>
    private OracleEntityDbType Cross(OracleEntityDbType a, OracleEntityDbType b)
    {
      switch (a)
      {
        case OracleEntityDbType.Char:
          switch (b)
          {
            case OracleEntityDbType.Char: return a;
            case OracleEntityDbType.VarChar:
            case OracleEntityDbType.NChar:
            case OracleEntityDbType.NVarChar:
            case OracleEntityDbType.NClob:
            case OracleEntityDbType.Clob: return b;
          }
          break;
        case OracleEntityDbType.VarChar:
          switch (b)
          {
            case OracleEntityDbType.Char:
            case OracleEntityDbType.VarChar: return a;
            case OracleEntityDbType.NChar:
            case OracleEntityDbType.NVarChar:
            case OracleEntityDbType.NClob:
            case OracleEntityDbType.Clob: return b;
          }
          break;
        case OracleEntityDbType.NChar:
          switch (b)
          {
            case OracleEntityDbType.Char:
            case OracleEntityDbType.NChar: return a;
            case OracleEntityDbType.VarChar: return OracleEntityDbType.NVarChar;
            case OracleEntityDbType.NVarChar:
            case OracleEntityDbType.NClob: return b;
            case OracleEntityDbType.Clob: return OracleEntityDbType.NClob;
          }
          break;
        case OracleEntityDbType.NVarChar:
          switch (b)
          {
            case OracleEntityDbType.Char:
            case OracleEntityDbType.VarChar:
            case OracleEntityDbType.NChar:
            case OracleEntityDbType.NVarChar: return a;
            case OracleEntityDbType.Clob:
            case OracleEntityDbType.NClob: return OracleEntityDbType.NClob;
          }
          break;
        case OracleEntityDbType.Clob:
          switch (b)
          {
            case OracleEntityDbType.VarChar:
            case OracleEntityDbType.Char:
            case OracleEntityDbType.Clob: return a;
            case OracleEntityDbType.NChar:
            case OracleEntityDbType.NVarChar:
            case OracleEntityDbType.NClob: return OracleEntityDbType.NClob;
          }
          break;
        case OracleEntityDbType.NClob:
          switch (b)
          {
            case OracleEntityDbType.VarChar:
            case OracleEntityDbType.NChar:
            case OracleEntityDbType.NVarChar:
            case OracleEntityDbType.NClob:
            case OracleEntityDbType.Char:
            case OracleEntityDbType.Clob: return OracleEntityDbType.NClob;
          }
          break;
        case OracleEntityDbType.TimeStamp:
        case OracleEntityDbType.Date:
          return b;
      }

      return OracleEntityDbType.Default;
    }

    /// <summary>
    /// Drops the length argument of Edm.Substring(s, start, LENGTH(s) - x) when start equals x + 1,
    /// because that length reaches exactly to the end of s. For example, Substring(s, 4, Length(s)
    /// - 3) passes because 4 equals 3 + 1, and it becomes Substring(s, 4). The start may be a
    /// constant matching a constant x, or a Plus expression x + 1. Any other shape returns without
    /// a change.
    /// </summary>
    private void TransformIndexOf(FunctionExpression apply)
    {
      if (apply.GetTypeKind() != PrimitiveTypeKind.String)
        return;
      TypedMemberInfo f = apply as TypedMemberInfo;
      if (f == null)
        return;
      if (f.Arguments.Count != 3)
        return;
      if (f.Name2 != "Edm" || f.Name != "Substring")
        return;

      ExpressionNode idx = f.Arguments[2];
      // A constant or parameter length cannot have the LENGTH(s) - x shape.
      if (idx.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
        return;
      if (!idx.IsKind(DbExpressionKind.Minus))
        return;
      ArithmeticExpression min = (ArithmeticExpression)idx;
      ExpressionNode idx1 = min.Arguments[0];
      ExpressionNode idx2 = min.Arguments[1];
      if (!idx1.IsKind(DbExpressionKind.Function))
        return;
      FunctionExpression length = idx1 as FunctionExpression;
      // The inner function is matched by name and argument count only; its namespace is not
      // checked.
      if (length == null || length.Name != "Length" || length.Arguments.Count != 1)
        return;
      ExpressionNode length1 = length.Arguments[0];
      // The rewrite goes on only when ExpressionComparer.AreEqual returns true for the
      // Substring source and the Length argument.
      if (!ExpressionComparer.AreEqual(f.Arguments[0], length1))
        return;
      ExpressionNode substringRight = f.Arguments[1];
      // Both values go through Convert.ToInt64, so constants of any integer type compare by value.
      if (substringRight.IsKind(DbExpressionKind.Constant) && idx2.IsKind(DbExpressionKind.Constant))
      {
        ConstantExpression subConst = (ConstantExpression)substringRight;
        ConstantExpression minConst = (ConstantExpression)idx2;
        long sub2 = Convert.ToInt64(subConst.Value);
        long min2 = Convert.ToInt64(minConst.Value);
        if (sub2 != min2 + 1)
          return;
      }
      else if (substringRight.IsKind(DbExpressionKind.Plus))
      {
        ArithmeticExpression plus = (ArithmeticExpression)substringRight;
        if (plus.Arguments.Count != 2)
          return;
        ExpressionNode sum1 = plus.Arguments[0];
        ExpressionNode sum2 = plus.Arguments[1];
        if (!sum2.IsKind(DbExpressionKind.Constant))
          return;
        // The Plus must have the constant 1 as its second operand, and its first operand must
        // equal the subtracted x.
        if (Convert.ToInt64(((ConstantExpression)sum2).Value) != 1)
          return;
        if (!ExpressionComparer.AreEqual(sum1, idx2))
          return;
      }
      else
        return;

      apply.Arguments.RemoveAt(2);
    }

    /// <summary>
    /// Gives provider-namespace conversion and JSON functions a fixed Oracle result type through
    /// SetSize. For example, TO_NCHAR gets NChar, and every numeric JSON_VALUE_AS variant gets
    /// Number. A true result tells Visit to skip the generic return-type derivation; unknown names
    /// return false.
    /// </summary>
    private bool DbFunctionBindings(FunctionExpression expression)
    {
      TypedMemberInfo function = expression as TypedMemberInfo;
      if (function == null || function.Name2 != GetProviderNamespace())
        return false;

      switch (function.Name)
      {
        case "TO_CHAR":
        case "RAWTONHEX":
          function.SetSize((int)OracleEntityDbType.Char);
          return true;
        case "TO_NCHAR":
          function.SetSize((int)OracleEntityDbType.NChar);
          return true;
        case "TO_CLOB":
          function.SetSize((int)OracleEntityDbType.Clob);
          return true;
        case "TO_NCLOB":
          function.SetSize((int)OracleEntityDbType.NClob);
          return true;
        case "TO_DATE":
          function.SetSize((int)OracleEntityDbType.Date);
          return true;
        case "TO_TIMESTAMP":
          function.SetSize((int)OracleEntityDbType.TimeStamp);
          return true;
        case "TO_TIMESTAMP_TZ":
          function.SetSize((int)OracleEntityDbType.TimeStampTZ);
          return true;
        case "JSON_VALUE":
          function.SetSize((int)OracleEntityDbType.VarChar);
          return true;
        case "JSON_VALUE_AS_BYTE":
        case "JSON_VALUE_AS_SBYTE":
        case "JSON_VALUE_AS_INT16":
        case "JSON_VALUE_AS_INT32":
        case "JSON_VALUE_AS_INT64":
        case "JSON_VALUE_AS_SINGLE":
        case "JSON_VALUE_AS_DOUBLE":
        case "JSON_VALUE_AS_DECIMAL":
          function.SetSize((int)OracleEntityDbType.Number);
          return true;
        case "JSON_VALUE_AS_DATETIME":
          function.SetSize((int)OracleEntityDbType.TimeStamp);
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Rewrites Equals or NotEquals between two spatial typed values into a function of both
    /// operands compared with an expected constant. The comparison kind is kept, so NotEquals
    /// becomes function &lt;&gt; expected. The method comes from provider settings. When it is
    /// Default, it is chosen from the detected spatial engine: full Spatial versions use
    /// SDO_GEOM.RELATE, Locator, Locator10g and Locator11g compare well-known values, and Locator8i
    /// and Locator9i use SDO_RELATE. An unrecognized engine throws.
    /// </summary>
    private bool RewriteSpatialComparison(EqualityExpression comparison, ref ExpressionNode target)
    {
      if (!comparison.IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return false;

      TypedValueExpression left = comparison.GetLeft() as TypedValueExpression;
      TypedValueExpression right = comparison.GetRight() as TypedValueExpression;
      if (left == null || right == null)
        return false;

      TypedExpression leftType = left.GetTypeUsage();
      TypedExpression rightType = right.GetTypeUsage();
      if (leftType == null || rightType == null)
        return false;

      if (!PrimitiveTypeKindExtensions.IsSpatialKind(leftType.PrimitiveTypeKind) || !PrimitiveTypeKindExtensions.IsSpatialKind(rightType.PrimitiveTypeKind))
        return false;

      DbFunctionExpression function = DbFunctionExpression.Create();
      ConstantExpression expected;
      SpatialComparisonMethod method = Devart.Common.Entity.ProviderSettings.GetInstance().ComparisonMethod;
      if (method == SpatialComparisonMethod.Default)
      {
        switch (OracleSpatialEngineChecks.GetSpatialEngine())
        {
          case OracleSpatialEngineVersion.Spatial8i:
          case OracleSpatialEngineVersion.Spatial9i:
          case OracleSpatialEngineVersion.Spatial10gR1:
          case OracleSpatialEngineVersion.Spatial10gR2:
          case OracleSpatialEngineVersion.Spatial11g:
          case OracleSpatialEngineVersion.Spatial12c:
          case OracleSpatialEngineVersion.Spatial18c:
          case OracleSpatialEngineVersion.Spatial:
            method = SpatialComparisonMethod.SdoGeomRelate;
            break;
          case OracleSpatialEngineVersion.Locator:
          case OracleSpatialEngineVersion.Locator10g:
          case OracleSpatialEngineVersion.Locator11g:
            method = SpatialComparisonMethod.WellKnownValue;
            break;
          case OracleSpatialEngineVersion.Locator8i:
          case OracleSpatialEngineVersion.Locator9i:
            method = SpatialComparisonMethod.SdoRelate;
            break;
          default:
            throw SpatialErrorFactory.CreateUnexpectedEngineException();
        }
      }

      switch (method)
      {
        case SpatialComparisonMethod.SdoRelate:
          // SDO_RELATE is built only when the left operand is a property column; other left
          // operands fall back to a forced well-known comparison.
          if (comparison.GetLeft().IsKind(DbExpressionKind.Property))
            BuildSdoRelate(comparison, function, out expected);
          else
            BuildWellKnownComparison(left, right, function, out expected, true);
          break;
        case SpatialComparisonMethod.WellKnownValue:
          BuildWellKnownComparison(left, right, function, out expected, true);
          break;
        case SpatialComparisonMethod.DatabaseWellKnownValue:
          BuildWellKnownComparison(left, right, function, out expected, false);
          break;
        case SpatialComparisonMethod.SdoGeomRelate:
          BuildSdoGeomRelate(left, right, function, out expected);
          break;
        default:
          throw new InvalidOperationException();
      }

      // The existing comparison is changed in place rather than replaced, so its identity and kind
      // are kept.
      comparison.SetLeft(function);
      comparison.SetRight(expected);
      return true;
    }

    /// <summary>
    /// Builds SDO_RELATE(left, right, 'mask=EQUAL') as a String-typed function, with the expected
    /// value 'TRUE'. Both constants are typed VarChar.
    /// </summary>
    private void BuildSdoRelate(EqualityExpression comparison, IMetadataWriter function, out ConstantExpression expected)
    {
      ((INamed)function).SetName("SDO_RELATE");
      ((TypedExpression)function).PrimitiveTypeKind = PrimitiveTypeKind.String;
      function.Arguments.Add(comparison.GetLeft());
      function.Arguments.Add(comparison.GetRight());
      ConstantExpression mask = new ConstantExpression("mask=EQUAL", PrimitiveTypeKind.String, (int)OracleEntityDbType.VarChar);
      function.Arguments.Add(mask);
      expected = new ConstantExpression("TRUE", PrimitiveTypeKind.String, (int)OracleEntityDbType.VarChar);
    }

    /// <summary>
    /// Throws unless the engine is release 2 or later. UseWkbComparison chooses well-known binary
    /// over well-known text, and either form is compared through DBMS_LOB.COMPARE.
    /// </summary>
    private void BuildWellKnownComparison(ExpressionNode left, ExpressionNode right, IMetadataWriter function, out ConstantExpression expected, bool forceConversion)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateDoesNotSupportFeatureException("Well-Known Text/Well-Known Binary representation");

      if (EntitySpatialServices.Default.UseWkbComparison)
      {
        BuildLobCompare(ToWellKnownBinary(left, forceConversion), ToWellKnownBinary(right, forceConversion), function, out expected);
        return;
      }

      BuildLobCompare(ToWellKnownText(left, forceConversion), ToWellKnownText(right, forceConversion), function, out expected);
    }

    /// <summary>
    /// DBMS_LOB.COMPARE returns 0 for equal values, so the expected value is the Int32 constant 0.
    /// </summary>
    private void BuildLobCompare(ExpressionNode left, ExpressionNode right, IMetadataWriter function, out ConstantExpression expected)
    {
      ((INamed)function).SetName("DBMS_LOB.COMPARE");
      ((TypedExpression)function).PrimitiveTypeKind = PrimitiveTypeKind.Int32;
      function.Arguments.Add(left);
      function.Arguments.Add(right);
      expected = new ConstantExpression(0, PrimitiveTypeKind.Int32);
    }

    private ExpressionNode ToWellKnownBinary(ExpressionNode value, bool forceConversion)
    {
      return GetWellKnownValue(value, "AsBinary", "GeometryFromBinary", "GeographyFromBinary", null, forceConversion);
    }

    private ExpressionNode ToWellKnownText(ExpressionNode value, bool forceConversion)
    {
      return GetWellKnownValue(value, "AsText", "GeometryFromText", "GeographyFromText", "SpatialFromExtendedText", forceConversion);
    }

    /// <summary>
    /// Unless conversion is forced, a value built by the Edm Geometry or Geography constructor from
    /// a single argument is replaced by that argument, which is already in well-known form. The
    /// extended-text constructor with a parameter as its second argument needs that parameter's
    /// size to be 8002, or it throws. That parameter is also removed from Parameters before the
    /// first argument is returned. Every other value is wrapped in the Edm converter function for
    /// its own kind.
    /// </summary>
    private ExpressionNode GetWellKnownValue(ExpressionNode value, string converter, string fromGeometry, string fromGeography, string fromExtended, bool forceConversion)
    {
      if (!forceConversion && value.IsKind(DbExpressionKind.Function))
      {
        FunctionCall function = value as FunctionCall;
        if (function != null && function.Name2 == "Edm")
        {
          if (function.Name == fromGeometry || function.Name == fromGeography)
          {
            if (function.Arguments.Count == 1)
              return function.Arguments[0];
          }

          if (fromExtended != null && function.Name == fromExtended && function.Arguments.Count == 2)
          {
            ParameterReferenceExpression parameter = function.Arguments[1] as ParameterReferenceExpression;
            if (parameter != null)
            {
              if (parameter.GetSize() != 8002)
                throw new InvalidOperationException("Invalid function arguments (GetSimpleWellKnownValueArgument).");

              Parameters.Remove(parameter);
              return function.Arguments[0];
            }
          }
        }
      }

      TypedExpression type = value.GetTypeUsage();
      // The wrapped value must have a type usage, because its primitive kind is read without a
      // null check.
      TypedMemberInfo conversion = TypedMemberInfo.Create("Edm", converter, type.PrimitiveTypeKind);
      conversion.Arguments.Add(value);
      return conversion;
    }

    /// <summary>
    /// Throws unless spatial support is present. It builds SDO_GEOM.RELATE(left, 'EQUAL', right,
    /// tolerance) with the tolerance taken from provider settings for Geometry or Geography; any
    /// other kind of left throws. The expected value is the same 'EQUAL' mask constant instance,
    /// because this function returns the mask name when the relation holds.
    /// </summary>
    private void BuildSdoGeomRelate(ExpressionNode left, ExpressionNode right, IMetadataWriter function, out ConstantExpression expected)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateOracleFunctionNotSupportedException("SDO_GEOM.RELATE");

      ((INamed)function).SetName("SDO_GEOM.RELATE");
      ((TypedExpression)function).PrimitiveTypeKind = PrimitiveTypeKind.String;
      function.Arguments.Add(left);
      ConstantExpression mask = new ConstantExpression("EQUAL", PrimitiveTypeKind.String, (int)OracleEntityDbType.VarChar);
      function.Arguments.Add(mask);
      function.Arguments.Add(right);

      double tolerance;
      switch (left.GetTypeUsage().PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Geometry:
          tolerance = Devart.Common.Entity.ProviderSettings.GetInstance().GeometryTolerance;
          break;
        case PrimitiveTypeKind.Geography:
          tolerance = Devart.Common.Entity.ProviderSettings.GetInstance().GeographyTolerance;
          break;
        default:
          throw new InvalidOperationException();
      }

      ConstantExpression toleranceValue = new ConstantExpression(tolerance, PrimitiveTypeKind.Double, (int)OracleEntityDbType.Number);
      function.Arguments.Add(toleranceValue);
      expected = mask;
    }

    /// <summary>
    /// Casts the provider manifest to CommandContext; server type checks and Oracle type mapping
    /// read from it.
    /// </summary>
    protected CommandContext GetOracleTypeContext()
    {
      return (CommandContext)GetProviderManifest();
    }

    private OracleProviderServices GetOracleProviderServices()
    {
      // Casts the base's provider services to OracleProviderServices, which AdjustBinaryTypeInfo
      // uses for store type lookups.
      return (OracleProviderServices)GetProviderServices();
    }
    #endregion

    /// <summary>
    /// Namespace of the provider store functions.
    /// </summary>
    protected override string GetProviderNamespace()
    {
      // Function and DbFunctionBindings compare this value with a function's Name2, so only
      // functions in this namespace are treated as provider functions.
      return "Devart.Data.Oracle";
    }
  }
}
