/*
 * Rewrites the store-schema metadata queries that Entity Framework sends through an
 * OracleEntityCommand into SQL over Oracle dictionary views or TimesTen catalog tables, and in
 * some cases answers them with readers built in memory. ExecuteByKind picks a Prepare method from
 * a numeric kind. Each Prepare method checks CommandText for expected markers and cuts the
 * original WHERE conditions out of it. It then builds a privilege-aware filter plus name
 * restrictions from the command parameters, overwrites CommandText and clears the parameters.
 * Detail queries also splice in CASE branches that map NUMBER precision ranges to type names,
 * using a number-mapping collection cached in the builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.IO;
using System.Reflection;
using System.Xml;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleMetadataQueryBuilder
  {
    /// <summary>
    /// The wrapped metadata command. Its CommandText is read for markers and WHERE text and then
    /// overwritten. Its Parameters are read as restriction values before being cleared.
    /// </summary>
    private readonly OracleEntityCommand command;
    /// <summary>
    /// PrepareTableList and PrepareViewList leave CommandText untouched when it starts exactly at
    /// index 0 with this prefix, so text already in that form passes through without being
    /// rewritten.
    /// </summary>
    private string generatedQueryPrefix = "SELECT \r\n'0X0X' AS";

    private const string ForeignKeyColumnsCollection = "FullForeignKeyColumns";

    /// <summary>
    /// Decides between Oracle and TimesTen SQL and gates version-specific clauses: the DROPPED
    /// filter from 10 on, and the identity-column join and SYS_CONTEXT user expression from 12 on.
    /// </summary>
    private readonly OracleServerVersionBase serverVersion;

    /// <summary>
    /// Built lazily by GetNumberMappingCollection and reused by every later type mapping from this
    /// builder, so the connection's number mappings are merged only once per builder.
    /// </summary>
    private OracleNumberMappingCollection numberMappings;

    /// <summary>
    /// Set only in the constructor, to SpatialMode.Oracle. GenerateRealType and
    /// BuildTableDetailsQuery switch on it to choose the SDO_GEOMETRY mapping and whether the
    /// geometry metadata join is added.
    /// </summary>
    private readonly SpatialMode spatialMode;

    /// <summary>
    /// A null command throws here. serverVersion is not checked, but every query builder reads it,
    /// so callers must supply one.
    /// </summary>
    public OracleMetadataQueryBuilder(OracleEntityCommand command, OracleServerVersionBase serverVersion)
    {
      if (command == null)
        throw new ArgumentNullException("entityCommand");
      this.command = command;
      spatialMode = SpatialMode.Oracle;
      this.serverVersion = serverVersion;
    }

    /// <summary>
    /// Returns true when the provider configuration forces advanced metadata queries, and otherwise
    /// when HostDetector reports the Advanced or Auto kind. GenerateWhere and PrepareForeignKeys
    /// consult only the configuration flag, not this method.
    /// </summary>
    public static bool UseAdvancedMetadata()
    {
      if (OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
        return true;
      EfVersionKind versionKind = HostDetector.Current;
      return versionKind == EfVersionKind.Advanced || versionKind == EfVersionKind.Auto;
    }

    /// <summary>
    /// Kind 1 lists tables or views, depending on which catalog key the text holds. Kind 2 lists
    /// procedures; kinds 3, 6 and 8 give view, procedure and table details; kinds 14 and 15 give
    /// foreign keys. Kinds 4, 5, 7 and any unknown kind leave the command untouched. A null result
    /// means at most CommandText was rewritten; a non-null result is a reader that has already been
    /// built.
    /// </summary>
    public DbDataReader ExecuteByKind(int commandType)
    {
      DbDataReader result = null;
      switch (commandType)
      {
        case 1:
          // Tables are tested first, so text holding both keys is handled as a table list.
          if (command.CommandText.Contains(MetadataCatalog.TablesKey))
          {
            PrepareTableList();
            break;
          }
          if (command.CommandText.Contains(MetadataCatalog.ViewsKey))
          {
            PrepareViewList();
            break;
          }
          break;
        case 2:
          PrepareProcedureList();
          break;
        case 3:
          result = PrepareViewDetails();
          break;
        case 6:
          result = PrepareProcedureDetails();
          break;
        case 8:
          result = PrepareTableDetails();
          break;
        case 4:
          break;
        case 5:
          break;
        case 7:
          break;
        case 14:
        case 15:
          result = PrepareForeignKeys();
          break;
        default:
          break;
      }
      return result;
    }

    /// <summary>
    /// Rewrites CommandText into the table list query unless it already begins with the generated
    /// prefix.
    /// </summary>
    private void PrepareTableList()
    {
      if (command.CommandText.IndexOf(generatedQueryPrefix) == 0)
        return;
      OracleConnection connection = (OracleConnection)command.EntityConnection;
      // This path clears the privilege cache before GetOrCreate; the other Prepare methods take
      // privileges straight from GetOrCreate.
      OraclePrivileges.ClearCache();
      OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate(connection, serverVersion);
      command.CommandText = BuildTableListQuery(privileges, null);
    }

    private void PrepareViewList()
    {
      if (command.CommandText.IndexOf(generatedQueryPrefix) == 0)
        return;
      OracleConnection connection = (OracleConnection)command.EntityConnection;
      OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate(connection, serverVersion);
      command.CommandText = BuildViewListQuery(privileges, null);
    }

    /// <summary>
    /// Runs only when CommandText mentions every function lookup type. There are three privilege
    /// levels. Execute-any gives an always-true one-equals-one test. No execute privilege limits
    /// the owner to the current user. Partial privilege keeps the current user's objects and adds
    /// the execute filter on the package name, or the object name when there is no package.
    /// </summary>
    private void PrepareProcedureList()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.FunctionLookupTypes))
        return;
      OracleConnection connection = (OracleConnection)command.EntityConnection;
      OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate(connection, serverVersion);
      StringBuilder objectConditions = new StringBuilder();
      bool stringBuilderXtimesTwo = false;
      if (privileges.CanExecuteAnyProcedure())
      {
        objectConditions.Append("1");
        objectConditions.Append(ComponentRegistry.ContextSettings.GetEqual());
        objectConditions.Append("1");
      }
      else if (!privileges.CanExecuteProcedures())
      {
        objectConditions.Append("obj.OWNER");
        objectConditions.Append(ComponentRegistry.ContextSettings.GetEqual());
        objectConditions.Append(RestrictionsSupportedBuilder());
      }
      else
      {
        // Marks the partial-privilege case, the only one in which TimesTen needs a second filter
        // built on obj.OBJECT_NAME instead of the package CASE expression.
        stringBuilderXtimesTwo = true;
        string conditions = privileges.BuildExecuteFilter("obj.OWNER", "CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME ELSE arg.OBJECT_NAME END");
        objectConditions.Append("obj.OWNER");
        objectConditions.Append(ComponentRegistry.ContextSettings.GetEqual());
        objectConditions.AppendFormat("{0} OR\r\n{1}", RestrictionsSupportedBuilder(), conditions);
      }
      // The Oracle template takes one filter and the TimesTen template takes two; any other server
      // type throws.
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        command.CommandText = string.Format(Resources.SqlProcedureList, objectConditions);
        return;
      }
      if (serverVersion.ServerType == OracleServerType.TimesTen)
      {
        if (!stringBuilderXtimesTwo)
        {
          // Without partial privileges, both TimesTen template slots receive the same filter text.
          command.CommandText = string.Format(Resources.TTSqlProcedureList, objectConditions, objectConditions);
          return;
        }
        string conditions = privileges.BuildExecuteFilter("obj.OWNER", "obj.OBJECT_NAME");
        StringBuilder objectConditions2 = new StringBuilder();
        objectConditions2.Append("obj.OWNER");
        objectConditions2.Append(ComponentRegistry.ContextSettings.GetEqual());
        objectConditions2.AppendFormat("{0} OR\r\n{1}", RestrictionsSupportedBuilder(), conditions);
        command.CommandText = string.Format(Resources.TTSqlProcedureList, objectConditions, objectConditions2);
        return;
      }
      throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
    }

    /// <summary>
    /// Loads a design-time package type by assembly-qualified name through reflection and calls two
    /// of its static non-public methods, one for the active document name and one for the active
    /// window name. Returns null when the type cannot be loaded, or when the two names are not both
    /// non-null and equal. Throws when the type loads but either method is missing.
    /// </summary>
    private string GetActiveDocumentPath()
    {
      Type type = Type.GetType(string.Format("Devart.Data.Oracle.Vs.OracleDataProviderPackage, Devart.Data.Oracle.Vs, Version={0}, Culture=neutral, PublicKeyToken=09af7300eec23701", "10.0.0.0"));
      if (type == null)
        return null;
      MethodInfo method = type.GetMethod("GetActiveDocumentFullName", BindingFlags.Static | BindingFlags.NonPublic);
      MethodInfo method2 = type.GetMethod("GetActiveWindowFullName", BindingFlags.Static | BindingFlags.NonPublic);
      // Both methods must exist; a type without them is treated as an unknown host state and
      // throws instead of returning null.
      if (method == null || method2 == null)
        throw new InvalidOperationException("Unknown active document.");
      string str = method.Invoke(null, null) as string;
      string str2 = method2.Invoke(null, null) as string;
      if (str == null || str2 == null || str != str2)
        return null;
      return str;
    }

    /// <summary>
    /// Streams the file up to the first edmx:StorageModels element, then moves to that element's
    /// first child element. Only that child subtree is loaded into a StoreItemCollection. Every
    /// EntitySet of each EntityContainer it defines is returned. When no such child is found, the
    /// reader is closed and null is returned.
    /// </summary>
    private List<EntitySet> SearchEntitySets(string edmxFilePath)
    {
      XmlTextReader xmlReader = new XmlTextReader(new StreamReader(edmxFilePath));
      // Turns off resolution of external resources while the model file is read.
      xmlReader.XmlResolver = null;
      bool flag = false;
      while (xmlReader.Read())
      {
        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "edmx:StorageModels")
        {
          while (xmlReader.Read())
          {
            // An end tag reached before any child element stops this inner scan with flag still
            // false; the outer loop then keeps looking for a later StorageModels element.
            if (xmlReader.NodeType == XmlNodeType.EndElement)
              break;
            if (xmlReader.NodeType == XmlNodeType.Element)
            {
              flag = true;
              break;
            }
          }
          // Once a child element is found, the reader stays positioned on it so that ReadSubtree
          // below starts there.
          if (flag)
            break;
        }
      }
      if (!flag)
      {
        xmlReader.Close();
        return null;
      }
      // ReadSubtree starts at the current child element, so the collection receives only that
      // element and its descendants.
      XmlReader subtree = xmlReader.ReadSubtree();
      List<EntityContainer> list2 = new StoreItemCollection((IEnumerable<XmlReader>) new XmlReader[1]
      {
        subtree
      }).Where(gi => gi.BuiltInTypeKind == BuiltInTypeKind.EntityContainer).ToList().ConvertAll(gi => (EntityContainer) gi);
      List<EntitySet> list = new List<EntitySet>();
      foreach (EntityContainer current in list2)
        list.AddRange(current.BaseEntitySets.OfType<EntitySet>());
      xmlReader.Close();
      return list;
    }

    /// <summary>
    /// Executes the rewritten CommandText and marks store-generated columns in the result, using
    /// the model file open in the designer. It returns null without executing anything when there
    /// is no active document path, the file does not exist, or the model yields no entity sets.
    /// </summary>
    private DbDataReader ExecuteColumnDetails()
    {
      string dteFullName = GetActiveDocumentPath();
      if (string.IsNullOrEmpty(dteFullName))
        return null;
      if (!File.Exists(dteFullName))
        return null;
      List<EntitySet> list = SearchEntitySets(dteFullName);
      if (list == null || list.Count == 0)
        return null;
      List<SelectColumn> columns = new List<SelectColumn>();
      foreach (EntitySet current2 in list)
      {
        string schema = EdmExtensions.GetSchemaName(current2);
        string table = EdmExtensions.GetTableName(current2);
        // For each entity set, collects every property whose StoreGeneratedPattern is not zero and
        // keeps the pattern's name as the alias. The schema comes from the set; an empty schema
        // later matches any row schema.
        List<SelectColumn> generatedColumns = current2.ElementType.Properties
          .Where(p => (int)EdmExtensions.GetStoreGeneratedPattern(p) != 0)
          .ToList()
          .ConvertAll(p => new SelectColumn(schema, table, p.Name, EdmExtensions.GetStoreGeneratedPattern(p).ToString()));
        columns.AddRange(generatedColumns);
      }
      OracleMappedDataReader reader = command.ExecuteTypedReader();
      // When the query returns 15 fields but the reader holds only 14 column mappings, the first
      // Boolean mapping is appended so the extra trailing field also has a mapping.
      if (reader.FieldCount == 15 && reader.GetMappings().Count == 14)
      {
        ColumnMapping mapping = reader.GetMappings().First(m => m != null && m.PrimitiveTypeKind == PrimitiveKind.Boolean);
        reader.GetMappings().Add(mapping);
      }
      OracleDataTable dataTable = reader.ToDataTable();
      if (columns.Count > 0)
      {
        // Rows are matched by schema, table and column name, read from ordinals 2, 3 and 4.
        foreach (DataRow row in dataTable.Rows)
        {
          string schema = row[2] as string;
          string table = row[3] as string;
          string name = row[4] as string;
          SelectColumn found = null;
          foreach (SelectColumn current4 in columns)
          {
            if (string.IsNullOrEmpty(current4.Schema) || current4.Schema == schema)
            {
              if (current4.Table == table && current4.Name == name)
              {
                found = current4;
                break;
              }
            }
          }
          if (found != null)
          {
            // Each model column flags at most one row, because it is removed once matched.
            columns.Remove(found);
            row.BeginEdit();
            // The Identity pattern sets ordinal 11 and the Computed pattern sets ordinal 12. Any
            // other non-zero pattern name throws.
            if (found.Alias == "Identity")
              row[11] = true;
            else if (found.Alias == "Computed")
              row[12] = true;
            else
              throw new InvalidOperationException();
            row.EndEdit();
            // The row scan ends as soon as every collected column has been applied.
            if (columns.Count == 0)
              break;
          }
        }
      }
      return dataTable.CreateDataReader();
    }

    /// <summary>
    /// Runs only when all table dependency markers are present. It builds the table details query
    /// from the current CommandText and parameters, then executes that query through
    /// ExecuteColumnDetails.
    /// </summary>
    private DbDataReader PrepareTableDetails()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.TableDependencyTypes))
        return null;
      OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate((OracleConnection)command.EntityConnection, serverVersion);
      command.CommandText = BuildTableDetailsQuery(privileges, null);
      return ExecuteColumnDetails();
    }

    /// <summary>
    /// Runs only when all view dependency markers are present.
    /// </summary>
    private DbDataReader PrepareViewDetails()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.ViewDependencyTypes))
        return null;
      // Project3 ends the original WHERE conditions for view details under both naming schemes. On
      // the service-pack runtime RestrictionsSupportedField returns null, and RetrieveConditions
      // then takes all the text after WHERE.
      string arg = RestrictionsSupportedField("Project3", "Project3");
      return GenerateQueryType1Parameterize(arg);
    }

    /// <summary>
    /// Works like PrepareViewDetails, but checks the view constraint markers and cuts the
    /// conditions at Project6.
    /// </summary>
    private DbDataReader PrepareViewConstraintDetails()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.ViewConstraintDependencyTypes))
        return null;
      string arg = RestrictionsSupportedField("Project6", "Project6");
      return GenerateQueryType1Parameterize(arg);
    }

    /// <summary>
    /// Shared tail of both view detail paths: get privileges, rewrite CommandText, then execute
    /// with store-generated column marking.
    /// </summary>
    private DbDataReader GenerateQueryType1Parameterize(string fieldCatObject)
    {
      OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate((OracleConnection)command.EntityConnection, serverVersion);
      command.CommandText = BuildViewDetailsQuery(privileges, fieldCatObject, null);
      return ExecuteColumnDetails();
    }

    /// <summary>
    /// Builds the filter for routine arguments and return values, reads the full result into an
    /// OracleDataTable, and returns a copy in which five flag columns are booleans. where1 filters
    /// on the package-qualified routine name. For TimesTen, where2 filters on obj.OBJECT_NAME
    /// alone.
    /// </summary>
    private DbDataReader PrepareProcedureDetails()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.RoutineDependencyTypes))
        return null;
      string text = RestrictionsSupportedField("Project7", "Project7");
      string str;
      // cmd is true when the first 64 characters of the original conditions contain NOT surrounded
      // by spaces, which marks a request that excludes the named routines.
      bool cmd = analyseSupportedRestrictions(command.CommandText, text, out str);
      StringBuilder where1 = new StringBuilder();
      StringBuilder where2 = null;
      // where2 exists only for TimesTen, whose template has an extra slot for it.
      bool isBuildWhere2 = serverVersion.ServerType == OracleServerType.TimesTen;
      if (isBuildWhere2)
        where2 = new StringBuilder();
      // No parameters, or one or three parameters that are all the % wildcard, count as no name
      // restriction. Under that reading a negated request selects nothing through a
      // zero-equals-one test, and otherwise the privilege levels apply.
      if (command.Parameters.Count == 0 || (command.Parameters.Count == 1 || command.Parameters.Count == 3) && SearchAllParameters())
      {
        if (cmd)
        {
          where1.Append("0");
          where1.Append(ComponentRegistry.ContextSettings.GetEqual());
          where1.Append("1");
          if (isBuildWhere2)
            where2.Append(where1.ToString());
        }
        else
        {
          OracleConnection connection = (OracleConnection)command.EntityConnection;
          OraclePrivileges privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate(connection, serverVersion);
          if (privileges.CanExecuteAnyProcedure())
          {
            where1.Append("1");
            where1.Append(ComponentRegistry.ContextSettings.GetEqual());
            where1.Append("1");
            if (isBuildWhere2)
              where2.Append(where1.ToString());
          }
          else if (!privileges.CanExecuteProcedures())
          {
            where1.Append("obj.OWNER");
            where1.Append(ComponentRegistry.ContextSettings.GetEqual());
            where1.Append(RestrictionsSupportedBuilder());
            if (isBuildWhere2)
              where2.Append(where1.ToString());
          }
          else
          {
            // The name expression gives PACKAGE.MEMBER for packaged routines and the plain object
            // name otherwise. For example, member FN of package PKG yields PKG.FN, and a
            // standalone PROC yields PROC.
            string conditions = privileges.BuildExecuteFilter("obj.OWNER", "CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME || '.' ELSE '' END || CASE WHEN obj.OBJECT_TYPE = 'PACKAGE' THEN arg.OBJECT_NAME ELSE obj.OBJECT_NAME END");
            where1.Append("(obj.OWNER");
            where1.Append(ComponentRegistry.ContextSettings.GetEqual());
            where1.AppendFormat("{0}\r\n   OR {1})", RestrictionsSupportedBuilder(), conditions);
            if (isBuildWhere2)
            {
              string conditions2 = privileges.BuildExecuteFilter("obj.OWNER", "obj.OBJECT_NAME");
              where2.Append("(obj.OWNER");
              where2.Append(ComponentRegistry.ContextSettings.GetEqual());
              where2.AppendFormat("{0} OR\r\n{1})", RestrictionsSupportedBuilder(), conditions2);
            }
          }
        }
      }
      else
      {
        // With explicit restrictions, the original predicate is translated against the owner and
        // qualified-name expressions and wrapped in NOT when the request is negated. TimesTen
        // repeats this over obj.OBJECT_NAME.
        List<RestrictionFilter> filters = new List<RestrictionFilter>();
        filters.Add(RestrictionFilter.ForSchemaName("obj.OWNER"));
        filters.Add(RestrictionFilter.ForName("CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME || '.' ELSE '' END || CASE WHEN obj.OBJECT_TYPE = 'PACKAGE' THEN arg.OBJECT_NAME ELSE obj.OBJECT_NAME END"));
        string value = GenerateWhere(filters, str);
        where1.Append("(");
        if (cmd)
          where1.Append(" NOT (");
        where1.Append(value);
        if (cmd)
          where1.Append(")");
        where1.Append(")");
        if (isBuildWhere2)
        {
          filters = new List<RestrictionFilter>();
          filters.Add(RestrictionFilter.ForSchemaName("obj.OWNER"));
          filters.Add(RestrictionFilter.ForName("obj.OBJECT_NAME"));
          value = GenerateWhere(filters, str);
          where2.Append("(");
          if (cmd)
            where2.Append(" NOT (");
          where2.Append(value);
          if (cmd)
            where2.Append(")");
          where2.Append(")");
        }
      }
      // Cleared only after GenerateWhere has read the values; the in-list path places them into
      // the SQL as escaped literals.
      command.Parameters.Clear();
      // Both calls return the same cached collection. The mapping text is generated once for the
      // arg columns and once for the ret columns.
      OracleNumberMappingCollection numberMappings = GetNumberMappingCollection();
      string type1 = GenerateTypeMapping(numberMappings, "arg.DATA_TYPE", "arg.DATA_PRECISION", "arg.DATA_SCALE", true);
      OracleNumberMappingCollection numberMappings2 = GetNumberMappingCollection();
      string type2 = GenerateTypeMapping(numberMappings2, "ret.DATA_TYPE", "ret.DATA_PRECISION", "ret.DATA_SCALE", true);
      string name;
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        string semantic2 = GenerateRealType("arg.DATA_TYPE");
        string semantic3 = GenerateRealType("ret.DATA_TYPE");
        name = Resources.SqlProcedureDetails;
        // Arguments are evaluated left to right. The first slot therefore receives where1 as
        // built, before Replace rewrites that same StringBuilder in place so the second slot uses
        // ret. columns.
        command.CommandText = string.Format(name, where1.ToString(), where1.Replace(" arg.", " ret.").ToString(), type1 + semantic2, type2 + semantic3);
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        name = Resources.TTSqlProcedureDetails;
        command.CommandText = string.Format(name, where1.ToString(), where1.Replace(" arg.", " ret.").ToString(), type1, type2, where2.ToString());
      }
      // The query runs against the wrapped provider command, with the rewritten text, on the
      // entity connection.
      OracleDataTable oracleDataTable = new OracleDataTable((OracleCommand)command.WrappedCommand, (OracleConnection)command.EntityConnection);
      oracleDataTable.FetchAll = true;
      oracleDataTable.Open();
      // The clone receives the column layout. Rows are copied into it below, after the flag
      // columns change type.
      OracleDataTable oracleDataTable2 = (OracleDataTable)oracleDataTable.Clone();
      // Ordinals 0, 4, 5, 6 and 7 hold numeric flags in the query result and become booleans in
      // the returned table.
      ArrayList arrayList = new ArrayList(new int[]
      {
        0,
        4,
        5,
        6,
        7
      });
      foreach (int index in arrayList)
        oracleDataTable2.Columns[index].DataType = typeof(bool);
      foreach (DataRow dataRow in oracleDataTable.Rows)
      {
        DataRow dataRow2 = oracleDataTable2.NewRow();
        for (int i = 0; i < dataRow.ItemArray.Length; i++)
        {
          object obj = dataRow.ItemArray[i];
          if (arrayList.Contains(i))
            dataRow2[i] = (obj != DBNull.Value && Convert.ToDecimal(obj) != 0m);
          else
            dataRow2[i] = obj;
        }
        oracleDataTable2.Rows.Add(dataRow2);
      }
      return new DataTableReader(oracleDataTable2);
    }

    /// <summary>
    /// For Oracle, rewrites CommandText into the foreign key query and returns null. For TimesTen,
    /// reads foreign key columns through GetSchema and assembles the result table in memory,
    /// applying restrictions and privileges row by row.
    /// </summary>
    private DbDataReader PrepareForeignKeys()
    {
      if (!MetadataCatalog.ContainsAll(command.CommandText, MetadataCatalog.ForeignKeyDependencyTypes))
        return null;
      // The conditions end at Project14 under the first naming scheme and at Project11 under the
      // later one.
      string fieldCatObject = RestrictionsSupportedField("Project14", "Project11");
      string value;
      bool cmd = analyseSupportedRestrictions(command.CommandText, fieldCatObject, out value);
      StringBuilder builderType2Where = new StringBuilder();
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        // A foreign key request restricts two tables, so 2 or 6 parameters that are all the %
        // wildcard mean no restriction.
        if (command.Parameters.Count == 0 || (command.Parameters.Count == 2 || command.Parameters.Count == 6) && SearchAllParameters())
        {
          // A negated request with no restriction selects nothing. Otherwise the three privilege
          // levels apply to both the referencing and the referenced owner.
          if (cmd)
            builderType2Where.Append("0=1");
          else
          {
            OraclePrivileges privileges3 = OraclePrivileges.GetDefaultInstance().GetOrCreate((OracleConnection)command.EntityConnection, serverVersion);
            if (privileges3.CanSelectAnyTable())
              builderType2Where.Append("1=1");
            else if (!privileges3.CanSelectTables())
              builderType2Where.AppendFormat("FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0}", RestrictionsSupportedBuilder());
            else
              builderType2Where.AppendFormat("((FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0})\r\n   OR (\r\n   {1}\r\n   AND {2}))", RestrictionsSupportedBuilder(), privileges3.BuildTableFilter("FKCOLS.OWNER", "FKCOLS.TABLE_NAME"), privileges3.BuildTableFilter("RCOLS.OWNER", "RCOLS.TABLE_NAME"));
          }
        }
        else
        {
          // Filters with index 0 describe the referencing table and those with index 1 the
          // referenced table. The second list covers only the referenced side and is used by the
          // in-list form.
          List<RestrictionFilter> filters = new List<RestrictionFilter>();
          filters.Add(RestrictionFilter.CreateSchemaFilter("FKCOLS.OWNER", 0));
          filters.Add(RestrictionFilter.CreateNameFilter("FKCOLS.TABLE_NAME", 0));
          filters.Add(RestrictionFilter.CreateSchemaFilter("RCOLS.OWNER", 1));
          filters.Add(RestrictionFilter.CreateNameFilter("RCOLS.TABLE_NAME", 1));
          string sql3 = GenerateWhere(filters, value);
          List<RestrictionFilter> list = new List<RestrictionFilter>();
          list.Add(RestrictionFilter.ForSchemaName("RCOLS.OWNER"));
          list.Add(RestrictionFilter.ForName("RCOLS.TABLE_NAME"));
          string sql4 = GenerateWhere(list, value);
          builderType2Where.Append("(");
          // A negated request keeps the privilege condition and subtracts the named tables with
          // AND NOT.
          if (cmd)
          {
            OraclePrivileges privileges1 = OraclePrivileges.GetDefaultInstance().GetOrCreate((OracleConnection)command.EntityConnection, serverVersion);
            if (privileges1.CanSelectAnyTable())
              builderType2Where.Append("1=1");
            else if (!privileges1.CanSelectTables())
              builderType2Where.AppendFormat("FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0}", RestrictionsSupportedBuilder());
            else
              builderType2Where.AppendFormat("((FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0})\r\n   OR (\r\n   {1}\r\n   AND {2}))", RestrictionsSupportedBuilder(), privileges1.BuildTableFilter("FKCOLS.OWNER", "FKCOLS.TABLE_NAME"), privileges1.BuildTableFilter("RCOLS.OWNER", "RCOLS.TABLE_NAME"));
            builderType2Where.Append(" AND NOT (");
          }
          builderType2Where.Append(sql3);
          // Only the in-list form appends the referenced-side test, joined by OR inside a negation
          // and by AND otherwise.
          if (!OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
          {
            if (cmd)
              builderType2Where.Append("\r\n   OR ");
            else
              builderType2Where.Append("\r\n   AND ");
            builderType2Where.Append(sql4);
          }
          if (cmd)
            builderType2Where.Append(")");
          builderType2Where.Append(")");
        }
        // Parameters are cleared only after both GenerateWhere calls have read them.
        command.Parameters.Clear();
        command.CommandText = string.Format(Resources.SqlForeignKeys2008, builderType2Where);
        return null;
      }
      if (serverVersion.ServerType == OracleServerType.TimesTen)
      {
        // Builds the in-memory result. The C-numbered names do not follow ordinal order: the
        // referenced columns C7 to C9 are added before C6 and before the key columns C3 to C5. C1,
        // C2, C6 and C11 carry fixed default values in every row.
        DataTable dataTable = new DataTable();
        dataTable.Columns.Add("C1", typeof(int));
        dataTable.Columns["C1"].DefaultValue = 1;
        dataTable.Columns.Add("C2", typeof(string));
        dataTable.Columns["C2"].DefaultValue = "Catalog1";
        string refSchemaCol = "C7";
        dataTable.Columns.Add(refSchemaCol, typeof(string));
        string refTableCol = "C8";
        dataTable.Columns.Add(refTableCol, typeof(string));
        string refColumnCol = "C9";
        dataTable.Columns.Add(refColumnCol, typeof(string));
        dataTable.Columns.Add("C6", typeof(string));
        dataTable.Columns["C6"].DefaultValue = "Catalog1";
        string keySchemaCol = "C3";
        dataTable.Columns.Add(keySchemaCol, typeof(string));
        string keyTableCol = "C4";
        dataTable.Columns.Add(keyTableCol, typeof(string));
        string keyColumnCol = "C5";
        dataTable.Columns.Add(keyColumnCol, typeof(string));
        string keySeqCol = "C10";
        dataTable.Columns.Add(keySeqCol, typeof(int));
        dataTable.Columns.Add("Name", typeof(string));
        dataTable.Columns.Add("Id", typeof(string));
        dataTable.Columns.Add("C11", typeof(bool));
        dataTable.Columns["C11"].DefaultValue = false;
        OracleConnection connState = (OracleConnection)command.EntityConnection;
        DataTable tableColumns;
        Dictionary<string, SelectTable> restrSchToTable = null;
        Dictionary<string, SelectTable> filterSchToTable = null;
        // restr1 is true when no table restriction was given; cmd marks a negated request.
        bool restr1 = command.Parameters.Count == 0 || (command.Parameters.Count == 2 || command.Parameters.Count == 6) && SearchAllParameters();
        // Unrestricted and negated selects nothing, so no keys are fetched.
        if (restr1 && cmd)
          tableColumns = null;
        OraclePrivileges privileges = null;
        string dbSchema = null;
        // Keys are fetched up front only when restr1 and cmd differ. Unrestricted and not negated
        // means every visible key. Restricted and negated means every visible key minus the named
        // tables. In the restricted, non-negated case only the named tables are fetched, in the
        // loop below.
        if (restr1 && !cmd || !restr1 && cmd)
        {
          privileges = OraclePrivileges.GetDefaultInstance().GetOrCreate(connState, serverVersion);
          if (privileges.CanSelectAnyTable())
            tableColumns = connState.GetSchema("FullForeignKeyColumns", null);
          else
          {
            // Without select-any privilege, the current user name is read from the server and only
            // that schema's keys are fetched. Partial privilege also queues each selectable table
            // for a fetch of its own.
            using (OracleCommand oracleCommand = new OracleCommand("SELECT " + RestrictionsSupportedBuilder() + " FROM DUAL", connState))
              dbSchema = (string)oracleCommand.ExecuteScalar();
            tableColumns = connState.GetSchema("FullForeignKeyColumns", new string[]
            {
              dbSchema
            });
            if (privileges.CanSelectTables())
            {
              restrSchToTable = new Dictionary<string, SelectTable>();
              foreach (SelectTable current in privileges.GetSelectableTables())
              {
                // Keys join schema and table with a bar; for example, schema SALES and table
                // ORDERS give SALES|ORDERS.
                string tableKey = current.Schema + "|" + current.Name;
                restrSchToTable.Add(tableKey, current);
              }
            }
          }
        }
        else
          tableColumns = null;
        if (!restr1)
        {
          // Restriction parameters come in groups of three. The first of each group is skipped,
          // and the next two are schema and table. With six parameters, indexes 1 and 2, then 4
          // and 5, are read.
          if (command.Parameters.Count % 3 != 0)
            throw new InvalidOperationException("Unexpected foreign key query parameter count.");
          List<SelectTable> filterSchToTableList = new List<SelectTable>(command.Parameters.Count / 3);
          int iter = 0;
          while (iter < command.Parameters.Count)
          {
            iter++;
            string schema = (string)command.Parameters[iter++].Value;
            string table = (string)command.Parameters[iter++].Value;
            SelectTable filterTable = new SelectTable(schema, table, null);
            filterSchToTableList.Add(filterTable);
          }
          // In a negated request the named tables form an exclusion set. Otherwise they are added
          // to the tables fetched one by one, with duplicate keys skipped.
          if (cmd)
          {
            filterSchToTable = new Dictionary<string, SelectTable>(filterSchToTableList.Count);
            foreach (SelectTable filterTable in filterSchToTableList)
            {
              string key = filterTable.Schema + "|" + filterTable.Name;
              if (!filterSchToTable.ContainsKey(key))
                filterSchToTable.Add(key, filterTable);
            }
          }
          else if (restrSchToTable == null)
          {
            restrSchToTable = new Dictionary<string, SelectTable>(filterSchToTableList.Count);
            foreach (SelectTable filterTable in filterSchToTableList)
            {
              string key = filterTable.Schema + "|" + filterTable.Name;
              if (!restrSchToTable.ContainsKey(key))
                restrSchToTable.Add(key, filterTable);
            }
          }
          else
          {
            foreach (SelectTable filterTable in filterSchToTableList)
            {
              string key = filterTable.Schema + "|" + filterTable.Name;
              if (!restrSchToTable.ContainsKey(key))
                restrSchToTable.Add(key, filterTable);
            }
          }
        }
        // A default enumerator only fills the variable; MoveNext is called only when
        // restrSchToTable is not null.
        Dictionary<string, SelectTable>.Enumerator restrEnumerator;
        if (restrSchToTable != null)
          restrEnumerator = restrSchToTable.GetEnumerator();
        else
          restrEnumerator = default(Dictionary<string, SelectTable>.Enumerator);
        // Starting at -1 lets the first pass emit the rows already fetched without moving the
        // enumerator. Each later pass fetches one queued table. With preloaded rows and two queued
        // tables, passes run at -1, 0 and 1. With nothing preloaded the count starts at 0, and the
        // do-while still makes one pass when no table is queued.
        int loopRestrIndex = tableColumns != null ? -1 : 0;
        do
        {
          SelectTable loopTable = null;
          if (restrSchToTable != null && loopRestrIndex >= 0 && loopRestrIndex < restrSchToTable.Count)
          {
            restrEnumerator.MoveNext();
            loopTable = restrEnumerator.Current.Value;
          }
          // In a pass with no queued table, the rows fetched earlier are emitted.
          if (loopTable != null)
            tableColumns = connState.GetSchema("FullForeignKeyColumns", new string[]
            {
              loopTable.Schema,
              loopTable.Name
            });
          if (tableColumns != null)
          {
            foreach (DataRow dataRow in tableColumns.Rows)
            {
              DataRow dataRow2 = dataTable.NewRow();
              string keySchema = (string)dataRow["Schema"];
              dataRow2[keySchemaCol] = keySchema;
              dataRow2[keyTableCol] = dataRow["Table"];
              dataRow2[keyColumnCol] = dataRow["Name"];
              dataRow2[keySeqCol] = dataRow["Position"];
              dataRow2[refSchemaCol] = dataRow["ReferencedSchema"];
              dataRow2[refTableCol] = dataRow["ReferencedTable"];
              dataRow2[refColumnCol] = dataRow["ReferencedColumn"];
              // Constraint names are qualified with the key schema, so SALES and FK_ORDERS give
              // SALES.FK_ORDERS; the same value fills Id.
              dataRow2["Name"] = keySchema + "." + (string)dataRow["Constraint"];
              dataRow2["Id"] = dataRow2["Name"];
              dataTable.Rows.Add(dataRow2);
            }
          }
          loopRestrIndex++;
        }
        while (restrSchToTable != null && loopRestrIndex < restrSchToTable.Count);
        // Filtering runs under limited privilege or with a non-empty exclusion set. A row is
        // dropped when its key table is excluded or its referenced table is excluded. Under
        // limited privilege it is also dropped when it references a table outside the user's
        // schema that is not in the selectable set.
        if (privileges != null && !privileges.CanSelectAnyTable() || (filterSchToTable != null && filterSchToTable.Count > 0))
        {
          List<DataRow> removeRows = new List<DataRow>((filterSchToTable != null) ? (filterSchToTable.Count * 2) : 16);
          foreach (DataRow dataRow3 in dataTable.Rows)
          {
            string keySchema = (string)dataRow3[keySchemaCol];
            string keyTable = (string)dataRow3[keyTableCol];
            string checkSchema = keySchema + "|" + keyTable;
            if (filterSchToTable != null && filterSchToTable.ContainsKey(checkSchema) && !removeRows.Contains(dataRow3))
              removeRows.Add(dataRow3);
            else
            {
              keySchema = (string)dataRow3[refSchemaCol];
              keyTable = (string)dataRow3[refTableCol];
              checkSchema = keySchema + "|" + keyTable;
              if (filterSchToTable != null && filterSchToTable.ContainsKey(checkSchema) && !removeRows.Contains(dataRow3))
                removeRows.Add(dataRow3);
              if (privileges != null && !privileges.CanSelectAnyTable() && keySchema != dbSchema)
              {
                if ((restrSchToTable == null || !restrSchToTable.ContainsKey(checkSchema)) && !removeRows.Contains(dataRow3))
                  removeRows.Add(dataRow3);
              }
            }
          }
          // Rows are removed after the scan because the rows collection is being enumerated during
          // it.
          foreach (DataRow dataRow4 in removeRows)
            dataTable.Rows.Remove(dataRow4);
        }
        return new DataTableReader(dataTable);
      }
      throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
    }

    /// <summary>
    /// Extracts the original conditions into the out parameter for later use by GenerateWhere.
    /// Returns whether their first 64 characters contain NOT surrounded by spaces.
    /// </summary>
    private bool analyseSupportedRestrictions(string conditions, string fieldCatObject, out string inputConditions)
    {
      inputConditions = RetrieveConditions(conditions, fieldCatObject);
      return inputConditions.Substring(0, (inputConditions.Length < 64) ? inputConditions.Length : 64).Contains(" NOT ");
    }

    /// <summary>
    /// Returns true only when every parameter value is the string %. An empty collection also gives
    /// true; null, non-string or other values give false.
    /// </summary>
    private bool SearchAllParameters()
    {
      foreach (DbParameter tPrm in command.Parameters)
      {
        if (tPrm.Value == null || tPrm.Value.GetType() != typeof(string) || (string)tPrm.Value != "%")
          return false;
      }
      return true;
    }

    /// <summary>
    /// Works on command.CommandText. With a null alias it returns all the text after the last
    /// WHERE. Otherwise the text ends one character before the last closing bracket that precedes
    /// the alias. For example, after WHERE, the text ' X = 1)) AS Project6' yields ' X = 1'.
    /// </summary>
    private string RetrieveConditions(string conditions, string fieldCatObject)
    {
      int num = command.CommandText.LastIndexOf("WHERE");
      if (num < 0)
        throw new InvalidOperationException("Can't found conditions.");
      num += "WHERE".Length;
      string result;
      if (fieldCatObject == null)
      {
        result = command.CommandText.Substring(num);
      }
      else
      {
        int num2 = command.CommandText.IndexOf(fieldCatObject, num);
        if (num2 < num)
          throw new InvalidOperationException("Can't found Project.");
        // The bracket offset is taken within the text between WHERE and the alias, then reduced by
        // one, so both the bracket and the character before it are dropped.
        num2 = command.CommandText.Substring(num, num2 - num).LastIndexOf(")") - 1;
        if (num2 < 0)
          throw new InvalidOperationException("Can't found bracket.");
        result = command.CommandText.Substring(num, num2);
      }
      return result;
    }

    /// <summary>
    /// Returns true when the first 1024 characters mention CatalogName. BuildInListTemplate treats
    /// that as the sign of a third parameter per restriction.
    /// </summary>
    private bool VerifyIdentity(string conditions)
    {
      return conditions.Substring(0, (conditions.Length < 1024) ? conditions.Length : 1024).Contains("CatalogName");
    }

    /// <summary>
    /// Turns the request's restriction into SQL over the given filter expressions. Without the
    /// advanced option, it builds an IN list of quoted schema.name pairs compared against schema ||
    /// '.' || name. With the option, it takes the predicate from the command's expression tree and
    /// translates it.
    /// </summary>
    private string GenerateWhere(List<RestrictionFilter> filters, string conditions)
    {
      if (!OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
      {
        string template = BuildInListTemplate(conditions);
        RestrictionFilter item = null;
        RestrictionFilter item2 = null;
        foreach (RestrictionFilter current in filters)
        {
          if (item == null && current.IsSchemaName())
            item = current;
          if (item2 == null && !current.IsSchemaName())
            item2 = current;
        }
        // The first schema filter and the first name filter supply the values joined with a dot
        // expression, which fills {0} in the template.
        return string.Format(template, item.GetFilterValue() + " || '.' || " + item2.GetFilterValue());
      }
      // The advanced path needs the command's expression tree; without one it throws.
      if (command.Entry == null)
        throw new ArgumentNullException("Command.Tree");
      DbStatement statement = command.Entry as DbStatement;
      if (statement == null)
        throw new InvalidOperationException("Unexpected command tree type.");
      SetClause setClause = null;
      // The tree must be an assignment, optionally with a sort between two assignments, whose
      // target ends in a SetClause; any other shape throws.
      AssignmentExpression assignment = statement.Expression as AssignmentExpression;
      if (assignment != null)
      {
        SortExpression sortExpression = assignment.Target.Expression as SortExpression;
        if (sortExpression != null)
          assignment = sortExpression.Input.Expression as AssignmentExpression;
        if (assignment != null)
          setClause = assignment.Target.Expression as SetClause;
      }
      if (setClause == null)
        throw new InvalidOperationException("Unexpected metadata query predicate expression.");
      DbExpression2 expression = setClause.GetValue();
      OracleMetadataPredicateTranslator translator = new OracleMetadataPredicateTranslator(command.Parameters, filters, serverVersion);
      return translator.BuildSql(expression);
    }

    /// <summary>
    /// Produces a format string with {0} left open for the compared expression. Parameters come in
    /// groups of two, or three when the conditions mention CatalogName, and in that case the first
    /// of each three is skipped. With six parameters and CatalogName, groups start at 0 and 3, so
    /// indexes 1, 2 and 4, 5 become two quoted pairs.
    /// </summary>
    private string BuildInListTemplate(string conditions)
    {
      int num = 2;
      if (this.VerifyIdentity(conditions))
        num++;
      // A count smaller than one group passes this check and produces an empty list.
      if (command.Parameters.Count >= num && command.Parameters.Count % num != 0)
        throw new InvalidOperationException("Unexpected parameters count.");
      int num2 = command.Parameters.Count / num;
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("{0} IN (");
      for (int i = 0; i < num2; i++)
      {
        int num3 = i * num;
        if (num == 3)
          num3++;
        DbParameter dbParameter = command.Parameters[num3];
        DbParameter dbParameter2 = command.Parameters[num3 + 1];
        if (i > 0)
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetSeparator());
        // Single quotes in values are doubled so they stay inside the SQL literal; for example,
        // A'B becomes A''B.
        stringBuilder.AppendFormat("'{0}.{1}'", EscapeLiteral((string)dbParameter.Value), EscapeLiteral((string)dbParameter2.Value));
      }
      stringBuilder.Append(")");
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns null unchanged.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Picks, from the runtime version, the projection alias that ends the original conditions. The
    /// first version gets the restriction field, 4.0 and 4.5 get the implementation field, and the
    /// service-pack version gets null, so all text after WHERE is used. Any other version throws.
    /// </summary>
    private string RestrictionsSupportedField(string restrictionField, string implementationField)
    {
      if (EntityFrameworkVersion.GetSelectedVersion() == EntityFrameworkVersion.Ef1Version)
        return restrictionField;
      // The 4.5 runtime (an in-place update of 4.0) names its projections as 4.0 does.
      if (EntityFrameworkVersion.GetSelectedVersion() == EntityFrameworkVersion.Ef4Version || EntityFrameworkVersion.GetSelectedVersion() == EntityFrameworkVersion.Ef45Version)
        return implementationField;
      if (EntityFrameworkVersion.GetSelectedVersion() == EntityFrameworkVersion.Ef4ServicePackVersion)
        return null;
      throw new InvalidOperationException(string.Format("Unexpected System.Data.Entity version: '{0}'.", EntityFrameworkVersion.GetRuntimeVersion()));
    }

    private OracleConnection GetConnection()
    {
      return (OracleConnection)command.EntityConnection;
    }

    /// <summary>
    /// Builds the table list query: the privilege filter on owner and table name, the DROPPED
    /// exclusion from version 10 on, then an optional hook that can append more conditions using
    /// the same field expressions. TimesTen compares RTRIM of its owner and name columns.
    /// </summary>
    public string BuildTableListQuery(OraclePrivileges privileges, Action<StringBuilder, string, string> appendCondition)
    {
      StringBuilder stringBuilder = new StringBuilder();
      string format;
      string fieldCatObject;
      string fieldObject;
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        format = Resources.SqlTableList;
        fieldCatObject = "OWNER";
        fieldObject = "TABLE_NAME";
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        format = Resources.TTSqlTableList;
        fieldCatObject = "RTRIM(TBLOWNER)";
        fieldObject = "RTRIM(TBLNAME)";
      }
      // Three privilege levels: select-any is always true, no table privilege limits the owner to
      // the current user, and partial privilege also admits tables passing the privilege table
      // filter.
      if (privileges.CanSelectAnyTable())
      {
        stringBuilder.Append("1");
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append("1");
      }
      else if (!privileges.CanSelectTables())
      {
        stringBuilder.Append(fieldCatObject);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append(RestrictionsSupportedBuilder());
      }
      else
      {
        stringBuilder.Append("(");
        stringBuilder.Append(fieldCatObject);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.AppendFormat("{0} OR\r\n{1})", RestrictionsSupportedBuilder(), privileges.BuildTableFilter(fieldCatObject, fieldObject));
      }
      // Appended after the privilege filter, so it applies at every privilege level.
      if (serverVersion.IsOracle10OrLater)
        stringBuilder.Append("\r\nAND DROPPED != 'YES'");
      if (appendCondition != null)
        appendCondition(stringBuilder, fieldCatObject, fieldObject);
      return string.Format(format, stringBuilder);
    }

    /// <summary>
    /// Builds the view list query, with an optional hook for extra conditions like the table
    /// version.
    /// </summary>
    public string BuildViewListQuery(OraclePrivileges privileges, Action<StringBuilder, string, string> appendCondition)
    {
      StringBuilder stringBuilder = new StringBuilder();
      string fieldCatObject = "OWNER";
      string format;
      string fieldObject;
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        format = Resources.SqlViewList;
        fieldObject = "VIEW_NAME";
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        format = Resources.TTSqlViewList;
        fieldObject = "NAME";
      }
      // TimesTen always gets a one-equals-zero test, so no views are listed there. Oracle uses
      // select-any, own schema, or own schema plus the view filter.
      if (serverVersion.ServerType == OracleServerType.TimesTen)
      {
        stringBuilder.Append("1");
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append("0");
      }
      else if (privileges.CanSelectAnyTable())
      {
        stringBuilder.Append("1");
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append("1");
      }
      else if (!privileges.CanSelectViews())
      {
        stringBuilder.Append(fieldCatObject);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append(RestrictionsSupportedBuilder());
      }
      else
      {
        stringBuilder.Append(fieldCatObject);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.AppendFormat("{0} OR\r\n{1}", RestrictionsSupportedBuilder(), privileges.BuildViewFilter(fieldCatObject, fieldObject));
      }
      if (appendCondition != null)
        appendCondition(stringBuilder, fieldCatObject, fieldObject);
      return string.Format(format, stringBuilder);
    }

    /// <summary>
    /// Fills the table details template. {0} is the restriction filter, {1} the type-mapping CASE
    /// branches plus the spatial branch, {2} the spatial and identity joins, and {3} and {4} the
    /// generated-column expressions. fieldTable holds the owner expression and fieldCatalog the
    /// table name.
    /// </summary>
    public string BuildTableDetailsQuery(OraclePrivileges privileges, Action<StringBuilder, string, string> appendCondition)
    {
      string fieldCatObject = RestrictionsSupportedField("Project6", "Project6");
      string value;
      bool cmd = analyseSupportedRestrictions(command.CommandText, fieldCatObject, out value);
      StringBuilder stringBuilder = new StringBuilder();
      string fieldTable;
      string fieldCatalog;
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        fieldTable = "TAB.OWNER";
        fieldCatalog = "TAB.TABLE_NAME";
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        fieldTable = "RTRIM(TAB.TBLOWNER)";
        fieldCatalog = "RTRIM(TAB.TBLNAME)";
      }
      // This uses the same unrestricted test as the other detail builders; a negated request
      // without restrictions becomes zero-equals-one.
      if (command.Parameters.Count == 0 || (command.Parameters.Count == 1 || command.Parameters.Count == 3) && SearchAllParameters())
      {
        if (cmd)
        {
          stringBuilder.Append("0");
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
          stringBuilder.Append("1");
        }
        else if (privileges.CanSelectAnyTable())
        {
          stringBuilder.Append("1");
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
          stringBuilder.Append("1");
        }
        else if (!privileges.CanSelectTables())
        {
          stringBuilder.Append(fieldTable);
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
          stringBuilder.Append(RestrictionsSupportedBuilder());
        }
        else
        {
          stringBuilder.Append("(");
          stringBuilder.Append(fieldTable);
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
          stringBuilder.AppendFormat("{0} OR\r\n   {1})", RestrictionsSupportedBuilder(), privileges.BuildTableFilter(fieldTable, fieldCatalog));
        }
      }
      else
      {
        List<RestrictionFilter> filters = new List<RestrictionFilter>();
        filters.Add(RestrictionFilter.ForSchemaName(fieldTable));
        filters.Add(RestrictionFilter.ForName(fieldCatalog));
        string sql = GenerateWhere(filters, value);
        stringBuilder.Append("(");
        if (cmd)
        {
          if (privileges.CanSelectAnyTable())
          {
            stringBuilder.Append("1");
            stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
            stringBuilder.Append("1");
          }
          else if (!privileges.CanSelectTables())
          {
            stringBuilder.Append(fieldTable);
            stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
            stringBuilder.Append(RestrictionsSupportedBuilder());
          }
          else
          {
            stringBuilder.Append("(");
            stringBuilder.Append(fieldTable);
            stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
            stringBuilder.AppendFormat("{0} OR\r\n   {1})", RestrictionsSupportedBuilder(), privileges.BuildTableFilter(fieldTable, fieldCatalog));
          }
          stringBuilder.Append("\r\n    AND NOT (");
        }
        stringBuilder.Append(sql);
        if (cmd)
          stringBuilder.Append(")");
        stringBuilder.Append(")");
      }
      // Appended after the whole restriction filter, so dropped tables are excluded in every case.
      if (serverVersion.IsOracle10OrLater)
        stringBuilder.Append("\r\nAND TAB.DROPPED != 'YES'");
      if (appendCondition != null)
        appendCondition(stringBuilder, fieldTable, fieldCatalog);
      string format;
      string type2;
      string type3;
      string spatialJoin;
      string identityJoin;
      string generatedColumn;
      string generatedColumn2;
      // Oracle uses dictionary column names directly; TimesTen uses COLS columns and has no
      // spatial, identity or generated-column support here.
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        format = Resources.SqlTableDetails;
        type2 = GenerateTypeMapping(GetNumberMappingCollection(), "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        // GenerateRealType2 can refer to the GEOM alias, which only the Sdo2008x join below
        // provides; both follow spatialMode.
        type3 = GenerateRealType2("DATA_TYPE");
        switch (spatialMode)
        {
          case SpatialMode.Oracle:
          case SpatialMode.Sdo2008:
            spatialJoin = string.Empty;
            break;
          case SpatialMode.Sdo2008x:
            spatialJoin = " LEFT OUTER JOIN ALL_SDO_GEOM_METADATA GEOM\r\n    ON (TAB.OWNER = GEOM.OWNER\r\n       AND TAB.TABLE_NAME = GEOM.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = GEOM.COLUMN_NAME)";
            break;
          default:
            throw new InvalidOperationException();
        }
        // Identity columns exist only from 12 on. Earlier versions get no join and constant zero
        // expressions.
        if (serverVersion.IsOracle12OrLater)
        {
          identityJoin = " LEFT OUTER JOIN ALL_TAB_IDENTITY_COLS IDCOL\r\n    ON (TAB.OWNER = IDCOL.OWNER\r\n       AND TAB.TABLE_NAME = IDCOL.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = IDCOL.COLUMN_NAME)";
          // Identity columns generated ALWAYS or BY DEFAULT give 1. Other values, and the null
          // from a missing join row, give 0.
          generatedColumn = "DECODE(IDCOL.GENERATION_TYPE, 'ALWAYS', 1, 'BY DEFAULT', 1, 0)";
          generatedColumn2 = generatedColumn;
        }
        else
        {
          generatedColumn = "0";
          generatedColumn2 = "0";
          identityJoin = string.Empty;
        }
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        format = Resources.TTSqlTableDetails;
        type2 = GenerateTypeMapping(GetNumberMappingCollection(), "COLS.COLTYPE", "COLS.SYS9", "COLS.SYS10", false);
        type3 = string.Empty;
        spatialJoin = string.Empty;
        generatedColumn = "0";
        generatedColumn2 = "0";
        identityJoin = string.Empty;
      }
      // Parameters are cleared only after GenerateWhere has read the restriction values.
      command.Parameters.Clear();
      return string.Format(format, stringBuilder, type2 + type3, spatialJoin + identityJoin, generatedColumn, generatedColumn2);
    }

    /// <summary>
    /// For Oracle, builds the view details filter like the table version, but on TAB.OWNER and
    /// TAB.VIEW_NAME, with view privileges and no DROPPED clause.
    /// </summary>
    public string BuildViewDetailsQuery(OraclePrivileges privileges, string fieldCatObject, Action<StringBuilder, string, string> appendCondition)
    {
      if (serverVersion.ServerType == OracleServerType.Oracle)
      {
        string value;
        bool cmd = analyseSupportedRestrictions(command.CommandText, fieldCatObject, out value);
        StringBuilder stringBuilder = new StringBuilder();
        // No parameters, or one or three all-wildcard parameters, mean no restriction; a negated
        // request of that kind becomes zero-equals-one.
        if (command.Parameters.Count == 0 || (command.Parameters.Count == 1 || command.Parameters.Count == 3) && SearchAllParameters())
        {
          if (cmd)
            stringBuilder.Append("0=1");
          else if (privileges.CanSelectAnyTable())
            stringBuilder.Append("1=1");
          else if (!privileges.CanSelectViews())
          {
            stringBuilder.Append("TAB.OWNER = ");
            stringBuilder.Append(RestrictionsSupportedBuilder());
          }
          else
            stringBuilder.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", RestrictionsSupportedBuilder(), privileges.BuildViewFilter("TAB.OWNER", "TAB.VIEW_NAME"));
        }
        else
        {
          List<RestrictionFilter> list = new List<RestrictionFilter>();
          list.Add(RestrictionFilter.ForSchemaName("TAB.OWNER"));
          RestrictionFilter item = RestrictionFilter.ForName("TAB.VIEW_NAME");
          list.Add(item);
          string sql = GenerateWhere(list, value);
          stringBuilder.Append("(");
          if (cmd)
          {
            if (privileges.CanSelectAnyTable())
              stringBuilder.Append("1=1");
            else if (!privileges.CanSelectViews())
            {
              stringBuilder.Append("TAB.OWNER = ");
              stringBuilder.Append(RestrictionsSupportedBuilder());
            }
            else
              stringBuilder.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", RestrictionsSupportedBuilder(), privileges.BuildViewFilter("TAB.OWNER", "TAB.VIEW_NAME"));
            stringBuilder.Append("\r\n    AND NOT (");
          }
          stringBuilder.Append(sql);
          if (cmd)
            stringBuilder.Append(")");
          stringBuilder.Append(")");
        }
        string type2 = GenerateTypeMapping(GetNumberMappingCollection(), "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
        string type = GenerateRealType("DATA_TYPE");
        command.Parameters.Clear();
        return string.Format(Resources.SqlViewDetails, stringBuilder, type2 + type);
      }
      if (serverVersion.ServerType != OracleServerType.TimesTen)
        throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
      // TimesTen returns a fixed query without filters, after dropping the parameters.
      command.Parameters.Clear();
      return Resources.TTSqlViewDetails;
    }

    /// <summary>
    /// Built on first use. It merges the connection's own number mappings over the defaults when
    /// the connection has any, and otherwise uses the defaults alone.
    /// </summary>
    private OracleNumberMappingCollection GetNumberMappingCollection()
    {
      if (numberMappings == null)
      {
        OracleConnection connection = GetConnection();
        if (connection == null)
          throw new InvalidOperationException("Unassigned connection.");
        OracleNumberMappingCollection oracleDefaultNumberMappingsCollection = CreateDefaultNumberMappings();
        if (connection.NumberMappings != null && connection.NumberMappings.Count > 0)
          numberMappings = MergeNumberMappings(connection.NumberMappings, oracleDefaultNumberMappingsCollection);
        else
          numberMappings = oracleDefaultNumberMappingsCollection;
      }
      return numberMappings;
    }

    /// <summary>
    /// Emits CASE WHEN lines that map numeric columns to type names, in a fixed order. First comes
    /// the precision-1 bool mapping, then integral branches for each non-bool mapping, then scaled
    /// branches for the same mappings, then a float fallback when a float mapping reaches precision
    /// 38, and last 'decimal' for any other number. SQL takes the first matching WHEN, so this
    /// order sets precedence.
    /// </summary>
    private string GenerateTypeMapping(OracleNumberMappingCollection numberMappings, string typeField, string precisionField, string scaleField, bool designType2)
    {
      string text;
      string text2;
      string text3;
      // Oracle, and TimesTen when designType2 is set, compare the type name 'NUMBER' and test
      // precision and scale for null. TimesTen otherwise compares numeric codes. Any other
      // combination throws.
      if (serverVersion.ServerType == OracleServerType.Oracle || serverVersion.ServerType == OracleServerType.TimesTen && designType2)
      {
        text = "'NUMBER'";
        text2 = " IS NULL";
        text3 = " IS NULL";
      }
      else
      {
        if (serverVersion.ServerType != OracleServerType.TimesTen || designType2)
          throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
        text = "25";
        text2 = ComponentRegistry.ContextSettings.GetEqual() + "39";
        text3 = ComponentRegistry.ContextSettings.GetEqual() + "128";
      }
      StringBuilder stringBuilder = new StringBuilder(1024);
      // Only a bool mapping covering exactly precision 1 is emitted; both loops below skip every
      // bool mapping.
      OracleNumberMapping num1Bool = numberMappings.Where(om => om.ValueType == typeof(bool) && om.FromPrecision == 1 && om.ToPrecision == 1).FirstOrDefault();
      OracleNumberMapping floatNumber = numberMappings.Where(om => om.NumberType == OracleNumberType.Float && om.ToPrecision == 38).FirstOrDefault();
      // It is emitted first, so it takes precedence over any other mapping that also covers
      // precision 1.
      if (num1Bool != null)
        stringBuilder.AppendLine(this.GenerateNumberWhen(num1Bool, typeField, precisionField, scaleField, text));
      foreach (OracleNumberMapping omg in numberMappings)
      {
        if (omg.ValueType != typeof(bool))
          stringBuilder.AppendLine(this.GenerateNumberWhen(omg, typeField, precisionField, scaleField, text));
      }
      foreach (OracleNumberMapping omg in numberMappings)
      {
        if (omg.ValueType != typeof(bool))
          stringBuilder.AppendLine(this.GenerateNumberThen(omg, typeField, precisionField, scaleField, text));
      }
      // With the defaults alone, FLOAT mappings stop at precision 15, so this branch appears only
      // when merged mappings extend FLOAT to 38.
      if (floatNumber != null)
      {
        stringBuilder.Append("  WHEN ");
        stringBuilder.Append(typeField);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append(text);
        stringBuilder.Append(" AND ");
        stringBuilder.Append(precisionField);
        stringBuilder.Append(text2);
        stringBuilder.Append(" AND ");
        stringBuilder.Append(scaleField);
        stringBuilder.Append(text3);
        stringBuilder.Append(" THEN '");
        stringBuilder.Append(GenerateType(floatNumber.ValueType));
        stringBuilder.AppendLine("'");
      }
      // This catch-all for the numeric type comes after every range branch, so it applies only
      // when none of them matched.
      stringBuilder.Append("  WHEN ");
      stringBuilder.Append(typeField);
      stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
      stringBuilder.Append(text);
      stringBuilder.AppendLine(" THEN 'decimal'");
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Defaults: a NUMBER entry for precision 1 mapped to bool, NUMBER 2 to 9 mapped to int, 10 to
    /// 18 mapped to long, and FLOAT 1 to 15 mapped to double.
    /// </summary>
    private OracleNumberMappingCollection CreateDefaultNumberMappings()
    {
      return new OracleNumberMappingCollection
      {
        {
          OracleNumberType.Number,
          1,
          typeof(bool)
        },
        {
          OracleNumberType.Number,
          2,
          9,
          typeof(int)
        },
        {
          OracleNumberType.Number,
          10,
          18,
          typeof(long)
        },
        {
          OracleNumberType.Float,
          1,
          15,
          typeof(double)
        }
      };
    }

    /// <summary>
    /// Accepts only NUMBER or FLOAT mappings whose value type is one that GenerateType can name, so
    /// merged user mappings cannot make it throw.
    /// </summary>
    private static bool IsPrimitiveMapping(OracleNumberMapping mapping)
    {
      if (mapping.NumberType == OracleNumberType.Number || mapping.NumberType == OracleNumberType.Float)
      {
        if (mapping.ValueType != null)
          return mapping.ValueType == typeof(bool) || mapping.ValueType == typeof(sbyte) || mapping.ValueType == typeof(byte) || mapping.ValueType == typeof(short) || mapping.ValueType == typeof(int) || mapping.ValueType == typeof(long) || mapping.ValueType == typeof(float) || mapping.ValueType == typeof(double) || mapping.ValueType == typeof(decimal);
      }
      return false;
    }

    /// <summary>
    /// Merges user mappings over the defaults by precision slot, then compresses the slots back
    /// into ranges. For example, a user NUMBER 1 to 4 short mapping over the defaults gives 1 to 4
    /// short, 5 to 9 int and 10 to 18 long. The default bool entry loses precision 1, so no bool
    /// branch is emitted afterwards.
    /// </summary>
    private OracleNumberMappingCollection MergeNumberMappings(OracleNumberMappingCollection numberMappingsUser, OracleNumberMappingCollection numberMappingsDefault)
    {
      OracleNumberMappingCollection oracleNumberMappingCollection = new OracleNumberMappingCollection();
      bool flag = numberMappingsUser != null && numberMappingsUser.Count > 0;
      if (flag)
      {
        // Only primitive user mappings are kept. If none are, the defaults are returned as they
        // are, without slot compression.
        List<OracleNumberMapping> list = numberMappingsUser.Where(IsPrimitiveMapping).ToList();
        if (list.Count == 0)
          flag = false;
        else
          oracleNumberMappingCollection.AddRange(list);
      }
      oracleNumberMappingCollection.AddRange(numberMappingsDefault);
      if (!flag)
        return oracleNumberMappingCollection;
      // There are slots 0 to 38 for each kind. Earlier mappings claim slots first, and user
      // mappings were added first, so they win any overlap. ToPrecision is capped at 38.
      List<Type> decimalTypes = new List<Type>(new Type[39]);
      List<Type> floatTypes = new List<Type>(new Type[39]);
      foreach (OracleNumberMapping oom in oracleNumberMappingCollection)
      {
        List<Type> mapList = oom.NumberType == OracleNumberType.Number ? decimalTypes : floatTypes;
        int toPrecision = Math.Min(oom.ToPrecision, 38);
        int fromPrecision = oom.FromPrecision;
        while (fromPrecision <= toPrecision)
        {
          if (mapList[fromPrecision] == null)
            mapList[fromPrecision] = oom.ValueType;
          fromPrecision++;
        }
      }
      // The collection is rebuilt from the slots: NUMBER ranges first, then FLOAT ranges.
      oracleNumberMappingCollection.Clear();
      oracleNumberMappingCollection.AddRange(GetNumberMappinds(OracleNumberType.Number, decimalTypes));
      oracleNumberMappingCollection.AddRange(GetNumberMappinds(OracleNumberType.Float, floatTypes));
      return oracleNumberMappingCollection;
    }

    /// <summary>
    /// Compresses the slots into runs of the same non-null type. A run closes when the type
    /// changes, and a run still open at the last slot closes there. For slots 1 to 4 short, 5 to 9
    /// int, 10 to 18 long and the rest null, the result is three mappings: 1 to 4, 5 to 9 and 10 to
    /// 18.
    /// </summary>
    private List<OracleNumberMapping> GetNumberMappinds(OracleNumberType numberType, List<Type> typesArray)
    {
      List<OracleNumberMapping> list = new List<OracleNumberMapping>(16);
      Type type1 = null;
      int num1 = -1;
      for (int precision = 0; precision < typesArray.Count; precision++)
      {
        Type type2 = typesArray[precision];
        if (type1 != null && type1 != type2)
        {
          OracleNumberMapping number = new OracleNumberMapping();
          number.NumberType = numberType;
          number.FromPrecision = num1;
          number.ToPrecision = precision - 1;
          number.ValueType = type1;
          list.Add(number);
        }
        else if (precision == typesArray.Count - 1 && type2 != null)
        {
          bool flag = type1 == null;
          OracleNumberMapping number = new OracleNumberMapping();
          number.NumberType = numberType;
          number.FromPrecision = flag ? precision : num1;
          number.ToPrecision = precision;
          number.ValueType = flag ? type2 : type1;
          list.Add(number);
        }
        // A new run starts whenever the type changes. A null slot keeps moving the start forward,
        // so the next non-null slot begins a fresh run.
        if (type1 != type2 || type2 == null)
        {
          num1 = precision;
          type1 = type2;
        }
      }
      return list;
    }

    /// <summary>
    /// Both wrappers produce one branch; they differ only in the isWhen flag passed to
    /// GenerateNumberBranch.
    /// </summary>
    private string GenerateNumberWhen(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string strType)
    {
      return this.GenerateNumberBranch(numberMapping, typeField, precisionField, scaleField, strType, true);
    }

    private string GenerateNumberThen(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string strType)
    {
      return this.GenerateNumberBranch(numberMapping, typeField, precisionField, scaleField, strType, false);
    }

    /// <summary>
    /// Builds one WHEN line. For NUMBER, isWhen chooses the integral form, which tests for scale
    /// zero, or the scaled form; for FLOAT it chooses between two precision tests. Each line ends
    /// with the precision range and the mapped type name.
    /// </summary>
    private string GenerateNumberBranch(OracleNumberMapping numberMapping, string typeField, string precisionField, string scaleField, string strType, bool isWhen)
    {
      StringBuilder stringBuilder = new StringBuilder(256);
      stringBuilder.Append("  WHEN ");
      stringBuilder.Append(typeField);
      stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
      stringBuilder.Append(strType);
      stringBuilder.Append(" AND ");
      if (numberMapping.NumberType == OracleNumberType.Number)
      {
        if (isWhen)
        {
          stringBuilder.Append(scaleField);
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
          stringBuilder.Append("0 AND ");
          stringBuilder.Append(precisionField);
        }
        else
        {
          stringBuilder.Append("ABS(");
          stringBuilder.Append(scaleField);
          stringBuilder.Append(")");
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetGreater());
          stringBuilder.Append(scaleField);
          stringBuilder.Append(" AND ");
          stringBuilder.Append(precisionField);
          stringBuilder.Append(ComponentRegistry.ContextSettings.GetGreaterOrEqual());
          stringBuilder.Append("ABS(");
          stringBuilder.Append(scaleField);
          stringBuilder.Append(')');
        }
      }
      else if (numberMapping.NumberType == OracleNumberType.Float)
      {
        stringBuilder.Append("ABS(");
        stringBuilder.Append(scaleField);
        stringBuilder.Append(")");
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append(scaleField);
        stringBuilder.Append(" AND ");
        stringBuilder.Append(precisionField);
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetLess());
        stringBuilder.Append(scaleField);
        if (isWhen)
        {
          stringBuilder.Append(" BETWEEN 0 AND 333 AND ");
          stringBuilder.Append(precisionField);
        }
        else
        {
          stringBuilder.Append(" NOT BETWEEN 0 AND 333 AND ");
          stringBuilder.Append(scaleField);
        }
      }
      else
        throw new InvalidOperationException();
      // A single precision becomes an equality and a range becomes BETWEEN. For example, an int
      // mapping from 2 to 9 ends with BETWEEN 2 AND 9 THEN 'int'.
      if (numberMapping.ToPrecision == numberMapping.FromPrecision)
      {
        stringBuilder.Append(ComponentRegistry.ContextSettings.GetEqual());
        stringBuilder.Append(numberMapping.ToPrecision.ToString());
      }
      else
      {
        stringBuilder.Append(" BETWEEN ");
        stringBuilder.Append(numberMapping.FromPrecision.ToString());
        stringBuilder.Append(" AND ");
        stringBuilder.Append(numberMapping.ToPrecision.ToString());
      }
      stringBuilder.Append(" THEN '");
      stringBuilder.Append(GenerateType(numberMapping.ValueType));
      stringBuilder.Append('\'');
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Gives the type name written into the SQL for each mapped CLR type; long becomes int64 and
    /// float becomes single. Any other type throws.
    /// </summary>
    private string GenerateType(Type type)
    {
      if (type == typeof(int))
        return "int";
      if (type == typeof(long))
        return "int64";
      if (type == typeof(short))
        return "int16";
      if (type == typeof(byte))
        return "byte";
      if (type == typeof(sbyte))
        return "sbyte";
      if (type == typeof(double))
        return "double";
      if (type == typeof(float))
        return "single";
      if (type == typeof(decimal))
        return "decimal";
      if (type == typeof(bool))
        return "bool";
      throw new InvalidOperationException();
    }

    /// <summary>
    /// The plain form is used for views and procedures, where no geometry metadata join exists.
    /// </summary>
    private string GenerateRealType(string typeField)
    {
      return this.GenerateRealType(typeField, false);
    }

    private string GenerateRealType2(string typeField)
    {
      return this.GenerateRealType(typeField, true);
    }

    /// <summary>
    /// Adds a WHEN line for SDO_GEOMETRY columns. In Sdo2008x mode with designType2, a column that
    /// has a geometry metadata row with an SRID maps to sdo_geography, and every other column to
    /// sdo_geometry. That branch reads the GEOM alias from the table details join.
    /// </summary>
    private string GenerateRealType(string typeField, bool designType2)
    {
      StringBuilder stringBuilder = new StringBuilder(220);
      stringBuilder.Append("WHEN ");
      stringBuilder.Append(typeField);
      switch (spatialMode)
      {
        case SpatialMode.Oracle:
          stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          break;
        case SpatialMode.Sdo2008:
          stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geography'");
          break;
        case SpatialMode.Sdo2008x:
          if (designType2)
          {
            stringBuilder.Append(" = 'SDO_GEOMETRY' THEN NVL2(GEOM.TABLE_NAME, NVL2(GEOM.SRID, 'sdo_geography', 'sdo_geometry'), 'sdo_geometry')");
            break;
          }
          stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
          break;
        default:
          throw new InvalidOperationException();
      }
      stringBuilder.AppendLine();
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Gives the SQL expression for the current user in own-schema filters: the SYS_CONTEXT session
    /// user from 12 on, USER before that.
    /// </summary>
    private string RestrictionsSupportedBuilder()
    {
      if (serverVersion.IsOracle12OrLater)
        return "SYS_CONTEXT ('USERENV', 'SESSION_USER')";
      return "USER";
    }
  }
}
