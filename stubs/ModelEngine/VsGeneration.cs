// Stand-in for the parts of the model designer engine that its Visual Studio package (017) calls when a
// model file's custom tool runs: the open model projects, loading a model file, the error list, tool
// windows, the installed providers, the target frameworks and EF Core's model and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EntityDeveloper.EntityFrameworkCore;
using EntityDeveloper.Serialization;
using ErrorCategory = Devart.Shell.ErrorCategory;

namespace EntityDeveloper
{
  public enum TargetFramework
  {
    NetFramework35, NetFramework4, NetFramework402, Silverlight, WindowsPhone, UniversalWindows,
    Core, Core10, Core20, Core30, Net50, Net60, Net, NetStandard, NetCore, Platform,
    /// <summary>.NET Core 3.x, the first target with C# 8 (Core30 here).</summary>
    NetCore32 = Core30,
    // The add-item wizards' names: the .NET Framework levels by the same thresholds of the project's
    // framework version as ProjectExtensions.GetTargetFramework, and the .NET Core/.NET 5 levels.
    Net4_0 = NetFramework35, Net4_5 = NetFramework4, Net4_5_2 = NetFramework402,
    WindowsPhone7 = WindowsPhone, NetCore21 = Core20, NetCore3 = Core30, Net5 = Net50
  }

  public static class TargetFrameworkExtensions
  {
    /// <summary>True for .NET Framework targets (whose applications have an app.config), false for
    /// Silverlight, Windows Phone, Universal Windows and .NET Core/.NET 5+.</summary>
    public static bool IsDotNet(this TargetFramework framework) => framework <= TargetFramework.NetFramework402;
  }

  /// <summary>An entry of the error list: the document or model it belongs to, and its text.</summary>
  public class ErrorListEntry
  {
    public object Owner { get; set; }
    public string Message { get; set; }
    public ErrorCategory Category { get; set; }
    public object Target { get; set; }
  }

  /// <summary>The designer's error list: entries of documents and models, shown in the IDE's list.</summary>
  public class ErrorListService
  {
    public List<ErrorListEntry> Entries { get; } = new List<ErrorListEntry>();

    public void AddModelEntry(ContextModel model, string message, ErrorCategory category, object target = null) =>
      Entries.Add(new ErrorListEntry { Owner = model, Message = message, Category = category, Target = target });

    public void AddEntry(EdDocumentBase document, string message, ErrorCategory category, object target) =>
      Entries.Add(new ErrorListEntry { Owner = document, Message = message, Category = category, Target = target });

    /// <summary>Removes the entries of the model or document saved in the file.</summary>
    public void Clear(string fileName) => Entries.RemoveAll(e =>
      (e.Owner as ContextModel)?.FullFileName == fileName || (e.Owner as EdDocumentBase)?.FileName == fileName);

    public void ClearDocumentlessErrors() => Entries.RemoveAll(e => e.Owner == null);

    /// <summary>Puts the document's entries first.</summary>
    public void SortByDocument(EdDocumentBase document)
    {
      List<ErrorListEntry> sorted = Entries.OrderBy(e => e.Owner == document ? 0 : 1).ToList();
      Entries.Clear();
      Entries.AddRange(sorted);
    }
  }

  public static class ErrorList
  {
    static ErrorListService Service => Services.GetErrorListService();
    public static void AddModelEntry(ContextModel model, string message, ErrorCategory category) => Service.AddModelEntry(model, message, category);
    public static void AddEntry(EdDocumentBase document, string message, ErrorCategory category, object target) => Service.AddEntry(document, message, category, target);
    public static void Clear(string fileName) => Service.Clear(fileName);
    public static void ClearDocumentlessErrors() => Service.ClearDocumentlessErrors();
    public static void SortByDocument(EdDocumentBase document) => Service.SortByDocument(document);
  }

  public static partial class Services
  {
    static readonly ErrorListService errorList = new ErrorListService();
    public static ErrorListService GetErrorListService() => errorList;
  }

