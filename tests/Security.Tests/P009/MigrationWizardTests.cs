using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Addin;
using Devart.Data.Oracle.Wizards;
using Xunit;

namespace Security.Tests.P009
{
  public class MigrationWizardTests
  {
    class FolderProject : IIdeProject
    {
      public string Folder;
      public List<string> References = new List<string>();
      public string Name { get { return "Sample"; } }
      public DotNetLanguage Language { get { return DotNetLanguage.CSharp; } }
      public string DefaultNamespace { get { return "Sample"; } }
      public string Path { get { return System.IO.Path.Combine(Folder, "Sample.csproj"); } }
      public System.Collections.IEnumerable Items { get { return new object[0]; } }
      public string[] GetFiles() { return Directory.GetFiles(Folder, "*", SearchOption.AllDirectories); }
      public void AddReference(string assemblyName) { References.Add(assemblyName); }
    }

    static string Migrate(string code, MigrationProvider direction, out FolderProject project)
    {
      project = new FolderProject { Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
      Directory.CreateDirectory(project.Folder);
      try
      {
        File.WriteAllText(Path.Combine(project.Folder, "Program.cs"), code);
        File.WriteAllText(Path.Combine(project.Folder, "Sample.csproj"), "<Project><Using Include=\"System.Data.OracleClient\" /></Project>");
        new OracleMigrationWizard(null).MigrateProject(project, direction);
        Assert.Contains("System.Data.OracleClient", File.ReadAllText(Path.Combine(project.Folder, "Sample.csproj")));
        return File.ReadAllText(Path.Combine(project.Folder, "Program.cs"));
      }
      finally { Directory.Delete(project.Folder, true); }
    }

    [Fact]
    public void WizardRewritesProjectCodeToThisProvider()
    {
      const MigrationProvider all = MigrationProvider.FromMONC | MigrationProvider.FromONDP | MigrationProvider.FromMONDP;
      FolderProject project;
      string result = Migrate(
        "using System.Data.OracleClient;\nusing Oracle.DataAccess.Client;\nclass P {\n" +
        "  OracleConnection c = new OracleConnection(\"OracleClob\");\n" +
        "  System.Data.OracleClient.OracleClob lob;\n" +
        "  object t = OracleType.Int32, u = OracleType . Timestamp;\n}\n", all, out project);
      Assert.Equal(
        "using Devart.Data.Oracle;\nusing Devart.Data.Oracle;\nclass P {\n" +
        "  OracleConnection c = new OracleConnection(\"OracleClob\");\n" +
        "  Devart.Data.Oracle.OracleLob lob;\n" +
        "  object t = OracleDbType.Integer, u = OracleDbType . TimeStamp;\n}\n", result);
      Assert.Equal(new[] { "Devart.Data.Oracle" }, project.References.ToArray());

      // Unchanged code is not counted and adds no reference.
      Migrate("class Q { int OraCommand; }\n", MigrationProvider.FromMONC, out project);
      Assert.Empty(project.References);
    }

    [Fact]
    public void TypesDirectiveIsDroppedOnlyWhenItsProviderIsTheSoleOne()
    {
      FolderProject project;
      const string code = "using Oracle.DataAccess.Types;\nclass P { OracleDecimal d; }\n";
      Assert.Equal("\nclass P { OracleNumber d; }\n", Migrate(code, MigrationProvider.FromONDP, out project));
      Assert.Equal("using Devart.Data.Oracle;\nclass P { OracleNumber d; }\n",
        Migrate(code, MigrationProvider.FromONDP | MigrationProvider.FromMONC, out project));
      // A provider the wizard does not offer runs no pass.
      Assert.Equal("using System.Data.SqlClient;\nclass P { SqlCommand c; }\n",
        Migrate("using System.Data.SqlClient;\nclass P { SqlCommand c; }\n", MigrationProvider.FromSQLC, out project));
    }

    [Fact]
    public void TheNamesTheWizardWritesAndTheToolboxComponentsCompileInAUsersProject()
    {
      // The compiled snippet is a user's assembly: it sees only the provider's public surface. The
      // monitor's event type and arguments are Devart.Common's, as DbMonitorBase is.
      CodeMigratorBase rules = new OracleMigrationRules(MigrationProvider.FromMONC);
      Func<string, IEnumerable<string>> targets = field => ((SortedList)typeof(CodeMigratorBase).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rules)).Values.Cast<string>().Distinct();
      string code = "using Devart.Common;\nusing Devart.Data.Oracle;\nclass UserCode {\n" +
        string.Concat(targets("classNameMap").Select((name, i) => "  " + name + " t" + i + ";\n")) +
        string.Concat(targets("dataTypeMap").Select((name, i) => "  object m" + i + " = OracleDbType." + name + ";\n")) +
        string.Concat(new OracleAddin().CreateSettings().ProviderAssemblyNames.Where(name => name.EndsWith(", Devart.Data.Oracle"))
          .Select((name, i) => "  object c" + i + " = new " + name.Split(',')[0] + "();\n")) + "}\n";
      CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(
        new[] { "System.dll", "System.Data.dll", "System.Xml.dll", "System.Windows.Forms.dll", typeof(OracleConnection).Assembly.Location }), code);
      Assert.Empty(built.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
    }
  }
}
