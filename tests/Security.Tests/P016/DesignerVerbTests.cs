using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>A typed package class of the project, as the package wizard writes them.</summary>
  internal class HrPackage : OraclePackage
  {
    public HrPackage() { PackageName = "HR.EMP_PKG"; }
  }

  /// <summary>016's component designers on a DesignSurface: each component gets its designer, the verbs open their editors and the component keeps what was edited.</summary>
  [Collection("Windows")]
  public class DesignerVerbTests
  {
    /// <summary>Stands for the IDE's UI service: shows the dialog, lets the test edit it, presses OK.</summary>
    internal sealed class UiService : IUIService
    {
      public Action<Form> Edit;
      public Form Shown;
      public DialogResult ShowDialog(Form form)
      {
        Shown = form;
        form.Show();
        Application.DoEvents();
        Edit(form);
        Button ok = (Button)form.AcceptButton ?? form.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK);
        ok.PerformClick();
        form.Hide();
        return DialogResult.OK;
      }
      public IWin32Window GetDialogOwnerWindow() { return null; }
      public bool CanShowComponentEditor(object component) { return false; }
      public void SetUIDirty() { }
      public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
      public void ShowError(string message) { throw new InvalidOperationException(message); }
      public void ShowError(Exception ex) { throw ex; }
      public void ShowError(Exception ex, string message) { throw ex; }
      public void ShowMessage(string message) { }
      public void ShowMessage(string message, string caption) { }
      public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
      public bool ShowToolWindow(Guid toolWindow) { return false; }
      public IDictionary Styles { get { return new Hashtable(); } }
    }

    internal static T Find<T>(Control parent) where T : Control
    {
      foreach (Control control in parent.Controls)
      {
        if (control is T && control.Enabled && !(control is TextBox && ((TextBox)control).ReadOnly)) return (T)control;
        T inner = Find<T>(control);
        if (inner != null) return inner;
      }
      return null;
    }

    static DesignSurface Surface(UiService ui)
    {
      ServiceContainer ide = new ServiceContainer();
      ide.AddService(typeof(IUIService), ui);
      return new DesignSurface(ide, typeof(Form));
    }

    static DesignerVerb Verb(IDesignerHost host, IComponent component, string text)
    {
      return ((IDesigner)host.GetDesigner(component)).Verbs.Cast<DesignerVerb>().Single(v => v.Text == text);
    }

    [Fact]
    public void DataAdapterDesignerGivesCommandsAndItsEditorWritesTheSelect()
    {
      UiService ui = new UiService { Edit = form => Find<TextBox>(form).Text = "SELECT * FROM emp" };
      using (DesignSurface surface = Surface(ui))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleDataAdapter adapter = (OracleDataAdapter)host.CreateComponent(typeof(OracleDataAdapter), "oracleDataAdapter1");
        ComponentDesigner designer = Assert.IsType<OracleDataAdapterDesigner>(host.GetDesigner(adapter));
        // What the toolbox does for a dropped component.
        designer.InitializeNewComponent(null);
        Assert.IsType<OracleCommand>(adapter.SelectCommand);
        Assert.IsType<OracleCommand>(adapter.DeleteCommand);
        bool changed = false;
        ((IComponentChangeService)host).ComponentChanged += (s, e) => changed |= e.Component == adapter;

        Verb(host, adapter, DataAdapterDesignerBase.EditorVerbCaption).Invoke();

        Assert.IsType<OracleDataAdapterEditorForm>(ui.Shown);
        Assert.Equal("SELECT * FROM emp", adapter.SelectCommand.CommandText);
        Assert.True(changed);
      }
    }

    [Fact]
    public void DataSetDesignerEditsItsTableInTheTableEditor()
    {
      UiService ui = new UiService { Edit = form => Find<TextBox>(form).Text = "SELECT * FROM dept" };
      using (DesignSurface surface = Surface(ui))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        // (Mono's host unloads components in the order they came; a DataSet disposes its tables with it.)
        OracleDataTable table = (OracleDataTable)host.CreateComponent(typeof(OracleDataTable), "oracleDataTable1");
        OracleDataSet dataSet = (OracleDataSet)host.CreateComponent(typeof(OracleDataSet), "oracleDataSet1");
        dataSet.Tables.Add(table);
        Assert.IsType<OracleDataSetDesigner>(host.GetDesigner(dataSet));

        Verb(host, dataSet, DbDataSetDesigner.EditorVerbCaption).Invoke();

        Assert.IsType<OracleDataTableEditorForm>(ui.Shown);
        Assert.Equal("SELECT * FROM dept", table.SelectCommand.CommandText);
        // The new select command is a component of the design, so the form's code writes it.
        Assert.Same(host.Container, table.SelectCommand.Site.Container);
      }
    }

    [Fact]
    public void ScriptDesignerEditsTheScriptText()
    {
      UiService ui = new UiService { Edit = form => Find<TextBox>(form).Text = "CREATE TABLE t (id NUMBER);" };
      using (DesignSurface surface = Surface(ui))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleScript script = (OracleScript)host.CreateComponent(typeof(OracleScript), "oracleScript1");
        Assert.IsType<OracleScriptDesigner>(host.GetDesigner(script));

        Verb(host, script, DbScriptDesigner.EditorVerbCaption).Invoke();

        Assert.Equal("CREATE TABLE t (id NUMBER);", script.ScriptText);
      }
    }

    [Fact]
    public void PipeTraceAndPackageDesignersLetGoOfARemovedConnection()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        OraclePipe pipe = (OraclePipe)host.CreateComponent(typeof(OraclePipe), "oraclePipe1");
        OracleTrace trace = (OracleTrace)host.CreateComponent(typeof(OracleTrace), "oracleTrace1");
        OraclePackage package = (OraclePackage)host.CreateComponent(typeof(OraclePackage), "oraclePackage1");
        Assert.IsType<OraclePipeDesigner>(host.GetDesigner(pipe));
        Assert.IsType<OracleTraceDesigner>(host.GetDesigner(trace));
        Assert.IsType<OraclePackageDesigner>(host.GetDesigner(package));
        pipe.Connection = trace.Connection = package.Connection = connection;

        host.DestroyComponent(connection);

        Assert.Null(pipe.Connection);
        Assert.Null(trace.Connection);
        Assert.Null(package.Connection);
      }
    }

    sealed class TypeResolver : ITypeResolutionService
    {
      public System.Reflection.Assembly GetAssembly(System.Reflection.AssemblyName name) { return null; }
      public System.Reflection.Assembly GetAssembly(System.Reflection.AssemblyName name, bool throwOnError) { return null; }
      public Type GetType(string name) { return typeof(HrPackage).Assembly.GetType(name) ?? Type.GetType(name); }
      public Type GetType(string name, bool throwOnError) { return GetType(name); }
      public Type GetType(string name, bool throwOnError, bool ignoreCase) { return GetType(name); }
      public void ReferenceAssembly(System.Reflection.AssemblyName name) { }
      public string GetPathOfAssembly(System.Reflection.AssemblyName name) { return null; }
    }

    // A COM object of the IDE: members by name.
    internal sealed class ComObject : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> member;
      ComObject(Type type, Func<string, object[], object> member) : base(type) { this.member = member; }
      public string TypeName { get; set; }
      public bool CanCastTo(Type fromType, object o) { return fromType.IsInterface; }
      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        object result = member(call.MethodName, call.Args);
        if (result == null && call.MethodName == "GetEnumerator")
          result = new object[0].GetEnumerator();
        return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
      }
      public static T Make<T>(Func<string, object[], object> member) { return (T)new ComObject(typeof(T), member).GetTransparentProxy(); }
    }

    /// <summary>Runs step on the modal dialog once it shows.</summary>
    internal static void OnModal(Action<Form> step)
    {
      EventHandler idle = null;
      idle = delegate
      {
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (form == null)
          return;
        Application.Idle -= idle;
        step(form);
      };
      Application.Idle += idle;
    }

    [Fact]
    public void PackageFormListsTheProjectsTypedPackagesAndCreatesTheChosenOne()
    {
      // The project's code model: namespace Security.Tests.P016 with the class HrPackage : OraclePackage.
      EnvDTE.CodeClass hr = ComObject.Make<EnvDTE.CodeClass>((name, args) =>
        name == "get_Kind" ? EnvDTE.vsCMElement.vsCMElementClass : name == "get_FullName" ? typeof(HrPackage).FullName :
        name == "get_Bases" ? ComObject.Make<EnvDTE.CodeElements>((n, a) => n == "get_Count" ? 1 :
          (object)ComObject.Make<EnvDTE.CodeElement>((n2, a2) => n2 == "get_FullName" ? "Devart.Data.Oracle.OraclePackage" : null)) : null);
      EnvDTE.CodeNamespace ns = ComObject.Make<EnvDTE.CodeNamespace>((name, args) =>
        name == "get_Kind" ? EnvDTE.vsCMElement.vsCMElementNamespace :
        name == "get_Members" ? ComObject.Make<EnvDTE.CodeElements>((n, a) => n == "get_Count" ? 1 : (object)hr) : null);
      EnvDTE.ProjectItem item = ComObject.Make<EnvDTE.ProjectItem>((name, args) => name == "get_ContainingProject" ?
        ComObject.Make<EnvDTE.Project>((n, a) => n == "get_CodeModel" ? ComObject.Make<EnvDTE.CodeModel>((n2, a2) => n2 == "get_CodeElements" ?
          ComObject.Make<EnvDTE.CodeElements>((n3, a3) => n3 == "get_Count" ? 1 : (object)ns) : null) : null) : null);
      ServiceContainer ide = new ServiceContainer();
      ide.AddService(typeof(EnvDTE.ProjectItem), item);
      ide.AddService(typeof(ITypeResolutionService), new TypeResolver());
      using (DesignSurface surface = new DesignSurface(ide, typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        string[] offered = null;
        OnModal(form =>
        {
          ComboBox packages = Find<ComboBox>(form);
          offered = packages.Items.Cast<string>().ToArray();
          form.AcceptButton.PerformClick();
        });

        IComponent created = AddOraclePackageForm.ShowAddDialog(host);

        Assert.Equal(new[] { "Security.Tests.P016.HrPackage" }, offered);
        Assert.Equal("HR.EMP_PKG", Assert.IsType<HrPackage>(created).PackageName);
        Assert.Same(host.Container, created.Site.Container);
      }
    }

    [Fact]
    public void CommandEditorTakesTextAndDerivedParametersOnOkOnly()
    {
      OracleCommand command = new OracleCommand("SELECT 1 FROM dual");
      using (OracleCommandEditorForm editor = new OracleCommandEditorForm { Component = command })
      {
        editor.Show();
        Find<TextBox>(editor).Text = "SELECT * FROM dept WHERE deptno = :no AND loc = :loc";
        editor.Controls.OfType<Button>().Single(b => b.Text == "Get Parameters").PerformClick();
        Assert.Equal("SELECT 1 FROM dual", command.CommandText);
        Assert.Empty(command.Parameters);

        ((Button)editor.AcceptButton).PerformClick();

        Assert.Equal("SELECT * FROM dept WHERE deptno = :no AND loc = :loc", command.CommandText);
        Assert.Equal(new[] { "no", "loc" }, command.Parameters.Cast<OracleParameter>().Select(p => p.ParameterName).ToArray());
      }
    }

    [Fact]
    public void DataTableDesignerConfiguresTheTablesSelect()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleDataTable table = (OracleDataTable)host.CreateComponent(typeof(OracleDataTable), "oracleDataTable1");
        Assert.IsType<OracleDataTableDesigner>(host.GetDesigner(table));
        bool changed = false;
        ((IComponentChangeService)host).ComponentChanged += (s, e) => changed |= e.Component == table;
        Form shown = null;
        OnModal(form =>
        {
          shown = form;
          Find<TextBox>(form).Text = "SELECT * FROM emp";
          form.AcceptButton.PerformClick();
        });

        Verb(host, table, "Configure Data Table...").Invoke();

        Assert.IsType<OracleDataTableEditorForm>(shown);
        Assert.Equal("SELECT * FROM emp", table.SelectCommand.CommandText);
        Assert.True(changed);
      }
    }
  }
}
