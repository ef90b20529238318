/*
 * Builds a database-first model from command-line options and writes it out. Execute takes the
 * provider, connection string and template names from the options, falling back to a model
 * settings file. It then creates the context model and applies the templates or the loaded
 * settings. Next it binds and opens the vendor, gathers the selected tables, views, procedures and
 * functions, adds them to the model, saves it, generates code and, if enabled, sends a usage
 * event. The four object getters share one filter convention, read through IsEmpty, NotEmpty and
 * IsAll, and each relies on the connection opened earlier in Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EntityDeveloper.Common;

namespace EntityDeveloper.ConsoleApp
{
    class CreateModelCommand : CommandBase
    {
        /// <summary>
        /// Set once by the constructor and read by every step; each getter reads its own option
        /// list plus the other kinds' lists to decide whether to skip.
        /// </summary>
        private CreateModelOptions _options;

        public CreateModelCommand(CreateModelOptions options)
        {
            _options = options;
        }

        protected override void Execute()
        {
            #region Parse options

            string modelFile = GetModelFile();

            string loadedSettingsFile = null;

            ModelDescriptor descriptor;
            Vendor vendor;
            ContextModel model;
            string connectionProvider = null;
            string connectionString = null;
            IEnumerable<string> framework = null;

            // True when provider, connection or templates came on the command line; in that case
            // GetModelSettingsFile does not search the current directory when no settings file is
            // named.
            bool attachingToDatabaseWithTools = !String.IsNullOrEmpty(_options.Provider) || !String.IsNullOrEmpty(_options.Connection) || _options.Templates.Any();
            if (!attachingToDatabaseWithTools)
            {
                // Passing this check does not yet guarantee a provider: with only a model file
                // named, no settings file is loaded and the provider check below still throws.
                if (String.IsNullOrEmpty(_options.SettingsFile)
                    && String.IsNullOrEmpty(modelFile))
                {
                    throw new EDApplicationException("Required parameters are missing.");
                }
            }

            // A settings file is read when one was named or when no model file was given. Its
            // provider, connection and templates are defaults that the command-line options below
            // override.
            if (String.IsNullOrEmpty(modelFile) || !String.IsNullOrEmpty(_options.SettingsFile))
            {
                // Returns null only when no file was named and the tools options are in use; the
                // three defaults then stay null and must all come from the options.
                loadedSettingsFile = GetModelSettingsFile(_options.SettingsFile, attachingToDatabaseWithTools);
                if (!String.IsNullOrEmpty(loadedSettingsFile))
                {
                    ProjectFileLoader modelSettings = new ProjectFileLoader();
                    modelSettings.LoadFromFile(loadedSettingsFile);

                    connectionProvider = modelSettings.ConnectionProvider;
                    connectionString = modelSettings.ConnectionString;
                    framework = modelSettings.TemplateNames;
                }
            }

            // A non-empty --Provider overrides whatever the settings file supplied; the same
            // pattern follows for the connection string and the templates.
            if (!String.IsNullOrEmpty(_options.Provider))
            {
                connectionProvider = _options.Provider;
            }

            // The message names the source that should have supplied the value: the option when no
            // settings file was loaded, otherwise the file's attribute.
            if (String.IsNullOrEmpty(connectionProvider))
            {
                if (String.IsNullOrEmpty(loadedSettingsFile))
                {
                    throw new EDApplicationException("--Provider parameter is empty.");
                }
                else
                {
                    throw new EDApplicationException("Provider attribute is empty in model settings file.");
                }
            }

            if (!String.IsNullOrEmpty(_options.Connection))
            {
                connectionString = _options.Connection;
            }

            if (String.IsNullOrEmpty(connectionString))
            {
                if (String.IsNullOrEmpty(loadedSettingsFile))
                {
                    throw new EDApplicationException("--Connection parameter is empty.");
                }
                else
                {
                    throw new EDApplicationException("ConnectionString attribute is empty in model settings file.");
                }
            }

            // Templates replace the file's list only when at least one was given, so an empty
            // option list keeps the settings file's templates.
            if (_options.Templates != null && _options.Templates.Any())
            {
                framework = _options.Templates;
            }

            if (framework == null || !framework.Any())
            {
                if (String.IsNullOrEmpty(loadedSettingsFile))
                {
                    throw new EDApplicationException("--Templates parameter is empty.");
                }
                else
                {
                    throw new EDApplicationException("There are no templates in model settings file.");
                }
            }


            // The descriptor built from the template names decides the model type, its default
            // file extension and whether methods are supported (used in GetDatabaseObjects).
            descriptor = InitSettingsCommand.NormalizeTemplates(framework);
            model = descriptor.CreateContextModel();

            // Templates are applied by name only when there is no settings file; otherwise the
            // file's saved model settings are loaded into the new model instead.
            if (String.IsNullOrEmpty(loadedSettingsFile))
            {
                InitSettingsCommand.ApplyTemplates(model, descriptor, framework);
            }
            else
            {
                Services.GetModelSerializer(model).LoadModelSettings(loadedSettingsFile);
            }

            vendor = ProvidersManager.GetVendor(connectionProvider, connectionString);

            #endregion

            #region Init model

            // These assignments run after any settings were loaded, so the resolved provider and
            // connection string are the values the model keeps.
            model.Connection.ProviderName = connectionProvider;
            model.Connection.ConnectionString = connectionString;

            Services.InitVendor(model, vendor);

            // Name and namespace overrides are applied after vendor initialisation and only when
            // the option is non-empty.
            if (!String.IsNullOrEmpty(_options.ContextClass))
            {
                model.Name = _options.ContextClass;
            }

            if (!String.IsNullOrEmpty(_options.DefaultNamespace))
            {
                model.SetDefaultNamespace(_options.DefaultNamespace);
            }

            if (!String.IsNullOrEmpty(_options.ContextNamespace))
            {
                model.SetContextNamespace(_options.ContextNamespace);
            }

            // Must precede GetDatabaseObjects, because all schema and object metadata is read
            // through this vendor; a failed open prints Failed and rethrows, ending the command.
            OpenConnection(vendor);

            List<DbSchemaObject> selectedObjects = GetDatabaseObjects(descriptor, vendor);

            // The list may be empty (every kind skipped or nothing matched); it is still passed on
            // and the model is still saved.
            Services.GetActionProvider(model).AddDbObjectsToModel(selectedObjects);

            #endregion

            #region Save model

            // A model file name is derived only when none was given. For example, settings file
            // C:\work\Shop.edps becomes C:\work\Shop plus the descriptor's default extension; with
            // neither file, ResolveModelFile is tried and then "Model" plus the extension is used.
            if (String.IsNullOrEmpty(modelFile))
            {
                if (!String.IsNullOrEmpty(loadedSettingsFile))
                {
                    modelFile = Path.ChangeExtension(loadedSettingsFile, descriptor.DefaultFileExtension);
                }
                else
                {
                    modelFile = ResolveModelFile(null, false);
                    if (String.IsNullOrEmpty(modelFile))
                    {
                        modelFile = "Model" + descriptor.DefaultFileExtension;
                    }
                }

            }

            SaveModel(model, modelFile);

            #endregion

            // Code generation runs only after a successful save, since SaveModel rethrows on
            // failure.
            GenerateCodeCommand.GenerateCode(model);
            // The usage event is sent only when this general option is set; the stored value is
            // cast directly to bool.
            if ((bool)Devart.Shell.ServiceManager.Options.GetValue("GeneralOptions", "AutomaticallySendUsageStatistics"))
            {
                UsageStatisticsHelper.SendCreateModelEvent(model, "DatabaseFirst");
            }
        }

        /// <summary>
        /// Returns the --ModelFile value unchanged, possibly null or empty. For an existing file,
        /// --Force only prints a warning; otherwise the user is asked repeatedly until the trimmed,
        /// upper-cased answer is Y, YES, N or NO, and N or NO ends the process with exit code -1.
        /// </summary>
        private string GetModelFile()
        {
            string modelFile = _options.ModelFile;

            if (!String.IsNullOrEmpty(modelFile) && File.Exists(modelFile))
            {
                if (_options.Force)
                {
                    ConsoleOutput.Write(String.Format("The file '{0}' already exists. The file will be overwritten.", modelFile));
                }
                else
                {
                    string answer;
                    do
                    {
                        ConsoleOutput.Write(String.Format("The file '{0}' already exists. Overwrite file? (Yes/No):", modelFile));
                        answer = Console.ReadLine();
                        answer = answer.Trim().ToUpperInvariant();
                        if (answer == "N" || answer == "NO")
                        {
                            Environment.Exit(-1);
                        }
                    } while (answer != "Y" && answer != "YES");
                }
            }

            return modelFile;
        }

        /// <summary>
        /// A named file must end in ".edps" and exist, and is returned as a full path. With no name
        /// and tools options in use it returns null. Otherwise the current directory must hold
        /// exactly one .edps file, else an exception is thrown after printing Failed.
        /// </summary>
        private string GetModelSettingsFile(string settingsFile, bool attachingToDatabaseWithTools)
        {
            if (!String.IsNullOrEmpty(settingsFile))
            {
                if (!settingsFile.EndsWith(".edps"))
                {
                    throw new EDApplicationException(String.Format("File '{0}' is not supported and cannot be loaded. Only files with .edps extensions are supported.", settingsFile));
                }

                if (!File.Exists(settingsFile))
                {
                    throw new EDApplicationException(String.Format("File '{0}' does not exist.", settingsFile));
                }

                settingsFile = new FileInfo(settingsFile).FullName;

                ConsoleOutput.WriteLine(String.Format("Using model settings file '{0}'.", settingsFile));
                return settingsFile;
            }

            if (attachingToDatabaseWithTools)
            {
                return null;
            }

            ConsoleOutput.Write("Searching for model settings file in current directory... ");
            // Only the top level of the current directory is searched; subfolders are not scanned.
            string[] filesInFolder = Directory.GetFiles(Directory.GetCurrentDirectory());
            List<string> settingsFiles = filesInFolder.Where(_ => _.EndsWith(".edps")).ToList();

            if (settingsFiles.Count == 1)
            {
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            else
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();

                if (settingsFiles.Count == 0)
                {
                    throw new EDApplicationException("No model settings file in current directory.");
                }

                if (settingsFiles.Count > 1)
                {
                    throw new EDApplicationException("Multiple model settings files in current directory.");
                }
            }

            // Reached only with exactly one match, because both other counts threw above.
            settingsFile = settingsFiles[0];
            ConsoleOutput.WriteLine(String.Format("  '{0}' file found.", settingsFile));
            return settingsFile;
        }

        private void OpenConnection(Vendor vendor)
        {
            ConsoleOutput.Write("Connecting... ");
            try
            {
                vendor.Open();
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }
        }

        /// <summary>
        /// isMethodSupported starts from the descriptor and is forced to false in two cases: both
        /// procedures and functions are [""], or both lists are empty while tables or views are
        /// named. For example, --Tables Orders with no procedure or function options gives false.
        /// The final value goes to the data source, and each getter then contributes its objects or
        /// null.
        /// </summary>
        private List<DbSchemaObject> GetDatabaseObjects(ModelDescriptor modelDescriptor, Vendor vendor)
        {
            List<DbSchemaObject> resultObjects = new List<DbSchemaObject>();

            bool isMethodSupported = modelDescriptor.IsMethodSupported;

            if (isMethodSupported)
            {
                if (IsEmpty(_options.Procedures) && IsEmpty(_options.Functions)
                    ||
                    !_options.Procedures.Any() && !_options.Functions.Any() && (NotEmpty(_options.Tables) || NotEmpty(_options.Views)))
                {
                    isMethodSupported = false;
                }
            }

            // Schemas are filtered here first, so the four getters below only see objects from the
            // selected schemas.
            List<DbSchema> schemas = GetSchemasWithOptions(modelDescriptor, vendor, isMethodSupported);

            // Each getter returns null when its kind is skipped, which these null checks absorb.
            List<DbTable> tables = GetTables(schemas);
            if (tables != null)
            {
                resultObjects.AddRange(tables);
            }

            List<DbView> views = GetViews(schemas);
            if (views != null)
            {
                resultObjects.AddRange(views);
            }

            List<DbProcedure> procedures = GetProcedures(schemas);
            if (procedures != null)
            {
                resultObjects.AddRange(procedures);
            }

            List<DbFunction> functions = GetFunctions(schemas);
            if (functions != null)
            {
                resultObjects.AddRange(functions);
            }

            // An empty result is reported but not treated as an error.
            if (!resultObjects.Any())
            {
                ConsoleOutput.WriteLine("  No database objects selected.");
            }

            return resultObjects;
        }

        /// <summary>
        /// Loads schemas through a LazyDbDataSource built with the given flag. Counts are printed
        /// and --Schemas is applied only when the server supports schemas; otherwise all schemas
        /// are returned and the option has no effect.
        /// </summary>
        private List<DbSchema> GetSchemasWithOptions(ModelDescriptor modelDescriptor, Vendor vendor, bool isMethodSupported)
        {
            ConsoleOutput.Write("Retrieving schemas metadata... ");
            List<DbSchema> schemas;
            try
            {
                // Any failure while building the data source or reading its schemas prints Failed
                // and is rethrown.
                schemas = new LazyDbDataSource(vendor, isMethodSupported).Schemas;
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

            if (vendor.ServerInfo.IsSchemasSupported)
            {
                ConsoleOutput.Write(String.Format("  {0} schema{1} found", schemas.Count, ConsoleOutput.Pluralize(schemas.Count > 1, "s")));
                if (_options.Verbose)
                {
                    ConsoleOutput.WriteLine(": '" + String.Join("', '", schemas.Select(x => x.Name)) + "'");
                }
                else
                {
                    ConsoleOutput.WriteEmptyLine();
                }

                if (_options.Schemas.Any())
                {
                    // Names are compared with ==, an exact case-sensitive match; requested names
                    // with no matching schema are silently dropped and can leave zero schemas.
                    IEnumerable<string> schemaNames = NormalizeTemplates(_options.Schemas);
                    schemas = schemas.Where(x => schemaNames.Any(y => x.Name == y)).ToList();

                    ConsoleOutput.Write(String.Format("  {0} schema{1} selected", schemas.Count, ConsoleOutput.Pluralize(schemas.Count > 1, "s")));
                    if (_options.Verbose)
                    {
                        ConsoleOutput.WriteLine(": '" + String.Join("', '", schemas.Select(x => x.Name)) + "'");
                    }
                    else
                    {
                        ConsoleOutput.WriteEmptyLine();
                    }
                }
            }
            return schemas;
        }

        /// <summary>
        /// Tables are skipped when the list is [""], or when it is empty while views, procedures or
        /// functions are named. For example, --Views V1 alone skips tables; with no object options
        /// at all, every table is taken. ["*"] takes all tables without filtering; any other list
        /// keeps only exact name matches.
        /// </summary>
        private List<DbTable> GetTables(List<DbSchema> schemas)
        {
            if (IsEmpty(_options.Tables) || (!_options.Tables.Any() && (NotEmpty(_options.Views) || NotEmpty(_options.Procedures) || NotEmpty(_options.Functions))))
            {
                ConsoleOutput.WriteLine("All tables are ignored.");
                return null;
            }

            List<DbTable> tables = new List<DbTable>();

            ConsoleOutput.Write("Retrieving tables metadata... ");
            try
            {
                // Enumeration happens inside the try so that a failure while reading table
                // metadata is reported as Failed before being rethrown.
                tables = schemas.SelectMany(x => x.Tables).ToList();
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

            ConsoleOutput.Write(String.Format("  {0} table{1} found", tables.Count, ConsoleOutput.Pluralize(tables.Count > 1, "s")));
            if (_options.Verbose)
            {
                ConsoleOutput.WriteLine(": '" + String.Join("', '", tables.Select(x => x.Name)) + "'");
            }
            else
            {
                ConsoleOutput.WriteEmptyLine();
            }

            // The found count is printed before filtering, so the output shows both found and
            // selected counts when a name list is given.
            if (_options.Tables.Any() && !IsAll(_options.Tables))
            {
                IEnumerable<string> tableNames = NormalizeTemplates(_options.Tables);
                tables = tables.Where(x => tableNames.Any(y => x.Name == y)).ToList();
                ConsoleOutput.Write(String.Format("  {0} table{1} selected", tables.Count, ConsoleOutput.Pluralize(tables.Count > 1, "s")));
                if (_options.Verbose)
                {
                    ConsoleOutput.WriteLine(": '" + String.Join("', '", tables.Select(x => x.Name)) + "'");
                }
                else
                {
                    ConsoleOutput.WriteEmptyLine();
                }
            }

            return tables;
        }

        /// <summary>
        /// Same skip, all and filter rules as GetTables, applied to views with tables, procedures
        /// and functions as the other kinds.
        /// </summary>
        private List<DbView> GetViews(List<DbSchema> schemas)
        {
            if (IsEmpty(_options.Views) || (!_options.Views.Any() && (NotEmpty(_options.Tables) || NotEmpty(_options.Procedures) || NotEmpty(_options.Functions))))
            {
                ConsoleOutput.WriteLine("All views are ignored.");
                return null;
            }

            ConsoleOutput.Write("Retrieving views metadata... ");
            List<DbView> views;
            try
            {
                // Views come only from the schema level; packages are not searched here, unlike
                // procedures and functions.
                views = schemas.SelectMany(x => x.Views).ToList();
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

            ConsoleOutput.Write(String.Format("  {0} view{1} found", views.Count, ConsoleOutput.Pluralize(views.Count > 1, "s")));
            if (_options.Verbose)
            {
                ConsoleOutput.WriteLine(": '" + String.Join("','", views.Select(x => x.Name)) + "'");
            }
            else
            {
                ConsoleOutput.WriteEmptyLine();
            }

            if (_options.Views.Any() && !IsAll(_options.Views))
            {
                IEnumerable<string> viewNames = NormalizeTemplates(_options.Views);
                views = views.Where(x => viewNames.Any(y => x.Name == y)).ToList();
                ConsoleOutput.Write(String.Format("  {0} view{1} selected", views.Count, ConsoleOutput.Pluralize(views.Count > 1, "s")));
                if (_options.Verbose)
                {
                    ConsoleOutput.WriteLine(": '" + String.Join("',  '", views.Select(x => x.Name)) + "'");
                }
                else
                {
                    ConsoleOutput.WriteEmptyLine();
                }
            }

            return views;
        }

        /// <summary>
        /// Same skip rules as GetTables, but the result also includes procedures inside each
        /// schema's packages; verbose output shows those as package.name.
        /// </summary>
        private List<DbProcedure> GetProcedures(List<DbSchema> schemas)
        {
            if (IsEmpty(_options.Procedures) || (!_options.Procedures.Any() && (NotEmpty(_options.Tables) || NotEmpty(_options.Views) || NotEmpty(_options.Functions))))
            {
                ConsoleOutput.WriteLine("All procedures are ignored.");
                return null;
            }

            List<DbProcedure> procedures = new List<DbProcedure>();

            ConsoleOutput.Write("Retrieving procedures metadata... ");
            try
            {
                procedures = schemas.SelectMany(x => x.Procedures).ToList();
                List<DbProcedure> packageProcedures = schemas.SelectMany(x => x.Packages).ToList().SelectMany(x => x.Procedures).ToList();
                procedures.AddRange(packageProcedures);
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

            ConsoleOutput.Write(String.Format("  {0} procedure{1} found", procedures.Count, ConsoleOutput.Pluralize(procedures.Count > 1, "s")));
            if (_options.Verbose)
            {
                ConsoleOutput.WriteLine(": '" + String.Join("', '", procedures.Select(x => x.Package == null ? x.Name : x.Package.Name + "." + x.Name)) + "'");
            }
            else
            {
                ConsoleOutput.WriteEmptyLine();
            }

            if (_options.Procedures.Any() && !IsAll(_options.Procedures))
            {
                IEnumerable<string> procedureNames = NormalizeTemplates(_options.Procedures);
                // Filtering compares only the bare Name, so a package procedure is selected by its
                // name without the package prefix, and a top-level and a package procedure sharing
                // a name are both kept.
                procedures = procedures.Where(x => procedureNames.Any(y => x.Name == y)).ToList();
                ConsoleOutput.Write(String.Format("  {0} procedure{1} selected", procedures.Count, ConsoleOutput.Pluralize(procedures.Count > 1, "s")));
                if (_options.Verbose)
                {
                    ConsoleOutput.WriteLine(": '" + String.Join("', '", procedures.Select(x => x.Package == null ? x.Name : x.Package.Name + "." + x.Name)) + "'");
                }
                else
                {
                    ConsoleOutput.WriteEmptyLine();
                }
            }

            // The Execute list sets LoadedResultSets on every kept procedure. ["*"] leaves the
            // flags untouched. [""] or an empty list sets all of them true. Otherwise listed names
            // get false and the rest true. The cast requires each object to be a LazyDbProcedure
            // and throws InvalidCastException otherwise.
            if (!IsAll(_options.Execute))
            {
                if (IsEmpty(_options.Execute) || !_options.Execute.Any())
                {
                    procedures.ForEach(x => ((LazyDbProcedure)x).LoadedResultSets = true);
                }
                else
                {
                    IEnumerable<string> executeNames = NormalizeTemplates(_options.Execute);
                    procedures.ForEach(x => ((LazyDbProcedure)x).LoadedResultSets = !executeNames.Any(y => x.Name == y));
                }
            }

            return procedures;
        }

        /// <summary>
        /// Mirrors GetProcedures for functions: the same skip rules, package functions appended,
        /// bare-name filtering and the same Execute handling through LazyDbFunction.
        /// </summary>
        private List<DbFunction> GetFunctions(List<DbSchema> schemas)
        {
            if (IsEmpty(_options.Functions) || (!_options.Functions.Any() && (NotEmpty(_options.Tables) || NotEmpty(_options.Views) || NotEmpty(_options.Procedures))))
            {
                ConsoleOutput.WriteLine("All functions are ignored.");
                return null;
            }

            List<DbFunction> functions = new List<DbFunction>();

            ConsoleOutput.Write("Retrieving functions metadata... ");
            try
            {
                functions = schemas.SelectMany(x => x.Functions).ToList();
                List<DbFunction> packageFunctions = schemas.SelectMany(x => x.Packages).ToList().SelectMany(x => x.Functions).ToList();
                functions.AddRange(packageFunctions);
                ConsoleOutput.ConsoleStatus.WriteOk();
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

            ConsoleOutput.Write(String.Format("  {0} function{1} found", functions.Count, ConsoleOutput.Pluralize(functions.Count > 1, "s")));
            if (_options.Verbose)
            {
                ConsoleOutput.WriteLine(": '" + String.Join("', '", functions.Select(x => x.Package == null ? x.Name : x.Package.Name + "." + x.Name)) + "'");
            }
            else
            {
                ConsoleOutput.WriteEmptyLine();
            }

            if (_options.Functions.Any() && !IsAll(_options.Functions))
            {
                IEnumerable<string> functionNames = NormalizeTemplates(_options.Functions);
                functions = functions.Where(x => functionNames.Any(y => x.Name == y)).ToList();
                ConsoleOutput.Write(String.Format("  {0} function{1} selected", functions.Count, ConsoleOutput.Pluralize(functions.Count > 1, "s")));
                if (_options.Verbose)
                {
                    ConsoleOutput.WriteLine(": '" + String.Join("', '", functions.Select(x => x.Package == null ? x.Name : x.Package.Name + "." + x.Name)) + "'");
                }
                else
                {
                    ConsoleOutput.WriteEmptyLine();
                }
            }

            if (!IsAll(_options.Execute))
            {
                if (IsEmpty(_options.Execute) || !_options.Execute.Any())
                {
                    functions.ForEach(x => ((LazyDbFunction)x).LoadedResultSets = true);
                }
                else
                {
                    IEnumerable<string> executeNames = NormalizeTemplates(_options.Execute);
                    // For example, --Execute F1 sets F1's flag false and every other kept
                    // function's flag true.
                    functions.ForEach(x => ((LazyDbFunction)x).LoadedResultSets = !executeNames.Any(y => x.Name == y));
                }
            }

            return functions;
        }

        /// <summary>
        /// True for any list with entries except the single-empty-string skip marker, so ["*"]
        /// counts as naming that kind and can cause other, empty kinds to be skipped.
        /// </summary>
        private bool NotEmpty(IEnumerable<string> type)
        {
            return type.Any() && !IsEmpty(type);
        }

        /// <summary>
        /// The skip marker: exactly one element equal to the empty string. [""] is true, while ["",
        /// "A"] and an empty list are false.
        /// </summary>
        private static bool IsEmpty(IEnumerable<string> type)
        {
            return type.Count() == 1 && type.First() == String.Empty;
        }

        /// <summary>
        /// Exactly one "*" element; ["*", "Orders"] is false, so "*" is then treated as an ordinary
        /// name during filtering.
        /// </summary>
        private static bool IsAll(IEnumerable<string> type)
        {
            return type.Count() == 1 && type.First() == "*";
        }

        /// <summary>
        /// Saves through the model's serializer and prints the full path of the written file; any
        /// failure prints Failed and is rethrown to Execute, which then skips code generation.
        /// </summary>
        private void SaveModel(ContextModel model, string modelFile)
        {
            ConsoleOutput.Write("Model saving... ");
            try
            {
                Services.GetModelSerializer(model).Save(modelFile);
                ConsoleOutput.ConsoleStatus.WriteOk();

                // The parameter is reassigned only to show the full path in the message; the
                // caller's string is unchanged.
                modelFile = new FileInfo(modelFile).FullName;
                ConsoleOutput.WriteLine(String.Format("  The model file '{0}' successfully created.", modelFile));
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }
        }
    }
}
