using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Common.Addin;
using Devart.Common.Vs;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Addin;
using Devart.Data.Oracle.Vs;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace Security.Tests.P009
{
  // Visual Studio's part for the add-in and the package: it sites the package with its services
  // (the DTE, the shell, the toolbox; COM objects answered here by name), initializes it, runs its
  // menu commands and asks it for the About box's facts.
  public class AddinTests
  {
    class ComObject : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> member;
      public ComObject(Type type, Func<string, object[], object> member) : base(type) { this.member = member; }
      public string TypeName { get; set; }
      public bool CanCastTo(Type fromType, object o) => fromType.IsInterface;
      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        object[] args = call.Args;
        object result = member(call.MethodName, args);
        Type type = ((MethodInfo)call.MethodBase).ReturnType;
        if (result == null && type.IsValueType && type != typeof(void))
          result = Activator.CreateInstance(type);
        return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
      }
      public static T Make<T>(Func<string, object[], object> member) => (T)new ComObject(typeof(T), member).GetTransparentProxy();
    }

    // The toolbox: the items added, by category.
    class Toolbox : IToolboxService
    {
      public readonly ArrayList Items = new ArrayList();
      public string SelectedCategory { get; set; }
      public CategoryNameCollection CategoryNames => new CategoryNameCollection(Items.Cast<DictionaryEntry>().Select(e => (string)e.Key).Distinct().ToArray());
      public void AddToolboxItem(ToolboxItem toolboxItem, string category) => Items.Add(new DictionaryEntry(category, toolboxItem));
      public void RemoveToolboxItem(ToolboxItem toolboxItem) => Items.Remove(Items.Cast<DictionaryEntry>().FirstOrDefault(e => e.Value == toolboxItem));
      public void AddCreator(ToolboxItemCreatorCallback creator, string format) => throw new NotSupportedException();
      public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) => throw new NotSupportedException();
      public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => throw new NotSupportedException();
      public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => throw new NotSupportedException();
      public void AddToolboxItem(ToolboxItem toolboxItem) => throw new NotSupportedException();
      public ToolboxItem DeserializeToolboxItem(object serializedObject) => throw new NotSupportedException();
      public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) => throw new NotSupportedException();
      public ToolboxItem GetSelectedToolboxItem() => null;
      public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) => null;
      public ToolboxItemCollection GetToolboxItems() => throw new NotSupportedException();
      public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => throw new NotSupportedException();
      public ToolboxItemCollection GetToolboxItems(string category) => throw new NotSupportedException();
      public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => throw new NotSupportedException();
      public bool IsSupported(object serializedObject, IDesignerHost host) => false;
      public bool IsSupported(object serializedObject, ICollection filterAttributes) => false;
      public bool IsToolboxItem(object serializedObject) => false;
      public bool IsToolboxItem(object serializedObject, IDesignerHost host) => false;
      public void Refresh() { }
      public void RemoveCreator(string format) { }
      public void RemoveCreator(string format, IDesignerHost host) { }
      public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) { }
      public void SelectedToolboxItemUsed() { }
      public object SerializeToolboxItem(ToolboxItem toolboxItem) => null;
      public bool SetCursor() => false;
      public void SetSelectedToolboxItem(ToolboxItem toolboxItem) { }
    }

    // The IDE's services as its OLE service provider gives them.
    class Services : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, Microsoft.VisualStudio.Shell.IAsyncServiceProvider, Microsoft.VisualStudio.Shell.Interop.COMAsyncServiceProvider.IAsyncServiceProvider
    {
      readonly Func<Guid, object> service;
      public Services(Func<Guid, object> service) { this.service = service; }
      public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
      {
        object found = service(guidService);
        ppvObject = found == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(found);
        return found == null ? -2147467262 : 0;
      }
      public Task<object> GetServiceAsync(Type serviceType) => Task.FromResult(service(serviceType.GUID));
      public IVsTask QueryServiceAsync(ref Guid guidService) => throw new NotSupportedException();
    }

    [Fact]
    public void ThePackageRunsItsCommandsAndTheAddinFillsTheToolbox()
    {
      Toolbox toolbox = new Toolbox();
      IVsBroadcastMessageEvents listener = null;
      object buildHook = null;
      string version = "t" + Guid.NewGuid().ToString("N");
      // The selected project: one C# file of LINQ to SQL code, and its references.
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N") + ".cs");
      System.IO.File.WriteAllText(file, "using System.Data.Linq;\nclass Shop : System.Data.Linq.DataContext { const string Old = \"System.Data.Linq\"; }\n");
      string reference = null;
      EnvDTE.ProjectItem item = ComObject.Make<EnvDTE.ProjectItem>((name, args) => name == "get_Kind" ? EnvDTE.Constants.vsProjectItemKindPhysicalFile : name == "get_FileNames" ? file : null);
      EnvDTE.Project project = ComObject.Make<EnvDTE.Project>((name, args) => name == "get_Name" ? "Shop" :
        name == "get_ProjectItems" ? ComObject.Make<EnvDTE.ProjectItems>((n, a) => n == "GetEnumerator" ? new[] { item }.GetEnumerator() : null) :
        name == "get_Object" ? ComObject.Make<VSLangProj.VSProject>((n, a) => n == "get_References" ? ComObject.Make<VSLangProj.References>((r, b) => { if (r == "Add") reference = (string)b[0]; return null; }) : null) : null);
      EnvDTE._DTE dte = ComObject.Make<EnvDTE._DTE>((name, args) =>
        name == "get_Version" ? version : name == "get_Name" ? "Microsoft Visual Studio" : name == "get_ActiveSolutionProjects" ? new object[] { project } :
        name == "GetService" && (Guid)args[0] == typeof(IToolboxService).GUID ? toolbox :
        name == "get_Events" ? ComObject.Make<EnvDTE.Events>((n, a) => n == "get_BuildEvents" ? ComObject.Make<EnvDTE.BuildEvents>((e, h) => { buildHook = h[0]; return null; }) : null) : null);
      IVsShell shell = ComObject.Make<IVsShell>((name, args) =>
      {
        if (name == "AdviseBroadcastMessages") { listener = (IVsBroadcastMessageEvents)args[0]; args[1] = 1u; }
        return 0;
      });
#pragma warning disable VSSDK005 // Visual Studio's own context
      object scheduler = ComObject.Make<IVsTaskSchedulerService2>((name, args) => name == "GetAsyncTaskContext" ? new Microsoft.VisualStudio.Threading.JoinableTaskContext() : null);
#pragma warning restore VSSDK005
      object log = ComObject.Make<IVsActivityLog>((name, args) => null);
      Services services = new Services(guid =>
        guid == typeof(EnvDTE._DTE).GUID || guid == typeof(EnvDTE.DTE).GUID ? dte : guid == typeof(SVsShell).GUID || guid == typeof(IVsShell).GUID ? shell :
        guid == typeof(SVsTaskSchedulerService).GUID ? scheduler : guid == typeof(SVsActivityLog).GUID ? log : null);
      // Visual Studio's start: its UI thread and its global services.
      typeof(ThreadHelper).GetMethod("SetUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
      // A package sited by an earlier test left its services as the global ones: this IDE's are.
      typeof(ServiceProvider).GetField("globalProvider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
      ServiceProvider.CreateFromSetSite(services);

      // The package as Visual Studio finds it: the provider assembly's public type that registers a
      // package (under its GUID, with its menu resource, loading with the IDE), created by its name.
      Type registered = typeof(OracleAddin).Assembly.GetExportedTypes().Single(t => t.IsDefined(typeof(PackageRegistrationAttribute), false));
      Assert.Equal(new Guid(OracleVsGuids.PackageGuidString), registered.GUID);
      Assert.True(registered.GetCustomAttributes(typeof(PackageRegistrationAttribute), false).Cast<PackageRegistrationAttribute>().Single().AllowsBackgroundLoading);
      Assert.Equal("1000", registered.GetCustomAttributes(typeof(ProvideMenuResourceAttribute), false).Cast<ProvideMenuResourceAttribute>().Single().ResourceID);
      Assert.Contains(registered.GetCustomAttributes(typeof(ProvideAutoLoadAttribute), false).Cast<ProvideAutoLoadAttribute>(), a => a.LoadGuid == new Guid(UIContextGuids80.NoSolution));
      object package = Activator.CreateInstance(Type.GetType(registered.FullName + ", " + registered.Assembly.FullName, true));
      ((IVsPackage)package).SetSite(services);
      typeof(AsyncPackage).GetField("asyncProvider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(package, services);
      ThreadHelper.JoinableTaskFactory.Run(() => (Task)typeof(AsyncPackage).GetMethod("InitializeAsync", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(package, new object[] { CancellationToken.None, null }));
      Assert.NotNull(listener);
      IMenuCommandService commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
      Assert.True(commands.FindCommand(new CommandID(OracleVsGuids.CommandSetGuid, 5376)).Visible);
      Assert.False(commands.FindCommand(new CommandID(OracleVsGuids.CommandSetGuid, 5120)).Visible);

      // Help > About: the package names the product; its About command shows the add-in's box.
      Assert.Equal(0, ((IVsInstalledProduct)package).OfficialName(out string officialName));
      Assert.Equal("dotConnect for Oracle", officialName);
      string shown = null;
      System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
      timer.Tick += delegate
      {
        Form about = Application.OpenForms.OfType<OracleProvidersForm>().FirstOrDefault();
        if (about == null)
          return;
        timer.Stop();
        shown = string.Join("|", about.Controls.Cast<Control>().Select(c => c is ListView list ? string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text)) : c.Text));
        about.Close();
      };
      commands.FindCommand(new CommandID(OracleVsGuids.CommandSetGuid, 4352)).Invoke();
      Assert.Contains("dotConnect for Oracle " + typeof(OracleConnection).Assembly.GetName().Version + Environment.NewLine + "Microsoft Visual Studio " + version, shown);
      Assert.Contains("Devart.Data.Oracle,", shown);

      // Tools > Upgrade LINQ to SQL code: once the user agrees, the package's command moves the selected
      // project's code to the product's LINQ runtime (a string keeps its text) and references it.
      string asked = "";
      timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
      timer.Tick += delegate
      {
        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray())
        {
          asked += box.Text + "|";
          box.DialogResult = DialogResult.OK;
        }
      };
      try
      {
        commands.FindCommand(new CommandID(OracleVsGuids.CommandSetGuid, 4864)).Invoke();
        Assert.Equal("Linq Upgrade Wizard|Linq Upgrade Wizard|", asked);
        Assert.Equal("using Devart.Data.Linq;\nclass Shop : Devart.Data.Linq.DataContext { const string Old = \"System.Data.Linq\"; }\n", System.IO.File.ReadAllText(file));
        Assert.Equal("Devart.Data.Linq", reference);
      }
      finally
      {
        timer.Stop();
        System.IO.File.Delete(file);
      }

      // The IDE's first start with the add-in, as the package's handler of the IDE's activation runs
      // it (then hooks the LINQ designer's licence step to the build's start): the add-in's settings
      // name the toolbox tab and the components it gets, once per IDE version.
      OracleAddin addin = new OracleAddin();
      AddInSettings settings = addin.CreateSettings();
      try
      {
        listener.OnBroadcastMessage(28, IntPtr.Zero, IntPtr.Zero);
        Assert.NotNull(buildHook);
        Assert.Equal("Oracle Data", toolbox.SelectedCategory);
        string[] added = toolbox.Items.Cast<DictionaryEntry>().Select(e => (string)e.Key + ":" + ((ToolboxItem)e.Value).TypeName).ToArray();
        Assert.Contains("Oracle Data:" + typeof(OracleConnection).FullName, added);
        Assert.Contains("Oracle Data:" + typeof(OracleDataSet).FullName, added);
        Assert.Contains(toolbox.Items.Cast<DictionaryEntry>(), e => e.Value is DataLinkToolboxItem);
        toolbox.Items.Clear();
        new OracleAddin().CheckFirstLoad(null);
        Assert.Empty(toolbox.Items);
      }
      finally
      {
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(settings.RegistryPath, true))
          key?.DeleteValue("FirstLoad" + version, false);
      }
    }
  }
}
