/*
 * Reads the privileges of the connected Oracle or TimesTen user and turns each grant list into a
 * SQL filter template. It also wraps provider readers so that column values come back as the CLR
 * types named by column mappings. The OraclePrivileges constructor first runs a system-privilege
 * query, then a grants query, sorts the grants into lists of tables, views and procedures, and
 * builds templates whose {0} and {1} placeholders are later filled by the Build*Filter methods.
 * Instances can be cached per connection string in a static table. Resources loads the query texts
 * by name, and OracleMappedDataReader converts values according to each column's PrimitiveKind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using Devart.Data.Oracle;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  #region Additional classes

  using Devart.Common;

  [DefaultMember("Item")]
  internal class OraclePrivileges
  {
    #region Fields
    /// <summary>
    /// Bit set of PrivilegeFlags, reset to None in the constructor and ORed as privileges are
    /// found. The Can* methods each test one bit.
    /// </summary>
    PrivilegeFlags accessState;
    #endregion

    #region Constructors

    /// <summary>
    /// Used only by GetDefaultInstance. Its lists and filter templates stay null, and accessState
    /// keeps the enum's default value.
    /// </summary>
    private OraclePrivileges()
    {
    }

    /// <summary>
    /// Loads the current user's system privileges, then the per-object grants, and turns each grant
    /// list into a SQL filter template. The connection is opened here unless it is open already
    /// (as Entity Framework's is), and is not closed by this constructor.
    /// </summary>
    private OraclePrivileges(OracleConnection connection, OracleServerVersionBase connectionInfo)
    {
      ArgumentValidator.ThrowIfNull(connection, "connection");
      ArgumentValidator.ThrowIfNull(connectionInfo, "storage");

      if (connection.State != System.Data.ConnectionState.Open)
        connection.Open();

      // Get system access
      accessState = PrivilegeFlags.None;
      using (var command = connection.CreateCommand())
      {
        // The server type selects the query text, and any type other than Oracle or TimesTen
        // throws before a command runs.
        switch (connectionInfo.ServerType)
        {
          case OracleServerType.Oracle:
            command.CommandText = Resources.SqlSystemPrivileges;
            break;
          case OracleServerType.TimesTen:
            command.CommandText = Resources.TTSqlSystemPrivileges;
            break;
          default:
            throw Devart.Data.Oracle.ExceptionFactory.CreateUnexpectedServerTypeException(connectionInfo.ServerType);
        }

        using (var reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            // Only the first column is read, and null rows are skipped. Only exact, case-sensitive
            // matches of the two privilege names set bits; any other text is ignored.
            if (!reader.IsDBNull(0))
            {
              var privilege = reader.GetString(0);
              if (privilege == "SELECT ANY TABLE")
                accessState |= PrivilegeFlags.SelectAnyTable;
              else
                if (privilege == "EXECUTE ANY PROCEDURE")
                    accessState |= PrivilegeFlags.ExecuteAnyProcedure;
            }
          }
        }
      }

      #region Get table access

      // The lists are created before the check below, so they are empty rather than null when the
      // grants query is skipped.
      selectTables = new List<SelectTable>();
      selectViews = new List<SelectTable>();
      executeProcedures = new List<SelectTable>();
      using (OracleCommand command = connection.CreateCommand())
      {
        switch (connectionInfo.ServerType)
        {
          case OracleServerType.Oracle:
            command.CommandText = Resources.SqlGrants;
            break;
          case OracleServerType.TimesTen:
            command.CommandText = Resources.TTSqlGrants;
            break;
          default:
            throw Devart.Data.Oracle.ExceptionFactory.CreateUnexpectedServerTypeException(connectionInfo.ServerType);
        }
        // The grants query runs only when at least one of the two Any privileges is missing. When
        // both are held, all three lists stay empty and every filter template is an empty string.
        if (((accessState & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable) ||
            ((accessState & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure))
        {
          using (OracleDataReader reader = command.ExecuteReader())
          {
            // The grants result must contain these four columns by name; ordinals are looked up
            // once, before the row loop.
            int privilegeOrdinal = reader.GetOrdinal("PRIVILEGE");
            int ownerOrdinal = reader.GetOrdinal("OWNER");
            int tableNameOrdinal = reader.GetOrdinal("TABLE_NAME");
            int isViewOrdinal = reader.GetOrdinal("IS_VIEW");
            while (reader.Read())
            {
              string privilege = reader.GetString(privilegeOrdinal);
              string owner = reader.GetString(ownerOrdinal);
              string tableName = reader.GetString(tableNameOrdinal);
              bool isView = reader.GetBoolean(isViewOrdinal);
              SelectTable table = new SelectTable(owner, tableName, string.Empty);

              // Individual SELECT grants are collected only when SelectAnyTable was not found.
              // SelectView or SelectTable is set by the first such grant of that kind.
              if ((accessState & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable)
              {
                if (privilege == "SELECT")
                {
                  if (isView)
                  {
                    accessState |= PrivilegeFlags.SelectView;
                    selectViews.Add(table);
                  }
                  else
                  {
                    accessState |= PrivilegeFlags.SelectTable;
                    selectTables.Add(table);
                  }
                }
              }

              // EXECUTE grants are recorded only when ExecuteAnyProcedure is absent. A row carries
              // one privilege, so it lands in at most one list.
              if ((accessState & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure)
              {
                if (privilege == "EXECUTE")
                {
                  accessState |= PrivilegeFlags.ExecuteProcedure;
                  executeProcedures.Add(table);
                }
              }
            }
          }
        }
      }
      #endregion

      // The templates are built once here, so the Build*Filter methods only need to substitute the
      // column aliases.
      whereSelectAllTables = CreateWhereClause(selectTables);
      whereSelectAllViews = CreateWhereClause(selectViews);
      whereExecuteAllProcs = CreateWhereClause(executeProcedures);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Runs both queries on every call. GetOrCreate adds caching on top of this method.
    /// </summary>
    public static OraclePrivileges Create(OracleConnection connection, OracleServerVersionBase connectionInfo)
    {
      return new OraclePrivileges(connection, connectionInfo);
    }   

    [SpecialName]
    public List<SelectTable> GetSelectableTables()
    {
      return selectTables;
    }

    [SpecialName]
    public List<SelectTable> GetSelectableViews()
    {
      return selectViews;
    }

    [SpecialName]
    public List<SelectTable> GetExecutableProcedures()
    {
      return executeProcedures;
    }

    /// <summary>
    /// Fills the template's {0} with the owner column alias and {1} with the name column alias. For
    /// example, the template (\{0\} = 'HR' AND \{1\} IN ('EMP')) with "o" and "t" gives (o = 'HR'
    /// AND t IN ('EMP')). An empty grant list yields an empty string.
    /// </summary>
    public string BuildTableFilter(string ownerAlias, string tableNameAlias)
    {
      return string.Format(whereSelectAllTables, ownerAlias, tableNameAlias);
    }

    public string BuildViewFilter(string ownerAlias, string tableNameAlias)
    {
      return string.Format(whereSelectAllViews, ownerAlias, tableNameAlias);
    }

    public string BuildExecuteFilter(string ownerAlias, string tableNameAlias)
    {
      return string.Format(whereExecuteAllProcs, ownerAlias, tableNameAlias);
    }

    [SpecialName]
    public PrivilegeFlags GetPrivileges()
    {
      return accessState;
    }

    /// <summary>
    /// Because individual grants are recorded only when the matching Any privilege is missing,
    /// CanSelectTables, CanSelectViews and CanExecuteProcedures return false whenever the
    /// corresponding Any privilege is held.
    /// </summary>
    [SpecialName]
    public bool CanSelectAnyTable()
    {
      return ((accessState & PrivilegeFlags.SelectAnyTable) == PrivilegeFlags.SelectAnyTable);
    }

    [SpecialName]
    public bool CanExecuteAnyProcedure()
    {
      return ((accessState & PrivilegeFlags.ExecuteAnyProcedure) == PrivilegeFlags.ExecuteAnyProcedure);
    }

    [SpecialName]
    public bool CanSelectTables()
    {
      return ((accessState & PrivilegeFlags.SelectTable) == PrivilegeFlags.SelectTable);
    }

    [SpecialName]
    public bool CanSelectViews()
    {
      return ((accessState & PrivilegeFlags.SelectView) == PrivilegeFlags.SelectView);
    }

    [SpecialName]
    public bool CanExecuteProcedures()
    {
      return ((accessState & PrivilegeFlags.ExecuteProcedure) == PrivilegeFlags.ExecuteProcedure);
    }





    /// <summary>
    /// Groups names by schema in a SortedDictionary, so schemas appear in key order. Each schema's
    /// names are split into chunks, and each chunk becomes one parenthesised owner-and-IN
    /// condition; chunks are joined by OR. For example, 1000 tables in one schema give chunks of
    /// 900 and 100, producing two conditions. An empty list returns an empty string.
    /// </summary>
    private static string CreateWhereClause(List<SelectTable> origList)
    {
      SortedDictionary<string, List<List<string>>> tmpDict = new SortedDictionary<string, List<List<string>>>();
      foreach (SelectTable item in origList)
      {
        if (!tmpDict.ContainsKey(item.Schema))
        {
          tmpDict.Add(item.Schema, new List<List<string>>());
          tmpDict[item.Schema].Add(new List<string>());
        }

        int lastInd = tmpDict[item.Schema].Count - 1;
        // Starts a new chunk once the current one holds 900 names. This keeps each IN list at 900
        // names or fewer, below the 1000-expression limit Oracle places on such a list.
        if (tmpDict[item.Schema][lastInd].Count >= 900)
        {
          tmpDict[item.Schema].Add(new List<string>());
          lastInd++;
        }

        tmpDict[item.Schema][lastInd].Add(item.Name);
      }

      StringBuilder resWhere = new StringBuilder();
      foreach (string schema in tmpDict.Keys)
      {
        foreach (List<string> tableNames in tmpDict[schema])
        {
          // AppendLine writes " OR " followed by a line break between conditions.
          if (resWhere.Length > 0)
            resWhere.AppendLine(" OR ");

          StringBuilder namesPart = new StringBuilder();
          foreach (string tableName in tableNames)
          {
            if (namesPart.Length > 0)
              namesPart.Append(ComponentRegistry.ContextSettings.GetSeparator());
            namesPart.AppendFormat("'{0}'", tableName == null ? null : tableName.Replace("'", "''"));
          }
          // Literal "{0}" and "{1}" are passed in as format arguments, so they survive as
          // placeholders for the later Build*Filter call. Single quotes in schema and names are
          // doubled.
          resWhere.AppendFormat("({0} = '{1}' AND {2} IN ({3}))", "{0}", schema == null ? null : schema.Replace("'", "''"), "{1}", namesPart.ToString());
        }
      }

      return resWhere.ToString();
    }


    /// <summary>
    /// Keyed by the exact connection string. The first call for a given string runs the queries,
    /// and later calls return the cached instance until ClearCache runs. Only the static table is
    /// used, not the instance this method is called on.
    /// </summary>
    [SpecialName]
    public OraclePrivileges GetOrCreate(OracleConnection connection, OracleServerVersionBase connectionInfo)
    { 
      if (PrivilegiesTable.ContainsKey(connection.ConnectionString))
        return PrivilegiesTable[connection.ConnectionString];
      
      OraclePrivileges privilegies = Create(connection, connectionInfo);
      PrivilegiesTable.Add(connection.ConnectionString, privilegies);
        
      return privilegies;
    }

    /// <summary>
    /// After clearing, the next GetOrCreate for each connection string queries the server again.
    /// </summary>
    public static void ClearCache()
    {
      PrivilegiesTable.Clear();
    }

    /// <summary>
    /// Creates the shared parameterless instance on first call and returns that same instance
    /// afterwards.
    /// </summary>
    [SpecialName]
    public static OraclePrivileges GetDefaultInstance()
    {
      if (emptyExceptServer == null)
        emptyExceptServer = new OraclePrivileges();

      return emptyExceptServer;
    }
    #endregion

    #region Properties
    private static OraclePrivileges emptyExceptServer = null;
    /// <summary>
    /// Static, so every instance and every caller share one cache.
    /// </summary>
    private static Dictionary<string, OraclePrivileges> PrivilegiesTable = new Dictionary<string, OraclePrivileges>();

    private List<SelectTable> selectTables;
    private List<SelectTable> selectViews;
    private List<SelectTable> executeProcedures;

    private string whereSelectAllTables;
    private string whereSelectAllViews;
    private string whereExecuteAllProcs;
    #endregion
  }
  #endregion



  /// <summary>
  /// Looks up query texts by name from the embedded resources of the assembly that contains this
  /// class. ResourceManager.GetString returns null for a name that is not found.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class Resources
  {
    #region Constructors

    internal Resources()
    {
    }
    #endregion

    #region Properties
    private static global::System.Resources.ResourceManager resourceManager;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        // The manager is created on first access and reused for all later lookups.
        if (object.ReferenceEquals(resourceManager, null))
        {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Data.Oracle.Entity.EdmWizard.Resources", typeof(Resources).Assembly);
          resourceManager = temp;
        }
        return resourceManager;
      }
    }

    /// <summary>
    /// Null by default, in which case lookups use the current UI culture. Setting it affects every
    /// property below.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
      get
      {
        return resourceCulture;
      }
      set
      {
        resourceCulture = value;
      }
    }

    internal static string SqlForeignKeys2008
    {
      get
      {
        return ResourceManager.GetString("SqlForeignKeys2008", resourceCulture);
      }
    }

    internal static string SqlForeignKeys2010
    {
      get
      {
        return ResourceManager.GetString("SqlForeignKeys2010", resourceCulture);
      }
    }

    /// <summary>
    /// The constructor of OraclePrivileges reads PRIVILEGE, OWNER, TABLE_NAME and IS_VIEW by name
    /// from this query and from TTSqlGrants.
    /// </summary>
    internal static string SqlGrants
    {
      get
      {
        return ResourceManager.GetString("SqlGrants", resourceCulture);
      }
    }

    internal static string SqlProcedureDetails
    {
      get
      {
        return ResourceManager.GetString("SqlProcedureDetails", resourceCulture);
      }
    }

    internal static string SqlProcedureDetails42
    {
      get
      {
        return ResourceManager.GetString("SqlProcedureDetails42", resourceCulture);
      }
    }

    internal static string SqlProcedureList
    {
      get
      {
        return ResourceManager.GetString("SqlProcedureList", resourceCulture);
      }
    }

    /// <summary>
    /// The constructor reads only the first column of this query, and of TTSqlSystemPrivileges, as
    /// privilege text.
    /// </summary>
    internal static string SqlSystemPrivileges
    {
      get
      {
        return ResourceManager.GetString("SqlSystemPrivileges", resourceCulture);
      }
    }

    internal static string SqlTableDetails
    {
      get
      {
        return ResourceManager.GetString("SqlTableDetails", resourceCulture);
      }
    }

    internal static string SqlTableList
    {
      get
      {
        return ResourceManager.GetString("SqlTableList", resourceCulture);
      }
    }

    internal static string SqlTableValuedFunctionColumns
    {
      get
      {
        return ResourceManager.GetString("SqlTableValuedFunctionColumns", resourceCulture);
      }
    }

    internal static string SqlViewDetails
    {
      get
      {
        return ResourceManager.GetString("SqlViewDetails", resourceCulture);
      }
    }

    internal static string SqlViewList
    {
      get
      {
        return ResourceManager.GetString("SqlViewList", resourceCulture);
      }
    }

    internal static string TTSqlGrants
    {
      get
      {
        return ResourceManager.GetString("TTSqlGrants", resourceCulture);
      }
    }

    internal static string TTSqlProcedureDetails
    {
      get
      {
        return ResourceManager.GetString("TTSqlProcedureDetails", resourceCulture);
      }
    }

    internal static string TTSqlProcedureDetails42
    {
      get
      {
        return ResourceManager.GetString("TTSqlProcedureDetails42", resourceCulture);
      }
    }

    internal static string TTSqlProcedureList
    {
      get
      {
        return ResourceManager.GetString("TTSqlProcedureList", resourceCulture);
      }
    }

    internal static string TTSqlSystemPrivileges
    {
      get
      {
        return ResourceManager.GetString("TTSqlSystemPrivileges", resourceCulture);
      }
    }

    internal static string TTSqlTableDetails
    {
      get
      {
        return ResourceManager.GetString("TTSqlTableDetails", resourceCulture);
      }
    }

    internal static string TTSqlTableList
    {
      get
      {
        return ResourceManager.GetString("TTSqlTableList", resourceCulture);
      }
    }

    internal static string TTSqlViewDetails
    {
      get
      {
        return ResourceManager.GetString("TTSqlViewDetails", resourceCulture);
      }
    }

    internal static string TTSqlViewList
    {
      get
      {
        return ResourceManager.GetString("TTSqlViewList", resourceCulture);
      }
    }
    #endregion
  }

  /// <summary>
  /// Converts each column value according to its ColumnMapping. Guid columns mapped to strings and
  /// Y/N character columns mapped to booleans get special handling.
  /// </summary>
  internal class OracleMappedDataReader : MappedDataReaderBase
  {
    #region Constants

    /// <summary>
    /// These constants are compared with ColumnMapping.DatabaseSpecificType.
    /// </summary>
    private const int GuidType = (int)OracleStoreType.Guid;
    private const int YesNoCharAsBooleanType = (int)OracleStoreType.YesNoBoolean;
    #endregion

    #region Constructors

    public OracleMappedDataReader(DbDataReader reader, List<ColumnMapping> mappings)
      : base(reader, mappings)
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// The base GetValues calls ReadMappedValue for each column, up to the smaller of the array
    /// length and FieldCount.
    /// </summary>
    public override int GetValues(object[] values)
    {
      return base.GetValues(values);
    }

    /// <summary>
    /// A null value returns DBNull before any typed getter runs. When mappings are null, as after
    /// NextResult, or a column's entry is null, the raw provider value is returned.
    /// </summary>
    protected override object ReadMappedValue(int i)
    {
      if (InnerReader.IsDBNull(i)) return DBNull.Value;
      if (ColumnMappings != null)
      {
        var mapping = ColumnMappings[i];
        if (mapping != null)
          switch (mapping.PrimitiveTypeKind)
          {
            // String and Boolean pass the mapping along, so the Guid and Y/N handling below
            // applies.
            case PrimitiveKind.String:
              return GetString(i, mapping);
            case PrimitiveKind.Int32:
              return GetInt32(i);
            case PrimitiveKind.Int64:
              return GetInt64(i);
            case PrimitiveKind.Double:
              return GetDouble(i);
            case PrimitiveKind.Decimal:
              return GetDecimal(i);
            case PrimitiveKind.DateTime:
              return GetDateTime(i);
            case PrimitiveKind.Int16:
              return GetInt16(i);
            case PrimitiveKind.SByte:
              // Narrows an Int16 read to sbyte; in an unchecked context, values outside -128..127
              // wrap.
              return (sbyte)GetInt16(i);
            case PrimitiveKind.Byte:
              return GetByte(i);
            case PrimitiveKind.Single:
              return GetFloat(i);
            case PrimitiveKind.Time:
              return this.ReadTimeSpan(i);
            case PrimitiveKind.DateTimeOffset:
              return this.ReadDateTimeOffset(i);
            case PrimitiveKind.Binary:
              // Binary values are returned exactly as the provider gives them.
              return InnerReader.GetValue(i);
            case PrimitiveKind.Boolean:
              return GetBoolean(i, mapping);
            case PrimitiveKind.Guid:
              return GetGuid(i);
            default:
              throw ErrorFactory.UnexpectedPrimitiveTypeKindError(mapping.PrimitiveTypeKind);
          }
      }
      return InnerReader.GetValue(i);
    }

    /// <summary>
    /// Looks up the column's mapping so that direct callers get the same Guid formatting as
    /// ReadMappedValue.
    /// </summary>
    public override string GetString(int ordinal)
    {
      ColumnMapping mapping = null;
      if (ColumnMappings != null)
        mapping = ColumnMappings[ordinal];
      return GetString(ordinal, mapping);
    }

    private string GetString(int ordinal, ColumnMapping mapping)
    {
      // A Guid store type is returned as 32 hex digits without hyphens ("N" format). Otherwise the
      // inner reader's string is returned.
      if (mapping != null)
        if (mapping.DatabaseSpecificType == GuidType)
          return InnerReader.GetGuid(ordinal).ToString("N");
      return base.GetString(ordinal);
    }

    public override bool GetBoolean(int ordinal)
    {
      ColumnMapping mapping = null;
      if (ColumnMappings != null)
        mapping = ColumnMappings[ordinal];
      return GetBoolean(ordinal, mapping);
    }

    private bool GetBoolean(int ordinal, ColumnMapping mapping)
    {
      // A Y/N-mapped column accepts only exact "Y" or "N"; for example, "y" throws.
      if (mapping != null && mapping.DatabaseSpecificType == YesNoCharAsBooleanType)
      {
        string strValue = InnerReader.GetString(ordinal);
        if (strValue == "Y")
          return true;
        if (strValue == "N")
          return false;
        throw new InvalidOperationException(string.Format("Value '{0}' is not compatible with the type '{1}'.", strValue, "yes no char as boolean"));
      }
      // For unmapped columns, a bool field is read directly, and a string field accepts "Y" or "1"
      // as true and "N" or "0" as false. Any other field is read as a decimal, so 2 gives true and
      // 0 gives false; a FormatException gives false.
      Type type = InnerReader.GetFieldType(ordinal);
      if (type == typeof(bool))
        return InnerReader.GetBoolean(ordinal);
      if (type == typeof(string))
      {
        string strValue = InnerReader.GetString(ordinal);
        if (strValue == "Y" || strValue == "1")
          return true;
        if (strValue == "N" || strValue == "0")
          return false;
        throw new InvalidOperationException(string.Format("Value '{0}' is not recognized as a valid Boolean.", strValue));
      }
      try
      {
        return InnerReader.GetDecimal(ordinal) != decimal.Zero;
      }
      catch (FormatException)
      {
        return false;
      }
    }

    /// <summary>
    /// Requires the provider to return a TimeSpan; any other value type makes the cast throw.
    /// </summary>
    protected override TimeSpan ReadTimeSpan(int i)
    {
      return (TimeSpan)InnerReader.GetValue(i);
    }

    protected override DateTimeOffset ReadDateTimeOffset(int i)
    {
      // Requires InnerReader to be an OracleDataReader, because GetReader casts it. The
      // timestamp's value is combined with its own zone offset.
      OracleTimeStamp ot = GetReader().GetOracleTimeStamp(i);
      return new DateTimeOffset(ot.Value, ot.TimeZoneOffset);
    }

    [SpecialName]
    private OracleDataReader GetReader()
    {
      return (OracleDataReader)InnerReader;
    }

    /// <summary>
    /// Hides the base method. The cast succeeds because CreateDataTable returns an OracleDataTable.
    /// Calls made through a base reference run the base method and get a DbDataTable.
    /// </summary>
    public new OracleDataTable ToDataTable()
    {
      return (OracleDataTable)base.ToDataTable();
    }

    protected override DbDataTable CreateDataTable()
    {
      return new OracleDataTable();
    }
    #endregion
  }
}
