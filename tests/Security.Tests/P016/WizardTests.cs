using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Wizards;
using Security.Tests.P015;
using Xunit;
using ComObject = Security.Tests.P016.DesignerVerbTests.ComObject;

namespace Security.Tests.P016
{
  /// <summary>The package wizard and the objects wizard, run page by page against the stand-in server as the IDE opens them (modal, on a designed form of a project).</summary>
  [Collection("Windows")]
  public class WizardTests : IClassFixture<OracleServerFixture>, IDisposable
  {
    readonly OracleServerFixture server;
    readonly string dir = Path.Combine(Path.GetTempPath(), "p016w-" + Guid.NewGuid().ToString("N"));
    readonly List<string> added = new List<string>();

    public WizardTests(OracleServerFixture server)
    {
      this.server = server;
      Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
      try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    /// <summary>The designed document's project: a C# (or VB) project in dir; files added to it are recorded.</summary>
    IIdeProject Project(string kind)
    {
      EnvDTE.Project project = null;
      project = ComObject.Make<EnvDTE.Project>((name, args) =>
        name == "get_Kind" ? kind : name == "get_Name" ? "Shop" : name == "get_FullName" ? Path.Combine(dir, "Shop.csproj") :
        name == "get_Properties" ? ComObject.Make<EnvDTE.Properties>((n, a) => ComObject.Make<EnvDTE.Property>((pn, pa) =>
          pn == "get_Value" ? (a[0].Equals("FullPath") ? dir + Path.DirectorySeparatorChar : a[0].Equals("RootNamespace") || a[0].Equals("DefaultNamespace") ? "Shop" : null) : null)) :
        name == "get_ProjectItems" ? ComObject.Make<EnvDTE.ProjectItems>((n, a) =>
        {
          if (n == "AddFromFile") added.Add((string)a[0]);
          return n == "AddFromFile" ? ComObject.Make<EnvDTE.ProjectItem>((n2, a2) => n2 == "Open" ? ComObject.Make<EnvDTE.Window>((n3, a3) => null) : null) : null;
        }) :
        name == "get_Object" ? ComObject.Make<VSLangProj.VSProject>((n, a) => n == "get_References" ? ComObject.Make<VSLangProj.References>((n2, a2) => null) : null) : null);
      return new VsIdeProject(project);
    }

    /// <summary>Runs the wizard's steps one per idle turn of its modal window; each step acts on the wizard and its current page.</summary>
    /// <summary>The texts of the message boxes the wizard showed.</summary>
    static readonly List<string> Messages = new List<string>();

    static string MessageText(Form box)
    {
      System.Reflection.FieldInfo text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      return text == null ? box.Text : (string)text.GetValue(box);
    }

    static DialogResult Run(DesignWizard wizard, IDesignerHost host, IIdeProject project, params Action<WizardPageBase>[] steps)
    {
      int next = 0;
      Exception failure = null;
      EventHandler idle = null;
      idle = delegate
      {
        if (wizard.Parent == null || !wizard.Parent.Visible)
          return;
        // A message box over the wizard: noted and answered with its first button.
        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (top != null && top != wizard.Parent)
        {
          Messages.Add(MessageText(top));
          top.Controls.OfType<Button>().OrderBy(b => b.TabIndex).First().PerformClick();
          return;
        }
        try
        {
          if (next < steps.Length)
            steps[next++](wizard.CurrentPage);
          else
            wizard.ButtonCancel.PerformClick();
        }
        catch (Exception ex)
        {
          failure = ex;
          Application.Idle -= idle;
          wizard.Parent.Close();
        }
      };
      Messages.Clear();
      Application.Idle += idle;
      try
      {
        DialogResult result = wizard.ShowWizard(host, project, "Form1");
        if (failure != null)
          throw new Xunit.Sdk.XunitException("A wizard step failed: " + failure);
        Assert.Equal(steps.Length, next);
        return result;
      }
      finally
      {
        Application.Idle -= idle;
      }
    }

    static T Field<T>(object page, string name)
    {
      return (T)page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(page);
    }

    [Fact]
    public void ObjectsWizardLogsOnAndListsTheSchemasTypes()
    {
      GeneratorOptions wizard = new GeneratorOptions();
      wizard.Connection.ConnectionString = server.ConnectionString();
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        string[] users = null;
        Run(wizard, host, Project("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"),
          page => { Assert.Equal("WelcomePage", page.GetType().Name); wizard.Next(); },
          page =>
          {
            Assert.Equal("ConnectionPage", page.GetType().Name);
            Assert.Equal(OracleServerFixture.User, Field<TextBox>(page, "edUsername").Text);
            Assert.True(wizard.ButtonNext.Enabled);
            wizard.Next();
          },
          page =>
          {
            Assert.Equal("ObjectSelectionPage", page.GetType().Name);
            users = Field<ComboBox>(page, "cbUsers").Items.Cast<object>().Select(u => u.ToString()).ToArray();
            Assert.Equal("SCOTT", Field<ComboBox>(page, "cbUsers").Text);
          });
        Assert.Contains("SCOTT", users);
      }
    }

