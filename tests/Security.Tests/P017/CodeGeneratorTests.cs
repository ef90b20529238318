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
using Xunit;

namespace Security.Tests.P017
{
  // Visual Studio's part when a model file with the custom tool DevartEFCoreGenerator is saved: the
  // generator gets the model's project item (EnvDTE objects answered here from tables) and makes
  // the dependent file; the code files go into the project beside the model.
  public class CodeGeneratorTests : IDisposable
  {
    readonly string dir = Path.Combine(Path.GetTempPath(), "p017g-" + Guid.NewGuid().ToString("N"));

    // Visual Studio sets the SDK's UI thread when it starts.
    static CodeGeneratorTests() =>
      typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);

    public CodeGeneratorTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

    // A COM object of the IDE: members by name; castable to any interface it is asked for.
    class ComObject : RealProxy, IRemotingTypeInfo
    {
      readonly Func<string, object[], object> member;
      public ComObject(Type type, Func<string, object[], object> member) : base(type) { this.member = member; }
      public string TypeName { get; set; }
      public bool CanCastTo(Type fromType, object o) => fromType.IsInterface;
      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        if (call.MethodName == "QueryService")   // IServiceProvider of the DTE: no IDE services here
          return new ReturnMessage(-2147467262, new object[] { call.Args[0], call.Args[1], IntPtr.Zero }, 3, call.LogicalCallContext, call);
        object result = member(call.MethodName, call.Args);
        if (result == null && call.MethodName == "GetEnumerator")
          result = new object[0].GetEnumerator();
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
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

    (string output, List<string> added) Generate(string modelFile, Devart.Common.Vs.VsSingleFileGeneratorWithSite generator = null)
    {
      var added = new List<string>();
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
        name == "get_Kind" ? "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" : name == "get_FileName" ? Path.Combine(dir, "Shop.csproj") :
        name == "get_Properties" ? Properties(new Dictionary<string, object> {
          { "TargetFrameworkMoniker", ".NETFramework,Version=v4.8" }, { "TargetFramework", 0x40008 }, { "FullPath", dir + Path.DirectorySeparatorChar } }) : null);
      EnvDTE.Solution solution = ComObject.Make<EnvDTE.Solution>((name, args) => null);
      dte = ComObject.Make<EnvDTE.DTE>((name, args) => name == "get_Solution" ? solution : null);
      EnvDTE.ProjectItem modelItem = ComObject.Make<EnvDTE.ProjectItem>((name, args) =>
        name == "get_FileNames" ? modelFile : name == "get_Name" ? Path.GetFileName(modelFile) : name == "get_ProjectItems" ? children :
        name == "get_ContainingProject" ? project : name == "get_DTE" ? dte :
        name == "get_Properties" ? ComObject.Make<EnvDTE.Properties>((n, a) => ComObject.Make<EnvDTE.Property>((pn, pa) =>
        {
          if (pn == "set_Value")
            itemProperties[(string)a[0]] = pa[0];
          return pn == "get_Value" && itemProperties.ContainsKey((string)a[0]) ? itemProperties[(string)a[0]] : null;
        })) : null);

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
  }
}
