using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Common.Design.DataSetWizard;
using Devart.Common.Design.WizardBase;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Microsoft.Win32;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The DataSet wizard with the Oracle helper service, started from a data adapter's designer (a table, a cursor procedure), and the typed DataSet generator.</summary>
  [Collection("Windows")]
  public class DataSetWizardTests : IClassFixture<OracleServerFixture>
  {
    readonly OracleServerFixture server;

    public DataSetWizardTests(OracleServerFixture server)
    {
      this.server = server;
    }

    void Execute(string sql)
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        try { new OracleCommand("DROP TABLE DSW_DEPT", connection).ExecuteNonQuery(); } catch (OracleException) { }
        new OracleCommand(sql, connection).ExecuteNonQuery();
        new OracleCommand("CREATE UNIQUE INDEX DSW_DEPT_DNAME ON DSW_DEPT (DNAME)", connection).ExecuteNonQuery();
        new OracleCommand("CREATE OR REPLACE PACKAGE DSW_PKG AS\n  PROCEDURE GET_DEPTS(P_LOC IN VARCHAR2, CUR OUT SYS_REFCURSOR);\nEND;", connection).ExecuteNonQuery();
        new OracleCommand("CREATE OR REPLACE PACKAGE BODY DSW_PKG AS\n  PROCEDURE GET_DEPTS(P_LOC IN VARCHAR2, CUR OUT SYS_REFCURSOR) IS\n  BEGIN\n    OPEN CUR FOR SELECT DEPTNO, LOC FROM DSW_DEPT WHERE LOC = P_LOC;\n  END;\nEND;", connection).ExecuteNonQuery();
      }
    }

    [Fact]
    public void AdaptersVerbBuildsADataSetOfTheTablesPicked()
    {
      Execute("CREATE TABLE DSW_DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14) NOT NULL, LOC VARCHAR2(13))");
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = server.ConnectionString();
        OracleDataAdapter adapter = (OracleDataAdapter)host.CreateComponent(typeof(OracleDataAdapter), "oracleDataAdapter1");
        adapter.SelectCommand = new OracleCommand("SELECT DEPTNO, LOC FROM DSW_DEPT", connection);
        adapter.TableMappings.Add("Table", "LOCS");

        // The wizard's page, once shown: names the set, ticks the table, finishes.
        Exception failure = null;
        EventHandler idle = null;
        idle = delegate
        {
          WizardForm form = Application.OpenForms.OfType<WizardForm>().FirstOrDefault(f => f.Visible);
          if (form == null)
            return;
          Application.Idle -= idle;
          try
          {
            Control page = form.Controls[0].Controls[0];
            Control[] controls = page.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).ToArray();
            controls.OfType<TextBox>().First().Text = "DeptSet";
            CheckedListBox tables = controls.OfType<CheckedListBox>().Single();
            tables.SetItemChecked(tables.Items.IndexOf("SCOTT.DSW_DEPT"), true);
            tables.SetItemChecked(tables.Items.IndexOf("SCOTT.DSW_PKG.GET_DEPTS"), true);
            form.btNext.PerformClick();
          }
          catch (Exception ex) { failure = ex; form.Close(); }
        };
        Application.Idle += idle;
        try { host.GetDesigner(adapter).Verbs.Cast<DesignerVerb>().Single(v => v.Text == "Generate DataSet...").Invoke(); }
        finally { Application.Idle -= idle; }
        Assert.Null(failure);

        OracleDataSet dataSet = Assert.IsType<OracleDataSet>(host.Container.Components["deptSet"]);
        Assert.Same(adapter, host.Container.Components.OfType<OracleDataAdapter>().Single());
        Assert.Equal(new[] { "DEPTNO", "LOC" }, dataSet.Tables["LOCS"].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        OracleDataTable dept = Assert.IsType<OracleDataTable>(dataSet.Tables["DSW_DEPT"]);
        Assert.Equal("SELECT * FROM SCOTT.DSW_DEPT", dept.SelectCommand.CommandText);
        Assert.StartsWith("INSERT INTO \"SCOTT\".\"DSW_DEPT\"", dept.InsertCommand.CommandText);
        Assert.Contains("WHERE ((\"DEPTNO\" = ", dept.DeleteCommand.CommandText);
        Assert.Equal("DEPTNO", dept.PrimaryKey.Single().ColumnName);
        Assert.Equal("DNAME", dept.Constraints.OfType<UniqueConstraint>().Single(u => !u.IsPrimaryKey).Columns.Single().ColumnName);

        // The generator's typed set derives from OracleDataSet, its table class holds the commands.
        CodeDomProvider csharp = new Microsoft.CSharp.CSharpCodeProvider();
        StringWriter code = new StringWriter();
        csharp.GenerateCodeFromNamespace(new OracleDataSetGenerator().Generate(dataSet, "Shop"), code, new CodeGeneratorOptions());
        CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", typeof(OracleConnection).Assembly.Location });
        CompilerResults compiled = csharp.CompileAssemblyFromSource(options, code.ToString());
        Assert.DoesNotContain(compiled.Errors.Cast<CompilerError>(), e => !e.IsWarning);
        OracleDataSet typed = (OracleDataSet)Activator.CreateInstance(compiled.CompiledAssembly.GetType("Shop.DeptSet"), connection);
        Assert.Same(connection, typed.Connection);
        Assert.Equal(dept.InsertCommand.CommandText, ((OracleDataTable)typed.Tables["DSW_DEPT"]).InsertCommand.CommandText);
        OracleCommand call = ((OracleDataTable)typed.Tables["GET_DEPTS"]).SelectCommand;
        Assert.Equal(CommandType.StoredProcedure, call.CommandType);
        Assert.Equal(OracleDbType.Cursor, call.Parameters["CUR"].OracleDbType);
        Assert.Equal(new[] { "DEPTNO", "LOC" }, typed.Tables["GET_DEPTS"].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
      }
    }
  }

  [Collection("Windows")]
  public class MonitorDesignerTests
  {
    [Fact]
    public void MonitorsVerbStartsTheInstalledDbMonitor()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p016m-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      string tool = Path.Combine(dir, "dbmonitor.sh"), marker = Path.Combine(dir, "started");
      File.WriteAllText(tool, "#!/bin/sh\ntouch '" + marker + "'\n");
      System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Devart\DBMonitor"))
        key.SetValue("Self", tool);
      try
      {
        using (DesignSurface surface = new DesignSurface(typeof(Form)))
        {
          IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
          OracleMonitor monitor = (OracleMonitor)host.CreateComponent(typeof(OracleMonitor), "oracleMonitor1");
          OracleMonitorDesigner designer = Assert.IsType<OracleMonitorDesigner>(host.GetDesigner(monitor));
          designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == DbMonitorDesigner.RunVerbCaption).Invoke();
          for (int i = 0; i < 50 && !File.Exists(marker); i++)
            System.Threading.Thread.Sleep(100);
          Assert.True(File.Exists(marker));
        }
      }
      finally
      {
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Devart\DBMonitor");
        Directory.Delete(dir, true);
      }
    }
  }

  [Collection("Windows")]
  public class CommandBuilderDesignerTests
  {
    [Fact]
    public void NewBuilderOverwritesChangesAndLosesARemovedAdapter()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleCommandBuilder builder = (OracleCommandBuilder)new System.Drawing.Design.ToolboxItem(typeof(OracleCommandBuilder)).CreateComponents(host, new System.Collections.Hashtable()).Single();
        Assert.IsType<OracleCommandBuilderDesigner>(host.GetDesigner(builder));
        Assert.Equal(ConflictOption.OverwriteChanges, builder.ConflictOption);
        OracleDataAdapter adapter = (OracleDataAdapter)host.CreateComponent(typeof(OracleDataAdapter), "oracleDataAdapter1");
        builder.DataAdapter = adapter;
        host.DestroyComponent(adapter);
        Assert.Null(builder.DataAdapter);
      }
    }
  }
}
