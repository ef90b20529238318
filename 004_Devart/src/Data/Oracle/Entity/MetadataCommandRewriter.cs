/*
 * Intercepts Entity Framework schema-discovery commands aimed at an Oracle or TimesTen server. It
 * either replaces their text with provider SQL or answers them with in-memory readers.
 * ExecuteMetadataQuery dispatches on a command kind and on marker strings in the command text. The
 * list and details paths read the original WHERE text and parameters, build a privilege-aware
 * filter from a PrivilegeMetadataLoader, clear the parameters and format a resource template.
 * NUMBER columns are mapped through a lazily built collection that merges connection mappings with
 * defaults and is turned into CASE branches. Because these paths read and rewrite the same
 * command, its text and parameters must be read before they are replaced or cleared.
 */
namespace Devart.Data.Oracle.Entity
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using Devart.Common;
    using Devart.Common.Entity;
    using Devart.Data.Oracle.Entity.Configuration;

    internal partial class MetadataCommandRewriter
    {
        /// <summary>
        /// Text a command must start with for PatchTableListQuery and PatchViewListQuery to leave
        /// it unchanged; it is assigned in the constructor and no method here changes it.
        /// </summary>
        private string _metadataQueryTemplatePrefix;
        /// <summary>
        /// Schema collection name passed to GetSchema in the TimesTen foreign-key path; its rows
        /// are read by the column names Schema, Table, Name, Position, ReferencedSchema,
        /// ReferencedTable, ReferencedColumn and Constraint.
        /// </summary>
        private const string FullForeignKeyColumnsCollectionName = "FullForeignKeyColumns";
        /// <summary>
        /// Server facts used throughout. ServerType picks Oracle or TimesTen SQL, and other types
        /// throw NotSupported. IsVersion12OrHigher enables identity joins and SYS_CONTEXT, and
        /// SupportsRecycleBin adds the DROPPED filter.
        /// </summary>
        private readonly CommandContext _serverInfo;
        /// <summary>
        /// Lazy cache behind Mappings: null until the first type CASE expression is built, then
        /// reused for the life of this instance.
        /// </summary>
        private OracleNumberMappingCollection _numberMappings;
        /// <summary>
        /// Chooses how SDO_GEOMETRY columns are reported and whether the GEOM join is added;
        /// readonly, and the constructor sets it to None.
        /// </summary>
        private readonly SpatialMode _spatialMode;
        /// <summary>
        /// Command whose CommandText and Parameters the paths read and then rewrite in place, so
        /// reads of the original text must happen before an assignment or Parameters.Clear.
        /// </summary>
        private readonly OracleEntityCommand entityCommand;

        /// <summary>
        /// Requires a command (null throws ArgumentNullException); serverInfo is stored as given
        /// without a check.
        /// </summary>
        public MetadataCommandRewriter(OracleEntityCommand entityCommand, CommandContext serverInfo)
        {
            // The prefix is compared with IndexOf == 0, so only text that starts with it counts,
            // not text that merely contains it.
            this._metadataQueryTemplatePrefix = "SELECT \r\n'0X0X' AS";
            if (entityCommand == null)
            {
                throw new ArgumentNullException("entityCommand");
            }
            this.entityCommand = entityCommand;
            this._spatialMode = SpatialMode.None;
            this._serverInfo = serverInfo;
        }

        /// <summary>
        /// True when the provider config enables the advanced metadata query, or else when the
        /// detected host tool is one of the two EF6 kinds; any other host gives false.
        /// BuildFullSchemaCheck and the foreign-key path read the config flag directly, so they do
        /// not see the host check.
        /// </summary>
        public static bool UseAdvancedMetadata()
        {
            if (OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
                return true;

            // The host tool is detected only when the config flag is off.
            HostToolKind hostTool = HostToolDetector.Current;
            return
                hostTool == HostToolKind.EntityFramework6 ||
                hostTool == HostToolKind.DotNetEntityFramework6;
        }

        /// <summary>
        /// Dispatches one metadata command by kind. Paths that only patch CommandText return null,
        /// and paths that produce data return a reader built here. Kinds 4, 5 and 7, and any
        /// unlisted value, return null and leave the command untouched. For example, kind 8 with
        /// the tables marker rewrites the text and, when an .edmx model is open, returns a reader
        /// with identity and computed flags set.
        /// </summary>
        public DbDataReader ExecuteMetadataQuery(int commandKind)
        {
            DbDataReader reader = null;
            switch (commandKind)
            {
                // The tables marker is checked first, so text containing both markers is treated
                // as a table list.
                case 1:
                    if (this.entityCommand.CommandText.Contains(SchemaMarkers.TablesKey))
                    {
                        this.PatchTableListQuery();
                    }
                    else if (this.entityCommand.CommandText.Contains(SchemaMarkers.ViewsKey))
                    {
                        this.PatchViewListQuery();
                    }
                    break;

                case 2:
                    // On EF 4.2 and later, text with the function-return-columns marker is swapped
                    // for the fixed table-valued function columns query; otherwise it is treated
                    // as a procedure list.
                    if (EntityFrameworkVersions.GetSelectedVersion() >= EntityFrameworkVersions.Version4_2 && this.entityCommand.CommandText.Contains(SchemaMarkers.FunctionReturnColumnsKey))
                    {
                        this.ExecuteGetTableValuedFunctionColumnsQuery();
                    }
                    else
                    {
                        this.PatchProcedureListQuery();
                    }
                    break;

                case 3:
                    // Kind 3 doubles as the function list on EF 4.2+ when the functions marker is
                    // present; otherwise it is the view details query.
                    if (EntityFrameworkVersions.GetSelectedVersion() >= EntityFrameworkVersions.Version4_2 && this.entityCommand.CommandText.Contains(SchemaMarkers.FunctionsKey))
                    {
                        this.PatchProcedureListQuery();
                    }
                    else
                    {
                        // The only kind-3 case that can return a reader.
                        reader = this.ExecuteGetViewDetailsQuery();
                    }
                    break;

                case 6:
                    reader = this.ExecuteGetFunctionDetailsQuery();
                    break;

                // Kind 8 covers table details or view constraint details, again chosen by marker;
                // text with neither marker leaves reader null.
                case 8:
                    if (this.entityCommand.CommandText.Contains(SchemaMarkers.TablesKey))
                    {
                        reader = this.ExecuteGetTableDetailsQuery();
                    }
                    else if (this.entityCommand.CommandText.Contains(SchemaMarkers.ViewsKey))
                    {
                        // View constraint details reuse the view details builder with a different
                        // projection marker.
                        reader = this.ExecuteGetViewConstraintDetailsQuery();
                    }
                    break;
                case 4:
                case 5:
                case 7:
                    break;
                // Both kinds go to the same foreign-key path, which then branches on server type.
                case 14:
                case 15:
                    reader = this.ExecuteGetForeignKeyListQuery();
                    break;
            }
            return reader;
        }

        /// <summary>
        /// Replaces a table-list command with the provider query unless its text already begins
        /// with the template prefix at index 0. Text that contains the prefix elsewhere is still
        /// rewritten.
        /// </summary>
        private void PatchTableListQuery()
        {
            if (this.entityCommand.CommandText.IndexOf(this._metadataQueryTemplatePrefix) == 0)
            {
                return;
            }
            OracleConnection connection = (OracleConnection)this.entityCommand.GetConnection();
            // ClearCache is called before GetCached here, which the view and procedure paths do
            // not do.
            PrivilegeMetadataLoader.ClearCache();
            PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached(connection, this._serverInfo);
            // The null callback means no extra conditions follow the filter.
            this.entityCommand.CommandText = this.BuildTableListQuery(connectionInfoHelper, null);
        }

        private void PatchViewListQuery()
        {
            if (this.entityCommand.CommandText.IndexOf(this._metadataQueryTemplatePrefix) == 0)
            {
                return;
            }
            OracleConnection connection = (OracleConnection)this.entityCommand.GetConnection();
            PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached(connection, this._serverInfo);
            this.entityCommand.CommandText = this.BuildViewListQuery(connectionInfoHelper, null);
        }

        /// <summary>
        /// Rewrites a procedure list only when every function search key occurs in the text. The
        /// filter has three tiers: the any-procedure privilege gives the always-true 1=1, no
        /// EXECUTE grants limit results to the connected schema, and otherwise the connected schema
        /// OR the granted-procedure filter applies.
        /// </summary>
        private void PatchProcedureListQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.FunctionSearchKeys))
            {
                return;
            }
            OracleConnection connection = (OracleConnection)this.entityCommand.GetConnection();
            PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached(connection, this._serverInfo);
            StringBuilder schemaQueryBuilder = new StringBuilder();
            bool useMultipleTables = false;
            if (connectionInfoHelper.HasExecuteAnyProcedure())
            {
                schemaQueryBuilder.Append("1");
                schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                schemaQueryBuilder.Append("1");
            }
            else if (!connectionInfoHelper.HasExecuteOnProcedures())
            {
                schemaQueryBuilder.Append("obj.OWNER");
                schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
            }
            else
            {
                useMultipleTables = true;
                // For packaged routines the grant check uses the package name, because
                // arg.PACKAGE_NAME is taken whenever it is not null.
                string tablesSchemaObjectCheck = connectionInfoHelper.FormatProcedureFilter("obj.OWNER", "CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME ELSE arg.OBJECT_NAME END");
                schemaQueryBuilder.Append("obj.OWNER");
                schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                schemaQueryBuilder.AppendFormat("{0} OR\r\n{1}", this.ConnectedSchemaFunctionName, tablesSchemaObjectCheck);
            }
            // Oracle templates take one filter and TimesTen templates take two; any other server
            // type throws.
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                this.entityCommand.CommandText = string.Format(Resources.SqlProcedureList, new object[] { schemaQueryBuilder });
            }
            else
            {
                if (this._serverInfo.ServerType != OracleServerType.TimesTen)
                {
                    throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
                }
                if (!useMultipleTables)
                {
                    // Without grants, both TimesTen placeholders receive the same filter text.
                    this.entityCommand.CommandText = string.Format(Resources.TTSqlProcedureList, new object[] { schemaQueryBuilder, schemaQueryBuilder });
                }
                else
                {
                    // With grants, the second TimesTen placeholder gets a filter on
                    // obj.OBJECT_NAME instead of the CASE over arg columns used in the first.
                    string schemaQueryColumns2 = connectionInfoHelper.FormatProcedureFilter("obj.OWNER", "obj.OBJECT_NAME");
                    StringBuilder schemaQueryBuilder2 = new StringBuilder();
                    schemaQueryBuilder2.Append("obj.OWNER");
                    schemaQueryBuilder2.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder2.AppendFormat("{0} OR\r\n{1}", this.ConnectedSchemaFunctionName, schemaQueryColumns2);
                    this.entityCommand.CommandText = string.Format(Resources.TTSqlProcedureList, new object[] { schemaQueryBuilder, schemaQueryBuilder2 });
                }
            }
        }

        /// <summary>
        /// Finds the document open in the IDE through an optional designer package type, loaded by
        /// assembly-qualified name via reflection. Returns null when that type is not loaded, or
        /// when the active document and active window names are null or differ. Throws only when
        /// the type is present but lacks either static non-public method.
        /// </summary>
        private string GetTemplateSolutionPath()
        {
            Type type = Type.GetType(string.Format("Devart.Data.Oracle.Vs.OracleDataProviderPackage, Devart.Data.Oracle.Vs, Version={0}, Culture=neutral, PublicKeyToken=09af7300eec23701", new object[] { "10.0.0.0" }));
            if (type == null)
            {
                return null;
            }
            MethodInfo methodGetActiveDocumentFullName = type.GetMethod("GetActiveDocumentFullName", BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo methodGetActiveWindowFullName = type.GetMethod("GetActiveWindowFullName", BindingFlags.NonPublic | BindingFlags.Static);
            if (methodGetActiveDocumentFullName == null || methodGetActiveWindowFullName == null)
            {
                throw new InvalidOperationException("Unknown active document.");
            }
            // Both methods are static, so Invoke gets a null target; a non-string result becomes
            // null through the as cast.
            string activeDocumentFullName = methodGetActiveDocumentFullName.Invoke(null, null) as string;
            string activeWindowFullName = methodGetActiveWindowFullName.Invoke(null, null) as string;
            if (activeDocumentFullName == null || activeWindowFullName == null || activeDocumentFullName != activeWindowFullName)
            {
                return null;
            }
            return activeDocumentFullName;
        }

        /// <summary>
        /// Reads an .edmx file and returns every EntitySet in the storage model's entity
        /// containers, or null if no child element is found inside edmx:StorageModels. DTD
        /// processing is prohibited on the reader.
        /// </summary>
        private List<EntitySet> GetEntitySetsFromEdmx(string edmxPath)
        {
            // The path must exist; GetColumnListForModelFirstView checks File.Exists before
            // calling this.
            XmlTextReader edmxReader = new XmlTextReader(new StreamReader(edmxPath));
            edmxReader.DtdProcessing = DtdProcessing.Prohibit;
            bool storageModelsFound = false;
            // Scans to edmx:StorageModels and then advances to its first child element. An end tag
            // met first means the section is empty, and the outer scan goes on with later nodes.
            while (edmxReader.Read())
            {
                if (edmxReader.NodeType == XmlNodeType.Element && edmxReader.Name == "edmx:StorageModels")
                {
                    while (edmxReader.Read())
                    {
                        if (edmxReader.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }

                        if (edmxReader.NodeType == XmlNodeType.Element)
                        {
                            storageModelsFound = true;
                            break;
                        }
                    }
                    if (storageModelsFound)
                    {
                        break;
                    }
                }
            }
            if (!storageModelsFound)
            {
                edmxReader.Close();
                return null;
            }
            // The reader sits on the first child of StorageModels, so ReadSubtree exposes only
            // that element and its descendants; later siblings are not loaded.
            XmlReader storageModelsReader = edmxReader.ReadSubtree();
            // Only EntityContainer items are kept, and their BaseEntitySets are filtered to
            // EntitySet, which drops association sets.
            List<EntityContainer> entityContainerList = new StoreItemCollection(new XmlReader[] { storageModelsReader })
                .Where(item => item.BuiltInTypeKind == BuiltInTypeKind.EntityContainer)
                .ToList()
                .ConvertAll(item => (EntityContainer)item);
            List<EntitySet> entitySetList = new List<EntitySet>();
            foreach (EntityContainer entityContainer in entityContainerList)
            {
                entitySetList.AddRange(entityContainer.BaseEntitySets.OfType<EntitySet>());
            }
            edmxReader.Close();
            return entitySetList;
        }

        /// <summary>
        /// Runs the already rewritten details command. Using the .edmx open in the IDE, it sets the
        /// identity flag (column 11) or the computed flag (column 12) on rows whose schema, table
        /// and column (columns 2, 3 and 4) match a store-generated property. Returns null without
        /// running the command when no document is active, the file is missing, or the model has no
        /// entity sets.
        /// </summary>
        private DbDataReader GetColumnListForModelFirstView()
        {
            // Returns null before any configuration change when no active document is found.
            string edmxPath = this.GetTemplateSolutionPath();
            if (string.IsNullOrEmpty(edmxPath))
            {
                return null;
            }

            // The EF configuration is reset and replaced before the model is loaded, so the load
            // runs under OracleEntityProviderServicesConfiguration. This changes process-wide EF
            // state even if the file check below then returns null.
            this.ResetEntityConfiguration();

            DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
            if (!File.Exists(edmxPath))
            {
                return null;
            }
            List<EntitySet> entitySetList = this.GetEntitySetsFromEdmx(edmxPath);
            if (entitySetList == null || entitySetList.Count == 0)
            {
                return null;
            }

            List<SelectColumn> viewColumns = new List<SelectColumn>();
            foreach (EntitySet entitySet in entitySetList)
            {
                string entitySchema = EdmMetadataExtensions.GetSchemaName(entitySet);
                string entityTable = EdmMetadataExtensions.GetTableName(entitySet);
                // Only properties with the Identity or Computed pattern are kept; the pattern's
                // enum name, passed as the fourth constructor argument, is what the Alias checks
                // below compare.
                List<SelectColumn> viewColumnList = entitySet.ElementType.Properties
                    .Where(property => EdmMetadataExtensions.GetStoreGeneratedPattern(property) != StoreGeneratedPattern.None)
                    .ToList()
                    .ConvertAll(property => new SelectColumn(entitySchema, entityTable, property.Name, EdmMetadataExtensions.GetStoreGeneratedPattern(property).ToString()));
                viewColumns.AddRange(viewColumnList);
            }
            OracleTypedDataReader result = this.entityCommand.ExecuteEntityReader();
            // When the reader reports 15 fields but only 14 attributes, the first String attribute
            // is appended again, so the typed table gets one attribute per field.
            if (result.FieldCount == 15 && result.Attributes().Count == 14)
            {
                TypedExpression col = result.Attributes().First(schemaColumnEntry => schemaColumnEntry != null && schemaColumnEntry.PrimitiveTypeKind == Devart.Common.Entity.PrimitiveTypeKind.String);
                result.Attributes().Add(col);
            }

            OracleDataTable dataTable = result.GetOracleTable();
            // Matching consumes entries: a matched SelectColumn is removed so it flags at most one
            // row, and the row loop stops once the list is empty. A model column with an empty
            // schema matches that table and column in any schema.
            if (viewColumns.Count > 0)
            {
                foreach (DataRow row in ((DataTable)dataTable).Rows)
                {
                    // Rows are read by position; a non-string value reads as null.
                    string schemaName = row[2] as string;
                    string tableName = row[3] as string;
                    string columnName = row[4] as string;
                    SelectColumn viewColumn = null;
                    foreach (SelectColumn svc in viewColumns)
                    {
                        if (string.IsNullOrEmpty(svc.Schema) || svc.Schema == schemaName)
                        {
                            if (svc.Table == tableName && svc.Name == columnName)
                            {
                                viewColumn = svc;
                                break;
                            }
                        }
                    }
                    if (viewColumn != null)
                    {
                        viewColumns.Remove(viewColumn);
                        row.BeginEdit();
                        // Only the two pattern names kept above can reach here; any other alias
                        // throws.
                        if (viewColumn.Alias == "Identity")
                        {
                            row[11] = true;
                        }
                        else
                        {
                            if (viewColumn.Alias != "Computed")
                            {
                                throw new InvalidOperationException();
                            }

                            row[12] = true;
                        }
                        row.EndEdit();
                        // Stops scanning rows once every model column has been matched.
                        if (viewColumns.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // The reader is built over the edited in-memory table, so the caller sees the flags
            // set above.
            return (DbDataReader)((DataTable)dataTable).CreateDataReader();
        }

        /// <summary>
        /// Replaces EF's static configuration manager with a new one built from fresh loader and
        /// finder instances, all reached by reflection on internal EF types. A missing type, or a
        /// missing static _configManager field, in the loaded EF assembly throws
        /// InvalidOperationException. The swap is process-wide and affects every later EF
        /// configuration lookup.
        /// </summary>
        private void ResetEntityConfiguration()
        {
            Assembly efAssembly = typeof(DbConfiguration).Assembly;
            Type configurationManagerType = efAssembly.GetType("System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationManager", false);
            Type configurationLoaderType = efAssembly.GetType("System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationLoader", false);
            Type configurationFinderType = efAssembly.GetType("System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationFinder", false);
            if (configurationManagerType == null)
            {
                throw new InvalidOperationException("Unexpected System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationManager implementation.");
            }
            if (configurationLoaderType == null)
            {
                throw new InvalidOperationException("Unexpected System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationLoader implementation.");
            }
            if (configurationFinderType == null)
            {
                throw new InvalidOperationException("Unexpected System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationFinder implementation.");
            }
            // The manager is built through its loader-and-finder constructor; both helpers use
            // their parameterless constructors.
            ConstructorInfo configurationManagerConstructor = configurationManagerType.GetConstructor(new Type[] { configurationLoaderType, configurationFinderType });
            ConstructorInfo configurationLoaderEmptyConstructor = configurationLoaderType.GetConstructor(new Type[0]);
            ConstructorInfo configurationFinderEmptyConstructor = configurationFinderType.GetConstructor(new Type[0]);
            object configurationLoader = configurationLoaderEmptyConstructor.Invoke(new object[0]);
            object configurationFinder = configurationFinderEmptyConstructor.Invoke(new object[0]);
            object configurationManager = configurationManagerConstructor.Invoke(new[] { configurationLoader, configurationFinder });
            FieldInfo configurationManagerFieldInfo = configurationManagerType.GetField("_configManager", BindingFlags.NonPublic | BindingFlags.Static);
            if (configurationManagerFieldInfo == null)
            {
                throw new InvalidOperationException("Unexpected System.Data.Entity.Infrastructure.DependencyResolution.DbConfigurationManager implementation.");
            }
            configurationManagerFieldInfo.SetValue(null, configurationManager);
        }

        /// <summary>
        /// Returns null without touching the command when any table search key is missing.
        /// Otherwise the text is replaced with the details query, and the model-first step may run
        /// it. If no model is available the result is null, but the text stays rewritten.
        /// </summary>
        private DbDataReader ExecuteGetTableDetailsQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.TableSearchKeys))
            {
                return null;
            }

            PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached((OracleConnection)this.entityCommand.GetConnection(), this._serverInfo);
            this.entityCommand.CommandText = this.BuildTableDetailsQuery(connectionInfoHelper, null);
            return this.GetColumnListForModelFirstView();
        }

        private DbDataReader ExecuteGetViewDetailsQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.ViewSearchKeys))
            {
                return null;
            }
            // Selects the projection marker that ends the WHERE conditions: Project3 on EF 1.0 and
            // 4.0, and null on later versions.
            string projectName = this.BuildProperyNameColumnFilter("Project3", "Project3");
            return this.ExecuteViewDetailsQuery(projectName);
        }

        private DbDataReader ExecuteGetViewConstraintDetailsQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.ViewConstraintSearchKeys))
            {
                return null;
            }
            // Same as the view details path, but with Project6 as the marker.
            string projectName = this.BuildProperyNameColumnFilter("Project6", "Project6");
            return this.ExecuteViewDetailsQuery(projectName);
        }

        /// <summary>
        /// Shared tail of the two view paths: rewrites the text with BuildViewDetailsQuery, then
        /// applies the model-first identity and computed flags.
        /// </summary>
        private DbDataReader ExecuteViewDetailsQuery(string projectName)
        {
            PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached((OracleConnection)this.entityCommand.GetConnection(), this._serverInfo);
            this.entityCommand.CommandText = this.BuildViewDetailsQuery(connectionInfoHelper, projectName, null);
            return this.GetColumnListForModelFirstView();
        }

        /// <summary>
        /// Rewrites a function-parameter details command into the provider's procedure-details SQL
        /// and runs it into a fully fetched OracleDataTable. Returns a reader in which the flag
        /// columns are booleans. Returns null, with the command untouched, when a function
        /// parameter search key is missing.
        /// </summary>
        private DbDataReader ExecuteGetFunctionDetailsQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.FunctionParameterSearchKeys))
            {
                return null;
            }
            string columnKindFilter = this.BuildProperyNameColumnFilter("Project7", "Project7");
            string conditionsText;
            // The conditions, and whether a NOT leads them, come from the original text; this must
            // precede the CommandText assignment below.
            bool notExist = this.HasNotInWhereClause(this.entityCommand.CommandText, columnKindFilter, out conditionsText);
            StringBuilder schemaQueryBuilder = new StringBuilder();
            StringBuilder objectQueryBuilder = null;
            bool isTimesTen = this._serverInfo.ServerType == OracleServerType.TimesTen;
            if (isTimesTen)
            {
                objectQueryBuilder = new StringBuilder();
            }
            // Zero parameters, or one or three that are all "%", mean an unrestricted request, and
            // with NOT that becomes 0=1 so nothing is returned. Any other parameter set becomes an
            // explicit object check. && binds tighter, so the "%" test applies only to the one and
            // three cases.
            if (this.entityCommand.Parameters.Count == 0 || (this.entityCommand.Parameters.Count == 1 || this.entityCommand.Parameters.Count == 3) && this.HasGenericSchemaQueryParameters())
            {
                if (notExist)
                {
                    schemaQueryBuilder.Append("0");
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append("1");
                    if (isTimesTen)
                    {
                        // The TimesTen object filter copies the same text when no per-object
                        // distinction is needed.
                        objectQueryBuilder.Append(schemaQueryBuilder.ToString());
                    }
                }
                else
                {
                    OracleConnection oracleConnection = (OracleConnection)this.entityCommand.GetConnection();
                    PrivilegeMetadataLoader connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached(oracleConnection, this._serverInfo);
                    if (connectionInfoHelper.HasExecuteAnyProcedure())
                    {
                        schemaQueryBuilder.Append("1");
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.Append("1");
                        if (isTimesTen)
                        {
                            objectQueryBuilder.Append(schemaQueryBuilder.ToString());
                        }
                    }
                    else if (!connectionInfoHelper.HasExecuteOnProcedures())
                    {
                        schemaQueryBuilder.Append("obj.OWNER");
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                        if (isTimesTen)
                        {
                            objectQueryBuilder.Append(schemaQueryBuilder.ToString());
                        }
                    }
                    else
                    {
                        // The name checked against grants is package-qualified. A packaged routine
                        // gives PKG.MEMBER: the member name comes from arg.OBJECT_NAME when the
                        // object type is PACKAGE, and from obj.OBJECT_NAME otherwise. A standalone
                        // routine gives obj.OBJECT_NAME alone.
                        string schemaQueryColumns = connectionInfoHelper.FormatProcedureFilter("obj.OWNER", "CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME || '.' ELSE '' END || CASE WHEN obj.OBJECT_TYPE = 'PACKAGE' THEN arg.OBJECT_NAME ELSE obj.OBJECT_NAME END");
                        schemaQueryBuilder.Append("(obj.OWNER");
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.AppendFormat("{0}\r\n   OR {1})", this.ConnectedSchemaFunctionName, schemaQueryColumns);
                        if (isTimesTen)
                        {
                            string objectQueryColumns = connectionInfoHelper.FormatProcedureFilter("obj.OWNER", "obj.OBJECT_NAME");
                            objectQueryBuilder.Append("(obj.OWNER");
                            objectQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                            objectQueryBuilder.AppendFormat("{0} OR\r\n{1})", this.ConnectedSchemaFunctionName, objectQueryColumns);
                        }
                    }
                }
            }
            else
            {
                // Explicit objects: the owner and the same package-qualified name expression go to
                // BuildFullSchemaCheck, and a leading NOT in the original conditions wraps the
                // result as NOT (...).
                List<DbIdentifier> metadataSchemaTables = new List<DbIdentifier>();
                metadataSchemaTables.Add(DbIdentifier.CreateSchemaName("obj.OWNER"));
                metadataSchemaTables.Add(DbIdentifier.CreateName("CASE WHEN arg.PACKAGE_NAME IS NOT NULL THEN arg.PACKAGE_NAME || '.' ELSE '' END || CASE WHEN obj.OBJECT_TYPE = 'PACKAGE' THEN arg.OBJECT_NAME ELSE obj.OBJECT_NAME END"));
                string whereClause = this.BuildFullSchemaCheck(metadataSchemaTables, conditionsText);
                schemaQueryBuilder.Append("(");
                if (notExist)
                {
                    schemaQueryBuilder.Append(" NOT (");
                }
                schemaQueryBuilder.Append(whereClause);
                if (notExist)
                {
                    schemaQueryBuilder.Append(")");
                }
                schemaQueryBuilder.Append(")");
                if (isTimesTen)
                {
                    // TimesTen needs a second check on obj.OBJECT_NAME alone, for its fifth
                    // template argument.
                    metadataSchemaTables = new List<DbIdentifier>();
                    metadataSchemaTables.Add(DbIdentifier.CreateSchemaName("obj.OWNER"));
                    metadataSchemaTables.Add(DbIdentifier.CreateName("obj.OBJECT_NAME"));
                    whereClause = this.BuildFullSchemaCheck(metadataSchemaTables, conditionsText);
                    objectQueryBuilder.Append("(");
                    if (notExist)
                    {
                        objectQueryBuilder.Append(" NOT (");
                    }
                    objectQueryBuilder.Append(whereClause);
                    if (notExist)
                    {
                        objectQueryBuilder.Append(")");
                    }
                    objectQueryBuilder.Append(")");
                }
            }
            // The parameter values have been inlined by BuildFullSchemaCheck, so the rewritten SQL
            // carries no parameters.
            this.entityCommand.Parameters.Clear();
            // CASE branches that map argument and return NUMBER types through Mappings;
            // matchNullValues is true, so the Oracle filter style is used even on TimesTen.
            string functionPart = this.BuildTableValuedFunctionCall(this.Mappings, "arg.DATA_TYPE", "arg.DATA_PRECISION", "arg.DATA_SCALE", true);
            string returnType = this.BuildTableValuedFunctionCall(this.Mappings, "ret.DATA_TYPE", "ret.DATA_PRECISION", "ret.DATA_SCALE", true);
            string pRet;
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                // Oracle adds the SDO_GEOMETRY branch after both type CASE lists; TimesTen gets
                // the number branches only.
                string procedureSig = this.PackParametersInString("arg.DATA_TYPE");
                string procedureRet = this.PackParametersInString("ret.DATA_TYPE");
                if (EntityFrameworkVersions.GetSelectedVersion() >= EntityFrameworkVersions.Version4_2)
                    pRet = Resources.SqlProcedureDetails42;
                else
                    pRet = Resources.SqlProcedureDetails;
                // Array elements are evaluated in order, so the first filter is captured by
                // ToString before Replace rewrites the builder in place. In the second copy each "
                // arg." becomes " ret.". Only occurrences after a space change, so "(obj.OWNER" is
                // left as it is.
                this.entityCommand.CommandText = string.Format(pRet,
                    new object[]
                    {
                        (object) schemaQueryBuilder.ToString(),
                        (object) schemaQueryBuilder.Replace(" arg.", " ret.").ToString(),
                        (object) (functionPart + procedureSig),
                        (object) (returnType + procedureRet)
                    });
            }
            else if (this._serverInfo.ServerType == OracleServerType.TimesTen)
            {
                if (EntityFrameworkVersions.GetSelectedVersion() >= EntityFrameworkVersions.Version4_2)
                    pRet = Resources.TTSqlProcedureDetails42;
                else
                    pRet = Resources.TTSqlProcedureDetails;
                // Same order dependence as the Oracle branch; the fifth argument is the TimesTen
                // object filter.
                this.entityCommand.CommandText = string.Format(pRet, new object[] { schemaQueryBuilder.ToString(), schemaQueryBuilder.Replace(" arg.", " ret.").ToString(), functionPart, returnType, objectQueryBuilder.ToString() });
            }
            else
            {
                throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
            }

            // The rewritten command is executed through an OracleDataTable with FetchAll, so every
            // row is loaded before conversion.
            OracleDataTable dataTable = new OracleDataTable((OracleCommand)this.entityCommand.GetCommand(), (OracleConnection)this.entityCommand.GetConnection());
            dataTable.FetchAll = true;
            dataTable.Open();
            // Clone copies only the structure, and a DataTable column's DataType can be changed
            // only while the table holds no data, so the boolean retyping is done on the empty
            // clone.
            OracleDataTable convertedDataTable = (OracleDataTable)dataTable.Clone();
            ArrayList booleanColumnIndices;
            // The positions of the numeric flag columns depend on which template was used: six
            // columns on EF 4.2+, five otherwise.
            if (EntityFrameworkVersions.GetSelectedVersion() >= EntityFrameworkVersions.Version4_2)
                booleanColumnIndices = new ArrayList { 0, 5, 6, 7, 8, 9 };
            else
                booleanColumnIndices = new ArrayList { 0, 4, 5, 6, 7 };
            foreach (int i in booleanColumnIndices)
            {
                convertedDataTable.Columns[i].DataType = typeof(Boolean);
            }

            foreach (DataRow sourceRow in ((DataTable)dataTable).Rows)
            {
                DataRow destinationRow = convertedDataTable.NewRow();
                for (int i = 0; i < sourceRow.ItemArray.Length; i++)
                {
                    object sourceValue = sourceRow.ItemArray[i];
                    if (booleanColumnIndices.Contains(i))
                    {
                        // DBNull becomes false and any nonzero number true; for example, 1 gives
                        // true and 0 gives false.
                        destinationRow[i] = (sourceValue != System.DBNull.Value) && (Convert.ToDecimal(sourceValue) != 0);
                    }
                    else
                    {
                        destinationRow[i] = sourceValue;
                    }
                }
                convertedDataTable.Rows.Add(destinationRow);
            }

            return new DataTableReader(convertedDataTable);
        }

        /// <summary>
        /// For EF 4.2+ column requests, replaces the text with a fixed resource query and removes
        /// all parameters, keeping nothing from the original text. Without every column search key
        /// the command is left as it was.
        /// </summary>
        private void ExecuteGetTableValuedFunctionColumnsQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.FunctionColumnSearchKeys))
            {
                return;
            }
            this.entityCommand.Parameters.Clear();
            this.entityCommand.CommandText = Resources.SqlTableValuedFunctionColumns;
        }

        /// <summary>
        /// Handles foreign-key metadata. On Oracle it only rewrites CommandText and returns null.
        /// On TimesTen it runs nothing on the command and instead returns an in-memory table built
        /// from FullForeignKeyColumns schema rows. Other server types throw, and a command lacking
        /// the foreign-key search keys returns null unchanged.
        /// </summary>
        private DbDataReader ExecuteGetForeignKeyListQuery()
        {
            if (!SchemaMarkers.ContainsAllKeys(this.entityCommand.CommandText, SchemaMarkers.ForeignKeySearchKeys))
            {
                return null;
            }

            // The end marker differs by EF version: Project14 on 1.0, Project11 on 4.0, none
            // later.
            string columnNamePrefix = this.BuildProperyNameColumnFilter("Project14", "Project11");

            string whereClause;
            bool notExist = this.HasNotInWhereClause(this.entityCommand.CommandText, columnNamePrefix, out whereClause);
            StringBuilder schemaQueryBuilder = new StringBuilder();
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                // Generic Oracle request: zero parameters, or two or six that are all "%". Under
                // NOT this yields 0=1; otherwise a privilege tier is applied to both the
                // foreign-key table and the referenced table.
                if (this.entityCommand.Parameters.Count == 0 || (this.entityCommand.Parameters.Count == 2 || this.entityCommand.Parameters.Count == 6) && this.HasGenericSchemaQueryParameters())
                {
                    if (notExist)
                    {
                        schemaQueryBuilder.Append("0=1");
                    }
                    else
                    {
                        OracleConnection oracleConnection = (OracleConnection)this.entityCommand.GetConnection();
                        PrivilegeMetadataLoader tablePrivileges = PrivilegeMetadataLoader.GetInstance().GetCached(oracleConnection, this._serverInfo);
                        if (tablePrivileges.HasSelectAnyTable())
                        {
                            schemaQueryBuilder.Append("1=1");
                        }
                        else if (!tablePrivileges.HasSelectOnTables())
                        {
                            // Without table grants, both ends of the constraint must be owned by
                            // the connected schema.
                            schemaQueryBuilder.AppendFormat("FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0}", this.ConnectedSchemaFunctionName);
                        }
                        else
                        {
                            // With table grants, a constraint is listed when both sides are in the
                            // connected schema, or when both sides pass the grant filter.
                            schemaQueryBuilder.AppendFormat("((FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0})\r\n   OR (\r\n   {1}\r\n   AND {2}))", this.ConnectedSchemaFunctionName, tablePrivileges.FormatTableFilter("FKCOLS.OWNER", "FKCOLS.TABLE_NAME"), tablePrivileges.FormatTableFilter("RCOLS.OWNER", "RCOLS.TABLE_NAME"));
                        }
                    }
                }
                else
                {
                    // Explicit tables: both sides' owner and name identifiers go to
                    // BuildFullSchemaCheck. In non-advanced mode only the first schema and the
                    // first name, the FKCOLS pair, are used, so a second check on the RCOLS pair
                    // is built separately.
                    List<DbIdentifier> metadataSchemaTables = new List<DbIdentifier>();
                    metadataSchemaTables.Add(DbIdentifier.CreateSchemaName("FKCOLS.OWNER", 0));
                    metadataSchemaTables.Add(DbIdentifier.CreateName("FKCOLS.TABLE_NAME", 0));
                    metadataSchemaTables.Add(DbIdentifier.CreateSchemaName("RCOLS.OWNER", 1));
                    metadataSchemaTables.Add(DbIdentifier.CreateName("RCOLS.TABLE_NAME", 1));
                    string whereClause2 = this.BuildFullSchemaCheck(metadataSchemaTables, whereClause);
                    List<DbIdentifier> metadataSchemaTables2 = new List<DbIdentifier>();
                    metadataSchemaTables2.Add(DbIdentifier.CreateSchemaName("RCOLS.OWNER"));
                    metadataSchemaTables2.Add(DbIdentifier.CreateName("RCOLS.TABLE_NAME"));
                    string baseConstraintWhereClause = this.BuildFullSchemaCheck(metadataSchemaTables2, whereClause);
                    schemaQueryBuilder.Append("(");
                    // A NOT request keeps the privilege tier and adds AND NOT (...) over the
                    // listed tables, so matching constraints are excluded from what the tier
                    // allows.
                    if (notExist)
                    {
                        OracleConnection oracleConnection = (OracleConnection)this.entityCommand.GetConnection();
                        PrivilegeMetadataLoader tablePrivileges = PrivilegeMetadataLoader.GetInstance().GetCached(oracleConnection, this._serverInfo);
                        if (tablePrivileges.HasSelectAnyTable())
                        {
                            schemaQueryBuilder.Append("1=1");
                        }
                        else if (!tablePrivileges.HasSelectOnTables())
                        {
                            schemaQueryBuilder.AppendFormat("FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0}", this.ConnectedSchemaFunctionName);
                        }
                        else
                        {
                            schemaQueryBuilder.AppendFormat("((FKCOLS.OWNER = {0} AND RCOLS.OWNER = {0})\r\n   OR (\r\n   {1}\r\n   AND {2}))", this.ConnectedSchemaFunctionName, tablePrivileges.FormatTableFilter("FKCOLS.OWNER", "FKCOLS.TABLE_NAME"), tablePrivileges.FormatTableFilter("RCOLS.OWNER", "RCOLS.TABLE_NAME"));
                        }

                        schemaQueryBuilder.Append(" AND NOT (");
                    }
                    schemaQueryBuilder.Append(whereClause2);
                    // Outside advanced mode the referenced-table check joins in: OR inside the
                    // NOT, AND otherwise. A plain request then needs both sides listed. With
                    // HR.EMP and HR.DEPT listed, an EMP-to-DEPT key is kept and an EMP-to-LOC key
                    // is not.
                    if (!OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
                    {
                        if (notExist)
                        {
                            schemaQueryBuilder.Append("\r\n   OR ");
                        }
                        else
                        {
                            schemaQueryBuilder.Append("\r\n   AND ");
                        }
                        schemaQueryBuilder.Append(baseConstraintWhereClause);
                    }
                    if (notExist)
                    {
                        schemaQueryBuilder.Append(")");
                    }
                    schemaQueryBuilder.Append(")");
                }
                // Parameter values are inlined by now, so the parameters are cleared before the
                // template replaces the text.
                this.entityCommand.Parameters.Clear();
                this.entityCommand.CommandText = string.Format(Resources.SqlForeignKeys2010, schemaQueryBuilder);
                return null;
            }
            if (this._serverInfo.ServerType != OracleServerType.TimesTen)
            {
                throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
            }

            // Aliases of the result columns. The table is built in the order C1, C2, C7, C8, C9,
            // C6, C3, C4, C5, Name, Id, C11, and rows are filled by name.
            const string schemaColumnOrdinalName = "C1";
            const string databaseColumnName = "C2";
            const string referencedTableColumnName = "C8";
            const string referencedSchemaColumnName = "C7";
            const string referencedColumnColumnName = "C9";
            const string tableNameColumnName = "C4";
            const string tableSchemaColumnName = "C3";

            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable.Columns.Add(schemaColumnOrdinalName, typeof(int));

            dataTable.Columns.Add(databaseColumnName, typeof(string));
            // C2 and C6 default to Catalog1 and C11 to false; rows never set them, so every row
            // carries these defaults.
            dataTable.Columns[databaseColumnName].DefaultValue = "Catalog1";

            dataTable.Columns.Add(referencedSchemaColumnName, typeof(string));
            dataTable.Columns.Add(referencedTableColumnName, typeof(string));
            dataTable.Columns.Add(referencedColumnColumnName, typeof(string));

            dataTable.Columns.Add("C6", typeof(string));
            dataTable.Columns["C6"].DefaultValue = "Catalog1";

            dataTable.Columns.Add(tableSchemaColumnName, typeof(string));
            dataTable.Columns.Add(tableNameColumnName, typeof(string));
            dataTable.Columns.Add("C5", typeof(string));

            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Id", typeof(string));
            
            dataTable.Columns.Add("C11", typeof(bool));
            dataTable.Columns["C11"].DefaultValue = false;

            OracleConnection mdConnection = (OracleConnection)this.entityCommand.GetConnection();
            System.Data.DataTable schema;
            Dictionary<string, SelectTable> databaseSelectTables = null;
            Dictionary<string, SelectTable> currentSelectTables = null;
            // Same generic test as the Oracle branch. The schema collection is loaded up front
            // only for a generic request without NOT, or an explicit one with NOT. An explicit
            // request without NOT fetches each listed table later, and a generic one with NOT
            // loads nothing and returns an empty table.
            bool fullSchema = this.entityCommand.Parameters.Count == 0 || (this.entityCommand.Parameters.Count == 2 || this.entityCommand.Parameters.Count == 6) && this.HasGenericSchemaQueryParameters();
            PrivilegeMetadataLoader connectionInfoHelper = null;
            string currentUser = null;
            if (fullSchema && !notExist || !fullSchema && notExist)
            {
                connectionInfoHelper = PrivilegeMetadataLoader.GetInstance().GetCached(mdConnection, this._serverInfo);
                if (connectionInfoHelper.HasSelectAnyTable())
                {
                    // Select-any privilege: the whole collection, with null restrictions.
                    schema = mdConnection.GetSchema(FullForeignKeyColumnsCollectionName, (string[])null);
                }
                else
                {
                    // Otherwise the session user is read once from DUAL and used as the schema
                    // restriction; it is kept for the referenced-schema check at the end.
                    using (OracleCommand schemaUserCommand = new OracleCommand("SELECT " + this.ConnectedSchemaFunctionName + " FROM DUAL", mdConnection))
                    {
                        currentUser = (string)schemaUserCommand.ExecuteScalar();
                    }
                    schema = mdConnection.GetSchema(FullForeignKeyColumnsCollectionName, new string[] { currentUser });
                    if (connectionInfoHelper.HasSelectOnTables())
                    {
                        // Granted tables go into databaseSelectTables under schema|name keys, such
                        // as HR|EMP, so the loop below fetches each one.
                        databaseSelectTables = new Dictionary<string, SelectTable>();
                        foreach (SelectTable schemaTable in connectionInfoHelper.GetSelectTables())
                        {
                            string schemaTableKey = schemaTable.Schema + "|" + schemaTable.Name;
                            databaseSelectTables.Add(schemaTableKey, schemaTable);
                        }
                    }
                }
            }
            else
            {
                schema = null;
            }
            if (!fullSchema)
            {
                // Explicit parameters come in groups of three, and a count not divisible by three
                // throws. In each group the first value is skipped, the second is the schema and
                // the third the table. Six parameters give two tables, read from positions 1, 2
                // and 4, 5.
                if (this.entityCommand.Parameters.Count % 3 != 0)
                {
                    throw new InvalidOperationException("Unexpected foreign key query parameter count.");
                }
                List<SelectTable> schemaTables = new List<SelectTable>(this.entityCommand.Parameters.Count / 3);
                int i = 0;
                while (i < this.entityCommand.Parameters.Count)
                {
                    i++;
                    string schemaName = (string)this.entityCommand.Parameters[i++].Value;
                    string tableName = (string)this.entityCommand.Parameters[i++].Value;
                    SelectTable schemaTable = new SelectTable(schemaName, tableName, null);
                    schemaTables.Add(schemaTable);
                }
                // Under NOT, the listed tables become the exclusion set; duplicate keys are
                // ignored.
                if (notExist)
                {
                    currentSelectTables = new Dictionary<string, SelectTable>(schemaTables.Count);
                    foreach (SelectTable schemaTable in schemaTables)
                    {
                        string schemaTableKey = schemaTable.Schema + "|" + schemaTable.Name;
                        if (!currentSelectTables.ContainsKey(schemaTableKey))
                            currentSelectTables.Add(schemaTableKey, schemaTable);
                    }
                }
                else if (databaseSelectTables == null)
                {
                    // Without NOT, the listed tables are the set fetched one by one in the loop
                    // below.
                    databaseSelectTables = new Dictionary<string, SelectTable>(schemaTables.Count);
                    foreach (SelectTable schemaTable in schemaTables)
                    {
                        string schemaTableKey = schemaTable.Schema + "|" + schemaTable.Name;
                        if (!databaseSelectTables.ContainsKey(schemaTableKey))
                            databaseSelectTables.Add(schemaTableKey, schemaTable);
                    }
                }
                else
                {
                    foreach (SelectTable schemaTable in schemaTables)
                    {
                        string schemaTableKey = schemaTable.Schema + "|" + schemaTable.Name;
                        if (!databaseSelectTables.ContainsKey(schemaTableKey))
                            databaseSelectTables.Add(schemaTableKey, schemaTable);
                    }
                }
            }

            // A default enumerator stands in when there is no table set; MoveNext is called only
            // when databaseSelectTables is not null.
            var enumerator = databaseSelectTables != null ? databaseSelectTables.GetEnumerator() : new Dictionary<string, SelectTable>.Enumerator();
            // The loop always runs at least once, so that a schema loaded above is copied even
            // when there is no table set. With a table set, it runs once more per table, and each
            // later pass replaces schema with that table's keys.
            for (int ind = 0; ind == 0 || (databaseSelectTables != null && ind <= databaseSelectTables.Count); ind++)
            {
                SelectTable currentSelectTable = null;
                if (databaseSelectTables != null && ind > 0 && ind <= databaseSelectTables.Count)
                {
                    // From the second pass on, the enumerator advances one entry per pass; the
                    // dictionary is not modified during the loop.
                    enumerator.MoveNext();
                    var kv = enumerator.Current;
                    currentSelectTable = kv.Value;
                }
                if (currentSelectTable != null)
                {
                    // Each table's rows are copied in the same pass, before the next fetch
                    // overwrites schema.
                    schema = mdConnection.GetSchema(FullForeignKeyColumnsCollectionName, new string[] { currentSelectTable.Schema, currentSelectTable.Name });
                }
                if (schema != null)
                {
                    // Each schema row becomes one output row: C3 to C5 hold the table side, C7 to
                    // C9 the referenced side, and C1 the position.
                    foreach (System.Data.DataRow mdRow in schema.Rows)
                    {
                        System.Data.DataRow row = dataTable.NewRow();
                        string tableSchema = (string)mdRow["Schema"];
                        row[tableSchemaColumnName] = tableSchema;
                        row[tableNameColumnName] = mdRow["Table"];
                        row["C5"] = mdRow["Name"];

                        row[schemaColumnOrdinalName] = mdRow["Position"];

                        row[referencedSchemaColumnName] = mdRow["ReferencedSchema"];
                        row[referencedTableColumnName] = mdRow["ReferencedTable"];
                        row[referencedColumnColumnName] = mdRow["ReferencedColumn"];

                        // Name and Id both hold schema.constraint, such as HR.EMP_FK, so equal
                        // constraint names in different schemas stay distinct.
                        row["Name"] = string.Concat(tableSchema, ".", (string)mdRow["Constraint"]);
                        row["Id"] = row["Name"];
                        dataTable.Rows.Add(row);

                    }
                }
            }

            // Pruning runs when the session lacks select-any privilege or an exclusion set exists.
            // A row is removed when its table or its referenced table is excluded. Without
            // select-any, a row is also removed when it references a table outside the session
            // user's schema that is missing from databaseSelectTables.
            if (connectionInfoHelper != null && !connectionInfoHelper.HasSelectAnyTable() || currentSelectTables != null && currentSelectTables.Count > 0)
            {
                List<System.Data.DataRow> rowsToDelete = new List<System.Data.DataRow>(currentSelectTables != null ? currentSelectTables.Count * 2 : 16);
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    string tableSchema = (string)row[tableSchemaColumnName];
                    string tableName = (string)row[tableNameColumnName];
                    string tableKey = tableSchema + "|" + tableName;
                    if (currentSelectTables != null && currentSelectTables.ContainsKey(tableKey) && !rowsToDelete.Contains(row))
                    {
                        rowsToDelete.Add(row);
                    }
                    else
                    {
                        tableSchema = (string)row[referencedSchemaColumnName];
                        tableName = (string)row[referencedTableColumnName];
                        tableKey = tableSchema + "|" + tableName;
                        if (currentSelectTables != null && currentSelectTables.ContainsKey(tableKey) && !rowsToDelete.Contains(row))
                        {
                            rowsToDelete.Add(row);
                        }
                        // Referenced tables in another schema are kept only if present in
                        // databaseSelectTables.
                        if (connectionInfoHelper != null && !connectionInfoHelper.HasSelectAnyTable() && tableSchema != currentUser)
                        {
                            if ((databaseSelectTables == null || !databaseSelectTables.ContainsKey(tableKey)) && !rowsToDelete.Contains(row))
                            {
                                rowsToDelete.Add(row);
                            }
                        }
                    }
                }
                // Rows are collected first and removed afterwards, because removing from Rows
                // while enumerating it would break the foreach.
                foreach (var rowToDelete in rowsToDelete)
                {
                    dataTable.Rows.Remove(rowToDelete);
                }
            }
            return new DataTableReader(dataTable);
        }

        /// <summary>
        /// Extracts the conditions into whereClause and reports whether " NOT " occurs in their
        /// first 64 characters; a NOT further in is not seen.
        /// </summary>
        private bool HasNotInWhereClause(string commandText, string columnNamePrefix, out string whereClause)
        {
            whereClause = this.ExtractWhereClause(commandText, columnNamePrefix);
            return whereClause.Substring(0, whereClause.Length < 64 ? whereClause.Length : 64).Contains(" NOT ");
        }

        /// <summary>
        /// True only when every parameter value is exactly the string "%"; null or non-string
        /// values give false, and an empty collection gives true.
        /// </summary>
        private bool HasGenericSchemaQueryParameters()
        {
            foreach (DbParameter parameter in this.entityCommand.Parameters)
            {
                if (parameter.Value == null || parameter.Value.GetType() != typeof(string) || (string)parameter.Value != "%")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Works on the command's own CommandText, which is what every caller passes. With a null
        /// marker it returns everything after the last WHERE. With a marker, the text is cut at the
        /// last ')' before the marker, dropping that bracket and the character before it. Throws
        /// when WHERE is missing, when the marker does not follow it, or when no such bracket
        /// exists.
        /// </summary>
        private string ExtractWhereClause(string commandText, string columnNamePrefix)
        {
            // LastIndexOf takes the final WHERE, so the outer conditions are used over any nested
            // WHERE earlier in the text.
            int whereTextIndex = this.entityCommand.CommandText.LastIndexOf("WHERE");
            if (whereTextIndex < 0)
            {
                throw new InvalidOperationException("Can't found conditions.");
            }
            int whereClauseStartIndex = whereTextIndex + "WHERE".Length;
            string str;
            if (columnNamePrefix == null)
            {
                str = this.entityCommand.CommandText.Substring(whereClauseStartIndex);
            }
            else
            {
                int columnCheckExprIndex = this.entityCommand.CommandText.IndexOf(columnNamePrefix, whereClauseStartIndex);
                if (columnCheckExprIndex < whereClauseStartIndex)
                {
                    throw new InvalidOperationException("Can't found Project.");
                }
                int cpos = this.entityCommand.CommandText.Substring(whereClauseStartIndex, columnCheckExprIndex - whereClauseStartIndex).LastIndexOf(")") - 1;
                if (cpos < 0)
                {
                    throw new InvalidOperationException("Can't found bracket.");
                }
                str = this.entityCommand.CommandText.Substring(whereClauseStartIndex, cpos);
            }
            return str;
        }

        /// <summary>
        /// Looks for CatalogName in the first 1024 characters only.
        /// </summary>
        private bool HasCatalogNameParameter(string commandText)
        {
            return commandText.Substring(0, commandText.Length < 1024 ? commandText.Length : 1024).Contains("CatalogName");
        }

        /// <summary>
        /// Turns the original conditions into SQL over the given identifiers. Outside advanced mode
        /// it ignores their structure and builds an IN list of 'schema.table' literals from the
        /// parameters. For example, TAB.OWNER and TAB.TABLE_NAME with parameters HR, EMP give
        /// TAB.OWNER || '.' || TAB.TABLE_NAME IN ('HR.EMP'). In advanced mode it translates the
        /// command tree's filter predicate.
        /// </summary>
        private string BuildFullSchemaCheck(List<DbIdentifier> schemaTables, string schemaClause)
        {
            if (!OracleEntityProviderConfig.Instance.QueryOptions.AdvancedMetadataQuery)
            {
                // schemaClause is used here only to detect the CatalogName parameter layout.
                string inClause = this.GetQualifiedSchemaTablesInClause(schemaClause);
                DbIdentifier catalogSchemaTable = null;
                DbIdentifier tableSchemaTable = null;
                foreach (DbIdentifier t in schemaTables)
                {
                    if (catalogSchemaTable == null && t.IsSchema())
                    {
                        catalogSchemaTable = t;
                    }
                    if (tableSchemaTable == null && !t.IsSchema())
                    {
                        tableSchemaTable = t;
                    }
                }
                // The first schema-flagged identifier and the first name identifier are joined
                // with '.', to match the 'schema.table' literals.
                return string.Format(inClause, catalogSchemaTable.Text() + " || '.' || " + tableSchemaTable.Text());
            }
            // Advanced mode expects Project over Filter, optionally with Project over Sort over
            // Project over Filter; any other shape, or a missing or non-query tree, throws.
            if (entityCommand.GetCommandTree() == null)
                throw new ArgumentNullException("Command.Tree");
            QueryCommandTree commandTree = entityCommand.GetCommandTree() as QueryCommandTree;
            if (commandTree == null)
                throw new InvalidOperationException("Unexpected command tree type.");
            FilterExpression commandTreeFilter = null;
            ProjectExpression commandTreeProject = commandTree.GetExpression() as ProjectExpression;
            if (commandTreeProject != null)
            {
                // A Sort between two Projects is stepped over to reach the inner Project's input.
                SortExpression commandTreeSort = commandTreeProject.GetInput().Expression as SortExpression;
                if (commandTreeSort != null)
                {
                    commandTreeProject = commandTreeSort.Source().Expression as ProjectExpression;
                }
                if (commandTreeProject != null)
                {
                    commandTreeFilter = commandTreeProject.GetInput().Expression as FilterExpression;
                }
            }
            if (commandTreeFilter == null)
                throw new InvalidOperationException("Unexpected metadata query predicate expression.");
            ExpressionNode predicateExpression = commandTreeFilter.GetPredicate();
            // The generator receives the live parameters, so this must run before callers clear
            // Parameters.
            OracleSqlGenerator2 converter = new OracleSqlGenerator2(entityCommand.Parameters, schemaTables, _serverInfo);
            return converter.GenerateSql(predicateExpression);
        }

        /// <summary>
        /// Builds a format string "{0} IN (...)" with one quoted schema.table per group of
        /// parameters. A group is two parameters, or three when the conditions mention CatalogName,
        /// in which case the first of each group is skipped. Six parameters with CatalogName give
        /// groups at 0 and 3, with schemas from 1 and 4 and tables from 2 and 5.
        /// </summary>
        private string GetQualifiedSchemaTablesInClause(string schemaClause)
        {
            int keysCount = 2;
            if (this.HasCatalogNameParameter(schemaClause))
            {
                keysCount++;
            }
            // Only a count of at least one group that is not a whole multiple throws; a shorter
            // count passes and produces IN ().
            if (this.entityCommand.Parameters.Count >= keysCount && this.entityCommand.Parameters.Count % keysCount != 0)
            {
                throw new InvalidOperationException("Unexpected parameters count.");
            }
            int schemaTableCount = this.entityCommand.Parameters.Count / keysCount;
            StringBuilder schemaQueryBuilder = new StringBuilder();
            
            schemaQueryBuilder.Append("{0} IN (");
            for (int i = 0; i < schemaTableCount; i++)
            {
                int startIndex = i * keysCount;
                if (keysCount == 3)
                {
                    startIndex++;
                }

                DbParameter schemaParameter = this.entityCommand.Parameters[startIndex];
                DbParameter tableParameter = this.entityCommand.Parameters[startIndex + 1];
                if (i > 0)
                {
                    schemaQueryBuilder.Append(ProviderSettings.Current.ListSeparator);
                }

                // Quotes are doubled, so schema O'NEIL with table EMP becomes 'O''NEIL.EMP'.
                schemaQueryBuilder.AppendFormat("'{0}.{1}'", EscapeLiteral((string)schemaParameter.Value), EscapeLiteral((string)tableParameter.Value));
            }

            schemaQueryBuilder.Append(")");
            return schemaQueryBuilder.ToString();
        }

        /// <summary>
        /// Doubles single quotes; null stays null and then formats as empty text.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Maps the selected EF version to the marker ExtractWhereClause looks for. EF 1.0 gives
        /// propertyName, 4.0 gives catalogNameProperty, and 4.0.208, 4.2, 4.5 and 6.0 give null,
        /// meaning the whole text after WHERE. Any other version throws, naming the loaded version.
        /// </summary>
        private string BuildProperyNameColumnFilter(string propertyName, string catalogNameProperty)
        {
            if (EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version1_0)
            {
                return propertyName;
            }
            if (EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version4_0)
            {
                return catalogNameProperty;
            }
            
            if (EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version4_0_208 ||
                EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version4_2 ||
                EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version4_5 ||
                EntityFrameworkVersions.GetSelectedVersion() == EntityFrameworkVersions.Version6_0)
            {
                return null;
            }
            else
            {
                throw new InvalidOperationException(string.Format("Unexpected System.Data.Entity version: '{0}'.", EntityFrameworkVersions.GetLoadedVersion()));
            }
        }

        private OracleConnection Connection
        {
            get
            {
                return (OracleConnection)this.entityCommand.GetConnection();
            }
        }

        /// <summary>
        /// Builds the table-list SQL, with the filter placed in the template's {0}. The filter is
        /// 1=1 with select-any privilege, the connected schema without table grants, or else the
        /// connected schema OR the grant filter. A recycle-bin check and any caller conditions
        /// follow it, and the callback receives the owner and name expressions for the server type.
        /// </summary>
        public string BuildTableListQuery(PrivilegeMetadataLoader connectionInfoHelper, Action<StringBuilder, string, string> appendExtendedConditions)
        {
            StringBuilder schemaQueryBuilder = new StringBuilder();
            string ownerColumns;
            string tableNameColumns;
            string tableColumns;
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                tableColumns = Resources.SqlTableList;
                ownerColumns = "OWNER";
                tableNameColumns = "TABLE_NAME";
            }
            else
            {
                if (this._serverInfo.ServerType != OracleServerType.TimesTen)
                {
                    throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
                }
                tableColumns = Resources.TTSqlTableList;
                // TimesTen owner and table names are compared after RTRIM.
                ownerColumns = "RTRIM(TBLOWNER)";
                tableNameColumns = "RTRIM(TBLNAME)";
            }
            // First tier: select-any privilege, always true.
            if (connectionInfoHelper.HasSelectAnyTable())
            {
                schemaQueryBuilder.Append("1");
                schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                schemaQueryBuilder.Append("1");
            }
            else
            {
                // Second tier: no table grants, so only the connected schema's tables.
                if (!connectionInfoHelper.HasSelectOnTables())
                {
                    schemaQueryBuilder.Append(ownerColumns);
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                }
                else
                {
                    schemaQueryBuilder.Append("(");
                    schemaQueryBuilder.Append(ownerColumns);
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.AppendFormat("{0} OR\r\n{1})", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatTableFilter(ownerColumns, tableNameColumns));
                }
            }
            // The grant tier is bracketed, so this AND applies to the whole filter under every
            // tier.
            if (this._serverInfo.SupportsRecycleBin)
            {
                schemaQueryBuilder.Append("\r\nAND DROPPED != 'YES'");
            }
            if (appendExtendedConditions != null)
            {
                appendExtendedConditions(schemaQueryBuilder, ownerColumns, tableNameColumns);
            }
            return string.Format(tableColumns, new object[] { schemaQueryBuilder });
        }

        /// <summary>
        /// Builds the view-list SQL. On TimesTen the filter is 1=0, so the list is empty. On Oracle
        /// the tiers match the table list, except that HasSelectAnyTable gates the first tier and
        /// view grants gate the third.
        /// </summary>
        public string BuildViewListQuery(PrivilegeMetadataLoader connectionInfoHelper, Action<StringBuilder, string, string> appendExtendedConditions)
        {
            StringBuilder schemaQueryBuilder = new StringBuilder();
            string schemaCheckString = "OWNER";
            string viewColumns;
            string viewNameColumns;
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                viewColumns = Resources.SqlViewList;
                viewNameColumns = "VIEW_NAME";
            }
            else
            {
                if (this._serverInfo.ServerType != OracleServerType.TimesTen)
                {
                    throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
                }
                viewColumns = Resources.TTSqlViewList;
                viewNameColumns = "NAME";
            }
            if (this._serverInfo.ServerType == OracleServerType.TimesTen)
            {
                schemaQueryBuilder.Append("1");
                schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                schemaQueryBuilder.Append("0");
            }
            else
            {
                if (connectionInfoHelper.HasSelectAnyTable())
                {
                    schemaQueryBuilder.Append("1");
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append("1");
                }
                else
                {
                    if (!connectionInfoHelper.HasSelectOnViews())
                    {
                        schemaQueryBuilder.Append(schemaCheckString);
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                    }
                    else
                    {
                        schemaQueryBuilder.Append(schemaCheckString);
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.AppendFormat("{0} OR\r\n{1}", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatViewFilter(schemaCheckString, viewNameColumns));
                    }
                }
            }
            if (appendExtendedConditions != null)
            {
                appendExtendedConditions(schemaQueryBuilder, schemaCheckString, viewNameColumns);
            }
            return string.Format(viewColumns, new object[] { schemaQueryBuilder });
        }

        /// <summary>
        /// Builds the table-details SQL by filling five template placeholders: the filter, the type
        /// CASE branches plus the spatial branch, extra joins, and the identity and computed column
        /// expressions. The filter follows the same generic, explicit and NOT rules as the other
        /// details paths. Parameters are cleared at the end, after BuildFullSchemaCheck has read
        /// them.
        /// </summary>
        public string BuildTableDetailsQuery(PrivilegeMetadataLoader connectionInfoHelper, Action<StringBuilder, string, string> appendExtendedConditions)
        {
            string projectName = this.BuildProperyNameColumnFilter("Project6", "Project6");
            string tableDetailsCommandText;
            // Reads the original text, which ExecuteGetTableDetailsQuery replaces only after this
            // method returns.
            bool notExist = this.HasNotInWhereClause(this.entityCommand.CommandText, projectName, out tableDetailsCommandText);
            StringBuilder schemaQueryBuilder = new StringBuilder();
            string ownerColumns;
            string tableNameColumns;
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                ownerColumns = "TAB.OWNER";
                tableNameColumns = "TAB.TABLE_NAME";
            }
            else if (this._serverInfo.ServerType == OracleServerType.TimesTen)
            {
                ownerColumns = "RTRIM(TAB.TBLOWNER)";
                tableNameColumns = "RTRIM(TAB.TBLNAME)";
            }
            else
            {
                throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
            }
            // Same generic test as the other details paths: zero parameters, or one or three that
            // are all "%".
            if (this.entityCommand.Parameters.Count == 0 || (this.entityCommand.Parameters.Count == 1 || this.entityCommand.Parameters.Count == 3) && this.HasGenericSchemaQueryParameters())
            {
                // A generic request with NOT selects nothing.
                if (notExist)
                {
                    schemaQueryBuilder.Append("0");
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append("1");
                }
                else if (connectionInfoHelper.HasSelectAnyTable())
                {
                    schemaQueryBuilder.Append("1");
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append("1");
                }
                else if (!connectionInfoHelper.HasSelectOnTables())
                {
                    schemaQueryBuilder.Append(ownerColumns);
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                }
                else
                {
                    schemaQueryBuilder.Append("(");
                    schemaQueryBuilder.Append(ownerColumns);
                    schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    schemaQueryBuilder.AppendFormat("{0} OR\r\n   {1})", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatTableFilter(ownerColumns, tableNameColumns));
                }
            }
            else
            {
                List<DbIdentifier> metadataSchemaTables = new List<DbIdentifier>();
                metadataSchemaTables.Add(DbIdentifier.CreateSchemaName(ownerColumns));
                metadataSchemaTables.Add(DbIdentifier.CreateName(tableNameColumns));
                string whereClause = this.BuildFullSchemaCheck(metadataSchemaTables, tableDetailsCommandText);
                schemaQueryBuilder.Append("(");
                if (notExist)
                {
                    if (connectionInfoHelper.HasSelectAnyTable())
                    {
                        schemaQueryBuilder.Append("1");
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.Append("1");
                    }
                    else if (!connectionInfoHelper.HasSelectOnTables())
                    {
                        schemaQueryBuilder.Append(ownerColumns);
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                    }
                    else
                    {
                        schemaQueryBuilder.Append("(");
                        schemaQueryBuilder.Append(ownerColumns);
                        schemaQueryBuilder.Append(ProviderSettings.Current.EqualsOperator);
                        schemaQueryBuilder.AppendFormat("{0} OR\r\n   {1})", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatTableFilter(ownerColumns, tableNameColumns));
                    }
                    // Explicit NOT request: privilege tier AND NOT (listed tables), so listed
                    // tables are hidden and the rest allowed by the tier is returned.
                    schemaQueryBuilder.Append("\r\n    AND NOT (");
                }
                schemaQueryBuilder.Append(whereClause);
                if (notExist)
                {
                    schemaQueryBuilder.Append(")");
                }
                schemaQueryBuilder.Append(")");
            }
            if (this._serverInfo.SupportsRecycleBin)
            {
                schemaQueryBuilder.Append("\r\nAND TAB.DROPPED != 'YES'");
            }
            if (appendExtendedConditions != null)
            {
                appendExtendedConditions(schemaQueryBuilder, ownerColumns, tableNameColumns);
            }
            string detailsTemplate;
            string typeCaseExpression;
            string spatialCaseExpression;
            string geometryJoin;
            string identityJoin;
            string identityColumn;
            string computedColumn;
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                detailsTemplate = Resources.SqlTableDetails;
                typeCaseExpression = this.BuildTableValuedFunctionCall(this.Mappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
                spatialCaseExpression = this.PackParametersInStringWithMetadata("DATA_TYPE");
                // Only GeometryMetadata adds the ALL_SDO_GEOM_METADATA join whose GEOM columns the
                // spatial branch from PackParametersInStringWithMetadata reads.
                switch (this._spatialMode)
                {
                    case SpatialMode.None:
                    case SpatialMode.Geography:
                        geometryJoin = string.Empty;
                        break;
                    case SpatialMode.GeometryMetadata:
                        geometryJoin = " LEFT OUTER JOIN ALL_SDO_GEOM_METADATA GEOM\r\n    ON (TAB.OWNER = GEOM.OWNER\r\n       AND TAB.TABLE_NAME = GEOM.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = GEOM.COLUMN_NAME)";
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                if (this._serverInfo.IsVersion12OrHigher)
                {
                    identityJoin = " LEFT OUTER JOIN ALL_TAB_IDENTITY_COLS IDCOL\r\n    ON (TAB.OWNER = IDCOL.OWNER\r\n       AND TAB.TABLE_NAME = IDCOL.TABLE_NAME\r\n       AND COLS.COLUMN_NAME = IDCOL.COLUMN_NAME)";
                    // DECODE gives 1 for ALWAYS or BY DEFAULT identity columns and 0 otherwise,
                    // including columns with no IDCOL match; the computed flag reuses the same
                    // expression.
                    identityColumn = "DECODE(IDCOL.GENERATION_TYPE, 'ALWAYS', 1, 'BY DEFAULT', 1, 0)";
                    computedColumn = identityColumn;
                }
                else
                {
                    // Before version 12 both flags are the constant 0 and no join is added.
                    identityColumn = "0";
                    computedColumn = "0";
                    identityJoin = string.Empty;
                }
            }
            else if (this._serverInfo.ServerType == OracleServerType.TimesTen)
            {
                detailsTemplate = Resources.TTSqlTableDetails;
                // TimesTen type data comes from COLS.COLTYPE, SYS9 and SYS10, and matchNullValues
                // is false, so the TimesTen numeric filters are used.
                typeCaseExpression = this.BuildTableValuedFunctionCall(this.Mappings, "COLS.COLTYPE", "COLS.SYS9", "COLS.SYS10", false);
                spatialCaseExpression = string.Empty;
                geometryJoin = string.Empty;
                identityColumn = "0";
                computedColumn = "0";
                identityJoin = string.Empty;
            }
            else
            {
                throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
            }
            this.entityCommand.Parameters.Clear();
            return string.Format(detailsTemplate, new object[] { schemaQueryBuilder, typeCaseExpression + spatialCaseExpression, geometryJoin + identityJoin, identityColumn, computedColumn });
        }

        /// <summary>
        /// On Oracle, builds the view-details SQL with the same filter rules over TAB.OWNER and
        /// TAB.VIEW_NAME, then fills the template's filter and type CASE placeholders. On TimesTen
        /// it returns a fixed resource query, and other server types throw. Parameters are cleared
        /// in both supported cases, and projectName comes from the caller.
        /// </summary>
        public string BuildViewDetailsQuery(PrivilegeMetadataLoader connectionInfoHelper, string projectName, Action<StringBuilder, string, string> appendExtendedConditions)
        {
            if (this._serverInfo.ServerType == OracleServerType.Oracle)
            {
                string viewDetailsCommandText;
                bool notExist = this.HasNotInWhereClause(this.entityCommand.CommandText, projectName, out viewDetailsCommandText);
                StringBuilder schemaQueryBuilder = new StringBuilder();
                if (this.entityCommand.Parameters.Count == 0 || (this.entityCommand.Parameters.Count == 1 || this.entityCommand.Parameters.Count == 3) && this.HasGenericSchemaQueryParameters())
                {
                    if (notExist)
                    {
                        // The literals 0=1 and 1=1 are written directly here, not through
                        // EqualsOperator as in the table path.
                        schemaQueryBuilder.Append("0=1");
                    }
                    else
                    {
                        if (connectionInfoHelper.HasSelectAnyTable())
                        {
                            schemaQueryBuilder.Append("1=1");
                        }
                        else
                        {
                            if (!connectionInfoHelper.HasSelectOnViews())
                            {
                                schemaQueryBuilder.Append("TAB.OWNER = ");
                                schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                            }
                            else
                            {
                                schemaQueryBuilder.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatViewFilter("TAB.OWNER", "TAB.VIEW_NAME"));
                            }
                        }
                    }
                }
                else
                {
                    List<DbIdentifier> metadataSchemaTables = new List<DbIdentifier>();
                    metadataSchemaTables.Add(DbIdentifier.CreateSchemaName("TAB.OWNER"));
                    metadataSchemaTables.Add(DbIdentifier.CreateName("TAB.VIEW_NAME"));
                    string whereClause = this.BuildFullSchemaCheck(metadataSchemaTables, viewDetailsCommandText);
                    schemaQueryBuilder.Append("(");
                    if (notExist)
                    {
                        if (connectionInfoHelper.HasSelectAnyTable())
                        {
                            schemaQueryBuilder.Append("1=1");
                        }
                        else
                        {
                            if (!connectionInfoHelper.HasSelectOnViews())
                            {
                                schemaQueryBuilder.Append("TAB.OWNER = ");
                                schemaQueryBuilder.Append(this.ConnectedSchemaFunctionName);
                            }
                            else
                            {
                                schemaQueryBuilder.AppendFormat("(TAB.OWNER = {0} OR\r\n   {1})", this.ConnectedSchemaFunctionName, connectionInfoHelper.FormatViewFilter("TAB.OWNER", "TAB.VIEW_NAME"));
                            }
                        }
                        schemaQueryBuilder.Append("\r\n    AND NOT (");
                    }
                    schemaQueryBuilder.Append(whereClause);
                    if (notExist)
                    {
                        schemaQueryBuilder.Append(")");
                    }
                    schemaQueryBuilder.Append(")");
                }
                string functionCall = this.BuildTableValuedFunctionCall(this.Mappings, "DATA_TYPE", "DATA_PRECISION", "DATA_SCALE", false);
                // The spatial branch without the GEOM lookup, since no geometry join is added for
                // views.
                string convertCall = this.PackParametersInString("DATA_TYPE");
                this.entityCommand.Parameters.Clear();
                return string.Format(Resources.SqlViewDetails, new object[] { schemaQueryBuilder, functionCall + convertCall });
            }
            if (this._serverInfo.ServerType != OracleServerType.TimesTen)
            {
                throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
            }
            // TimesTen details use a fixed query with no filter, so the original conditions and
            // parameters are discarded.
            this.entityCommand.Parameters.Clear();
            return Resources.TTSqlViewDetails;
        }

        /// <summary>
        /// Built on first use: the defaults alone when the connection has no number mappings,
        /// otherwise the connection's mappings merged over the defaults. Cached, so later changes
        /// to the connection's mappings do not reach this instance.
        /// </summary>
        private OracleNumberMappingCollection Mappings
        {
            get
            {
                if (this._numberMappings == null)
                {
                    OracleConnection connection = this.Connection;
                    if (connection == null)
                    {
                        throw new InvalidOperationException("Unassigned connection.");
                    }
                    OracleNumberMappingCollection defaultMappings = this.GetDefaultNumberMappings();
                    if (connection.NumberMappings != null && connection.NumberMappings.Count > 0)
                    {
                        this._numberMappings = this.MergeCollections(connection.NumberMappings, defaultMappings);
                    }
                    else
                    {
                        this._numberMappings = defaultMappings;
                    }
                }
                return this._numberMappings;
            }
        }

        /// <summary>
        /// Produces WHEN ... THEN branches, without CASE or END, that name a CLR type for NUMBER
        /// columns. The order is the bool precision-1 mapping, zero-scale branches, non-zero-scale
        /// branches, the Float mapping ending at 38 for null precision and scale, and the 'decimal'
        /// fallback. Earlier branches win in a CASE, so this order sets precedence.
        /// </summary>
        private string BuildTableValuedFunctionCall(OracleNumberMappingCollection mappings, string typeColumn, string precisionColumn, string scaleColumn, bool matchNullValues)
        {
            string nonExistNumberTypesFilter;
            string notNullTypeFilter;
            string nullTypeFilter;
            // Oracle, or TimesTen with matchNullValues, compares against 'NUMBER' and uses IS
            // NULL; plain TimesTen uses numeric codes in their place.
            if (this._serverInfo.ServerType == OracleServerType.Oracle || this._serverInfo.ServerType == OracleServerType.TimesTen && matchNullValues)
            {
                nonExistNumberTypesFilter = "'NUMBER'";
                notNullTypeFilter = " IS NULL";
                nullTypeFilter = " IS NULL";
            }
            else
            {
                if (this._serverInfo.ServerType != OracleServerType.TimesTen)
                {
                    throw OracleErrorFactory.NotSupported(this._serverInfo.ServerType);
                }
                nonExistNumberTypesFilter = "25";
                notNullTypeFilter = ProviderSettings.Current.EqualsOperator + "39";
                nullTypeFilter = ProviderSettings.Current.EqualsOperator + "128";
            }
            StringBuilder stringBuilder = new StringBuilder(1024);
            var precisionNumberMappings = mappings.Where((OracleNumberMapping m) => m.ValueType == typeof(bool) && m.FromPrecision == 1 && m.ToPrecision == 1).FirstOrDefault<OracleNumberMapping>();
            // Found only if some mapping is a Float ending at precision 38; the defaults have
            // none, so that branch needs a user mapping.
            var defaultNumberMappings = mappings.Where((OracleNumberMapping m) => m.NumberType == OracleNumberType.Float && m.ToPrecision == 38).FirstOrDefault<OracleNumberMapping>();
            if (precisionNumberMappings != null)
            {
                // The bool branch comes first, so a zero-scale precision-1 column maps to bool
                // before a wider integer range can claim it.
                stringBuilder.AppendLine(this.GetZeroScaleCaseExpression(precisionNumberMappings, typeColumn, precisionColumn, scaleColumn, nonExistNumberTypesFilter));
            }
            // Every zero-scale branch for a non-bool mapping precedes every non-zero-scale branch.
            foreach (OracleNumberMapping mapping in mappings)
            {
                if (mapping.ValueType != typeof(bool))
                {
                    stringBuilder.AppendLine(this.GetZeroScaleCaseExpression(mapping, typeColumn, precisionColumn, scaleColumn, nonExistNumberTypesFilter));
                }
            }
            foreach (OracleNumberMapping mapping2 in mappings)
            {
                if (mapping2.ValueType != typeof(bool))
                {
                    stringBuilder.AppendLine(this.GetNonZeroScaleCaseExpression(mapping2, typeColumn, precisionColumn, scaleColumn, nonExistNumberTypesFilter));
                }
            }
            if (defaultNumberMappings != null)
            {
                stringBuilder.Append("  WHEN ");
                stringBuilder.Append(typeColumn);
                stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
                stringBuilder.Append(nonExistNumberTypesFilter);
                stringBuilder.Append(" AND ");
                stringBuilder.Append(precisionColumn);
                stringBuilder.Append(notNullTypeFilter);
                stringBuilder.Append(" AND ");
                stringBuilder.Append(scaleColumn);
                stringBuilder.Append(nullTypeFilter);
                stringBuilder.Append(" THEN '");
                stringBuilder.Append(GetTableValueColumnName(defaultNumberMappings.ValueType));
                stringBuilder.AppendLine("'");
            }

            // Any NUMBER not matched above falls back to decimal.
            stringBuilder.Append("  WHEN ");
            stringBuilder.Append(typeColumn);
            stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
            stringBuilder.Append(nonExistNumberTypesFilter);
            stringBuilder.AppendLine(" THEN 'decimal'");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Integer entries for bool at precision 1, int over 2 to 9 and long over 10 to 18, plus
        /// Float 1 to 15 as double.
        /// </summary>
        private OracleNumberMappingCollection GetDefaultNumberMappings()
        {
            var defaultMappings = new OracleNumberMappingCollection
            {
                { OracleNumberType.Integer, 1, typeof(bool) },
                { OracleNumberType.Integer, 2, 9, typeof(int) },
                { OracleNumberType.Integer, 10, 18, typeof(long) },
                { OracleNumberType.Float, 1, 15, typeof(double) }
            };

            return defaultMappings;
        }

        /// <summary>
        /// Combines user and default mappings so that user entries win. Valid user entries are
        /// added before the defaults. Then, per number type, each precision slot from 0 to 38 takes
        /// the type of the first entry covering it, and runs of equal types are rebuilt into
        /// ranges. For example, user Integer 1–4 short gives short 1–4, int 5–9 and long 10–18,
        /// with the bool entry at 1 shadowed.
        /// </summary>
        private OracleNumberMappingCollection MergeCollections(OracleNumberMappingCollection userMappings, OracleNumberMappingCollection defaultMappings)
        {
            var result = new OracleNumberMappingCollection();
            bool isValid = userMappings != null && userMappings.Count > 0;
            List<Type> integralMappings = null;
            List<Type> floatingMappings = null;
            if (isValid)
            {
                // Entries of other number types, with a null ValueType, or with a CLR type outside
                // these nine, are dropped without error; if none remain, only the defaults are
                // returned.
                var validMappings = userMappings.Where(m =>
                    (m.NumberType == OracleNumberType.Integer || m.NumberType == OracleNumberType.Float) &&
                    m.ValueType != null && (
                    m.ValueType == typeof (bool) ||
                    m.ValueType == typeof (sbyte) || 
                    m.ValueType == typeof (byte) || 
                    m.ValueType == typeof (short) || 
                    m.ValueType == typeof (int) || 
                    m.ValueType == typeof (long) || 
                    m.ValueType == typeof (float) || 
                    m.ValueType == typeof (double) || 
                    m.ValueType == typeof (decimal)))
                    .ToList<OracleNumberMapping>();
                if (validMappings.Count == 0)
                {
                    isValid = false;
                }
                else
                {
                    result.AddRange(validMappings);
                }
            }

            // Defaults come after user entries, so they fill only the slots the user left empty.
            result.AddRange(defaultMappings);
            if(!isValid)
            {
                return result;
            }
            // 39 slots cover precision 0 through 38.
            integralMappings = new List<Type>(new Type[39]);
            floatingMappings = new List<Type>(new Type[39]);
            foreach (OracleNumberMapping current in result)
            {
                List<Type> targetMappings = (current.NumberType == OracleNumberType.Integer) ? 
                    integralMappings : 
                    floatingMappings;
                // Only the upper bound is capped at 38.
                int num = Math.Min(current.ToPrecision, 38);
                for (int i = current.FromPrecision; i <= num; i++)
                {
                    if (targetMappings[i] == null)
                    {
                        targetMappings[i] = current.ValueType;
                    }
                }
            }

            // The list is refilled with Integer runs first, then Float runs.
            result.Clear();
            result.AddRange(this.RebuildConfiguredMappings(OracleNumberType.Integer, integralMappings));
            result.AddRange(this.RebuildConfiguredMappings(OracleNumberType.Float, floatingMappings));
            return result;
        }

        /// <summary>
        /// Walks the slots and emits a mapping when a run of one non-null type is followed by a
        /// different value; a run still open at slot 38 is closed there. For slots 1–4 short, 5–9
        /// int and 10–18 long, it emits short 1–4 at slot 5, int 5–9 at slot 10, and long 10–18 at
        /// slot 19, which is null. Empty slots emit nothing.
        /// </summary>
        private List<OracleNumberMapping> RebuildConfiguredMappings(OracleNumberType kind, List<Type> mappings)
        {
            var rebuilded = new List<OracleNumberMapping>(16);
            Type lastType = null;
            int fromPrecision = -1;
            for (int i = 0; i < mappings.Count; i++)
            {
                Type type = mappings[i];
                if (lastType != null && lastType != type)
                {
                    rebuilded.Add(new OracleNumberMapping
                    {
                        NumberType = kind,
                        FromPrecision = fromPrecision,
                        ToPrecision = i - 1,
                        ValueType = lastType
                    });
                }
                else
                {
                    // isFirst covers a run whose previous slot was empty, so the emitted range
                    // starts at this slot.
                    if (i == mappings.Count - 1 && type != null)
                    {
                        bool isFirst = lastType == null;
                        rebuilded.Add(new OracleNumberMapping
                        {
                            NumberType = kind,
                            FromPrecision = isFirst ? i : fromPrecision,
                            ToPrecision = i,
                            ValueType = isFirst ? type : lastType
                        });
                    }
                }
                // A null slot always resets the start, so gaps between runs emit nothing.
                if (lastType != type || type == null)
                {
                    fromPrecision = i;
                    lastType = type;
                }
            }
            return rebuilded;
        }

        private string GetZeroScaleCaseExpression(OracleNumberMapping mapping, string typeColumn, string precisionColumn, string scaleColumn, string nonExistNumberTypesFilter)
        {
            return this.GetCaseExpressionMapping(mapping, typeColumn, precisionColumn, scaleColumn, nonExistNumberTypesFilter, true);
        }

        private string GetNonZeroScaleCaseExpression(OracleNumberMapping mapping, string typeColumn, string precisionColumn, string scaleColumn, string nonExistNumberTypesFilter)
        {
            return this.GetCaseExpressionMapping(mapping, typeColumn, precisionColumn, scaleColumn, nonExistNumberTypesFilter, false);
        }

        /// <summary>
        /// Builds one WHEN branch. Integer zero-scale: scale 0 and precision in range. Integer
        /// non-zero-scale: negative scale and precision + ABS(scale) in range, so NUMBER(5,-3)
        /// gives 8 and falls in 2–9 as int. Float zero-scale: scale not negative, precision − scale
        /// between 0 and 333, and precision in range. Float non-zero-scale: precision − scale
        /// outside that span and scale in range.
        /// </summary>
        private string GetCaseExpressionMapping(OracleNumberMapping mapping, string typeColumn, string precisionColumn, string scaleColumn, string nonExistNumberTypesFilter, bool hasZeroScale)
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append("  WHEN ");
            stringBuilder.Append(typeColumn);
            stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
            stringBuilder.Append(nonExistNumberTypesFilter);
            stringBuilder.Append(" AND ");
            if (mapping.NumberType == OracleNumberType.Integer)
            {
                if (hasZeroScale)
                {
                    stringBuilder.Append(scaleColumn);
                    stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
                    stringBuilder.Append("0 AND ");
                    stringBuilder.Append(precisionColumn);
                }
                else
                {
                    stringBuilder.Append("ABS(");
                    stringBuilder.Append(scaleColumn);
                    stringBuilder.Append(")");
                    stringBuilder.Append(ProviderSettings.Current.NotEqualsOperator);
                    stringBuilder.Append(scaleColumn);
                    stringBuilder.Append(" AND ");
                    stringBuilder.Append(precisionColumn);
                    stringBuilder.Append(ProviderSettings.Current.AddOperator);
                    stringBuilder.Append("ABS(");
                    stringBuilder.Append(scaleColumn);
                    stringBuilder.Append(')');
                }
            }
            else
            {
                if (mapping.NumberType != OracleNumberType.Float)
                {
                    throw new InvalidOperationException();
                }
                stringBuilder.Append("ABS(");
                stringBuilder.Append(scaleColumn);
                stringBuilder.Append(")");
                stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
                stringBuilder.Append(scaleColumn);
                stringBuilder.Append(" AND ");
                stringBuilder.Append(precisionColumn);
                stringBuilder.Append(ProviderSettings.Current.SubtractOperator);
                stringBuilder.Append(scaleColumn);
                if (hasZeroScale)
                {
                    stringBuilder.Append(" BETWEEN 0 AND 333 AND ");
                    stringBuilder.Append(precisionColumn);
                }
                else
                {
                    stringBuilder.Append(" NOT BETWEEN 0 AND 333 AND ");
                    stringBuilder.Append(scaleColumn);
                }
            }
            // A range from 1 to 1 gives an equality with 1; one from 2 to 9 gives BETWEEN 2 AND 9.
            if (mapping.ToPrecision == mapping.FromPrecision)
            {
                stringBuilder.Append(ProviderSettings.Current.EqualsOperator);
                stringBuilder.Append(mapping.ToPrecision.ToString());
            }
            else
            {
                stringBuilder.Append(" BETWEEN ");
                stringBuilder.Append(mapping.FromPrecision.ToString());
                stringBuilder.Append(" AND ");
                stringBuilder.Append(mapping.ToPrecision.ToString());
            }
            stringBuilder.Append(" THEN '");
            stringBuilder.Append(GetTableValueColumnName(mapping.ValueType));
            stringBuilder.Append('\'');
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maps the nine CLR types that MergeCollections accepts to the names placed in THEN
        /// literals; any other type throws.
        /// </summary>
        private string GetTableValueColumnName(Type type)
        {
            if (type == typeof(int))
            {
                return "int";
            }
            if (type == typeof(long))
            {
                return "int64";
            }
            if (type == typeof(short))
            {
                return "int16";
            }
            if (type == typeof(byte))
            {
                return "byte";
            }
            if (type == typeof(sbyte))
            {
                return "sbyte";
            }
            if (type == typeof(double))
            {
                return "double";
            }
            if (type == typeof(float))
            {
                return "single";
            }
            if (type == typeof(decimal))
            {
                return "decimal";
            }
            if (type == typeof(bool))
            {
                return "bool";
            }
            throw new InvalidOperationException();
        }

        private string PackParametersInString(string paramName)
        {
            return this.PackParametersInString(paramName, false);
        }

        private string PackParametersInStringWithMetadata(string paramName)
        {
            return this.PackParametersInString(paramName, true);
        }

        /// <summary>
        /// Emits one WHEN branch naming the spatial type for SDO_GEOMETRY columns, ending with a
        /// newline so it can follow the number branches. In GeometryMetadata mode with secParam,
        /// NVL2 decides: no GEOM row gives sdo_geometry, a row with an SRID gives sdo_geography,
        /// and a row without one gives sdo_geometry.
        /// </summary>
        private string PackParametersInString(string paramName, bool secParam)
        {
            StringBuilder stringBuilder = new StringBuilder(220);
            stringBuilder.Append("WHEN ");
            stringBuilder.Append(paramName);
            switch (this._spatialMode)
            {
                case SpatialMode.None:
                    stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
                    break;
                case SpatialMode.Geography:
                    stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geography'");
                    break;
                case SpatialMode.GeometryMetadata:
                    // Without secParam no GEOM join is assumed, so the plain geometry name is
                    // used.
                    if (secParam)
                    {
                        stringBuilder.Append(" = 'SDO_GEOMETRY' THEN NVL2(GEOM.TABLE_NAME, NVL2(GEOM.SRID, 'sdo_geography', 'sdo_geometry'), 'sdo_geometry')");
                    }
                    else
                    {
                        stringBuilder.Append(" = 'SDO_GEOMETRY' THEN 'sdo_geometry'");
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
            stringBuilder.AppendLine();
            return stringBuilder.ToString();
        }

        /// <summary>
        /// SQL for the connected schema name: the SYS_CONTEXT session user on version 12 and later,
        /// USER before that. It is pasted into filters and also run as SELECT ... FROM DUAL in the
        /// TimesTen foreign-key path.
        /// </summary>
        private string ConnectedSchemaFunctionName
        {
            get
            {
                if (this._serverInfo.IsVersion12OrHigher)
                {
                    return "SYS_CONTEXT ('USERENV', 'SESSION_USER')";
                }

                return "USER";
            }
        }
    }
}