  /// <summary>A document of an open model project, such as a template opened in an editor.</summary>
  public class EdDocumentBase
  {
    readonly ModelTemplate template;
    public EdDocumentBase(string fileName, ModelTemplate template) { FileName = fileName; this.template = template; }
    public string FileName { get; }
    public ModelTemplate GetTemplate() => template;
  }

  public static class EdModelManager
  {
    /// <summary>Reads a model file with the ORM whose extension it has.</summary>
    public static ContextModel LoadFromFile(string fileName)
    {
      ModelDescriptor descriptor = EdConfiguration.GetOrmProviders().FirstOrDefault(d => d.FileExtensions.Any(x => fileName.EndsWith(x, StringComparison.OrdinalIgnoreCase)));
      if (descriptor == null)
        throw new EDApplicationException("Cannot detect active model descriptor for model file '" + fileName + "'.");
      ContextModel model = descriptor.CreateContextModel();
      new ModelSerializer(model).Load(fileName);
      return model;
    }

    /// <summary>The provider named in a model file's connection; null for a new (unsaved) model.</summary>
    public static string GetProviderFromModelFile(string fileName)
    {
      if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
        return null;
      return (string)System.Xml.Linq.XDocument.Load(fileName).Root?.Element("Connection")?.Attribute("Provider");
    }
  }

  public static class AssemblyResolver
  {
    static readonly List<Assembly> subscribed = new List<Assembly>();
    static readonly List<ResolveEventHandler> handlers = new List<ResolveEventHandler>();

    /// <summary>Removes the resolvers that Subcribe added.</summary>
    public static void Unsubscribe()
    {
      lock (subscribed)
      {
        foreach (ResolveEventHandler h in handlers)
          AppDomain.CurrentDomain.AssemblyResolve -= h;
        handlers.Clear();
        subscribed.Clear();
      }
    }

    /// <summary>Resolves assemblies that the IDE does not find from the folder of the given assembly.</summary>
    public static void Subcribe(Assembly assembly, bool recursive)
    {
      lock (subscribed)
      {
        if (subscribed.Contains(assembly))
          return;
        subscribed.Add(assembly);
      }
      string folder = Path.GetDirectoryName(assembly.Location);
      ResolveEventHandler handler = (sender, args) =>
      {
        string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
        return File.Exists(path) ? Assembly.LoadFrom(path) : null;
      };
      lock (subscribed)
        handlers.Add(handler);
      AppDomain.CurrentDomain.AssemblyResolve += handler;
    }
  }

  public static class EntityDeveloperModule
  {
    public static Devart.Shell.ToolWindows ActiveToolWindow { get; private set; }
    public static void ActivateToolWindow(Devart.Shell.ToolWindows window) => ActiveToolWindow = window;
  }

  /// <summary>The ADO.NET providers that models use, as the IDE finds them installed.</summary>
  public static class ProvidersManager
  {
    public static Common.Vendor GetVendor(string providerName, string connectionString) => new Common.Vendor(providerName, connectionString);

    public static bool IsDevartProvider(string providerName) => providerName != null && providerName.StartsWith("Devart.Data.", StringComparison.Ordinal);

    /// <summary>The folder of the provider's installed assembly; null when it cannot be loaded.</summary>
    public static string GetDevartProviderFolder(string providerName)
    {
      try
      {
        return Path.GetDirectoryName(Assembly.Load(providerName).Location);
      }
      catch (IOException)
      {
        return null;
      }
    }
  }

  public static class ContextModelExtensions
  {
    public static string GetProviderName(this ContextModel model) => model.Connection.ProviderName;
  }
}

namespace Devart.Shell
{
  public enum ToolWindows { None, ModelExplorer, DatabaseExplorer, Output, FindResults, DiagramOverview }
}

namespace EntityDeveloper.Project
{
  /// <summary>A model opened in the designer, with its template documents.</summary>
  public partial class ModelProject
  {
    public ModelProject(ContextModel model) : base(model) { }
    public List<EdDocumentBase> TemplateDocuments { get; } = new List<EdDocumentBase>();
    public IEnumerable<EdDocumentBase> GetTemplateDocuments() => TemplateDocuments;

    /// <summary>The model's file was renamed: the model now lives in the new file.</summary>
    public void SetEntityContainer(string fileName) => Model.FullFileName = fileName;
  }

