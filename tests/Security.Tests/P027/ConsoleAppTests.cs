using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Shell;
using Devart.Shell.Services;
using EntityDeveloper;
using EntityDeveloper.Common;
using EntityDeveloper.ConsoleApp;
using Xunit;

namespace Security.Tests.P027
{
    /// <summary>Runs the console program (mono EntityDeveloper.ConsoleApp.exe VERB ...) in a fresh folder with
    /// its own user data folder, on SQLite databases made here through Mono.Data.Sqlite. The verbs that load a
    /// model stop at the trial check (no licence here), so their jobs run in-process from the code behind it.</summary>
    public class ConsoleAppTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "p027-" + Guid.NewGuid().ToString("N"));

        public ConsoleAppTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Options.xml"), "<Options><GeneralOptions AutomaticallySendUsageStatistics=\"false\"/></Options>");
            ServiceManager.Options = new OptionsService(Path.Combine(dir, "Options.xml"));
        }
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        static string Exe => Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConsoleAppTests).Assembly.CodeBase).LocalPath)
            .Replace("Security.Tests", "EntityDeveloper.ConsoleApp"), "EntityDeveloper.ConsoleApp.exe");

        (int code, string output) Run(params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
            };
            psi.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(dir, "home", "share");
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                string error = null;
                var reader = new System.Threading.Thread(() => error = p.StandardError.ReadToEnd());
                reader.Start();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                reader.Join();
                return (p.ExitCode, output + error);
            }
        }

        /// <summary>What CommandBase.LoadModel does once CheckTrialStatus has let it on.</summary>
        ContextModel Load()
        {
            string file = Path.Combine(dir, "Shop.edml");
            ContextModel m = EdConfiguration.GetOrmProviders().First(d => d.FileExtensions.Any(file.EndsWith)).CreateContextModel();
            Services.GetModelSerializer(m).Load(file);
            return m;
        }

        static string Output(Action action)
        {
            TextWriter old = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try { action(); }
            finally { Console.SetOut(old); }
            return text.ToString();
        }

        /// <summary>Calls a command's own non-public step (a static one with target null).</summary>
        static object Call<T>(T target, string method, params object[] args) =>
            typeof(T).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);

        string Script<T>(string file) where T : GetScriptOptions, new()
        {
            var options = new T { ScriptFile = Path.Combine(dir, file) };
            Call(new ScriptCommand(options), "CreateAction", Load(), Path.Combine(dir, "Shop.edml"));
            return File.ReadAllText(options.ScriptFile);
        }

        string Db(string sql)
        {
            string file = Path.Combine(dir, "db.sqlite");
            using (DbConnection c = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                c.ConnectionString = "Data Source=" + file;
                c.Open();
                foreach (string s in sql.Split(';').Where(s => s.Trim().Length > 0))
                    using (DbCommand cmd = c.CreateCommand())
                    {
                        cmd.CommandText = s;
                        cmd.ExecuteNonQuery();
                    }
            }
            return "Data Source=" + file;
        }

        void Model(string connection, string entities) =>
            File.WriteAllText(Path.Combine(dir, "Shop.edml"),
                "<EntityDeveloper Orm=\"Entity Framework\" Name=\"ShopContext\" DefaultNamespace=\"Shop\">" +
                "<Connection Provider=\"Mono.Data.Sqlite\" ConnectionString=\"" + connection + "\"/>" +
                "<Templates><Template Name=\"Entity Framework\" PredefinedTemplateName=\"Entity Framework\"/></Templates>" +
                "<Entities>" + entities + "</Entities></EntityDeveloper>");

        const string Customer = "<Entity Name=\"Customer\" Table=\"CUSTOMERS\"><Property Name=\"Id\" Type=\"int\" Column=\"ID\" PrimaryKey=\"true\"/>" +
            "<Property Name=\"Name\" Type=\"string\" Column=\"NAME\" Length=\"40\"/><Property Name=\"Born\" Type=\"DateTime\" Nullable=\"true\"/></Entity>";

        [Fact]
        public void InitSettingsWritesTheTemplatesThatCreateModelReadsBack()
        {
            // What InitSettingsCommand.Execute does once NormalizeTemplates has passed the trial check.
            ModelDescriptor descriptor = EdConfiguration.GetEFCoreDescriptor();
            ContextModel model = descriptor.CreateContextModel();
            InitSettingsCommand.ApplyTemplates(model, descriptor, new[] { "EF Core" });
            string edps = Path.Combine(dir, "Model.edps");
            Call(new InitSettingsCommand(new InitSettingsOptions()), "SaveSettingsToFile", model, edps);
            string settings = File.ReadAllText(edps);
            Assert.Contains("Orm=\"EF Core\"", settings);
            Assert.Contains("PredefinedTemplateName=\"EF Core\"", settings);
            Assert.Equal("Specified template 'Entity Framework' not found.",
                Assert.Throws<EDApplicationException>(() => InitSettingsCommand.ApplyTemplates(model, descriptor, new[] { "Entity Framework" })).Message);

            File.WriteAllText(edps, settings.Replace("<Connection />", "<Connection Provider=\"Mono.Data.Sqlite\" ConnectionString=\"Data Source=a.db\" />"));
            var loader = new ProjectFileLoader();
            loader.LoadFromFile(edps);
            Assert.Equal("Mono.Data.Sqlite", loader.ConnectionProvider);
            Assert.Equal("Data Source=a.db", loader.ConnectionString);
            Assert.Equal(new[] { "EF Core" }, loader.TemplateNames);

            // An unknown template stops before the trial check.
            var (code, output) = Run("Init-Settings", "--Templates", "Nothing Like It", "--SettingsFile", "b.edps");
            Assert.Equal(255, code);
            Assert.Contains("Cannot detect ORM by specified template(s).", output);
            Assert.Contains("NHibernate: \"NHibernate\"", output);
            Assert.False(File.Exists(Path.Combine(dir, "b.edps")));
        }

        [Fact]
        public void CreateModelReadsTheDatabaseTablesAndGeneratesCode()
        {
            string cs = Db("CREATE TABLE ORDER_LINES (LINE_ID INTEGER PRIMARY KEY, PRODUCT VARCHAR(30) NOT NULL, PRICE NUMERIC(10,2));" +
                           "CREATE TABLE NOTES (ID INTEGER PRIMARY KEY, BODY TEXT)");
            // What CreateModelCommand.Execute does once InitSettingsCommand.NormalizeTemplates has passed the trial check.
            var none = new string[0];
            var command = new CreateModelCommand(new CreateModelOptions { Tables = new[] { "ORDER_LINES" }, Schemas = none, Views = none, Procedures = none, Functions = none, Execute = none });
            ModelDescriptor descriptor = EdConfiguration.GetEntityFrameworkDescriptor();
            ContextModel model = descriptor.CreateContextModel();
            InitSettingsCommand.ApplyTemplates(model, descriptor, new[] { "Entity Framework" });
            Vendor vendor = ProvidersManager.GetVendor("Mono.Data.Sqlite", cs);
            model.Connection.ProviderName = "Mono.Data.Sqlite";
            model.Connection.ConnectionString = cs;
            Services.InitVendor(model, vendor);
            model.SetDefaultNamespace("Shop.Data");
            string output = Output(() =>
            {
                Call(command, "OpenConnection", vendor);
                Services.GetActionProvider(model).AddDbObjectsToModel((List<DbSchemaObject>)Call(command, "GetDatabaseObjects", descriptor, vendor));
                Call(command, "SaveModel", model, Path.Combine(dir, "Shop.edml"));
                GenerateCodeCommand.GenerateCode(model);
            });
            Assert.Contains("2 tables found", output);
            Assert.Contains("1 table selected", output);
            string saved = File.ReadAllText(Path.Combine(dir, "Shop.edml"));
            Assert.Contains("<Entity Name=\"OrderLines\" Table=\"ORDER_LINES\"", saved);
            Assert.Contains("Name=\"LineId\" Type=\"int\" Column=\"LINE_ID\"", saved);
            Assert.Contains("Name=\"Price\" Type=\"decimal\" Column=\"PRICE\" DbType=\"numeric\"", saved);
            Assert.DoesNotContain("NOTES", saved);
            Assert.Contains("public decimal? Price { get; set; }", File.ReadAllText(Path.Combine(dir, "OrderLines.cs")));
        }

        [Fact]
        public void CreateModelReadsANamedSettingsFileBesideAModelFile()
        {
            ModelDescriptor descriptor = EdConfiguration.GetEFCoreDescriptor();
            ContextModel model = descriptor.CreateContextModel();
            InitSettingsCommand.ApplyTemplates(model, descriptor, new[] { "EF Core" });
            string edps = Path.Combine(dir, "Model.edps");
            Call(new InitSettingsCommand(new InitSettingsOptions()), "SaveSettingsToFile", model, edps);
            File.WriteAllText(edps, File.ReadAllText(edps).Replace("<Connection />", "<Connection Provider=\"Mono.Data.Sqlite\" ConnectionString=\"Data Source=a.db\" />"));

            // The provider, connection and templates come from the settings file; its templates then
            // reach the trial check.
            var (code, output) = Run("Create-Model", "--SettingsFile", "Model.edps", "--ModelFile", "Shop.efml");
            Assert.Equal(255, code);
            Assert.Contains("Using model settings file", output);
            Assert.DoesNotContain("parameter is empty", output);
            Assert.Contains("EF Core trial is finished.", output);
        }

        [Fact]
        public void GenerateCodeWritesOneClassPerEntityThatCompiles()
        {
            Model("Data Source=none", Customer + "<Entity Name=\"Order\"><Property Name=\"Id\" Type=\"long\" PrimaryKey=\"true\"/><Property Name=\"Total\" Type=\"decimal\" Nullable=\"true\"/></Entity>");
            string output = Output(() => GenerateCodeCommand.GenerateCode(Load()));
            Assert.Contains("The list of 3 generated files:", output);
            string[] files = { "Customer.cs", "Order.cs", "ShopContext.cs" };
            CompilerResults result = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromFile(
                new CompilerParameters { GenerateInMemory = true }, files.Select(f => Path.Combine(dir, f)).ToArray());
            Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
            Type order = result.CompiledAssembly.GetType("Shop.Order");
            Assert.Equal(typeof(decimal?), order.GetProperty("Total").PropertyType);
            Assert.NotNull(result.CompiledAssembly.GetType("Shop.ShopContext").GetProperty("Orders"));
        }

        [Fact]
        public void GenerateCodeThatCannotWriteAClassFailsTheCommand()
        {
            Model("Data Source=none", Customer);
            // A folder stands where the class file goes: Run ends the command with exit code -1.
            Directory.CreateDirectory(Path.Combine(dir, "Customer.cs"));
            Assert.ThrowsAny<Exception>(() => Output(() => GenerateCodeCommand.GenerateCode(Load())));
        }

        [Fact]
        public void ValidateModelReportsEachBrokenRuleAndNoneForAGoodModel()
        {
            Model("Data Source=none", Customer);
            string output = Output(() => Call<ValidateModelCommand>(null, "ValidateModel", Load()));
            Assert.Contains("Model validation finished successfully.", output);
            Assert.DoesNotContain("* ", output);

            Model("Data Source=none", Customer + Customer.Replace("PrimaryKey=\"true\"", "") +
                "<Entity Name=\"Bad Name\" Table=\"CUSTOMERS\"><Property Name=\"Id\" Type=\"uint\" PrimaryKey=\"true\" Nullable=\"true\"/></Entity>");
            output = Output(() => Call<ValidateModelCommand>(null, "ValidateModel", Load()));
            Assert.Contains("Model validation failed.", output);
            Assert.Contains("* Entity name 'Customer' is used more than once.", output);
            Assert.Contains("* Entity 'Customer' has no key defined.", output);
            Assert.Contains("* Entities 'Customer', 'Customer', 'Bad Name' are mapped to the same table 'CUSTOMERS'.", output);
            Assert.Contains("* Entity name 'Bad Name' is not a valid identifier.", output);
            Assert.Contains("* Property 'Bad Name.Id' has unknown type 'uint'.", output);
        }

        [Fact]
        public void ScriptsCreateTheModelTablesThenAlterOnlyWhatDiffers()
        {
            string cs = Db("CREATE TABLE OLD_STUFF (ID INTEGER PRIMARY KEY)");
            Model(cs, Customer);
            string create = Script<GetCreateScriptOptions>("create.sql");
            Assert.Contains("CREATE TABLE \"CUSTOMERS\" (", create);
            Assert.Contains("\"NAME\" VARCHAR(40) NOT NULL", create);
            Assert.Contains("PRIMARY KEY (\"ID\")", create);
            Assert.DoesNotContain("OLD_STUFF", create);
            Db(string.Join("\n", create.Split('\n').Where(l => !l.StartsWith("--"))));

            Model(cs, Customer.Replace("<Property Name=\"Born\"", "<Property Name=\"Email\" Type=\"string\" Length=\"80\" Nullable=\"true\"/><Property Name=\"Born\""));
            string update = Script<GetUpdateScriptOptions>("update.sql");
            Assert.Contains("DROP TABLE \"OLD_STUFF\";", update);
            Assert.Contains("ALTER TABLE \"CUSTOMERS\" ADD COLUMN \"Email\" VARCHAR(80);", update);
            Assert.DoesNotContain("CREATE TABLE", update);
            Db(string.Join("\n", update.Split('\n').Where(l => !l.StartsWith("--"))));

            Assert.DoesNotContain("ALTER", Script<GetUpdateScriptOptions>("again.sql"));
        }

        [Fact]
        public void TheTrialCheckStopsTheVerbsBeforeTheirWork()
        {
            Model("Data Source=none", Customer);
            var (code, output) = Run("Generate-Code");
            Assert.Equal(255, code);
            Assert.Contains("Entity Framework trial is finished.", output);
            Assert.DoesNotContain("Model loaded", output);
            Assert.False(File.Exists(Path.Combine(dir, "Customer.cs")));

            (code, output) = Run("Init-Settings", "--Templates", "EF Core");
            Assert.Equal(255, code);
            Assert.Contains("EF Core trial is finished.", output);
            Assert.False(File.Exists(Path.Combine(dir, "Model.edps")));
        }
    }
}
