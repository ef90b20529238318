using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common.Design;
using Devart.Common.Wizards;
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
  }
}
