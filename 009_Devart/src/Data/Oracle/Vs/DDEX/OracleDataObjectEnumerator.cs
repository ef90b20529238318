/*
 * Answers Visual Studio data designer requests for Oracle schema metadata. EnumerateObjects reads
 * a collection name from parameters[0], locks and opens the shared provider connection, and either
 * builds the table itself or passes the request to GetSchema, wrapping the result in an
 * AdoDotNetDataTableReader. Procedures, functions and package members come from SYS.ALL_ARGUMENTS
 * and ALL_OBJECTS through GetStoredProcedureSql, indexes and primary keys from ALL_INDEXES and
 * ALL_CONSTRAINTS through GetStoredIndexSql, and arguments through GetProcedureParameters.
 * GetProcedureColumns learns a procedure's result-set columns by actually executing it after
 * asking the user. Names travel in restriction arrays where a routine may be written PKG.PROC and
 * an overload as a :n suffix, which HasMultipleIdentifies and GetOverload take apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell;
using EnvDTE;

using DbCommand = System.Data.Common.DbCommand;
using Devart.Common;
using Devart.Common.Vs.DDEX;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// Overrides DataObjectEnumerator so that DDEX metadata requests for this provider are answered
  /// by EnumerateObjects and the static helpers below.
  /// </summary>
  internal class OracleDataObjectEnumerator : DataObjectEnumerator
  {
    /// <summary>
    /// Caption for the error box that GetProcedureColumns shows when prompting is allowed.
    /// </summary>
    private const string MessageTitle = "dotConnect for Oracle";

  #region Overriden methods
    /// <summary>
    /// Only typeName is checked for null. The collection returned is chosen by parameters[0],
    /// compared in lower case, while the original casing is still passed to GetSchema and
    /// GetProcedures, whose own checks of tableName are case-sensitive.
    /// </summary>
    public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictionsObj, string sort, object[] parameters)
    {
      if (typeName == null)
        throw new ArgumentNullException("typeName");
      if (parameters == null || parameters.Length == 0 || parameters[0] == null)
        throw new ArgumentNullException("parameters");
      // An empty collection name is rejected separately from a missing one, with ArgumentException
      // instead of ArgumentNullException.
      string tableName = parameters[0].ToString();
      if (tableName == string.Empty)
        throw new ArgumentException("parameters");

      string type = tableName.ToLower(CultureInfo.InvariantCulture);

      // The call stack is captured once and searched twice: here for the data source wizard, and
      // later in procedurecolumns to detect an Entity Data Model designer caller.
      string stackTrace = Environment.StackTrace;
      EnvDTE._DTE dte = (EnvDTE._DTE)Package.GetGlobalService(typeof(EnvDTE._DTE));
      // When the request comes from the data source wizard's Finish step and the DTE service is
      // available, the assembly that holds DbCommandBase is added as a reference to the first
      // active project.
      if (stackTrace.IndexOf("Microsoft.VSDesigner.Data.DataSourceWizard.DataSourceWizard.Finish()") != -1 && dte != null)
      {
        object[] projects = dte.ActiveSolutionProjects as Object[];
        if (projects.Length > 0)
        {
          VsIdeProject project = new VsIdeProject((Project)projects[0]);
          project.AddReference(typeof(DbCommandBase).Assembly.FullName);
        }
      }

      // The provider connection stays locked for the whole call; the finally block unlocks it on
      // every exit, including the early returns for root and ViewColumns.
      OracleConnection conn = Connection.GetLockedProviderObject() as OracleConnection;
      try
      {
        DataTable dbSchema = null;
        // Opens the connection through the DDEX connection support when it is not already open, so
        // the queries and GetSchema calls below run against a live session.
        if (conn.State != ConnectionState.Open)
          Connection.ConnectionSupport.Open(true);

        // Each restriction is cast with as string, so a non-string entry becomes null, and a null
        // array stays null, which GetElement and GetLength treat as having no entries.
        string[] restrictions = null;
        if (restrictionsObj != null)
        {
          restrictions = new string[restrictionsObj.Length];
          for (int i = 0; i < restrictionsObj.Length; i++)
            restrictions[i] = restrictionsObj[i] as string;
        }


        switch (type)
        {
          // Builds the single-row root node by hand from the connection's server, SID and current
          // user.
          case "root":
            {
              dbSchema = new DataTable("");
              dbSchema.Columns.Add("Server", typeof(string));
              dbSchema.Columns.Add("Sid", typeof(string));
              dbSchema.Columns.Add("User", typeof(string));
              dbSchema.Columns.Add("Schema", typeof(string));

              ArrayList row = new ArrayList();
              row.Add(conn.Server == null ? DBNull.Value : (object)conn.Server);
              row.Add(conn.Sid == null ? DBNull.Value : (object)conn.Sid);

              object user;
              // An empty user id or "/" leaves the user name unknown, so the server is asked:
              // HeatWave servers get USER, others the current schema from SYS_CONTEXT.
              if (String.IsNullOrEmpty(conn.UserId) || conn.UserId == "/")
              {
                String str = conn.ServerType == OracleServerType.HeatWave ? "USER" : "SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')";
                using (OracleCommand cmd = (OracleCommand)conn.CreateCommand())
                {
                  cmd.CommandText = "SELECT " + str + " FROM DUAL";
                  user = ((DbCommand)cmd).ExecuteScalar().ToString();
                }
              }
              else
                user = conn.UserId.ToUpper(CultureInfo.InvariantCulture);
              // A named user is upper-cased with the invariant culture; the same value fills both
              // User and Schema, so the root shows the user's own schema.
              row.Add(user);
              row.Add(user);
              
              dbSchema.Rows.Add(row.ToArray());

              return new AdoDotNetDataTableReader(dbSchema);
            }
          case "procedures":
            dbSchema = GetProcedures(conn, tableName, ProcType.Procedure, restrictions);
            break;
          case "functions":
            dbSchema = GetProcedures(conn, tableName, ProcType.Function, restrictions);
            break;
          // With only schema and package given, "%" is added as a third restriction so
          // GetProcedures takes its three-element path and matches every routine in that package
          // by LIKE.
          case "packageprocedures":
            if (GetLength(restrictions) == 2)
              restrictions = new string[3] { restrictions[0], restrictions[1], "%" };
            dbSchema = GetProcedures(conn, tableName, ProcType.Function | ProcType.Procedure, restrictions);
            break;
          // A missing second restriction becomes "%.%"; GetProcedures then splits it into package
          // "%" (any non-null package) and name "%", listing members of every package in the
          // schema.
          case "packageobjects":
            if (GetElement(restrictions, 1) == null)
            {
              if (GetLength(restrictions) < 2)
                restrictions = new string[2] { GetElement(restrictions, 0), null };
              restrictions[1] = "%.%";
            }
            else if (OracleDataObjectEnumerator.HasMultipleIdentifies(GetElement(restrictions, 1)))
            {
              // A dotted name whose split yields a single part gets ".%" appended, so it is read
              // as a package with every member matching.
              if (OracleNameUtils.SplitByDot(GetElement(restrictions, 1)).Length == 1)
                restrictions[1] = GetElement(restrictions, 1) + ".%";
            }

            dbSchema = GetProcedures(conn, tableName, ProcType.Function | ProcType.Procedure, restrictions);
            break;
          // HeatWave servers use the provider's GetSchema result and drop rows flagged both unique
          // and primary key, leaving the indexes not used by primary keys.
          case "indexes":
            if (conn.ServerType == OracleServerType.HeatWave)
            {
              dbSchema = (conn as DbConnection).GetSchema(tableName, restrictions);
              List<DataRow> rowsToDelete = new List<DataRow>();
              foreach (DataRow row in dbSchema.Rows)
              {
                if ((string)row["IsUnique"] == "Yes" && (string)row["IsPrimaryKey"] == "Yes")
                  rowsToDelete.Add(row);
              }
              foreach (DataRow row in rowsToDelete)
              {
                dbSchema.Rows.Remove(row);
              }
              break;
            }

            // NonUnique | Unique is 3, which selects summed IndexType 1 or 2 in GetStoredIndexSql
            // and so leaves out indexes merged with a primary key constraint.
            dbSchema = GetIndexes(conn, tableName, IndexType.NonUnique | IndexType.Unique, GetElement(restrictions, 0), GetElement(restrictions, 1), GetElement(restrictions, 2));
            break;
          case "primarykeys":
            // HeatWave rows are reshaped to the column names produced by GetStoredIndexSql:
            // TableName becomes Table and TableSchema is copied from Schema.
            if (conn.ServerType == OracleServerType.HeatWave)
            {
              dbSchema = (conn as DbConnection).GetSchema(tableName, restrictions);
              dbSchema.Columns["TableName"].ColumnName = "Table";
              dbSchema.Columns.Add("TableSchema", typeof(string));
              foreach (DataRow row in dbSchema.Rows)
              {
                row["TableSchema"] = row["Schema"];
              }
              break;
            }

            // PrimaryKey is 4, so the query keeps rows whose summed IndexType is above 3, that is,
            // every row that includes a primary key constraint.
            dbSchema = GetIndexes(conn, tableName, IndexType.PrimaryKey, GetElement(restrictions, 0), GetElement(restrictions, 1), GetElement(restrictions, 2));
            break;

          case "procedurecolumns":
            // Requests from the Entity Data Model designer run without confirmation prompts and
            // get EDM-style type names; all other callers are prompted and get Oracle type names.
            bool entityRequest = stackTrace.Contains("Microsoft.Data.Entity.Design");
            bool prompt = !entityRequest;
            dbSchema = GetProcedureColumns(conn, restrictions, prompt, entityRequest);
            break;

          case "arguments":
            dbSchema = GetProcedureParameters(conn, restrictions);
            break;

          case "foreignkeycolumns":
            // Foreign key columns are answered from the provider's fullforeignkeycolumns
            // collection instead of the requested name.
            dbSchema = (conn as DbConnection).GetSchema("fullforeignkeycolumns", restrictions);
            break;

          default:
            // ViewColumns with a null restriction array or a null last restriction returns null
            // instead of a reader; the finally block still unlocks the connection.
            if (tableName == "ViewColumns")
            {
              if (GetElement(restrictions, GetLength(restrictions) - 1) == null)
                return null;
            }
            // Any other collection name is passed unchanged to the provider's GetSchema.
            dbSchema = (conn as DbConnection).GetSchema(tableName, restrictions);
            break;
        }

        return new AdoDotNetDataTableReader(dbSchema);
      }
      finally
      {
        Connection.UnlockProviderObject();
      }
    }

    /// <summary>
    /// Reads the top-level arguments of one routine from SYS.ALL_ARGUMENTS. Restrictions are
    /// schema, object name (optionally PKG.PROC with a :n overload suffix) and argument name;
    /// missing ones fall back to column names or '%' so their conditions match any row.
    /// </summary>
    private DataTable GetProcedureParameters(OracleConnection conn, string[] restrictions)
    {
      string schemaName = GetElement(restrictions, 0);
      // NormalizeSchemaName returns a quoted SQL literal; without a schema the bare word OWNER is
      // used, making the condition OWNER = OWNER, which compares the column with itself.
      schemaName = NormalizeSchemaName(conn, schemaName);
      if (schemaName == null)
        schemaName = "OWNER";

      string objectName = GetElement(restrictions, 1);

      // Pharse object name. It may be Package.Procedure
      string oldName = objectName;
      string packageName = null;
      // A dotted name whose first part needs no quoting, such as PKG.GET_DATA:2, is split into
      // package PKG and object GET_DATA:2; the overload suffix is removed afterwards.
      if (objectName != null && OracleDataObjectEnumerator.HasMultipleIdentifies(objectName))
      {
        string[] names = OracleNameUtils.SplitByDot(objectName);
        if (names.Length > 1)
        {
          packageName = names[0];
          objectName = names[1];
        }
      }

      // The package is unquoted and escaped into a SQL string literal, so PKG becomes 'PKG'.
      if (packageName != null)
        packageName = "'" + EscapeLiteral(OracleUtils.UnQuote(packageName)) + "'";

      // The :n suffix is removed from objectName here, so GET_DATA:2 gives overload 2 and name
      // GET_DATA; without a suffix the result is 0 and the query asks for OVERLOAD IS NULL.
      int procOverload = objectName != null ? GetOverload(ref objectName) : 0;

      // The argument name is read only when a third restriction exists; null becomes '%', matching
      // every argument.
      string argName = GetLength(restrictions) > 2 ? restrictions[2] : null;

      // Without an object name the column name OBJECT_NAME is substituted, so the condition
      // compares the column with itself.
      if (objectName == null)
        objectName = "OBJECT_NAME";
      else
        objectName = "'" + EscapeLiteral(OracleUtils.UnQuote(objectName)) + "'";

      if (argName == null)
        argName = "'%'";
      else
        argName = "'" + EscapeLiteral(OracleUtils.UnQuote(argName)) + "'";

      string dataType;
      // From major server version 9 on, a DATA_TYPE of 'UNDEFINED' is replaced by TYPE_NAME,
      // giving arguments of object types a usable type name.
      if (conn.ShortServerVersion.Major >= 9)
        dataType = "DECODE(DATA_TYPE, 'UNDEFINED', TYPE_NAME, DATA_TYPE)";
      else 
        dataType = "DATA_TYPE";

      // Placeholders: {0} schema, {1} package, {2} object, {3} argument pattern, {4} overload
      // condition, {5} data type expression. DATA_LEVEL = 0 keeps only top-level arguments, not
      // the attributes of composite types.
      const string SQLcommand = "SELECT OWNER AS \"Schema\", " +
                                        "PACKAGE_NAME AS \"Package\", " +
                                        "OBJECT_NAME AS \"Procedure\", " +
                                        "OVERLOAD AS \"Overload\", " +
                                        "ARGUMENT_NAME AS \"Name\", " +
                                        "POSITION AS \"Position\", " +
                                        "SEQUENCE AS \"Sequence\", " +
                                        "{5} AS \"DataType\", " +
                                        "IN_OUT AS \"Direction\", " +
                                        "DATA_LENGTH AS \"Length\", " +
                                        "DATA_PRECISION AS \"Precision\", " +
                                        "DATA_SCALE AS \"Scale\", " +
                                        "DEFAULT_VALUE AS \"DefaultValue\", " +
                                        "DEFAULT_LENGTH AS \"DefaultLength\" " +
                                   "FROM SYS.ALL_ARGUMENTS "+
                                   "WHERE " +
                                   "OWNER = {0} " +
                                   "AND OBJECT_NAME = {2} " +
                                   "AND ARGUMENT_NAME LIKE {3} " +
                                   "AND DATA_LEVEL = 0 " +
                                   "AND {4} ";
      // The package condition is appended after the fixed text: "%" requires some package, null
      // requires a standalone routine, and anything else is compared through placeholder {1}.
      string sql = SQLcommand;

      // Escape package name
      if (packageName == "%")
        sql += "AND PACKAGE_NAME IS NOT NULL ";
      else if (packageName == null)
        sql += "AND PACKAGE_NAME IS NULL ";
      else
        sql += "AND PACKAGE_NAME = {1} ";

      // OVERLOAD = n is used only for a positive overload; otherwise OVERLOAD IS NULL matches
      // standalone routines and package members that are not overloaded.
      OracleDataAdapter adapter = new OracleDataAdapter(String.Format(sql, schemaName, packageName, objectName, argName, (procOverload > 0) ? ("OVERLOAD = " + procOverload.ToString()) : "OVERLOAD IS NULL", dataType), conn);
      DataTable result = new DataTable("Arguments");
      adapter.Fill(result);

      // Map names back so the procedure name will be consistent
      for (int i = 0; i < result.Rows.Count; i++)
        result.Rows[i]["Procedure"] = oldName;

      return result;
    }

    /// <summary>
    /// Scans procedureName from the end for digits preceded by ':'. On success it cuts the suffix
    /// off procedureName and returns the number; otherwise the name is untouched and 0 is returned.
    /// For PROC:12 the digits 2 and 1 are weighted 1 and 10, giving 12, and the name becomes PROC.
    /// PROC, P12 and PROC: all return 0.
    /// </summary>
    internal static int GetOverload(ref string procedureName)
    {
      int procOverload = 0;
      int n = 1;
      bool exit_flag = false;
      for (int i = procedureName.Length - 1; i >= 0; i--)
      {
        // A non-digit ends the scan: before any positive value it means there is no suffix; after
        // one it must be ':' or the whole suffix is rejected.
        if (procedureName[i] < '0' || procedureName[i] > '9')
        {
          if (procOverload <= 0)
            break;

          if (procedureName[i] == ':')
          {
            procedureName = procedureName.Substring(0, i);
            exit_flag = true;
            break;
          }
          else
          {
            procOverload = 0;
            break;
          }
        }
        // n is the place value, so each digit further left counts ten times more than the one
        // after it.
        procOverload += Utils.ParseIntWith0(procedureName[i].ToString()) * n;
        n *= 10;
      }

      // A name made only of digits ends the loop without meeting ':' and so also yields 0.
      if (exit_flag)
        return procOverload;
      else
        return 0;
    }

    /// <summary>
    /// Finds the columns of a procedure's result set by running it and reading the reader's schema
    /// table. Restrictions hold 1 to 4 names: procedure; schema and PROC or PKG.PROC; schema,
    /// package and procedure; or those plus a zero-based result-set index. Any failure is reported
    /// only when prompt is set and yields the table with its columns but no rows.
    /// </summary>
    internal static DataTable GetProcedureColumns(OracleConnection connection,
      string[] restrictions, bool prompt, bool useEdmTypeMapping)
    {
      // UID, PKG, PROC, COL_NAME
      DataTable result = new DataTable("ProcedureColumns");
      result.Columns.Add("User", typeof(string));
      result.Columns.Add("Package", typeof(string));
      result.Columns.Add("StoredProcedure", typeof(string));
      result.Columns.Add("Name", typeof(string));
      result.Columns.Add("Position", typeof(int));
      result.Columns.Add("Length", typeof(int));
      result.Columns.Add("Precision", typeof(int));
      result.Columns.Add("Scale", typeof(int));
      result.Columns.Add("DataType", typeof(string));
      result.Columns.Add("Nullable", typeof(bool));
      result.Columns.Add("DefaultValue", typeof(bool));
      try
      {
        string schemaName = null;
        string packageName = null;
        string procName = null;
        string shortProcName = null;

        int index = 0;

        int tmpOverload = 0;
        // Null entries are turned into empty strings in the caller's own array before the count is
        // examined.
        for (int i = 0; i < GetLength(restrictions); i++)
          if (restrictions[i] == null)
            restrictions[i] = "";

        switch (GetLength(restrictions))
        {
          case 0: // Not enough restrictions
            throw new NotSupportedException("Not enough restrictions for requested metadata collection.");
          // With one restriction the schema is the connection's user id as given, and an overload
          // suffix is taken off the procedure name.
          case 1: // Procedure name or Function name
            schemaName = connection.UserId;
            shortProcName = procName = restrictions[0];
            tmpOverload = OracleDataObjectEnumerator.GetOverload(ref procName);
            procName = OracleDataObjectEnumerator.QuoteIfNeed(procName);
            restrictions = new string[] { schemaName, procName };
            break;
          case 2: // It may be Procedue name or Function name within standalone
            // Package.Proecedure. Check that long name before.
            schemaName = OracleDataObjectEnumerator.QuoteIfNeed(restrictions[0]);
            // With two restrictions no overload suffix is parsed; a dotted name splits into
            // package and procedure, otherwise the package is empty.
            shortProcName = restrictions[1];
            if (shortProcName == null)
              shortProcName = "";
            string[] procInfo = OracleNameUtils.SplitByDot(shortProcName);
            if (OracleDataObjectEnumerator.HasMultipleIdentifies(shortProcName))
            {
              if (procInfo.Length > 1)
              {
                packageName = procInfo[0];
                procName = procInfo[1];
              }
              else
              {
                procName = shortProcName;
                packageName = "";
              }
            }
            else
            {
              procName = shortProcName;
              packageName = "";
            }

            packageName = OracleDataObjectEnumerator.QuoteIfNeed(packageName);
            procName = OracleDataObjectEnumerator.QuoteIfNeed(procName);
            break;
          case 3: // Procedure name or Function name				
            schemaName = OracleDataObjectEnumerator.QuoteIfNeed(restrictions[0]);
            packageName = restrictions[1];
            shortProcName = procName = restrictions[2];
            tmpOverload = OracleDataObjectEnumerator.GetOverload(ref procName);
            packageName = OracleDataObjectEnumerator.QuoteIfNeed(packageName);
            procName = OracleDataObjectEnumerator.QuoteIfNeed(procName);
            break;
          // The fourth restriction chooses which result set to describe; it is parsed with
          // Utils.ParseIntWith0.
          case 4: // Return overrided one
            schemaName = OracleDataObjectEnumerator.QuoteIfNeed(restrictions[0]);
            packageName = OracleDataObjectEnumerator.QuoteIfNeed(restrictions[1]);
            shortProcName = procName = restrictions[2];
            tmpOverload = OracleDataObjectEnumerator.GetOverload(ref procName);
            procName = OracleDataObjectEnumerator.QuoteIfNeed(procName);
            index = Utils.ParseIntWith0(restrictions[3]);
            break;
        }

        // Builds the call name by joining the parts with dots, adding a dot only where both sides
        // are non-empty; SCOTT, PKG, GET_DATA and overload 2 give SCOTT.PKG.GET_DATA:2.
        string queryText = schemaName;
        if (queryText != null && queryText != "" && packageName != null && packageName != "")
          queryText += ".";
        queryText += packageName;
        if (queryText != null && queryText != "" && procName != null && procName != "")
          queryText += ".";
        queryText += procName;
        if (tmpOverload > 0)
          queryText = queryText + ":" + tmpOverload.ToString();

        OracleCommand sqlcmd = new OracleCommand(queryText, connection);
        sqlcmd.CommandType = CommandType.StoredProcedure;
        // DeriveParameters fills the command's parameters from the server, and their count decides
        // whether the user is asked for input values or only for consent.
        OracleCommandBuilder.DeriveParameters(sqlcmd);
        // A procedure without parameters is run after a Yes/No warning when prompt is set;
        // answering No returns the empty table.
        if (sqlcmd.Parameters.Count == 0)
        {
          if (prompt)
            if (MessageBox.Show("In order to obtain metadata of procedure result set it is necessary to execute the procedure, which may cause database damage.\r\n" +
              "  Procedure name: " + schemaName + "." + procName + "\r\n  Do you wish to continue?", "dotConnect for Oracle", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
              return result;
        }
        else
        {
          // When there are parameters the parameter dialog is shown whatever prompt is, and Cancel
          // returns the empty table.
          OracleParametersFrame frame = new OracleParametersFrame();
          frame.Command = sqlcmd;
          ParametersForm oraFrm = new ParametersForm(frame);
          oraFrm.Text = "dotConnect for Oracle";
          if (oraFrm.ShowDialog() == DialogResult.Cancel)
            return result;
        }

        DataTable schemaTable = null;
        // The procedure is executed for real; NextResult is called index times to reach the
        // requested result set before its schema table is read.
        using (OracleDataReader reader = sqlcmd.ExecuteReader())
        {
          for (int i = 0; i < index; i++)
            ((DbDataReader)reader).NextResult();
          schemaTable = ((DbDataReader)reader).GetSchemaTable();
        }

        // Each schema-table row becomes one result row laid out in the order of the columns added
        // above, with DefaultValue set to DBNull.
        if (schemaTable != null)
        {
          foreach (DataRow row in schemaTable.Rows)
          {
            object[] values = new object[11];
            // Schema and package are the forms used to build the call, and shortProcName holds the
            // procedure restriction as the caller gave it, overload suffix included.
            values[0] = schemaName;
            values[1] = packageName;
            values[2] = shortProcName;
            values[3] = row[SchemaTableColumn.ColumnName];
            values[4] = row[SchemaTableColumn.ColumnOrdinal];
            values[5] = row[SchemaTableColumn.ColumnSize];
            values[6] = row[SchemaTableColumn.NumericPrecision];
            values[7] = row[SchemaTableColumn.NumericScale];
            values[8] = GetStoredProcedureColumnTypeName(row, useEdmTypeMapping);
            values[9] = row[SchemaTableColumn.AllowDBNull];
            values[10] = DBNull.Value;

            result.Rows.Add(values);
          }
        }

        return result;
      }
      catch (Exception ex)
      {
        // Errors, including the NotSupportedException for an empty restriction list, are not
        // rethrown; rows added before the failure are cleared so callers see an empty table.
        if (prompt)
          MessageBox.Show(ex.Message, MessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        // empty the result
        result.Rows.Clear();
        return result;
      }
    }

    /// <summary>
    /// Returns the reader's TypeName unless EDM mapping is requested. Then NUMBER maps by its .NET
    /// type code, for example Int32 to int and Decimal to decimal, RAW of size 16 maps to guid, and
    /// every other case keeps the Oracle type name.
    /// </summary>
    private static string GetStoredProcedureColumnTypeName(DataRow row, bool useEdmTypeMapping)
    {
      string typeName = row["TypeName"] as string;
      if (!useEdmTypeMapping)
        return typeName;

      if (typeName == "NUMBER")
      {
        switch (Type.GetTypeCode(row[SchemaTableColumn.DataType] as Type))
        {
          case TypeCode.Byte:
            return "byte";
          case TypeCode.SByte:
            return "sbyte";
          case TypeCode.Int16:
            return "int16";
          case TypeCode.Int32:
            return "int";
          case TypeCode.Int64:
            return "int64";
          case TypeCode.Double:
            return "double";
          case TypeCode.Single:
            return "single";
          case TypeCode.Decimal:
            return "decimal";
          case TypeCode.Boolean:
            return "bool";
        }
      }
      else if (typeName == "RAW" && (int)row[SchemaTableColumn.ColumnSize] == 16)
      {
        return "guid";
      }

      return typeName;
    }

  #endregion //Overriden methods

  #region Data access methods
    /// <summary>
    /// Values can be combined and are also used directly as indexes into typeStr in
    /// GetStoredIndexSql; they match the INDEX_TYPE numbers summed in that query.
    /// </summary>
    private enum IndexType { NonUnique = 1, Unique = 2, PrimaryKey = 4 };

    /// <summary>
    /// Doubles single quotes so the value can sit inside a SQL string literal, turning O'NEIL into
    /// O''NEIL; null passes through.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      if (value == null)
        return null;

      return value.Replace("'", "''");
    }

    /// <summary>
    /// Returns " FIELD= 'value' ", prefixed with AND when addAND is set, or an empty string when
    /// the value is null.
    /// </summary>
    private static string GetShemaWhereClouse(string schemaName, string fieldName, bool addAND)
    {
      if (schemaName == null)
        return "";
      string result = " " + fieldName + "= '" + EscapeLiteral(schemaName) + "' ";
      if (addAND)
        result = " AND" + result;

      return result;
    }

    /// <summary>
    /// The inner query lists indexes as 1 (non-unique) or 2 (unique) and primary key constraints as
    /// 4, then groups by schema, table, owner and name and sums the types, so a unique index and a
    /// primary key constraint with the same name and owners come out as one row with 6.
    /// </summary>
    private static string GetStoredIndexSql(IndexType indexType, string schemaName, string tableName, string indexName)
    {
      const string SQLcommand = "select U.* From ( select * From ( select   " +
        "SCHEMA_NAME \"Schema\", " +
        "TABLE_NAME \"Table\", " +
        "TABLE_OWNER \"TableSchema\",  " +
        "INDEX_NAME \"Name\",  " +
        "Sum(INDEX_TYPE) \"IndexType\", " +
        "SORT_ORDER \"Order\"from ( " +
        "SELECT   OWNER SCHEMA_NAME, " +
        "I.TABLE_NAME, " +
        "I.TABLE_OWNER,  " +
        "I.INDEX_NAME,  " +
        "DECODE(I.UNIQUENESS, 'UNIQUE', 2, 1  ) INDEX_TYPE,  " +
        "'A' SORT_ORDER  " +
        "FROM ALL_INDEXES I  " +
        "WHERE {0} 1=1 " +  // for WHERE....AND....AND....
        " UNION " +
        "SELECT   " +
        "I.OWNER SCHEMA_NAME, " +
        "I.TABLE_NAME, " +
        "I.OWNER TABLE_OWNER, " +
        "I.CONSTRAINT_NAME INDEX_NAME,  " +
        "4 INDEX_TYPE,  " +
        "'A' SORT_ORDER " +
        " FROM SYS.ALL_CONSTRAINTS I WHERE {0} " + // WHERE...
        "   (I.CONSTRAINT_TYPE = 'P') ) group by  " +
        "SCHEMA_NAME, TABLE_NAME, TABLE_OWNER, " +
        "INDEX_NAME,  " +
        "SORT_ORDER ) {1} ) U ";
      // Indexed by the IndexType value: 1 keeps sums 1 or 5, 2 keeps 2 or 6, 3 keeps plain
      // indexes, 4 keeps anything with a primary key, 5 drops plain unique indexes and 6 drops
      // plain non-unique ones.
      string[] typeStr = { "", "IN (1,5)", "IN (2,6)", " IN(1, 2)", "> 3", "<> 2", "<> 1" };
      string strWhere = "";
      string strRestriction = "";

      if (tableName != null && tableName.Length > 0)
        strWhere = "I.TABLE_NAME LIKE '" + EscapeLiteral(tableName) + "'";
      // IndexType 0 and the full combination 7 add no outer filter; any other value picks its
      // entry from typeStr.
      switch (indexType)
      {
        default:
          strRestriction = " where \"IndexType\" " + typeStr[(int)indexType] + " ";
          break;
        case 0:
        case IndexType.NonUnique | IndexType.Unique | IndexType.PrimaryKey:
          break;
      }

      // The same WHERE prefix goes into both union branches, so the table, owner and index name
      // restrictions apply to indexes and constraints alike.
      strWhere += GetShemaWhereClouse(schemaName, "I.OWNER", strWhere != "");
      if (indexName != null)
        strWhere += GetShemaWhereClouse(indexName, "I.INDEX_NAME", strWhere != "");

      // The trailing AND lets the prefix join the fixed 1=1 and CONSTRAINT_TYPE conditions, giving
      // for example I.TABLE_NAME LIKE 'EMP' AND I.OWNER= 'SCOTT' AND 1=1.
      if (strWhere != "")
        strWhere += " AND ";

      return String.Format(SQLcommand, strWhere, strRestriction);
    }

    [Flags]
    private enum ProcType { Procedure = 1, Function = 2 };

    /// <summary>
    /// Groups SYS.ALL_ARGUMENTS by owner, package, name and overload, and for standalone procedures
    /// adds through UNION those in ALL_OBJECTS that have no arguments. schemaName must already be a
    /// SQL literal, as NormalizeSchemaName produces.
    /// </summary>
    private static string GetStoredProcedureSql(ProcType procType,
      String schemaName, string packageName, string procedureName)
    {
      const string SQLcommand = "{0} SELECT OWNER \"Schema\", PACKAGE_NAME \"Package\", OBJECT_NAME \"Name\", OVERLOAD \"Overload\" " +
        " FROM sys.all_arguments {1} " +
        "GROUP BY OWNER, OBJECT_NAME, PACKAGE_NAME, OVERLOAD {2} ORDER BY \"Schema\", \"Package\", \"Name\", \"Overload\" ";
      String noArgsSQL = null;
      // The no-argument branch is added when procedures are requested, or neither flag is set, and
      // no package is given, because such procedures have no row in ALL_ARGUMENTS.
      if (((procType & (ProcType.Procedure | ProcType.Function)) == 0) || ((procType & ProcType.Procedure) != 0))
      {
        if (packageName == null)
        {
          noArgsSQL = "SELECT O.OWNER \"Schema\", '' \"Package\", O.OBJECT_NAME \"Name\", NULL \"Overload\" " +
          " FROM  sys.all_objects o  " +
          "WHERE o.OBJECT_TYPE='PROCEDURE' AND ";
          if (procedureName != null && procedureName.Length > 0)
            noArgsSQL += " o.object_name LIKE '" + EscapeLiteral(procedureName) + "' AND ";
          if (schemaName != null)
            noArgsSQL += " o.OWNER=" + schemaName + " AND ";
          noArgsSQL +=
            " NOT EXISTS ( " +
            "    SELECT a.OBJECT_ID FROM sys.all_arguments a WHERE a.OWNER=o.OWNER AND a.OBJECT_NAME=o.OBJECT_NAME AND a.OBJECT_ID=o.OBJECT_ID  " +
            "  ) " +
            "  UNION ";
        }
      }

      string whereStr = "";
      if (schemaName != null)
        whereStr = " OWNER=" + schemaName + " ";
      if (procedureName != null && procedureName.Length > 0)
      {
        if (whereStr != "")
          whereStr += " AND ";
        whereStr += " object_name LIKE '" + EscapeLiteral(procedureName) + "' ";
      }
      if (whereStr != "")
        whereStr = " WHERE " + whereStr;

      string HavingStr;
      // For procedures only, MIN(POSITION)=1 leaves out functions, whose return value sits at
      // position 0; for functions only, MIN(POSITION)=0 keeps just those; both flags or neither
      // add no such filter.
      if (((procType & (ProcType.Procedure | ProcType.Function)) == 0) || ((procType & (ProcType.Procedure | ProcType.Function)) == (ProcType.Procedure | ProcType.Function)))
        HavingStr = "";
      else if ((procType & ProcType.Procedure) != 0)
        HavingStr = " MIN(POSITION)=1  ";
      else
        HavingStr = " MIN(POSITION)=0  ";

      if (HavingStr != "")
        HavingStr += " AND ";
      // Package filter: "%" means any package, null means standalone only, and any other value is
      // used as a LIKE pattern.
      if (packageName == "%")
        HavingStr += " PACKAGE_NAME IS NOT NULL ";
      else if (packageName == null)
        HavingStr += " PACKAGE_NAME IS NULL ";
      else
        HavingStr += " PACKAGE_NAME LIKE '" + EscapeLiteral(packageName) + "' ";

      if (HavingStr != "")
        HavingStr = " HAVING " + HavingStr;

      // For a Procedure request with schema 'SCOTT', no package and name P%, this yields the
      // no-argument SELECT, UNION, then WHERE OWNER='SCOTT' AND object_name LIKE 'P%' with HAVING
      // MIN(POSITION)=1 AND PACKAGE_NAME IS NULL.
      return String.Format(SQLcommand, noArgsSQL, whereStr, HavingStr);
    }

    /// <summary>
    /// Returns null when the list is null or too short, so optional restrictions can be read
    /// without length checks.
    /// </summary>
    static string GetElement(string[] list, int index)
    {
      if (list == null || index >= list.Length)
        return null;

      return list[index];
    }

    /// <summary>
    /// Treats a null list as empty.
    /// </summary>
    static int GetLength(string[] list)
    {
      if (list == null)
        return 0;

      return list.Length;
    }

    /// <summary>
    /// Runs GetStoredProcedureSql and post-processes its rows. One restriction lists standalone
    /// routines of the schema; two give a name pattern, which for PackageProcedures and
    /// PackageObjects is read as PKG.NAME or as a package alone; three or more, or none, give
    /// package and name directly.
    /// </summary>
    static DataTable GetProcedures(OracleConnection connection, string tableName,
      ProcType procType, string[] restrictions)
    {
      string schemaName = GetElement(restrictions, 0);
      schemaName = NormalizeSchemaName(connection, schemaName);
      string procedureName;
      string packageName;
      if (GetLength(restrictions) == 1)
      {
        packageName = null;
        procedureName = null;
      }
      else if (GetLength(restrictions) == 2)
      {
        packageName = null;
        procedureName = restrictions[1];

        if (tableName == "PackageProcedures" || tableName == "PackageObjects")
        {
          if (procedureName != null && OracleDataObjectEnumerator.HasMultipleIdentifies(procedureName))
          {
            string[] names = OracleNameUtils.SplitByDot(procedureName);
            if (names.Length > 1)
            {
              packageName = names[0];
              procedureName = names[1];
            }
          }
          else
          {
            packageName = restrictions[1];
            procedureName = null;
          }
        }
      }
      else
      {
        packageName = GetElement(restrictions, 1);
        procedureName = GetElement(restrictions, 2);
      }

      OracleDataAdapter adapter = new OracleDataAdapter(GetStoredProcedureSql(procType, schemaName, packageName, procedureName), connection);
      DataTable result = new DataTable(tableName);
      adapter.Fill(result);
      // FullName is added after Fill and set only for package rows, as Package.Name including any
      // overload suffix.
      result.Columns.Add("FullName");

      int rowCount = result.Rows.Count;
      for (int i = 0; i < rowCount; i++)
      {
        DataRow row = result.Rows[i];

        // Package members with an OVERLOAD value get it appended as :n, the same form that
        // GetOverload strips.
        if (row["Package"] != DBNull.Value)
        {
          string overload = row["Overload"] as string;
          if (overload != null && overload != null)
          {
            string name = row["Name"] as string;
            row["Name"] = name + ":" + overload;

            if (i > 0)
            {
              // if the previous row is overload 1 of the same procedure, append the overload to its name as well
              if ((result.Rows[i - 1]["Overload"] as string) == "1" &&
                  (result.Rows[i - 1]["Name"] as string) == name &&
                  (result.Rows[i - 1]["Package"] as string) == (row["Package"] as string) &&
                  (result.Rows[i - 1]["Schema"] as string) == (row["Schema"] as string))
              {
                result.Rows[i - 1]["Name"] = (string)result.Rows[i - 1]["Name"] + ":1";
              }
            }
          }
        }

        if (row["Package"] != DBNull.Value)
          row["FullName"] = row["Package"] + "." + row["Name"];
      }

      // For HeatWave the first four columns are given the names Schema, Package, Name and Overload
      // by position.
      if (connection.ServerType == OracleServerType.HeatWave)
      {
        result.Columns[0].ColumnName = "Schema";
        result.Columns[1].ColumnName = "Package";
        result.Columns[2].ColumnName = "Name";
        result.Columns[3].ColumnName = "Overload";
      }

      return result;
    }

    /// <summary>
    /// True when the name contains a dot and its first part is "%" or needs no quoting, as in
    /// PKG.PROC or %.%; a name without a dot gives false.
    /// </summary>
    private static bool HasMultipleIdentifies(string procedureName)
    {
      if (procedureName.IndexOf('.') < 0)
        return false;

      string[] parts = procedureName.Split('.');
      return parts[0] == "%" || !OracleUtils.NeedQuote(parts[0]);
    }

    /// <summary>
    /// Fills a table named after the requested collection with the rows of the GetStoredIndexSql
    /// query.
    /// </summary>
    private static DataTable GetIndexes(OracleConnection connection, string dataSetName, IndexType indexType, string schemaName, string tableName, string indexName)
    {
      OracleDataAdapter adapter = new OracleDataAdapter(GetStoredIndexSql(indexType, schemaName, tableName, indexName), connection);
      DataTable result = new DataTable(dataSetName);
      adapter.Fill(result);

      return result;
    }

    /// <summary>
    /// Unquotes the name and wraps it as an escaped SQL literal, so SCOTT becomes 'SCOTT'; null
    /// stays null.
    /// </summary>
    private static String NormalizeSchemaName(OracleConnection connection, string schemaName)
    {
      if (schemaName == null)
        return null;

      return "'" + EscapeLiteral(OracleUtils.UnQuote(schemaName)) + "'";
    }

    /// <summary>
    /// Wraps the name in double quotes only when OracleUtils.NeedQuote reports that it needs them;
    /// otherwise the name is returned unchanged.
    /// </summary>
    internal static string QuoteIfNeed(string name)
    {
      if (OracleUtils.NeedQuote(name))
        return "\"" + name + "\"";
      else
        return name;
    }

    #endregion //Data access methods
  }
}
