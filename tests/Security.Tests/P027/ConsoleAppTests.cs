using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests.P027
{
    /// <summary>Runs the console program (mono EntityDeveloper.ConsoleApp.exe VERB ...) in a fresh folder with
    /// its own user data folder, on SQLite databases made here through Mono.Data.Sqlite.</summary>
    public class ConsoleAppTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "p027-" + Guid.NewGuid().ToString("N"));

        public ConsoleAppTests() { Directory.CreateDirectory(dir); }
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
        public void InitSettingsWritesTheTemplatesAndRejectsUnknownOnes()
        {
            var (code, output) = Run("Init-Settings", "--Templates", "EF Core");
            Assert.Equal(0, code);
            string settings = File.ReadAllText(Path.Combine(dir, "Model.edps"));
            Assert.Contains("Orm=\"EF Core\"", settings);
            Assert.Contains("PredefinedTemplateName=\"EF Core\"", settings);

            (code, output) = Run("Init-Settings", "--Templates", "Nothing Like It", "--SettingsFile", "b.edps");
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
            var (code, output) = Run("Create-Model", "--Provider", "Mono.Data.Sqlite", "--Connection", cs, "--Templates", "Entity Framework",
                "--ModelFile", "Shop.edml", "--DefaultNamespace", "Shop.Data", "--Tables", "ORDER_LINES");
            Assert.True(code == 0, output);
            Assert.Contains("2 tables found", output);
            Assert.Contains("1 table selected", output);
            string model = File.ReadAllText(Path.Combine(dir, "Shop.edml"));
            Assert.Contains("<Entity Name=\"OrderLines\" Table=\"ORDER_LINES\"", model);
            Assert.Contains("Name=\"LineId\" Type=\"int\" Column=\"LINE_ID\"", model);
            Assert.Contains("Name=\"Price\" Type=\"decimal\" Column=\"PRICE\" DbType=\"numeric\"", model);
            Assert.DoesNotContain("NOTES", model);
            Assert.Contains("public decimal? Price { get; set; }", File.ReadAllText(Path.Combine(dir, "OrderLines.cs")));

            // Provider, connection and templates from a settings file made by Init-Settings.
            Run("Init-Settings", "--Templates", "LinqConnect", "--SettingsFile", "Notes.edps");
            string edps = Path.Combine(dir, "Notes.edps");
            File.WriteAllText(edps, File.ReadAllText(edps).Replace("<Connection />", "<Connection Provider=\"Mono.Data.Sqlite\" ConnectionString=\"" + cs + "\" />"));
            (code, output) = Run("Create-Model", "--SettingsFile", "Notes.edps");
            Assert.True(code == 0, output);
            Assert.Contains("<Entity Name=\"Notes\" Table=\"NOTES\"", File.ReadAllText(Path.Combine(dir, "Notes.lqml")));

            (code, output) = Run("Create-Model", "--Provider", "No.Such.Provider", "--Connection", cs, "--Templates", "Entity Framework", "--ModelFile", "x.edml");
            Assert.Equal(255, code);
            Assert.Contains("not supported", output);
        }

        [Fact]
        public void GenerateCodeWritesOneClassPerEntityThatCompiles()
        {
            Model("Data Source=none", Customer + "<Entity Name=\"Order\"><Property Name=\"Id\" Type=\"long\" PrimaryKey=\"true\"/><Property Name=\"Total\" Type=\"decimal\" Nullable=\"true\"/></Entity>");
            var (code, output) = Run("Generate-Code");
            Assert.True(code == 0, output);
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
        public void ValidateModelReportsEachBrokenRuleAndNoneForAGoodModel()
        {
            Model("Data Source=none", Customer);
            var (code, output) = Run("Validate-Model", "--ModelFile", "Shop.edml");
            Assert.Equal(0, code);
            Assert.Contains("Model validation finished successfully.", output);
            Assert.DoesNotContain("* ", output);

            Model("Data Source=none", Customer + Customer.Replace("PrimaryKey=\"true\"", "") +
                "<Entity Name=\"Bad Name\" Table=\"CUSTOMERS\"><Property Name=\"Id\" Type=\"uint\" PrimaryKey=\"true\" Nullable=\"true\"/></Entity>");
            (code, output) = Run("Validate-Model", "--ModelFile", "Shop.edml");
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
            var (code, output) = Run("Get-Create-Script", "--ScriptFile", "create.sql");
            Assert.True(code == 0, output);
            string create = File.ReadAllText(Path.Combine(dir, "create.sql"));
            Assert.Contains("CREATE TABLE \"CUSTOMERS\" (", create);
            Assert.Contains("\"NAME\" VARCHAR(40) NOT NULL", create);
            Assert.Contains("PRIMARY KEY (\"ID\")", create);
            Assert.DoesNotContain("OLD_STUFF", create);
            Db(string.Join("\n", create.Split('\n').Where(l => !l.StartsWith("--"))));

            Model(cs, Customer.Replace("<Property Name=\"Born\"", "<Property Name=\"Email\" Type=\"string\" Length=\"80\" Nullable=\"true\"/><Property Name=\"Born\""));
            (code, output) = Run("Get-Update-Script", "--ScriptFile", "update.sql");
            Assert.True(code == 0, output);
            string update = File.ReadAllText(Path.Combine(dir, "update.sql"));
            Assert.Contains("DROP TABLE \"OLD_STUFF\";", update);
            Assert.Contains("ALTER TABLE \"CUSTOMERS\" ADD COLUMN \"Email\" VARCHAR(80);", update);
            Assert.DoesNotContain("CREATE TABLE", update);
            Db(string.Join("\n", update.Split('\n').Where(l => !l.StartsWith("--"))));

            Run("Get-Update-Script", "--ScriptFile", "again.sql");
            Assert.DoesNotContain("ALTER", File.ReadAllText(Path.Combine(dir, "again.sql")));
        }

        [Fact]
        public void AFinishedTrialStopsTheCommandBeforeTheModelIsRead()
        {
            Model("Data Source=none", Customer);
            string data = Path.Combine(dir, "home", "share", "EntityDeveloper");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "Entity_Framework.trial"), DateTime.UtcNow.AddDays(-31).ToString("o"));
            var (code, output) = Run("Generate-Code");
            Assert.Equal(255, code);
            Assert.Contains("Entity Framework trial is finished.", output);
            Assert.False(File.Exists(Path.Combine(dir, "Customer.cs")));
        }
    }
}