  /// <summary>The model projects open in the designer, by their model file.</summary>
  public partial class ProjectService
  {
    static readonly ProjectService instance = new ProjectService();
    readonly Dictionary<string, ModelProject> projects = new Dictionary<string, ModelProject>(StringComparer.OrdinalIgnoreCase);

    public static ProjectService GetInstance() => instance;

    public ModelProject GetProject(string fileName)
    {
      ModelProject project;
      return projects.TryGetValue(Path.GetFullPath(fileName), out project) ? project : null;
    }

    public void Open(ModelProject project) => projects[Path.GetFullPath(project.Model.FullFileName)] = project;

    public void Close(ModelProject project) => projects.Remove(Path.GetFullPath(project.Model.FullFileName));
  }
}

namespace EntityDeveloper.EntityFrameworkCore
{
  public enum EntityFrameworkCoreVersion
  {
    v1, v2, v3, v5, v6,
    EntityFrameworkCore1 = v1, EntityFrameworkCore2 = v2, EntityFrameworkCore3 = v3, EntityFrameworkCore5 = v5
  }

  public class EntityModelSettings : ModelSettings
  {
    public EntityFrameworkCoreVersion EntityFrameworkCoreVersion { get; set; } = EntityFrameworkCoreVersion.v3;
    /// <summary>Navigation properties load lazily through the proxies package.</summary>
    public bool UseLazyLoadingProxies { get; set; }
  }

  /// <summary>An EF Core model: its settings hold the EF Core version the code is generated for.</summary>
  public class EntityContextModel : ContextModel
  {
    static readonly string[] SpatialTypes = { "SDO_GEOMETRY", "GEOMETRY", "GEOGRAPHY" };

    public EntityContextModel(ModelDescriptor descriptor) : base(descriptor) { }

    protected override ModelSettings CreateSettings() => new EntityModelSettings();

    public new EntityModelSettings Settings => (EntityModelSettings)base.Settings;

    public bool HasSpatials => Entities.Any(e => e.Properties.Any(p => SpatialTypes.Contains((p.DbType ?? "").ToUpperInvariant())));

    /// <summary>A column of SQL Server's hierarchyid type is mapped.</summary>
    public bool HasHierarchyId => Entities.Any(e => e.Properties.Any(p => string.Equals(p.DbType, "HIERARCHYID", StringComparison.OrdinalIgnoreCase)));
  }
}

namespace EntityDeveloper.Linq
{
  public enum LinqSerializationMode { None, Unidirectional }

  /// <summary>A LINQ model: its context may be made serializable.</summary>
  public abstract class LinqContextModel : ContextModel
  {
    protected LinqContextModel(ModelDescriptor descriptor) : base(descriptor) { }
    public LinqSerializationMode SerializationMode { get; set; }
    /// <summary>The namespace of the entity classes.</summary>
    public string EntityNamespace => GetDefaultNamespace();
  }

  public class LinqConnectContextModel : LinqContextModel
  {
    public LinqConnectContextModel(ModelDescriptor descriptor) : base(descriptor) { }
  }

  public class LinqToSqlContextModel : LinqContextModel
  {
    public LinqToSqlContextModel(ModelDescriptor descriptor) : base(descriptor) { }
  }
}

namespace EntityDeveloper
{
  public static class TargetFrameworkNetCoreExtensions
  {
    /// <summary>True for .NET Core targets (.NET Core 1.0-3.x and .NET 5+).</summary>
    public static bool IsNetCore(this TargetFramework framework) => framework >= TargetFramework.Core && framework != TargetFramework.NetStandard;
  }
}

namespace EntityDeveloper.Utils
{
  using System.Data;
  using System.Data.Common;

  public class ProviderFactoryInfo
  {
    public string Name { get; set; }
    public string InvariantName { get; set; }
    public string Description { get; set; }
    public string TypeName { get; set; }
    public string AssemblyName { get; set; }
  }