    // Test Connection on the connection page, clicked twice, then Next: each click reports success
    // and the next page still logs on.
    [Fact]
    public void ObjectsWizardTestsTheConnectionTwiceAndGoesOn()
    {
      GeneratorOptions wizard = new GeneratorOptions();
      wizard.Connection.ConnectionString = server.ConnectionString();
      List<string> reported = new List<string>();
      // Each message box is noted and answered with its first button.
      EventHandler answer = delegate
      {
        Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (box == null)
          return;
        reported.Add(MessageText(box));
        box.Controls.OfType<Button>().OrderBy(b => b.TabIndex).First().PerformClick();
      };
      Application.Idle += answer;
      try
      {
        wizard.Start();
        wizard.Parent.Show();
        wizard.Next();
        Field<Button>(wizard.CurrentPage, "btTest").PerformClick();
        Field<Button>(wizard.CurrentPage, "btTest").PerformClick();
        wizard.Next();
        Assert.Equal(new[] { "Successfully connected!", "Successfully connected!" }, reported);
        Assert.Equal("ObjectSelectionPage", wizard.CurrentPage.GetType().Name);
      }
      finally
      {
        Application.Idle -= answer;
        wizard.Parent.Dispose();
      }
    }

    [Fact]
    public void PackageWizardLogsOnAndListsTheUsersPackages()
    {
      PackageWizard wizard = new PackageWizard();
      wizard.GetConnection().ConnectionString = server.ConnectionString();
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        Run(wizard, host, Project("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}"),
          page => { Assert.Equal("ModePage", page.GetType().Name); wizard.Next(); },
          page =>
          {
            Assert.Equal("OptionsPage", page.GetType().Name);
            Assert.Equal("127.0.0.1", Field<TextBox>(page, "edServer").Text);
            wizard.Next();
          },
          page =>
          {
            Assert.Equal("PackageSelectionPage", page.GetType().Name);
            Assert.Equal("SCOTT", Field<ComboBox>(page, "cbUsers").Text);
          });
      }
    }

