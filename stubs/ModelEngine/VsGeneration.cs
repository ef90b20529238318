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

namespace EntityDeveloper
{
  public enum TargetFramework
  {
    NetFramework35, NetFramework4, NetFramework402, Silverlight, WindowsPhone, UniversalWindows,
    Core, Core10, Core20, Core30, Net50, Net60, Net, NetStandard, NetCore, Platform
  }

  public static class TargetFrameworkExtensions
  {
    /// <summary>True for .NET (Core) targets, false for .NET Framework and its profiles.</summary>
    public static bool IsDotNet(this TargetFramework framework) => framework >= TargetFramework.Core;
  }

  public enum ErrorCategory { Error, Warning, Message }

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
      AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
      {
        string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
        return File.Exists(path) ? Assembly.LoadFrom(path) : null;
      };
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
  public class ModelProject
  {
    public ModelProject(ContextModel model) { Model = model; }
    public ContextModel Model { get; }
    public List<EdDocumentBase> TemplateDocuments { get; } = new List<EdDocumentBase>();
    public IEnumerable<EdDocumentBase> GetTemplateDocuments() => TemplateDocuments;

    /// <summary>The model's file was renamed: the model now lives in the new file.</summary>
    public void SetEntityContainer(string fileName) => Model.FullFileName = fileName;
  }

  /// <summary>The model projects open in the designer, by their model file.</summary>
  public class ProjectService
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
  public enum EntityFrameworkCoreVersion { v1, v2, v3, v5, v6 }

  public class EntityModelSettings : ModelSettings
  {
    public EntityFrameworkCoreVersion EntityFrameworkCoreVersion { get; set; } = EntityFrameworkCoreVersion.v3;
  }

  /// <summary>An EF Core model: its settings hold the EF Core version the code is generated for.</summary>
  public class EntityContextModel : ContextModel
  {
    static readonly string[] SpatialTypes = { "SDO_GEOMETRY", "GEOMETRY", "GEOGRAPHY" };

    public EntityContextModel(ModelDescriptor descriptor) : base(descriptor) { }

    protected override ModelSettings CreateSettings() => new EntityModelSettings();

    public new EntityModelSettings Settings => (EntityModelSettings)base.Settings;

    public bool HasSpatials => Entities.Any(e => e.Properties.Any(p => SpatialTypes.Contains((p.DbType ?? "").ToUpperInvariant())));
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