  /// <summary>The registration of an ADO.NET provider's factory, as a configuration file's DbProviderFactories lists it.</summary>
  public static class EDProviderFactory
  {
    /// <summary>From the machine's registered factories, else from the loaded provider assembly of that name; null when neither has it.</summary>
    public static ProviderFactoryInfo GetProviderFactoryInfo(string invariantName)
    {
      foreach (DataRow row in DbProviderFactories.GetFactoryClasses().Rows)
        if ((string)row["InvariantName"] == invariantName)
        {
          string[] type = ((string)row["AssemblyQualifiedName"]).Split(new[] { ',' }, 2);
          return new ProviderFactoryInfo { Name = (string)row["Name"], InvariantName = invariantName, Description = (string)row["Description"], TypeName = type[0].Trim(), AssemblyName = type.Length > 1 ? type[1].Trim() : "" };
        }
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == invariantName))
        foreach (Type type in assembly.GetExportedTypes())
          if (type.Namespace == invariantName && typeof(DbProviderFactory).IsAssignableFrom(type) && !type.IsAbstract)
          {
            string name = invariantName.Substring(invariantName.LastIndexOf('.') + 1);
            return new ProviderFactoryInfo { Name = name, InvariantName = invariantName, Description = name + " data provider", TypeName = type.FullName, AssemblyName = assembly.FullName };
          }
      return null;
    }
  }
}

namespace EntityDeveloper.EntityFramework
{
  using EntityDeveloper.EntityFramework.Storage;

  public enum EntityFrameworkVersion
  {
    v1 = 1, v2 = 4, v3 = 5, v6 = 6,
    v4 = v2, v5 = v3,
    EntityFramework1 = v1, EntityFramework4 = v2, EntityFramework5 = v3, EntityFramework6 = v6
  }

  /// <summary>Where the model's .csdl/.ssdl/.msl go: into the assembly, or beside it.</summary>
  public enum MetadataArtifactProcessing { Embedded, CopyToOutputDirectory }

  public class EntityModelSettings : ModelSettings
  {
    public EntityFrameworkVersion EntityFrameworkVersion { get; set; } = EntityFrameworkVersion.v6;
    public bool WriteProviderFactoryConfiguration { get; set; }
    public bool WriteProviderServicesConfiguration { get; set; }
  }

  /// <summary>An Entity Framework model: its conceptual entities over the storage model of the database.</summary>
  public class EntityContextModel : ContextModel
  {
    public EntityContextModel(ModelDescriptor descriptor) : base(descriptor) { }

    protected override ModelSettings CreateSettings() => new EntityModelSettings();

    public new EntityModelSettings Settings => (EntityModelSettings)base.Settings;

    public MetadataArtifactProcessing MetadataArtifactProcessing { get; set; }

    /// <summary>The entity container is the context class: its name and namespace.</summary>
    public string EntityContainerName => Name;
    public string EntityContainerNamespace => ContextNamespace;
    /// <summary>The namespace of the conceptual model's classes.</summary>
    public string Namespace => GetDefaultNamespace();

    public StorageModel StorageModel => new StorageModel(this);
  }
}

namespace EntityDeveloper.EntityFramework.Storage
{
  public class StorageFunction
  {
    public string Name { get; set; }
    public string Schema { get; set; }
    public string StoreProcedureName { get; set; }
    /// <summary>The output parameter (a cursor) that gives the function's result set.</summary>
    public string ResultSetParameterName { get; set; }
  }

  /// <summary>The database side of a model: the store functions of its methods.</summary>
  public class StorageModel
  {
    public StorageModel(ContextModel model)
    {
      Functions = model.Methods.Select(m => new StorageFunction
      {
        Name = m.Name, Schema = m.Schema, StoreProcedureName = m.Package == null ? null : m.Package + "." + m.Name, ResultSetParameterName = m.ResultSetParameterName,
      }).ToList();
    }

    public List<StorageFunction> Functions { get; }
  }
}

namespace EntityDeveloper.EntityFramework.Serialization
{
  using System.Xml.Linq;
  using EntityDeveloper.EntityModel;