    void Execute(params string[] statements)
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        foreach (string sql in statements)
          new OracleCommand(sql, connection).ExecuteNonQuery();
      }
    }

    const string CSharpProject = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", VbProject = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";

    [Theory]
    [InlineData(CSharpProject, "WizAddrT.cs", "public class WizAddrT : Devart.Data.Oracle.ICustomOracleObject", "public string Street")]
    [InlineData(VbProject, "WizAddrT.vb", "Public Class WizAddrT", "Public Property Street() As String")]
    public void ObjectsWizardWritesAWrapperClassOfTheTickedType(string kind, string file, string declaration, string property)
    {
      Execute("CREATE OR REPLACE TYPE WIZ_ADDR_T AS OBJECT (STREET VARCHAR2(30), ZIP NUMBER(5))");
      GeneratorOptions wizard = new GeneratorOptions();
      wizard.Connection.ConnectionString = server.ConnectionString();
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        DialogResult result = Run(wizard, host, Project(kind),
          page => wizard.Next(),
          page => wizard.Next(),
          page =>
          {
            TreeView types = Field<TreeView>(page, "tvObjects");
            TreeNode type = types.Nodes.Cast<TreeNode>().Single(n => n.Text == "SCOTT.WIZ_ADDR_T");
            type.Checked = true;
            wizard.Next();
          });
        Assert.Equal(DialogResult.OK, result);
      }
      Assert.Empty(Messages);
      string path = Path.Combine(dir, file);
      Assert.Equal(new[] { path }, added);
      string code = File.ReadAllText(path);
      Assert.Contains(declaration, code);
      Assert.Contains(property, code);
      Assert.Contains("\"ZIP\"", code);
      if (kind == CSharpProject)
      {
        // The wrapper builds against the provider.
        System.CodeDom.Compiler.CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
          new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Data.dll", typeof(OracleConnection).Assembly.Location }), code);
        Assert.Empty(built.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
      }
    }

    [Fact]
    public void ObjectsWizardWritesAWrapperWhoseVarrayRefAndObjectAttributesReadAndWriteARow()
    {
      Execute("CREATE TYPE WIZ_PERSON_T AS OBJECT (NAME VARCHAR2(20))", "CREATE TABLE WIZ_PEOPLE OF WIZ_PERSON_T",
        "CREATE TYPE WIZ_NUMS AS VARRAY(5) OF NUMBER", "CREATE TYPE WIZ_TEAM_T AS OBJECT (TITLE VARCHAR2(20), SCORES WIZ_NUMS, LEADER REF WIZ_PERSON_T, CAPTAIN WIZ_PERSON_T)",
        "CREATE TABLE WIZ_TEAMS (TEAM WIZ_TEAM_T)", "INSERT INTO WIZ_PEOPLE VALUES ('Ann')",
        "INSERT INTO WIZ_TEAMS VALUES (WIZ_TEAM_T('red', WIZ_NUMS(7, 8), (SELECT REF(p) FROM WIZ_PEOPLE p), WIZ_PERSON_T('Bob')))");
      GeneratorOptions wizard = new GeneratorOptions();
      wizard.Connection.ConnectionString = server.ConnectionString();
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        Assert.Equal(DialogResult.OK, Run(wizard, host, Project(CSharpProject),
          page => wizard.Next(),
          page => wizard.Next(),
          page =>
          {
            Field<TreeView>(page, "tvObjects").Nodes.Cast<TreeNode>().Single(n => n.Text == "SCOTT.WIZ_TEAM_T").Checked = true;
            wizard.Next();
          }));
      }
      Assert.Empty(Messages);
      string code = File.ReadAllText(Path.Combine(dir, "WizTeamT.cs"));
      Assert.Contains("public Devart.Data.Oracle.OracleArray Scores", code);
      Assert.Contains("public Devart.Data.Oracle.OracleRef Leader", code);
      System.CodeDom.Compiler.CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
        new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Data.dll", typeof(OracleConnection).Assembly.Location }) { GenerateInMemory = true }, code);
      Assert.Empty(built.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
      // The class takes a row's object: its VARRAY attribute's elements, the object its REF points to and
      // its object attribute; and gives an object that is written back.
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Type wrapper = built.CompiledAssembly.GetType("Shop.WizTeamT");
        object team;
        using (OracleDataReader reader = new OracleCommand("SELECT TEAM FROM WIZ_TEAMS", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          team = Activator.CreateInstance(wrapper, reader.GetValue(0));
          Assert.Equal("red", wrapper.GetProperty("Title").GetValue(team));
          Assert.Equal(new object[] { 7m, 8m }, ((OracleArray)wrapper.GetProperty("Scores").GetValue(team)).Cast<object>());
          Assert.Equal("Ann", ((OracleObject)((OracleRef)wrapper.GetProperty("Leader").GetValue(team)).GetObject())["NAME"]);
          Assert.Equal("Bob", ((OracleObject)wrapper.GetProperty("Captain").GetValue(team))["NAME"]);
        }
        OracleCommand insert = new OracleCommand("INSERT INTO WIZ_TEAMS VALUES (:t)", connection);
        insert.Parameters.Add("t", OracleDbType.Object).Value = wrapper.GetMethod("ToOracleObject").Invoke(team, new object[] { connection });
        insert.ExecuteNonQuery();
        using (OracleDataReader reader = new OracleCommand("SELECT TEAM FROM WIZ_TEAMS", connection).ExecuteReader())
          for (int row = 0; row < 2; row++)
          {
            Assert.True(reader.Read());
            OracleObject read = (OracleObject)reader.GetValue(0);
            Assert.Equal("Bob", ((OracleObject)read["CAPTAIN"])["NAME"]);
            Assert.Equal(new object[] { 7m, 8m }, ((OracleArray)read["SCORES"]).Cast<object>());
          }
      }
    }

    [Fact]
    public void PackageWizardWritesTheTypedPackageClassAndPutsThePackageOnTheForm()
    {
      Execute("CREATE TABLE WIZ_EMP (EMPNO NUMBER(4), ENAME VARCHAR2(10), DEPTNO NUMBER(2))",
        "INSERT INTO WIZ_EMP VALUES (7782, 'CLARK', 10)", "INSERT INTO WIZ_EMP VALUES (7369, 'SMITH', 20)",
        @"CREATE OR REPLACE PACKAGE WIZ_PKG AS
  FUNCTION ADD_ONE(P_VALUE IN NUMBER, P_NOTE IN OUT VARCHAR2) RETURN NUMBER;
  PROCEDURE GET_TOTAL(P_DEPTNO IN NUMBER, P_TOTAL OUT NUMBER);
  PROCEDURE GET_EMPS(P_DEPTNO IN NUMBER, P_IN OUT SYS_REFCURSOR, P_OTHERS OUT SYS_REFCURSOR);
END WIZ_PKG;",
        @"CREATE OR REPLACE PACKAGE BODY WIZ_PKG AS
  PROCEDURE GET_EMPS(P_DEPTNO IN NUMBER, P_IN OUT SYS_REFCURSOR, P_OTHERS OUT SYS_REFCURSOR) IS
  BEGIN
    OPEN P_IN FOR SELECT ENAME FROM WIZ_EMP WHERE DEPTNO = P_DEPTNO;
    OPEN P_OTHERS FOR SELECT ENAME FROM WIZ_EMP WHERE DEPTNO <> P_DEPTNO;
  END;
END WIZ_PKG;");
      PackageWizard wizard = new PackageWizard();
      wizard.GetConnection().ConnectionString = server.ConnectionString();
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        DialogResult result = Run(wizard, host, Project(CSharpProject),
          page => wizard.Next(),
          page => wizard.Next(),
          page =>
          {
            ListBox packages = Field<ListBox>(page, "lbxPackages");
            packages.SelectedIndex = packages.Items.Cast<object>().Select(p => p.ToString()).ToList().IndexOf("SCOTT.WIZ_PKG");
            wizard.Next();
          },
          page =>
          {
            Assert.Equal("WizPkg", Field<TextBox>(page, "edTypeName").Text);
            Assert.Equal("Shop", Field<TextBox>(page, "edNamespace").Text);
            wizard.Next();
          },
          page =>
          {
            Field<CheckBox>(page, "cbAddToDesigner").Checked = true;
            wizard.Next();
          });
        Assert.Equal(DialogResult.OK, result);
        Assert.Empty(Messages);
        OraclePackage package = host.Container.Components.OfType<OraclePackage>().Single();
        Assert.Equal("SCOTT.WIZ_PKG", package.PackageName);
      }
      string path = Path.Combine(dir, "WizPkg.cs");
      Assert.Equal(new[] { path }, added);
      string code = File.ReadAllText(path);
      Assert.Contains("namespace Shop", code);
      Assert.Contains("class WizPkg : Devart.Data.Oracle.OraclePackage", code);
      Assert.Contains("this.PackageName = \"SCOTT.WIZ_PKG\";", code);
      Assert.Contains("public decimal AddOne(decimal pValue, ref string pNote)", code);
      Assert.Contains("public void GetTotal(decimal pDeptno, out decimal pTotal)", code);
      Assert.Contains("this.CallWithParameters(\"ADD_ONE\", parameters);", code);
      Assert.Contains("public void GetEmps(decimal pDeptno, out Devart.Data.Oracle.OracleCursor pIn, out Devart.Data.Oracle.OracleCursor pOthers)", code);

      // The class builds in a user's assembly (no InternalsVisibleTo), and its cursor method hands back the rows.
      string output = Path.Combine(dir, "Shop.dll");
      System.CodeDom.Compiler.CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
        new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Data.dll", typeof(OracleConnection).Assembly.Location }, output), code);
      Assert.Empty(built.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
      Type wizPkg = System.Reflection.Assembly.Load(File.ReadAllBytes(output)).GetType("Shop.WizPkg");
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      using (OraclePackage typed = (OraclePackage)Activator.CreateInstance(wizPkg))
      {
        connection.Open();
        typed.Connection = connection;
        object[] args = { 10m, null, null };
        wizPkg.GetMethod("GetEmps").Invoke(typed, args);
        Assert.Equal(new[] { "CLARK" }, Names((OracleCursor)args[1]));
        Assert.Equal(new[] { "SMITH" }, Names((OracleCursor)args[2]));
      }
    }

    static List<string> Names(OracleCursor cursor)
    {
      List<string> names = new List<string>();
      using (OracleDataReader reader = cursor.GetDataReader())
        while (reader.Read())
          names.Add(reader.GetString(0));
      return names;
    }
  }
}
