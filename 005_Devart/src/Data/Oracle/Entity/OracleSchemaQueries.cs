namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Reflection;
  using System.Text;
  using Devart.Common;
  using Devart.Common.Entity;
  using Devart.Data.Oracle;

  /// <summary>
  /// Builds SQL queries that read tables, views and columns from the Oracle data dictionary.
  /// </summary>
  internal class OracleSchemaQueries
  {
    #region Fields

    /// <summary>
    /// The database connection.
    /// </summary>
    private OracleConnection _connection;

    /// <summary>
    /// SQL generation objects storage.
    /// </summary>
    private readonly OracleStorage _storage;

    /// <summary>
    /// Cached number mappings used to build the type mapping expressions.
    /// </summary>
    private Devart.Data.Oracle.OracleNumberMappingCollection _resourceNumberMappings;

    /// <summary>
    /// Determines how spatial columns are mapped.
    /// </summary>
    private readonly OracleAccessMode _spatialMode;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the OracleSchemaQueries class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="storage">The provider storage.</param>
    public OracleSchemaQueries(OracleConnection connection, OracleStorage storage)
    {
      ArgumentValidator.ThrowIfNull(connection, "connection");
      ArgumentValidator.ThrowIfNull(storage, "storage");

      _connection = connection;
      _storage = storage;
      _spatialMode = OracleAccessMode.None;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets database connection.
    /// </summary>
    /// <returns>Database connection.</returns>
    private OracleConnection GetConnection()
    {
      return _connection;
    }

    /// <summary>
    /// Gets SQL string for querying tables.
    /// </summary>
    /// <param name="userDigest">Provides information about the current user privileges.</param>
    /// <param name="modifyFilterCallback">The callback which can perform additional modification of 
    /// the SQL filter string (e.g. add filtering of columns, not tables).</param>
    /// <returns>SQL string.</returns>
    public string GetTablesQuery(ConnectionSchemaInfo userDigest, Action<StringBuilder, string, string> modifyFilterCallback)
    {
      StringBuilder whereString = new StringBuilder();
      string template;
      string ownerColumn;
      string tableNameColumn;

      // Picks the dictionary query and the owner/name column expressions together, so the filter
      // built below always refers to columns of the chosen template. Any other server type throws
      // before any SQL is built.
      if (_storage.ServerType == OracleServerType.Oracle)
      {
        template = Resources.GetTablesOracle;
        ownerColumn = "OWNER";
        tableNameColumn = "TABLE_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        template = Resources.GetTablesOracle8i;
        // The 8i catalog columns are wrapped in RTRIM before they are compared with the user name.
        ownerColumn = "RTRIM(TBLOWNER)";
        tableNameColumn = "RTRIM(TBLNAME)";
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);

      // SELECT ANY TABLE puts no restriction on the listing, so the filter is the tautology 1=1;
      // the template always receives a non-empty WHERE body.
      if (userDigest.HasSelectAnyTable)
      {
        whereString.Append("1");
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append("1");
      }
      else if (!userDigest.HasSelectTableAccess)
      {
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append(UserString);
      }
      else
      {
        // The parentheses keep the OR group together when a later AND (the DROPPED test or the
        // callback's additions) is appended.
        whereString.Append("(");
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        // FormatTablesFilter fills its {0}/{1} placeholders with these column expressions, so the
        // grant list is matched against the same columns as the owner test.
        whereString.AppendFormat("{0} OR\r\n{1})", UserString, userDigest.FormatTablesFilter(ownerColumn, tableNameColumn));
      }

      // This is appended after the privilege filter and before the callback, so the callback
      // always sees the complete base filter.
      if (_storage.AgentMode24)
        whereString.Append("\r\nAND DROPPED != 'YES'");

      if (modifyFilterCallback != null)
        modifyFilterCallback(whereString, ownerColumn, tableNameColumn);

      // The template's {0} receives the whole WHERE body. Any literal braces in the template or in
      // callback text would break string.Format.
      return string.Format(template, whereString);
    }

    /// <summary>
    /// Gets SQL string for querying views.
    /// </summary>
    /// <param name="userDigest">Provides information about the current user privileges.</param>
    /// <param name="modifyFilterCallback">The callback which can perform additional modification of 
    /// the SQL filter string (e.g. add filtering of columns, not views).</param>
    /// <returns>SQL string.</returns>
    public string GetViewsQuery(ConnectionSchemaInfo userDigest, Action<StringBuilder, string, string> modifyFilterCallback)
    {
      StringBuilder whereString = new StringBuilder();
      string ownerColumn = "OWNER";
      string viewNameColumn;
      string template;

      if (_storage.ServerType == OracleServerType.Oracle)
      {
        template = Resources.GetViewsOracle;
        viewNameColumn = "VIEW_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        template = Resources.GetViewsOracle8i;
        viewNameColumn = "NAME";
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);

      // On 8i the view filter is always 1=0, so the query returns no views whatever the user's
      // privileges.
      if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        whereString.Append("1");
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append("0");
      }
      else if (userDigest.HasSelectAnyTable)
      {
        whereString.Append("1");
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append("1");
      }
      else if (!userDigest.HasSelectViewAccess)
      {
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append(UserString);
      }
      else
      {
        // As in the tables query, the parentheses keep the OR group together when the callback
        // appends a condition with AND.
        whereString.Append("(");
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.AppendFormat("{0} OR\r\n{1})", UserString, userDigest.FormatViewsFilter(ownerColumn, viewNameColumn));
      }

      if (modifyFilterCallback != null)
        modifyFilterCallback(whereString, ownerColumn, viewNameColumn);

      return string.Format(template, whereString);
    }

    /// <summary>
    /// Gets SQL string for querying columns.
    /// </summary>
    /// <param name="userDigest">Provides information about the current user privileges.</param>
    /// <param name="modifyFilterCallback">The callback which can perform additional modification of 
    /// the SQL filter string (e.g. add filtering of subsets of columns).</param>
    /// <returns>SQL string.</returns>
    public string GetColumnsQuery(ConnectionSchemaInfo userDigest, Action<StringBuilder, string, string> modifyFilterCallback)
    {
      StringBuilder whereString = new StringBuilder();
      string extraWhereString;
      string template;
      string identityJoin;
      string ownerColumn;
      string tableNameColumn;
      string typeColumns;
      string graphTypeExpression;
      string identityColumn;
      string identityColumn18;

      // These column expressions carry the TAB alias, which the columns templates use for the
      // table source.
      if (_storage.ServerType == OracleServerType.Oracle)
      {
        ownerColumn = "TAB.OWNER";
        tableNameColumn = "TAB.TABLE_NAME";
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        ownerColumn = "RTRIM(TAB.TBLOWNER)";
        tableNameColumn = "RTRIM(TAB.TBLNAME)";
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);

      if (userDigest.HasSelectAnyTable)
      {
        whereString.Append("1");
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append("1");
      }
      else if (!userDigest.HasSelectTableAccess)
      {
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.Append(UserString);
      }
      else
      {
        whereString.Append("(");
        whereString.Append(ownerColumn);
        whereString.Append(SqlSyntax.Instance.EqualOperator);
        whereString.AppendFormat("{0} OR\r\n   {1})", UserString, userDigest.FormatTablesFilter(ownerColumn, tableNameColumn));
      }

      if (_storage.AgentMode24)
        whereString.Append("\r\nAND TAB.DROPPED != 'YES'");

      if (modifyFilterCallback != null)
        modifyFilterCallback(whereString, ownerColumn, tableNameColumn);

      // The template slots are {0} the privilege filter, {1} the CASE branches for types, {2} the
      // extra joins, {3} and {4} the identity expressions. Every branch below must assign all of
      // them.
      if (_storage.ServerType == OracleServerType.Oracle)
      {
        template = Resources.GetColumnsOracle;
        typeColumns = BuildNumberMappingString(ResourceNumberMappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        extraWhereString = BuildColumnExtraWhereString("DATA_TYPE");

        // Only Write mode joins the spatial metadata view. BuildColumnExtraWhereString refers to
        // GEOM only in that mode, so the join and the CASE branch must change together.
        switch (_spatialMode)
        {
          case OracleAccessMode.None:
          case OracleAccessMode.Read:
            graphTypeExpression = string.Empty;
            break;
          case OracleAccessMode.Write:
            graphTypeExpression = " LEFT OUTER JOIN ALL_SDO_GEOM_METADATA GEOM\r\n" +
              "    ON (TAB.OWNER = GEOM.OWNER\r\n" +
              "       AND TAB.TABLE_NAME = GEOM.TABLE_NAME\r\n" +
              "       AND COLS.COLUMN_NAME = GEOM.COLUMN_NAME)";
            break;
          default:
            throw new InvalidOperationException();
        }

        // Identity columns are detected through ALL_TAB_IDENTITY_COLS. Both GENERATION_TYPE values
        // ALWAYS and BY DEFAULT count as identity (1); no match from the outer join gives 0.
        if (_storage.UseIdentityColumns)
        {
          identityJoin = " LEFT OUTER JOIN ALL_TAB_IDENTITY_COLS IDCOL\r\n" +
            "    ON (TAB.OWNER = IDCOL.OWNER\r\n" +
            "       AND TAB.TABLE_NAME = IDCOL.TABLE_NAME\r\n" +
            "       AND COLS.COLUMN_NAME = IDCOL.COLUMN_NAME)";
          identityColumn = "DECODE(IDCOL.GENERATION_TYPE, 'ALWAYS', 1, 'BY DEFAULT', 1, 0)";
          identityColumn18 = identityColumn;
        }
        else
        {
          identityColumn = "0";
          identityColumn18 = "0";
          identityJoin = string.Empty;
        }
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        template = Resources.GetColumnsOracle8i;
        // On 8i the raw catalog columns hold numeric type codes, so BuildNumberMappingString
        // compares them with numeric codes instead of 'NUMBER'.
        typeColumns = BuildNumberMappingString(ResourceNumberMappings, "COLS.COLTYPE", "COLS.SYS9", "COLS.SYS10", false);
        extraWhereString = string.Empty;
        graphTypeExpression = string.Empty;
        identityColumn = "0";
        identityColumn18 = "0";
        identityJoin = string.Empty;
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);

      return string.Format(template, whereString, typeColumns + extraWhereString, graphTypeExpression + identityJoin, identityColumn, identityColumn18);
    }

    /// <summary>
    /// Gets SQL string for querying view columns.
    /// </summary>
    /// <param name="userDigest">Provides information about the current user privileges.</param>
    /// <param name="viewName">The view name; not used in the query.</param>
    /// <param name="modifyFilterCallback">Not applied to the query.</param>
    /// <returns>SQL string.</returns>
    public string GetDataTypeCaseQuery(ConnectionSchemaInfo userDigest, string viewName, Action<StringBuilder, string, string> modifyFilterCallback)
    {
      if (_storage.ServerType == OracleServerType.Oracle)
      {
        StringBuilder whereString = new StringBuilder();

        // The same three-level privilege filter as the tables query, written with literal
        // TAB.OWNER and TAB.VIEW_NAME columns.
        if (userDigest.HasSelectAnyTable)
          whereString.Append("1=1");
        else if (!userDigest.HasSelectViewAccess)
        {
          whereString.Append("TAB.OWNER = ");
          whereString.Append(UserString);
        }
        else
        {
          whereString.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", UserString,
            userDigest.FormatViewsFilter("TAB.OWNER", "TAB.VIEW_NAME"));
        }

        string typeColumns = BuildNumberMappingString(ResourceNumberMappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        // viewsMode is set because this query has no GEOM join, so the spatial branch must not
        // refer to it.
        string extraWhereString = this.BuildColumnExtraWhereString("DATA_TYPE", true);

        return string.Format(Resources.GetViewColumnsOracle, whereString, typeColumns + extraWhereString);
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I)
      {
        // On 8i the view-columns query is returned as is, with no privilege or type filtering.
        return Resources.GetViewColumnsOracle8i;
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);
    }

    /// <summary>
    /// Gets collection of known number to data type mappings.
    /// </summary>
    /// <returns>Known number to data type mappings.</returns>
    private OracleNumberMappingCollection ResourceNumberMappings
    {
      get
      {
        // Built lazily once per instance and cached, so later changes to the connection's
        // NumberMappings are not picked up.
        if (_resourceNumberMappings == null)
        {
          OracleConnection connection = GetConnection();
          if (connection == null)
            throw new InvalidOperationException("Unassigned connection.");

          OracleNumberMappingCollection knownMappings = GetKnownMappings();
          // Mappings set on the connection are merged with the built-in ones. An empty or null
          // collection falls back to the built-in mappings alone.
          if (connection.NumberMappings != null && connection.NumberMappings.Count > 0)
            _resourceNumberMappings = BuildMergedResourceMappings(connection.NumberMappings, knownMappings);
          else
            _resourceNumberMappings = knownMappings;
        }

        return _resourceNumberMappings;
      }
    }

    /// <summary>
    /// Builds number mapping string.
    /// </summary>
    /// <param name="numberMappings">The number mappings used.</param>
    /// <param name="typeField">Type field.</param>
    /// <param name="precisionField">Precision field.</param>
    /// <param name="scaleField">Scale field.</param>
    /// <param name="encloseDecimalMapping">if set to <c>true</c> [enclose decimal mapping].</param>
    /// <returns>Number mapping string.</returns>
    private string BuildNumberMappingString(OracleNumberMappingCollection numberMappings, string typeField, string precisionField, string scaleField, bool encloseDecimalMapping)
    {
      string nullTypeString;
      string scaleIsNullString;
      string negativeScaleIsNullString;

      // Returns the WHEN branches of a SQL CASE. Order matters because CASE takes the first match:
      // the boolean branch comes first, then zero-scale ranges, then negative-scale ranges, then
      // the largest-floating-point branch, and finally a catch-all 'decimal' for any other number.
      if (_storage.ServerType == OracleServerType.Oracle || (_storage.ServerType == OracleServerType.Oracle8I && encloseDecimalMapping))
      {
        nullTypeString = @"'NUMBER'";
        scaleIsNullString = @" IS NULL";
        negativeScaleIsNullString = @" IS NULL";
      }
      else if (_storage.ServerType == OracleServerType.Oracle8I && !encloseDecimalMapping)
      {
        // On 8i without enclosing, the type and scale are compared with numeric codes instead of
        // the name and IS NULL tests used elsewhere.
        nullTypeString = "25";
        scaleIsNullString = SqlSyntax.Instance.EqualOperator + "39";
        negativeScaleIsNullString = SqlSyntax.Instance.EqualOperator + "128";
      }
      else
        throw OracleErrors.GetInvalidOracleVersionError(_storage.ServerType);

      var sb = new StringBuilder(1024);
      var booleanMapping = numberMappings.Where(IsBooleanMapping).FirstOrDefault();
      var maxNumberMapping = numberMappings.Where(IsLargeDecimalMapping).FirstOrDefault();

      // The boolean mapping is emitted ahead of all others so that precision 1 maps to bool even
      // if a wider integer range also covers 1.
      if (booleanMapping != null)
        sb.AppendLine(BuildZeroScaleExpression(booleanMapping, typeField, precisionField, scaleField, nullTypeString));

      foreach (OracleNumberMapping numberMapping in numberMappings)
      {
        // bool mappings are skipped in both loops; only the single-digit mapping found above is
        // ever emitted.
        if (numberMapping.ValueType != typeof(bool))
          sb.AppendLine(BuildZeroScaleExpression(numberMapping, typeField, precisionField, scaleField, nullTypeString));
      }

      foreach (OracleNumberMapping numberMapping in numberMappings)
      {
        if (numberMapping.ValueType != typeof(bool))
          sb.AppendLine(BuildNegativeScaleExpression(numberMapping, typeField, precisionField, scaleField, nullTypeString));
      }

      // This branch applies only to numbers whose precision and scale are both unset. It is
      // emitted only when a floating-point mapping reaches precision 38.
      if (maxNumberMapping != null)
      {
        sb.Append("  WHEN ");
        sb.Append(typeField);
        sb.Append(SqlSyntax.Instance.EqualOperator);
        sb.Append(nullTypeString);
        sb.Append(" AND ");
        sb.Append(precisionField);
        sb.Append(scaleIsNullString);
        sb.Append(" AND ");
        sb.Append(scaleField);
        sb.Append(negativeScaleIsNullString);
        sb.Append(" THEN '");
        sb.Append(GetNetType(maxNumberMapping.ValueType));
        sb.AppendLine("'");
      }

      // The final fallback means every NUMBER column yields a type name; unmatched precisions
      // become 'decimal'.
      sb.Append("  WHEN ");
      sb.Append(typeField);
      sb.Append(SqlSyntax.Instance.EqualOperator);
      sb.Append(nullTypeString);
      sb.AppendLine(" THEN 'decimal'");

      return sb.ToString();
    }

    /// <summary>
    /// Gets number data type to known .NET type mappings.
    /// </summary>
    /// <returns>Known number to data type mappings.</returns>
    private OracleNumberMappingCollection GetKnownMappings()
    {
      return new OracleNumberMappingCollection()
      {
        { OracleNumberType.Integer, 1, typeof(bool) },
        { OracleNumberType.Integer, 2, 9, typeof(int) },
        { OracleNumberType.Integer, 10, 18, typeof(long) },
        { OracleNumberType.Float, 1, 15, typeof(double) }
      };
    }

    /// <summary>
    /// Builds merged resource mappings.
    /// </summary>
    /// <param name="userMappings">The user mappings.</param>
    /// <param name="defaultMappings">The default mappings.</param>
    /// <returns>Collection of merged resource mappings.</returns>
    private OracleNumberMappingCollection BuildMergedResourceMappings(OracleNumberMappingCollection userMappings, OracleNumberMappingCollection defaultMappings)
    {
      OracleNumberMappingCollection mergedResourceMappings = new OracleNumberMappingCollection();
      bool filterDefaultMappings = userMappings != null && userMappings.Count > 0;

      // Only user mappings whose value type passes IsSupportedValueType are kept. If none remain,
      // the result is just the defaults, left unflattened.
      if (filterDefaultMappings)
      {
        // Keep only user mappings with supported value types.
        var filteredDefaultMappings = userMappings.Where(IsSupportedValueType).ToList();

        if (filteredDefaultMappings.Count == 0)
          filterDefaultMappings = false;
        else
          mergedResourceMappings.AddRange(filteredDefaultMappings);
      }

      // Add default mappings.
      mergedResourceMappings.AddRange(defaultMappings);

      // Each mapping is flattened into one slot per precision, 0..38, for its number type. A
      // precision already claimed keeps its first type. For example, user int 1..5 plus default
      // int 2..9 gives int for 1..9.
      if (filterDefaultMappings)
      {
        // Build copies of standard mapping ranges for integer and floating point resource mappings.
        List<Type> integerMapping = new List<Type>(new Type[39]);
        List<Type> floatingPointMapping = new List<Type>(new Type[39]);

        foreach (OracleNumberMapping numberMapping in mergedResourceMappings)
        {
          List<Type> resourceMappingsCopy = numberMapping.NumberType == OracleNumberType.Integer ? integerMapping : floatingPointMapping;
          // ToPrecision is capped at 38 to stay inside the 39 slots. FromPrecision is used
          // unchecked, so it must be between 0 and 38.
          int endIndex = Math.Min(numberMapping.ToPrecision, 38);

          for (int i = numberMapping.FromPrecision; i <= endIndex; i++)
          {
            if (resourceMappingsCopy[i] == null)
              resourceMappingsCopy[i] = numberMapping.ValueType;
          }
        }

        // The merged list is rebuilt from the slots, so overlapping input ranges end up as
        // disjoint runs.
        mergedResourceMappings.Clear();
        mergedResourceMappings.AddRange(BuildRangesFromMappingsCopy(OracleNumberType.Integer, integerMapping));
        mergedResourceMappings.AddRange(BuildRangesFromMappingsCopy(OracleNumberType.Float, floatingPointMapping));
      }

      return mergedResourceMappings;
    }

    /// <summary>
    /// Builds the ranges from a copy of the mappings.
    /// </summary>
    /// <param name="numberType">Type of the number.</param>
    /// <param name="resourceMappingsCopy">A copy of mappings.</param>
    /// <returns>The number mappings built.</returns>
    private List<OracleNumberMapping> BuildRangesFromMappingsCopy(OracleNumberType numberType, List<Type> resourceMappingsCopy)
    {
      List<OracleNumberMapping> numberMappings = new List<OracleNumberMapping>(16);
      Type previousValueType = null;
      int previousStartPrecision = -1;

      // Turns consecutive equal non-null slots into one mapping per run; empty slots end a run and
      // are not emitted. For example, slots 1..9 int and 10..18 long give int 1..9 and long
      // 10..18.
      for (int i = 0; i < resourceMappingsCopy.Count; i++)
      {
        Type valueType = resourceMappingsCopy[i];

        // A change of type closes the run that started at previousStartPrecision and ends at the
        // previous slot.
        if (previousValueType != null && previousValueType != valueType)
        {
          OracleNumberMapping numberMapping = new OracleNumberMapping();
          numberMapping.NumberType = numberType;
          numberMapping.FromPrecision = previousStartPrecision;
          numberMapping.ToPrecision = i - 1;
          numberMapping.ValueType = previousValueType;

          numberMappings.Add(numberMapping);
        }
        else if (i == resourceMappingsCopy.Count - 1 && valueType != null)
        {
          bool noRangeStarted = previousValueType == null;

          OracleNumberMapping numberMapping = new OracleNumberMapping();
          numberMapping.NumberType = numberType;
          numberMapping.FromPrecision = noRangeStarted ? i : previousStartPrecision;
          numberMapping.ToPrecision = i;
          numberMapping.ValueType = noRangeStarted ? valueType : previousValueType;

          numberMappings.Add(numberMapping);
        }

        // Once the type changes, a new run starts at i. Null slots keep resetting it, so the next
        // run starts at its first non-null slot.
        if (previousValueType != valueType || valueType == null)
        {
          previousStartPrecision = i;
          previousValueType = valueType;
        }
      }

      return numberMappings;
    }

    /// <summary>
    /// Builds the zero scale expression.
    /// </summary>
    /// <param name="numberMapping">The number mapping.</param>
    /// <param name="typeField">Type field.</param>
    /// <param name="precisionField">Precision field.</param>
    /// <param name="scaleField">Scale field.</param>
    /// <param name="nullTypeString">Null type string.</param>
    /// <returns>Zero scale number mapping expression.</returns>
    private string BuildZeroScaleExpression(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string nullTypeString)
    {
      return BuildExpression(numberMapping, typeField, precisionField, scaleField, nullTypeString, true);
    }

    /// <summary>
    /// Builds the negative scale expression.
    /// </summary>
    /// <param name="numberMapping">The number mapping.</param>
    /// <param name="typeField">Type field.</param>
    /// <param name="precisionField">Precision field.</param>
    /// <param name="scaleField">Scale field.</param>
    /// <param name="nullTypeString">Null type string.</param>
    /// <returns>Negative scale number mapping expression.</returns>
    private string BuildNegativeScaleExpression(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string nullTypeString)
    {
      return BuildExpression(numberMapping, typeField, precisionField, scaleField, nullTypeString, false);
    }

    /// <summary>
    /// Builds the scale expression.
    /// </summary>
    /// <param name="numberMapping">The number mapping.</param>
    /// <param name="typeField">Type field.</param>
    /// <param name="precisionField">Precision field.</param>
    /// <param name="scaleField">Scale field.</param>
    /// <param name="nullTypeString">Null type string.</param>
    /// <param name="isZeroScale">Determines whether scale expression is zero scale or negative scale.</param>
    /// <returns>Number mapping expression.</returns>
    private string BuildExpression(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string nullTypeString, bool isZeroScale)
    {
      var expression = new StringBuilder(256);

      expression.Append("  WHEN ");
      expression.Append(typeField);
      expression.Append(SqlSyntax.Instance.EqualOperator);
      expression.Append(nullTypeString);
      expression.Append(" AND ");

      // Integer zero-scale tests scale = 0. Negative scale is recognised by ABS(scale) != scale,
      // and the tested precision is precision + |scale|; for example, NUMBER(5,-2) is tested as 7.
      if (numberMapping.NumberType == OracleNumberType.Integer)
      {
        if (isZeroScale)
        {
          expression.Append(scaleField);
          expression.Append(SqlSyntax.Instance.EqualOperator);
          expression.Append(@"0 AND ");
          expression.Append(precisionField);
        }
        else
        {
          expression.Append("ABS(");
          expression.Append(scaleField);
          expression.Append(")");
          expression.Append(SqlSyntax.Instance.NotEqualOperator);
          expression.Append(scaleField);
          expression.Append(" AND ");
          expression.Append(precisionField);
          expression.Append(SqlSyntax.Instance.PlusOperator);
          expression.Append("ABS(");
          expression.Append(scaleField);
          expression.Append(')');
        }
      }
      else if (numberMapping.NumberType == OracleNumberType.Float)
      {
        expression.Append("ABS(");
        expression.Append(scaleField);
        expression.Append(")");
        expression.Append(SqlSyntax.Instance.EqualOperator);
        expression.Append(scaleField);
        expression.Append(" AND ");
        expression.Append(precisionField);
        expression.Append(SqlSyntax.Instance.MinusOperator);
        expression.Append(scaleField);

        if (isZeroScale)
        {
          expression.Append(" BETWEEN 0 AND 333 AND ");
          expression.Append(precisionField);
        }
        else
        {
          expression.Append(" NOT BETWEEN 0 AND 333 AND ");
          expression.Append(scaleField);
        }
      }
      else
        throw new InvalidOperationException();

      // Equal bounds use =, otherwise an inclusive BETWEEN.
      if (numberMapping.ToPrecision == numberMapping.FromPrecision)
      {
        expression.Append(SqlSyntax.Instance.EqualOperator);
        expression.Append(numberMapping.ToPrecision.ToString());
      }
      else
      {
        expression.Append(" BETWEEN ");
        expression.Append(numberMapping.FromPrecision.ToString());
        expression.Append(" AND ");
        expression.Append(numberMapping.ToPrecision.ToString());
      }

      expression.Append(" THEN '");
      expression.Append(GetNetType(numberMapping.ValueType));
      expression.Append('\'');

      return expression.ToString();
    }

    /// <summary>
    /// Gets .NET type.
    /// </summary>
    /// <param name="valueType">The data type.</param>
    /// <returns>.NET type.</returns>
    private string GetNetType(Type valueType)
    {
      if (valueType == typeof(int))
        return "int";
      // The type names are lower-case keywords that the query returns as text, so they must match
      // what the reader of the result expects.
      if (valueType == typeof(long))
        return "int64";
      if (valueType == typeof(short))
        return "int16";
      if (valueType == typeof(byte))
        return "byte";
      if (valueType == typeof(sbyte))
        return "sbyte";
      if (valueType == typeof(double))
        return "double";
      if (valueType == typeof(float))
        return "single";
      if (valueType == typeof(decimal))
        return "decimal";
      if (valueType == typeof(bool))
        return "bool";

      // Any other type throws. IsSupportedValueType admits only these nine types, so supported
      // user mappings always have a name here.
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Builds the column extra where string.
    /// </summary>
    /// <param name="typeColumn">The type column.</param>
    /// <returns>Extra where string for columns query.</returns>
    private string BuildColumnExtraWhereString(string typeColumn)
    {
      return BuildColumnExtraWhereString(typeColumn, false);
    }

    /// <summary>
    /// Builds the column extra where string.
    /// </summary>
    /// <param name="typeColumn">The type column.</param>
    /// <param name="viewsMode">If set to <c>true</c> the string built for view columns query.</param>
    /// <returns>Extra where string for columns query.</returns>
    private string BuildColumnExtraWhereString(string typeColumn, bool viewsMode)
    {
      var extraWhereBuilder = new StringBuilder(220);
      extraWhereBuilder.Append("WHEN ");
      extraWhereBuilder.Append(typeColumn);

      // Emits the SDO_GEOMETRY branch of the type CASE. In Write mode the table query reports
      // sdo_geography when the GEOM join found a row with an SRID, and sdo_geometry otherwise.
      switch (_spatialMode)
      {
        case OracleAccessMode.None:
          extraWhereBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          break;
        case OracleAccessMode.Read:
          extraWhereBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geography'");
          break;
        case OracleAccessMode.Write:
          if (viewsMode)
            extraWhereBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          else
            extraWhereBuilder.Append(" = 'SDO_GEOMETRY' THEN NVL2(GEOM.TABLE_NAME, NVL2(GEOM.SRID, 'sdo_geography', 'sdo_geometry'), 'sdo_geometry')");
          break;
        default:
          throw new InvalidOperationException();
      }

      extraWhereBuilder.AppendLine();

      return extraWhereBuilder.ToString();
    }

    /// <summary>
    /// Gets user string for SQL queries.
    /// </summary>
    /// <returns>User string for SQL queries.</returns>
    private string UserString
    {
      get
      {
        // With identity columns enabled, the owner is compared with SYS_CONTEXT SESSION_USER
        // instead of USER.
        if (_storage.UseIdentityColumns)
          return "SYS_CONTEXT ('USERENV', 'SESSION_USER')";

        return "USER";
      }
    }

    /// <summary>
    /// Determines whether the mapping is the single-digit boolean mapping.
    /// </summary>
    private static bool IsBooleanMapping(OracleNumberMapping mapping)
    {
      return mapping.ValueType == typeof(bool) && mapping.FromPrecision == 1 && mapping.ToPrecision == 1;
    }

    /// <summary>
    /// Determines whether the mapping is a floating point mapping up to the maximal precision.
    /// </summary>
    private static bool IsLargeDecimalMapping(OracleNumberMapping mapping)
    {
      // Matches only floating-point mappings whose upper bound is exactly 38, the largest
      // precision the merge keeps.
      return mapping.NumberType == OracleNumberType.Float && mapping.ToPrecision == 38;
    }

    /// <summary>
    /// Determines whether the mapping has a supported number type and value type.
    /// </summary>
    private static bool IsSupportedValueType(OracleNumberMapping mapping)
    {
      if (mapping.NumberType == OracleNumberType.Integer || mapping.NumberType == OracleNumberType.Float)
      {
        if (mapping.ValueType != null)
        {
          return mapping.ValueType == typeof(bool) || mapping.ValueType == typeof(sbyte) || mapping.ValueType == typeof(byte)
            || mapping.ValueType == typeof(short) || mapping.ValueType == typeof(int) || mapping.ValueType == typeof(long)
            || mapping.ValueType == typeof(float) || mapping.ValueType == typeof(double) || mapping.ValueType == typeof(decimal);
        }
      }

      return false;
    }

    #endregion
  }

  /// <summary>
  /// Manages the information about user privileges on schema objects.
  /// </summary>
  [DefaultMember("Item")]
  internal class ConnectionSchemaInfo
  {
    private OracleAccessFlags userDigestFlags;
    private List<SelectTable> fullPrivilegedTables;
    private List<SelectTable> readPrivilegedTables;
    private List<SelectTable> executePrivilegedTables;
    private string fullPrivilegedTablesWhereString;
    private string readPrivilegedTablesWhereString;
    private string executePrivilegedTablesWhereString;

    private static ConnectionSchemaInfo instance;
    private static Dictionary<string, ConnectionSchemaInfo> instances = new Dictionary<string, ConnectionSchemaInfo>();

    private ConnectionSchemaInfo()
    {
    }

    private ConnectionSchemaInfo(OracleConnection connection, OracleStorage storage)
    {
      ArgumentValidator.ThrowIfNull(connection, "connection");
      ArgumentValidator.ThrowIfNull(storage, "storage");

      // Opens the connection unless the caller already has, and reads privileges immediately, so
      // constructing this class always queries the database.
      if (connection.State != ConnectionState.Open)
        connection.Open();

      this.userDigestFlags = OracleAccessFlags.None;

      using (OracleCommand cmd = connection.CreateCommand())
      {
        if (storage.ServerType == OracleServerType.Oracle)
          cmd.CommandText = Resources.GetRolePrivileges;
        else if (storage.ServerType == OracleServerType.Oracle8I)
          cmd.CommandText = Resources.GetRolePrivileges8I;
        else
          throw OracleErrors.GetInvalidOracleVersionError(storage.ServerType);

        using (IDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            // Null privilege names are skipped. SELECT ANY TABLE sets Read and EXECUTE ANY
            // PROCEDURE sets Write.
            if (reader.IsDBNull(0))
              continue;

            var privilege = reader.GetString(0);

            if (privilege == "SELECT ANY TABLE")
              userDigestFlags |= OracleAccessFlags.Read;
            else if (privilege == "EXECUTE ANY PROCEDURE")
              userDigestFlags |= OracleAccessFlags.Write;
          }
        }
      }

      this.fullPrivilegedTables = new List<SelectTable>();
      this.readPrivilegedTables = new List<SelectTable>();
      this.executePrivilegedTables = new List<SelectTable>();

      using (OracleCommand cmd = connection.CreateCommand())
      {
        if (storage.ServerType == OracleServerType.Oracle)
          cmd.CommandText = Resources.GetTableObjectPrivilegesForUserDigest;
        else if (storage.ServerType == OracleServerType.Oracle8I)
          cmd.CommandText = Resources.GetTableObjectPrivilegesForUserDigest8i;
        else
          throw OracleErrors.GetInvalidOracleVersionError(storage.ServerType);

        // Object grants are read only if at least one system privilege is missing. With both
        // present, the lists stay empty and the filters are empty strings.
        if ((this.userDigestFlags & OracleAccessFlags.Read) != OracleAccessFlags.Read
          || (this.userDigestFlags & OracleAccessFlags.Write) != OracleAccessFlags.Write)
        {
          using (IDataReader reader = cmd.ExecuteReader())
          {
            int privilegeOrdinal = reader.GetOrdinal("PRIVILEGE");
            int ownerOrdinal = reader.GetOrdinal("OWNER");
            int tableNameOrdinal = reader.GetOrdinal("TABLE_NAME");
            int isViewOrdinal = reader.GetOrdinal("IS_VIEW");

            while (reader.Read())
            {
              var privilege = reader.GetString(privilegeOrdinal);
              var schema = reader.GetString(ownerOrdinal);
              var tableName = reader.GetString(tableNameOrdinal);
              var isView = reader.GetBoolean(isViewOrdinal);

              var table = new SelectTable(schema, tableName, string.Empty);

              // A SELECT grant on a view sets Delete and goes to the view list; on a table it sets
              // Append and goes to the table list. The flags are repurposed as markers that
              // HasSelectViewAccess and HasSelectTableAccess read.
              if ((this.userDigestFlags & OracleAccessFlags.Read) != OracleAccessFlags.Read && privilege == "SELECT")
              {
                if (isView)
                {
                  this.userDigestFlags |= OracleAccessFlags.Delete;
                  this.readPrivilegedTables.Add(table);
                }
                else
                {
                  this.userDigestFlags |= OracleAccessFlags.Append;
                  this.fullPrivilegedTables.Add(table);
                }
              }
              else if ((this.userDigestFlags & OracleAccessFlags.Write) != OracleAccessFlags.Write && privilege == "EXECUTE")
              {
                this.userDigestFlags |= OracleAccessFlags.Execute;
                this.executePrivilegedTables.Add(table);
              }
            }
          }
        }
      }

      // The filters are built once, with {0} and {1} placeholders for the owner and name columns.
      fullPrivilegedTablesWhereString = CreateSchemasAndTableNamesWhere(fullPrivilegedTables);
      readPrivilegedTablesWhereString = CreateSchemasAndTableNamesWhere(readPrivilegedTables);
      executePrivilegedTablesWhereString = CreateSchemasAndTableNamesWhere(executePrivilegedTables);
    }

    /// <summary>
    /// Gets the tables the user can select from.
    /// </summary>
    /// <returns>The full privileged tables.</returns>
    public List<SelectTable> GetSelectTables()
    {
      return fullPrivilegedTables;
    }

    /// <summary>
    /// Gets the views the user can select from.
    /// </summary>
    /// <returns>The read privileged views.</returns>
    public List<SelectTable> GetSelectViews()
    {
      return readPrivilegedTables;
    }

    /// <summary>
    /// Gets the objects the user can execute.
    /// </summary>
    /// <returns>The execute privileged objects.</returns>
    public List<SelectTable> GetExecuteTables()
    {
      return executePrivilegedTables;
    }

    /// <summary>
    /// SQL where string for full privileged tables.
    /// </summary>
    /// <param name="ownerColumn">The table or view schema column string.</param>
    /// <param name="tableNameColumn">The table or view name column string.</param>
    /// <returns>SQL where string.</returns>
    public string FormatTablesFilter(string ownerColumn, string tableNameColumn)
    {
      return string.Format(fullPrivilegedTablesWhereString, ownerColumn, tableNameColumn);
    }

    /// <summary>
    /// SQL where string for privileged views.
    /// </summary>
    /// <param name="ownerColumn">The table or view schema column string.</param>
    /// <param name="tableNameColumn">The table or view name column string.</param>
    /// <returns>SQL where string.</returns>
    public string FormatViewsFilter(string ownerColumn, string tableNameColumn)
    {
      return string.Format(readPrivilegedTablesWhereString, ownerColumn, tableNameColumn);
    }

    /// <summary>
    /// SQL where string for execute privileged objects.
    /// </summary>
    /// <param name="ownerColumn">The table or view schema column string.</param>
    /// <param name="tableNameColumn">The table or view name column string.</param>
    /// <returns>SQL where string.</returns>
    public string FormatExecuteFilter(string ownerColumn, string tableNameColumn)
    {
      return string.Format(executePrivilegedTablesWhereString, ownerColumn, tableNameColumn);
    }

    /// <summary>
    /// Gets the collected privilege flags.
    /// </summary>
    /// <returns>The privilege flags.</returns>
    public OracleAccessFlags GetPrivileges()
    {
      return userDigestFlags;
    }

    /// <summary>
    /// Gets a value indicating whether the user has the SELECT ANY TABLE privilege.
    /// </summary>
    public bool HasSelectAnyTable
    {
      get { return (userDigestFlags & OracleAccessFlags.Read) == OracleAccessFlags.Read; }
    }

    /// <summary>
    /// Gets a value indicating whether the user has the EXECUTE ANY PROCEDURE privilege.
    /// </summary>
    public bool HasExecuteAnyProcedure
    {
      get { return (userDigestFlags & OracleAccessFlags.Write) == OracleAccessFlags.Write; }
    }

    /// <summary>
    /// Gets a value indicating whether the user can select from some tables of other schemas.
    /// </summary>
    public bool HasSelectTableAccess
    {
      get { return (userDigestFlags & OracleAccessFlags.Append) == OracleAccessFlags.Append; }
    }

    /// <summary>
    /// Gets a value indicating whether the user can select from some views of other schemas.
    /// </summary>
    public bool HasSelectViewAccess
    {
      get { return (userDigestFlags & OracleAccessFlags.Delete) == OracleAccessFlags.Delete; }
    }

    /// <summary>
    /// Gets a value indicating whether the user can execute some objects of other schemas.
    /// </summary>
    public bool HasExecuteTableAccess
    {
      get { return (userDigestFlags & OracleAccessFlags.Execute) == OracleAccessFlags.Execute; }
    }

    /// <summary>
    /// Builds the where string template that matches the given tables by schema and name.
    /// </summary>
    /// <param name="tables">The tables.</param>
    /// <returns>Where string template with placeholders for the owner and name columns.</returns>
    private static string CreateSchemasAndTableNamesWhere(List<SelectTable> tables)
    {
      var schemaTables = new SortedDictionary<string, List<List<string>>>();

      foreach (SelectTable table in tables)
      {
        if (!schemaTables.ContainsKey(table.Schema))
        {
          schemaTables.Add(table.Schema, new List<List<string>>());
          schemaTables[table.Schema].Add(new List<string>());
        }

        int lastIndex = schemaTables[table.Schema].Count - 1;
        // Each IN list holds at most 900 names, so a schema with more grants is split into several
        // OR terms; for example, 1900 names become lists of 900, 900 and 100.
        if (schemaTables[table.Schema][lastIndex].Count >= 900)
        {
          schemaTables[table.Schema].Add(new List<string>());
          lastIndex++;
        }

        schemaTables[table.Schema][lastIndex].Add(table.Name);
      }

      var whereString = new StringBuilder();

      // The SortedDictionary makes schema order, and so the filter text, deterministic.
      foreach (string schema in schemaTables.Keys)
      {
        foreach (List<string> names in schemaTables[schema])
        {
          if (whereString.Length > 0)
            whereString.AppendLine(" OR ");

          var nameList = new StringBuilder();
          foreach (string name in names)
          {
            if (nameList.Length > 0)
              nameList.Append(SqlSyntax.Instance.ListSeparator);

            nameList.AppendFormat("'{0}'", EscapeLiteral(name));
          }

          // {0} and {1} are written as literal placeholders for a later string.Format. Schema and
          // names have their quotes and braces doubled so they survive both SQL and that format.
          whereString.AppendFormat("({0} = '{1}' AND {2} IN ({3}))", "{0}", EscapeLiteral(schema), "{1}", nameList.ToString());
        }
      }

      return whereString.ToString();
    }

    /// <summary>
    /// Escapes a value for use in a quoted SQL literal inside a format string.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      // A null value is returned unchanged.
      if (value == null)
        return value;

      return value.Replace("'", "''").Replace("{", "{{").Replace("}", "}}");
    }

    /// <summary>
    /// Creates the instance of the class.
    /// </summary>
    /// <param name="connection">The data connection.</param>
    /// <param name="storage">The provider storage.</param>
    /// <returns>The instance of the class.</returns>
    public static ConnectionSchemaInfo Create(OracleConnection connection, OracleStorage storage)
    {
      return new ConnectionSchemaInfo(connection, storage);
    }

    /// <summary>
    /// Gets the current instance.
    /// </summary>
    /// <returns>The instance of the class.</returns>
    public static ConnectionSchemaInfo GetInstance()
    {
      // Lazily creates an instance through the private parameterless constructor; its lists and
      // filter strings stay null.
      if (instance == null)
        instance = new ConnectionSchemaInfo();

      return instance;
    }

    public ConnectionSchemaInfo GetCached(OracleConnection connection, OracleStorage storage)
    {
      // Entries are cached by connection string and kept until ClearCache. The static dictionary
      // has no locking.
      if (instances.ContainsKey(connection.ConnectionString))
        return instances[connection.ConnectionString];

      ConnectionSchemaInfo result = Create(connection, storage);

      instances.Add(connection.ConnectionString, result);

      return result;
    }

    public static void ClearCache()
    {
      instances.Clear();
    }
  }
}