  /// <summary>The model as Entity Framework's three mapping documents.</summary>
  public static class Edmx
  {
    static readonly XNamespace Csdl = "http://schemas.microsoft.com/ado/2009/11/edm";
    static readonly XNamespace Ssdl = "http://schemas.microsoft.com/ado/2009/11/edm/ssdl";
    static readonly XNamespace Msl = "http://schemas.microsoft.com/ado/2009/11/mapping/cs";

    static string EdmType(string clrType)
    {
      switch (clrType)
      {
        case "bool": return "Boolean";
        case "byte": return "Byte";
        case "short": return "Int16";
        case "int": return "Int32";
        case "long": return "Int64";
        case "float": return "Single";
        case "byte[]": return "Binary";
        default: return clrType.Substring(0, 1).ToUpperInvariant() + clrType.Substring(1);
      }
    }

    /// <summary>Writes NAME.csdl, NAME.ssdl and NAME.msl into the folder.</summary>
    public static void SaveXmlMappingToFiles(ContextModel model, string folder, string fileName)
    {
      string ns = model.DefaultNamespace ?? model.Name, storeNs = ns + ".Store";
      XElement Keys(EntityClass e, Func<EntityProperty, string> name) =>
        new XElement("Key", e.Properties.Where(p => p.PrimaryKey).Select(p => new XElement("PropertyRef", new XAttribute("Name", name(p)))));
      var csdl = new XElement(Csdl + "Schema", new XAttribute("Namespace", ns), new XAttribute("Alias", "Self"),
        new XElement(Csdl + "EntityContainer", new XAttribute("Name", model.Name),
          model.Entities.Select(e => new XElement(Csdl + "EntitySet", new XAttribute("Name", e.Name), new XAttribute("EntityType", ns + "." + e.Name)))),
        model.Entities.Select(e => new XElement(Csdl + "EntityType", new XAttribute("Name", e.Name), Keys(e, p => p.Name),
          e.Properties.Select(p => new XElement(Csdl + "Property", new XAttribute("Name", p.Name), new XAttribute("Type", EdmType(p.TypeName)), new XAttribute("Nullable", p.Nullable))))));
      var ssdl = new XElement(Ssdl + "Schema", new XAttribute("Namespace", storeNs), new XAttribute("Provider", model.Connection.ProviderName ?? ""), new XAttribute("ProviderManifestToken", ""),
        new XElement(Ssdl + "EntityContainer", new XAttribute("Name", storeNs.Replace(".", "")),
          model.Entities.Select(e => new XElement(Ssdl + "EntitySet", new XAttribute("Name", e.TableName), new XAttribute("EntityType", storeNs + "." + e.TableName),
            string.IsNullOrEmpty(e.Schema) ? null : new XAttribute("Schema", e.Schema), new XAttribute("Table", e.TableName)))),
        model.Entities.Select(e => new XElement(Ssdl + "EntityType", new XAttribute("Name", e.TableName), Keys(e, p => p.ColumnName),
          e.Properties.Select(p => new XElement(Ssdl + "Property", new XAttribute("Name", p.ColumnName), new XAttribute("Type", (p.DbType ?? p.TypeName).ToLowerInvariant()), new XAttribute("Nullable", p.Nullable))))));
      var msl = new XElement(Msl + "Mapping", new XAttribute("Space", "C-S"),
        new XElement(Msl + "EntityContainerMapping", new XAttribute("StorageEntityContainer", storeNs.Replace(".", "")), new XAttribute("CdmEntityContainer", model.Name),
          model.Entities.Select(e => new XElement(Msl + "EntitySetMapping", new XAttribute("Name", e.Name),
            new XElement(Msl + "EntityTypeMapping", new XAttribute("TypeName", ns + "." + e.Name),
              new XElement(Msl + "MappingFragment", new XAttribute("StoreEntitySet", e.TableName),
                e.Properties.Select(p => new XElement(Msl + "ScalarProperty", new XAttribute("Name", p.Name), new XAttribute("ColumnName", p.ColumnName)))))))));
      csdl.Save(Path.Combine(folder, fileName + ".csdl"));
      ssdl.Save(Path.Combine(folder, fileName + ".ssdl"));
      msl.Save(Path.Combine(folder, fileName + ".msl"));
    }
  }
}
