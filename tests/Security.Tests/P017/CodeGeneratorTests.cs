using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using Devart.EntityDeveloper.Vs;
using EntityDeveloper;
using EntityDeveloper.EntityModel;
using EntityDeveloper.Serialization;
using EntityDeveloper.TemplateEngine;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using Xunit;

namespace Security.Tests.P017
{
  // Visual Studio's part when a model file with the custom tool DevartEFCoreGenerator is saved: the
  // generator gets the model's project item (EnvDTE objects answered here from tables) and makes
  // the dependent file; the code files go into the project beside the model.
  public partial class CodeGeneratorTests : IDisposable
  {
    readonly string dir = Path.Combine(Path.GetTempPath(), "p017g-" + Guid.NewGuid().ToString("N"));

    // Visual Studio sets the SDK's UI thread when it starts.
    static CodeGeneratorTests() =>
      typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);

    public CodeGeneratorTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

    // A COM object of the IDE: members by name; castable to any interface it is asked for. A service it
    // does not give is E_NOINTERFACE; value results default.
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
        if (result == null && call.MethodName == "QueryService")
          result = -2147467262;
        if (result == null && call.MethodName == "GetEnumerator")
          result = new object[0].GetEnumerator();
        Type type = (call.MethodBase as MethodInfo)?.ReturnType;
        if (result == null && type != null && type.IsValueType && type != typeof(void))
          result = Activator.CreateInstance(type);
        return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
      }
      public static T Make<T>(Func<string, object[], object> member) => (T)new ComObject(typeof(T), member).GetTransparentProxy();
    }

    static EnvDTE.Properties Properties(Dictionary<string, object> values) => ComObject.Make<EnvDTE.Properties>((name, args) =>
      name == "Item" && values.ContainsKey((string)args[0]) ? ComObject.Make<EnvDTE.Property>((n, a) => n == "get_Value" ? values[(string)args[0]] : null) : null);

    string ModelFile(Action<EntityClass> edit, ModelDescriptor orm = null)
    {
      orm = orm ?? EdConfiguration.GetEFCoreDescriptor();
      ContextModel model = orm.CreateContextModel();
      model.Name = "ShopContext";
      model.SetDefaultNamespace("Shop");
      model.Connection.ProviderName = "Devart.Data.Oracle";
      model.Settings.AddTemplate(new ModelTemplate("EF Core", "EF Core", model));
      var dept = new EntityClass { Name = "Dept", Table = "DEPT" };
      dept.Properties.Add(new EntityProperty { Name = "Deptno", Type = "int", Column = "DEPTNO", PrimaryKey = true });
      dept.Properties.Add(new EntityProperty { Name = "Dname", Type = "string", Column = "DNAME", Nullable = true });
      edit(dept);
      model.Entities.Add(dept);
      string file = Path.Combine(dir, "Shop" + orm.DefaultFileExtension);
      new ModelSerializer(model).Save(file);
      return file;
    }

    // Runs the custom tool on the model's project item; returns the dependent file's text and the
    // files the generator added to the project; the item's properties that it set are in itemProperties.
    readonly Dictionary<string, object> itemProperties = new Dictionary<string, object>();

    // The model's item in a C# project (.NET Framework 4.8 unless other properties are given); running
    // its custom tool (as the IDE does) runs the tool the item names (an .efml file's is the EF Core tool).
    EnvDTE.ProjectItem ModelItem(string modelFile, List<string> added, Dictionary<string, object> projectProperties = null)
    {
      EnvDTE.Project project = null;
      EnvDTE.DTE dte = null;
      EnvDTE.ProjectItems children = ComObject.Make<EnvDTE.ProjectItems>((name, args) =>
        name == "get_Count" ? (object)0 : name == "AddFromFile" ? Item((string)args[0]) : null);
      EnvDTE.ProjectItem Item(string file)
      {
        added.Add(file);
        return ComObject.Make<EnvDTE.ProjectItem>((name, args) => name == "get_Name" ? Path.GetFileName(file) : null);
      }
      project = ComObject.Make<EnvDTE.Project>((name, args) =>
        name == "get_Kind" ? "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" : name == "get_FileName" || name == "get_FullName" ? Path.Combine(dir, "Shop.csproj") :
        name == "get_DTE" ? dte : name == "get_Name" ? "Shop" : name == "get_UniqueName" ? "Shop.csproj" :
        name == "get_Object" ? ComObject.Make<VSLangProj.VSProject>((n, a) => n == "get_Project" ? project : null) :
        name == "get_Properties" ? Properties(projectProperties ?? new Dictionary<string, object> {
          { "TargetFrameworkMoniker", ".NETFramework,Version=v4.8" }, { "TargetFramework", 0x40008 }, { "FullPath", dir + Path.DirectorySeparatorChar } }) : null);
      EnvDTE.Solution solution = ComObject.Make<EnvDTE.Solution>((name, args) => null);
      IVsSolution vsSolution = ComObject.Make<IVsSolution>((name, args) => null);
      dte = ComObject.Make<EnvDTE.DTE>((name, args) => name == "get_Solution" ? solution : name == "QueryService" && (Guid)args[0] == typeof(IVsSolution).GUID ? Serve(args, vsSolution) :
        name == "get_ActiveSolutionProjects" ? new object[] { project } : name == "get_RegistryRoot" ? @"Software\Microsoft\VisualStudio\17.0" : null);
      var generators = new Dictionary<string, Func<Devart.Common.Vs.VsSingleFileGeneratorWithSite>> {
        { EFCoreGenerator.CustomToolName, () => new EFCoreGenerator() }, { EntityGenerator.CustomToolName, () => new EntityGenerator() }, { HibernateGenerator.CustomToolName, () => new HibernateGenerator() },
        { LinqToSqlGenerator.CustomToolName, () => new LinqToSqlGenerator() }, { DataAccessGenerator.CustomToolName, () => new DataAccessGenerator() } };
      string Tool() => itemProperties.TryGetValue("CustomTool", out object tool) ? (string)tool : modelFile.EndsWith(".efml") ? EFCoreGenerator.CustomToolName : null;
      return ComObject.Make<EnvDTE.ProjectItem>((name, args) =>
        name == "get_FileNames" ? modelFile : name == "get_Name" ? Path.GetFileName(modelFile) : name == "get_ProjectItems" ? children :
        name == "get_ContainingProject" ? project : name == "get_DTE" ? dte :
        name == "get_Object" ? ComObject.Make<VSLangProj.VSProjectItem>((n, a) => n == "RunCustomTool" && Tool() != null && Generate(modelFile, generators[Tool()]()).output == null ? null : null) :
        name == "Open" ? ComObject.Make<EnvDTE.Window>((n, a) => { if (n == "set_Visible" && (bool)a[0]) opened.Add(modelFile); return null; }) :
        name == "get_Properties" ? ComObject.Make<EnvDTE.Properties>((n, a) => ComObject.Make<EnvDTE.Property>((pn, pa) =>
        {
          if (pn == "set_Value")
            itemProperties[(string)a[0]] = pa[0];
          return pn == "get_Value" && itemProperties.ContainsKey((string)a[0]) ? itemProperties[(string)a[0]] : null;
        })) : null);
    }

    // An IDE service given through an OLE service provider's QueryService.
    static object Serve(object[] args, object service)
    {
      args[2] = Marshal.GetIUnknownForObject(service);
      return VSConstants.S_OK;
    }

    (string output, List<string> added) Generate(string modelFile, Devart.Common.Vs.VsSingleFileGeneratorWithSite generator = null)
    {
      var added = new List<string>();
      EnvDTE.ProjectItem modelItem = ModelItem(modelFile, added);

      generator = generator ?? new EFCoreGenerator();
      ((EntityDeveloperCodeGenerator)generator).SetProjectItem(modelItem);
      // Visual Studio's call: the dependent file's bytes come back in task memory.
      IntPtr[] contents = new IntPtr[1];
      Assert.Equal(0, ((Microsoft.VisualStudio.Shell.Interop.IVsSingleFileGenerator)generator).Generate(modelFile, File.ReadAllText(modelFile), "Shop", contents, out uint size, null));
      byte[] bytes = new byte[size];
      System.Runtime.InteropServices.Marshal.Copy(contents[0], bytes, 0, bytes.Length);
      System.Runtime.InteropServices.Marshal.FreeCoTaskMem(contents[0]);
      return (new UTF8Encoding(true).GetString(bytes).TrimStart('\uFEFF'), added);
    }

    [Fact]
    public void SavingTheModelGeneratesItsClassesIntoTheProject()
    {
      string modelFile = ModelFile(dept => { });
      var (output, added) = Generate(modelFile);
      Assert.True(output == "Model code generation succeeded.", output);
      string deptFile = Path.Combine(dir, "Dept.cs");
      Assert.Contains(deptFile, added);
      Assert.Contains(Path.Combine(dir, "ShopContext.cs"), added);
      string code = File.ReadAllText(deptFile);
      Assert.Contains("public partial class Dept", code);
      Assert.Contains("public int Deptno { get; set; }", code);
      Assert.Contains("public List<global::Shop.Dept> Depts", File.ReadAllText(Path.Combine(dir, "ShopContext.cs")));
    }

    // The Entity Framework tool also makes the model's build action the one that splits it into
    // its mapping files on build.
    [Fact]
    public void TheEntityFrameworkToolSetsTheModelsBuildAction()
    {
      string modelFile = ModelFile(dept => { }, EdConfiguration.GetEntityFrameworkDescriptor());
      var (output, added) = Generate(modelFile, new EntityGenerator());
      Assert.True(output == "Model code generation succeeded.", output);
      Assert.Contains(Path.Combine(dir, "Dept.cs"), added);
      Assert.Equal("DevartEntityDeploy", itemProperties["ItemType"]);
    }

    [Fact]
    public void AnInvalidModelGivesTheValidatorsErrorsAndNoCode()
    {
      string modelFile = ModelFile(dept => dept.Properties[0].PrimaryKey = false);
      var (output, added) = Generate(modelFile);
      Assert.StartsWith("// Custom tool 'DevartEFCoreGenerator' failed.", output);
      Assert.Empty(added);
      Assert.False(File.Exists(Path.Combine(dir, "Dept.cs")));
      Assert.Contains(Services.GetErrorListService().Entries, e => e.Message == "Custom tool error: Entity 'Dept' has no key defined.");
    }
    // Visual Studio 2017 (WPF, which later versions need for DPI scopes, is not in Mono) loads the
    // designer's package (its services answered here): the package starts the
    // designer's shell and registers its commands and editor factories. The IDE runs a view command and
    // opens a model through the package's editor factory; the model's custom tool then regenerates its
    // classes, and a template that protects the user's code merges the user's edit into the new code.
    [Fact]
    public void TheIdeLoadsThePackageOpensAModelAndRegeneratesItsCodeKeepingTheUsersEdit()
    {
      Type threadHelper = typeof(Microsoft.VisualStudio.Shell.ThreadHelper);
#pragma warning disable VSSDK005 // Visual Studio makes the packages' task context
      threadHelper.GetField("_joinableTaskContextCache", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Microsoft.VisualStudio.Threading.JoinableTaskContext());
#pragma warning restore VSSDK005
      var editorFactories = new Dictionary<Guid, IVsEditorFactory>();
      var services = new Dictionary<Guid, object>
      {
        { typeof(SVsActivityLog).GUID, ComObject.Make<IVsActivityLog>((n, a) => null) },
        { typeof(SVsUIShell).GUID, ComObject.Make<IVsUIShell>((n, a) => null) },
        { typeof(SVsShell).GUID, ComObject.Make<IVsShell>((n, a) => null) },
        { typeof(SVsAppCommandLine).GUID, ComObject.Make<IVsAppCommandLine>((n, a) => null) },
        { typeof(EnvDTE.DTE).GUID, ComObject.Make<EnvDTE.DTE>((n, a) => n == "get_Version" ? "15.0" : null) },
        { typeof(IVsRegisterPriorityCommandTarget).GUID, ComObject.Make<IVsRegisterPriorityCommandTarget>((n, a) => null) },
        { typeof(SVsRegisterEditors).GUID, ComObject.Make<IVsRegisterEditors>((n, a) => n == "RegisterEditor" ? editorFactories[(Guid)a[0]] = (IVsEditorFactory)a[1] : null) },
      };
      var site = ComObject.Make<Microsoft.VisualStudio.OLE.Interop.IServiceProvider>((n, a) => services.TryGetValue((Guid)a[0], out object service) ? Serve(a, service) : null);
      services[typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider).GUID] = site;

      var package = new EntityDeveloperPackage();
      Assert.Equal(VSConstants.S_OK, ((IVsPackage)package).SetSite(site));
      // Visual Studio hands the package its asynchronous service provider and runs its initialization.
      var sync = new Microsoft.VisualStudio.Shell.ServiceProvider(site);
      typeof(AsyncPackage).GetField("asyncProvider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(package,
        ComObject.Make<Microsoft.VisualStudio.Shell.Interop.COMAsyncServiceProvider.IAsyncServiceProvider>((n, a) => n == "GetServiceAsync" ? System.Threading.Tasks.Task.FromResult(sync.GetService((Type)a[0])) : null));
      var initialize = typeof(AsyncPackage).GetMethod("InitializeAsync", BindingFlags.Instance | BindingFlags.NonPublic);
      package.JoinableTaskFactory.Run(() => (System.Threading.Tasks.Task)initialize.Invoke(package, new object[] { System.Threading.CancellationToken.None, null }));
      Assert.IsAssignableFrom<Devart.Shell.Vs.VsShell>(Devart.Shell.ServiceManager.Shell);

      Guid cmdSet = Guids.guidEd_VsCmdSet;
      Assert.Equal(VSConstants.S_OK, ((Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)package).Exec(ref cmdSet, 0x2001, 0, IntPtr.Zero, IntPtr.Zero));
      Assert.Equal(Devart.Shell.ToolWindows.ModelExplorer, EntityDeveloperModule.ActiveToolWindow);

      // The user opens the model from Solution Explorer: the designer opens its diagram in a window.
      string modelFile = ModelFile(dept => { });
      ContextModel saved = EdModelManager.LoadFromFile(modelFile);
      saved.Settings.Templates[0].OverwriteMode = OverwriteMode.Protect;
      new ModelSerializer(saved).Save(modelFile);
      EnvDTE.ProjectItem modelItem = ModelItem(modelFile, new List<string>());
      var hierarchy = ComObject.Make<IVsHierarchy>((n, a) =>
      {
        if (n == "GetProperty" && (int)a[1] == (int)__VSHPROPID.VSHPROPID_ExtObject)
          a[2] = modelItem;
        return null;
      });
      Assert.Equal(VSConstants.S_OK, editorFactories[typeof(EditorFactory).GUID].CreateEditorInstance((uint)__VSCREATEEDITORFLAGS.CEF_OPENFILE, modelFile, null, hierarchy, 7, IntPtr.Zero,
        out IntPtr view, out IntPtr data, out string caption, out Guid cmdUI, out int flags));
      var project = EntityDeveloper.Project.WorkspaceManager.GetInstance().FindProject(modelFile);
      Assert.IsType<EntityDeveloper.NetShell.EdDocument>(Devart.Shell.ServiceManager.Documents.FindDocument(Path.Combine(dir, project.Model.Settings.Diagrams[0].ViewFile)));

      // Each save of the model in the designer runs its custom tool; the user's edit of a class survives.
      var projects = EntityDeveloper.Project.ProjectService.GetInstance();
      projects.Save(project);
      string deptFile = Path.Combine(dir, "Dept.cs");
      File.WriteAllText(deptFile, File.ReadAllText(deptFile).Replace("public int Deptno { get; set; }", "public int Deptno { get; set; }\n        public override string ToString() => Dname;"));
      project.Model.Entities[0].Properties.Add(new EntityProperty { Name = "Loc", Type = "string", Column = "LOC", Nullable = true });
      projects.Save(project);
      string code = File.ReadAllText(deptFile);
      Assert.Contains("public string Loc { get; set; }", code);
      Assert.Contains("public override string ToString() => Dname;", code);
    }
  }
}
