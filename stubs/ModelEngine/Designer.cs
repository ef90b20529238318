// Stand-in for the model designer's object model as its Visual Studio package sees it: model objects with
// names that tell the model's notification mediator when they change (the package's refactoring listens),
// diagrams and their .view files, the open model projects, the designer's documents (a model opens as the
// document of its first diagram) and the template/query document services, themes and context menus.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Devart.Shell;
using EntityDeveloper.Project;

namespace Devart.ObjectModel
{
  public class DomModelPropertyChangingEventArgs : EventArgs
  {
    public DomModelPropertyChangingEventArgs(object owner, string propertyName) { Owner = owner; EventArgs = new PropertyChangingEventArgs(propertyName); }
    public object Owner { get; }
    public PropertyChangingEventArgs EventArgs { get; }
  }

  public class DomModelPropertyChangedEventArgs : EventArgs
  {
    public DomModelPropertyChangedEventArgs(object owner, string propertyName) { Owner = owner; EventArgs = new PropertyChangedEventArgs(propertyName); }
    public object Owner { get; }
    public PropertyChangedEventArgs EventArgs { get; }
  }
}

namespace EntityDeveloper
{
  using Devart.ObjectModel;

  /// <summary>Tells the services subscribed to one model of the changes of its objects' properties.</summary>
  public class NotificationMediator
  {
    internal readonly List<SyncServiceBase> Subscribers = new List<SyncServiceBase>();

    public void RaiseChanging(object owner, string propertyName)
    {
      foreach (SyncServiceBase s in Subscribers.ToList())
        s.Changing(new DomModelPropertyChangingEventArgs(owner, propertyName));
    }

    public void RaiseChanged(object owner, string propertyName)
    {
      foreach (SyncServiceBase s in Subscribers.ToList())
        s.Changed(new DomModelPropertyChangedEventArgs(owner, propertyName));
    }
  }

  /// <summary>A service that follows a model's changes once a subscription adds it to the model's mediator.</summary>
  public abstract class SyncServiceBase
  {
    protected SyncServiceBase(NotificationMediator mediator) { Mediator = mediator; }
    public NotificationMediator Mediator { get; }
    internal void Changing(DomModelPropertyChangingEventArgs e) => OnPropertyChanging(e);
    internal void Changed(DomModelPropertyChangedEventArgs e) => OnPropertyChanged(e);
    protected virtual void OnPropertyChanging(DomModelPropertyChangingEventArgs e) { }
    protected virtual void OnPropertyChanged(DomModelPropertyChangedEventArgs e) { }
  }

  public static partial class Services
  {
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ContextModel, NotificationMediator> mediators =
      new System.Runtime.CompilerServices.ConditionalWeakTable<ContextModel, NotificationMediator>();
    static readonly Dictionary<Type, object> globalServices = new Dictionary<Type, object>();

    public static NotificationMediator GetNotificationMediator(ContextModel model) => mediators.GetValue(model, m => new NotificationMediator());

    public static void AddGlobalService(Type type, object service) => globalServices[type] = service;

    public static NetShell.IDpiAwarenessService GetDpiAwarenessService()
    {
      object s;
      return globalServices.TryGetValue(typeof(NetShell.IDpiAwarenessService), out s) ? (NetShell.IDpiAwarenessService)s : null;
    }
  }

  public interface ICodeElement
  {
    string Namespace { get; }
  }

  /// <summary>An object of a model; a change of its name goes through the model's mediator.</summary>
  public abstract class ModelObjectBase
  {
    string name;

    public virtual ContextModel Model { get; set; }

    public string Name
    {
      get { return name; }
      set { SetValue("Name", ref name, value); }
    }

    protected void SetValue<T>(string property, ref T field, T value)
    {
      if (Equals(field, value))
        return;
      NotificationMediator mediator = Model == null ? null : Services.GetNotificationMediator(Model);
      mediator?.RaiseChanging(this, property);
      field = value;
      mediator?.RaiseChanged(this, property);
    }
  }

  /// <summary>Model objects that know their model and, when added, their owner.</summary>
  public class ModelObjectCollection<T> : Collection<T> where T : ModelObjectBase
  {
    readonly Func<ContextModel> model;
    readonly Action<T> attach;
    public ModelObjectCollection(Func<ContextModel> model, Action<T> attach = null) { this.model = model; this.attach = attach; }

    protected override void InsertItem(int index, T item)
    {
      item.Model = model();
      attach?.Invoke(item);
      base.InsertItem(index, item);
    }
  }

  public abstract class BaseClass : ModelObjectBase, ICodeElement
  {
    string ns;
    public string Namespace { get { return ns; } set { SetValue("Namespace", ref ns, value); } }
  }

  public class ComplexType : BaseClass { }

  /// <summary>An entity class; its entity set is named after it unless set.</summary>
  public class Class : BaseClass
  {
    string entitySet;

    public Class() { Properties = new ModelObjectCollection<EntityModel.EntityProperty>(() => Model, p => p.ParentClass = this); }
    public ModelObjectCollection<EntityModel.EntityProperty> Properties { get; }

    public string EntitySetInternal => entitySet;
    public string EntitySet { get { return entitySet ?? GetValidEntitySetName(this, Name); } set { SetValue("EntitySet", ref entitySet, value); } }

    /// <summary>The plural of a class name as its entity set: the name with an "s" unless it ends with one.</summary>
    public static string GetValidEntitySetName(Class entity, string name) => name + (name.EndsWith("s", StringComparison.Ordinal) ? "" : "s");
  }

  public class Property : ModelObjectBase
  {
    public Class ParentClass { get; set; }
    /// <summary>The property's type: a CLR type name, or an ORM's own type.</summary>
    public object Type { get; set; }
  }

  public class RelationProperty : ModelObjectBase
  {
    public Class ParentClass { get; set; }
  }

  public class EnumType : BaseClass
  {
    public ModelObjectCollection<EnumTypeMember> Members { get; }
    public EnumType() { Members = new ModelObjectCollection<EnumTypeMember>(() => Model, m => m.ParentEnum = this); }
  }

  public class EnumTypeMember : ModelObjectBase
  {
    public EnumType ParentEnum { get; set; }
  }

  /// <summary>A diagram of a model, kept in the .view file beside the model file.</summary>
  public class ModelDiagram : ModelObjectBase
  {
    public string ViewFile => Name + ".view";
    public List<string> Classes { get; } = new List<string>();

    /// <summary>The .view file of a diagram of the model in the file (MODEL.DIAGRAM.view beside it).</summary>
    public static string GetViewFilePath(string modelFileName, string diagramName) =>
      Path.Combine(Path.GetDirectoryName(Path.GetFullPath(modelFileName)), diagramName + ".view");
  }

  public static class ViewFileHelper
  {
    public static string GetViewFilePath(string modelFileName, string viewFile) =>
      Path.Combine(Path.GetDirectoryName(Path.GetFullPath(modelFileName)), viewFile);
  }

  public static class FileUtils
  {
    /// <summary>The path relative to the folder when it lies inside it, else the full path.</summary>
    public static string MapPath(string folder, string path)
    {
      string full = Path.GetFullPath(Path.Combine(folder, path));
      string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
    }
  }

  public enum ModelLanguage { Standard, CSharp, VB }

  /// <summary>The designer's environment, made once per process.</summary>
  public sealed class EdEnvironment
  {
    static EdEnvironment instance;
    public static EdEnvironment Instance => instance ?? (instance = new EdEnvironment());
  }

  /// <summary>The ORMs the designer is set up for.</summary>
  public sealed class EdGenericConfiguration
  {
    public static EdGenericConfiguration Instance { get; } = new EdGenericConfiguration();
    public List<string> GetOrmProviderNames() => EdConfiguration.GetOrmProviders().Select(d => d.OrmDescription).ToList();
  }
}

namespace EntityDeveloper
{
  /// <summary>Subscribes a service to (or unsubscribes it from) the changes of a model.</summary>
  public abstract class Subscription
  {
    public abstract void Subscribe(ContextModel model, bool subscribe);
  }
}

namespace EntityDeveloper.ModelServices
{
  public class NotificationSubscription : Subscription
  {
    readonly SyncServiceBase service;
    public NotificationSubscription(SyncServiceBase service) { this.service = service; }

    public override void Subscribe(ContextModel model, bool subscribe)
    {
      List<SyncServiceBase> list = Services.GetNotificationMediator(model).Subscribers;
      list.Remove(service);
      if (subscribe)
        list.Add(service);
    }
  }
}

namespace EntityDeveloper.EntityFramework
{
  /// <summary>Loads the Entity Framework assemblies for the designer; handlers of AssemblyResolve find those it cannot.</summary>
  public static class EntityAssemblyLoader
  {
    public static event ResolveEventHandler AssemblyResolve;
  }
}

namespace EntityDeveloper.Project
{
  public delegate void ModelProjectEventHandler(ModelProject project);

  /// <summary>The designer's project of one model file.</summary>
  public class Project
  {
    public Project(ContextModel model) { Model = model; }
    public ContextModel Model { get; }
    public string FullName => Model.FullFileName;
    public string SolutionPath => Model.FullFileName;
    public string FullPath => Path.GetDirectoryName(Path.GetFullPath(Model.FullFileName));
  }

  public partial class ModelProject : Project
  {
    public List<NetShell.TemplateDocument> Documents { get; } = new List<NetShell.TemplateDocument>();
    public bool FileChanged { get; set; }
    public bool IsProjectDirty { get; set; }
    public bool SkipRefactoring { get; set; }
    public ModelLanguage Language { get; private set; }
    public ModelDiagram SelectedDiagram { get; private set; }
    /// <summary>The Visual Studio hierarchy the model was opened from, if any.</summary>
    public object VsHierarchy { get; set; }

    public void SetProjectLanguage(ModelLanguage language) => Language = language;

    /// <summary>Selects the diagram whose view file this is; false when the model has none of that name.</summary>
    public bool SelectFile(string viewFile)
    {
      ModelDiagram d = Model.Settings.Diagrams.FirstOrDefault(x => string.Equals(x.ViewFile, viewFile, StringComparison.OrdinalIgnoreCase));
      if (d != null)
        SelectDiagram(d);
      return d != null;
    }

    /// <summary>Adds a diagram for a .view file the model did not list, and selects it.</summary>
    public void AddOneViewFile(string viewFile)
    {
      if (string.IsNullOrEmpty(viewFile))
        return;
      var d = new ModelDiagram { Name = Path.GetFileNameWithoutExtension(viewFile) };
      Model.Settings.Diagrams.Add(d);
      SelectDiagram(d);
    }

    public void SelectDiagram(ModelDiagram diagram) => SelectedDiagram = diagram;
  }

  public partial class ProjectService
  {
    public static ProjectService Current => GetInstance();
    public event ModelProjectEventHandler OnProjectLoadedEvent;
#pragma warning disable CS0067 // raised when the designer closes a model, which its windows (not rebuilt here) do
    public event ModelProjectEventHandler OnProjectClosedEvent;
#pragma warning restore CS0067
    public event ModelProjectEventHandler OnProjectSavedEvent;
    public ModelProject ActiveProject { get; set; }

    public ModelProject FindProject(string fileName) => GetProject(fileName);
    public ModelProject GetActiveProject() => ActiveProject;

    /// <summary>Opens the model in the file as a project (once) and makes it the active one.</summary>
    public ModelProject Load(string fileName)
    {
      ModelProject project = GetProject(fileName);
      if (project == null)
      {
        project = new ModelProject(EdModelManager.LoadFromFile(fileName));
        Open(project);
        OnProjectLoadedEvent?.Invoke(project);
      }
      return ActiveProject = project;
    }

    /// <summary>Saves the project's model to its file; listeners then regenerate its code.</summary>
    public void Save(ModelProject project)
    {
      new Serialization.ModelSerializer(project.Model).Save(project.Model.FullFileName);
      project.FileChanged = false;
      OnProjectSavedEvent?.Invoke(project);
    }
  }

  public static class WorkspaceManager
  {
    public static ProjectService GetInstance() => ProjectService.GetInstance();
  }

  public static class ModelProjectManager
  {
    public static ProjectService Current => ProjectService.GetInstance();
    public static ProjectService GetInstance() => ProjectService.GetInstance();
  }

  /// <summary>The project the designer shows now (the active model project).</summary>
  public class EdModelProject
  {
    ModelProject project;
    public static EdModelProject CurrentProject { get; } = new EdModelProject();
    /// <summary>Follows the models the designer opens: the last one is the current project.</summary>
    public void Initialize() => ProjectService.GetInstance().OnProjectLoadedEvent += p => project = p;
    public object GetVsHierarchy() => project?.VsHierarchy;
  }
}

namespace EntityDeveloper.NetShell
{
  using Devart.Shell.Utils;

  public interface IModelContainer
  {
    ContextModel Model { get; }
  }

  /// <summary>A document with the designer's command UI (a diagram).</summary>
  public interface EdDocumentUI { }

  /// <summary>A diagram of a model opened as a document; its moniker is its .view file.</summary>
  public partial class EdDocument : Document, EdDocumentUI
  {
    public EdDocument(ModelDiagram diagram, string modelFileName, bool isNew) : base(ViewFileHelper.GetViewFilePath(modelFileName, diagram.ViewFile))
    {
      Diagram = diagram;
      IsNew = isNew;
    }

    public ModelDiagram Diagram { get; }
    public ContextModel Model { get; private set; }
    public List<object> SelectedObjects { get; } = new List<object>();

    public void Initialize(ContextModel model, List<Class> classesToAdd = null)
    {
      Model = model;
      if (classesToAdd != null)
        Diagram.Classes.AddRange(classesToAdd.Select(c => c.Name).Where(n => !Diagram.Classes.Contains(n)));
    }

    /// <summary>Writes the diagram's .view file: the classes shown on it.</summary>
    public void Save()
    {
      new XDocument(new XElement("Diagram", new XAttribute("Name", Diagram.Name), Diagram.Classes.Select(c => new XElement("Class", new XAttribute("Name", c))))).Save(Moniker);
      SetModified(false);
      IsNew = false;
    }
  }

  public class TemplateDocument : Document, IModelContainer
  {
    public TemplateDocument(ModelTemplate template, string fileName) : base(fileName) { ModelTemplate = template; }
    public ModelTemplate ModelTemplate { get; }
    public ContextModel Model => ModelTemplate.Model;
  }

  public class QueryDocument : Document, IModelContainer
  {
    public QueryDocument(ContextModel model, string fileName) : base(fileName) { Model = model; }
    public ContextModel Model { get; }
  }

  public enum TemplateDescriptorAction { Refresh, Open, Close }

  public interface ITemplateDocumentFactory
  {
    void RunCustomTool(ModelProject project, ModelTemplate template, TemplateDescriptorAction action);
    void ActivateTemplateDocument(ModelProject project, ModelTemplate template);
    void OpenTemplate(string fileName);
    bool RemoveDocument(ModelProject project, ModelTemplate template);
  }

  [System.Runtime.InteropServices.Guid("D6A78FBB-9CF8-4483-9B6C-05B504707551")]
  public interface ITemplateDocumentFactoryService : ITemplateDocumentFactory { }

  /// <summary>The designer's own template documents: a template opens as a document of its project.</summary>
  public class TemplateDocumentFactory
  {
    public static TemplateDocumentFactory Default { get; } = new TemplateDocumentFactory();

    public void ActivateTemplateDocument(ModelProject project, ModelTemplate template)
    {
      TemplateDocument doc = project.Documents.FirstOrDefault(d => d.ModelTemplate == template);
      if (doc == null)
      {
        doc = new TemplateDocument(template, template.FullFileName ?? template.Name + ".tmpl");
        project.Documents.Add(doc);
        ServiceManager.Documents.Open(doc);
      }
      ServiceManager.Windows.CreateDocumentWindow(doc, null, 0, true).Activate();
    }

  }

  public interface IQueryDocumentFactory
  {
    void NewQueryDocument();
  }

  [System.Runtime.InteropServices.Guid("D1541FE0-8DA1-46DD-9922-957EFF713CE6")]
  public interface IQueryDocumentFactoryService : IQueryDocumentFactory { }

  /// <summary>Opens, creates and removes the diagram documents of model projects.</summary>
  public interface IEDEditorFactory
  {
    Devart.Shell.IDocument CreateDocument(ModelProject project, ModelDiagram modelDiagram, List<Class> classesToAdd);
    Devart.Shell.IDocument OpenDocument(ModelProject project, ModelDiagram modelDiagram);
    bool RemoveDocument(ModelProject project, ModelDiagram modelDiagram);
  }

  [System.Runtime.InteropServices.Guid("7274A998-3378-4A92-BA88-5F076E02ABF1")]
  public interface IModelEditorFactoryService : IEDEditorFactory { }

  /// <summary>Opens a model file as a project and gives the document of its first diagram (made when it has none);
  /// where the host has an editor factory for diagrams, that opens it and no document is given.</summary>
  public abstract class ModelDocumentFactory : IDocumentFactory
  {
    public IDocument CreateDocument(string moniker, string physicalView, bool createPhysical, Encoding encoding, object parentHierarchy)
    {
      ModelProject project = ProjectService.GetInstance().Load(moniker);
      project.VsHierarchy = project.VsHierarchy ?? parentHierarchy;
      if (project.Model.Settings.Diagrams.Count == 0)
        project.Model.Settings.Diagrams.Add(new ModelDiagram { Name = Path.GetFileNameWithoutExtension(moniker) + ".Diagram1" });
      ModelDiagram diagram = project.Model.Settings.Diagrams.FirstOrDefault(d => string.Equals(d.ViewFile, physicalView, StringComparison.OrdinalIgnoreCase))
        ?? project.Model.Settings.Diagrams[0];
      project.SelectDiagram(diagram);
      // Inside Visual Studio the host's editor factory opens the diagram in a window of its own.
      var hostFactory = ServiceManager.GetService(typeof(IModelEditorFactoryService).GUID) as IEDEditorFactory;
      if (hostFactory != null)
      {
        hostFactory.OpenDocument(project, diagram);
        return null;
      }
      var doc = new EdDocument(diagram, moniker, !File.Exists(ViewFileHelper.GetViewFilePath(moniker, diagram.ViewFile)));
      doc.Initialize(project.Model, project.Model.Entities.Cast<Class>().ToList());
      return doc;
    }
  }

  [Guid("6C2AD3C1-6D5C-4B7E-9B54-0B7F2E1C9A01")] public class EntityDocumentFactory : ModelDocumentFactory { }
  [Guid("6C2AD3C1-6D5C-4B7E-9B54-0B7F2E1C9A02")] public class LinqDocumentFactory : ModelDocumentFactory { }
  [Guid("6C2AD3C1-6D5C-4B7E-9B54-0B7F2E1C9A03")] public class HibernateDocumentFactory : ModelDocumentFactory { }
  [Guid("6C2AD3C1-6D5C-4B7E-9B54-0B7F2E1C9A04")] public class DataAccessDocumentFactory : ModelDocumentFactory { }

  public static class ModelDocumentFactories
  {
    /// <summary>Registers the model document factories with the shell, keyed by the model extensions.</summary>
    public static void Register()
    {
      void Add(ModelDocumentFactory f, params string[] extensions)
      {
        ServiceManager.Documents.RegisterFactory(f.GetType().GUID, f);
        foreach (string x in extensions)
          Devart.Shell.Vs.VsBaseEditorFactory.DocumentFactoryIds[x] = f.GetType().GUID;
      }
      Add(new EntityDocumentFactory(), ".edml", ".efml", ".edmx");
      Add(new LinqDocumentFactory(), ".lqml", ".dbml");
      Add(new HibernateDocumentFactory(), ".hbml");
      Add(new DataAccessDocumentFactory(), ".daml", ".rlinq");
    }
  }

  public enum ContextMenuKind
  {
    CONNECTDATABASE, ADD_ASSOCIATION, ADD_INHERITANCE, ADD_TPCINHERITANCE, ADD_PROCEDURE_MODEL, ADD_FUNCTION, ADD_FUNCTION_IMPORT,
    USE_UPDATE_MODEL_FROM_DATABASE, ADD_COMMENT, ADD_REAL_ASSOCIATION, ADD_FUNCTION_IMPORT_MAPPING, ADD_SP_MODEL, UPDATEMODELFROMDATABASEMENU,
    ERCODEGENERATION, GENERATECODEMENU, GENERATEDBMENU, DATAVIEW, VALIDATEMODEL, EFVALIDATEMODEL, HBMVALIDATEMODEL, DATABASEPROJECTREGISTRYMENU,
    NETTOOLS, DIAGRAM, DIAGRAM_OPEN, DIAGRAM_PROPERTIES, PASTEMENU, ADD_ANNOTATIONSET, DELETE_ANNOTATIONSET, ADD_ANNOTATION, DELETE_ANNOTATION,
    REFACTORING, OPENURLPAGE, SETADOTNETDATAPROVIDERMENU
  }

  /// <summary>The host's colors for the designer's windows.</summary>
  public interface IVsThemeSnapshot
  {
    bool NoBorders { get; }
    Color TreeViewBgColor { get; }
    Color TreeViewForeColor { get; }
    Color TreeViewSelectedItemActiveBgColor { get; }
    Color TreeViewSelectedItemActiveForeColor { get; }
    Color TreeViewSelectedItemInactiveBgColor { get; }
    Color TreeViewSelectedItemInactiveForeColor { get; }
    Color ToolWindowForeColor { get; }
    Color ToolWindowBackgroundColor { get; }
  }

  /// <summary>The host's theme and context menus, as the designer's windows use them.</summary>
  [System.Runtime.InteropServices.Guid("4A71AB4C-011A-4853-8456-6DF8CDEEBB62")]
  public interface IVsThemeService
  {
    event EventHandler ThemeChanged;
    bool UseThemedColors { get; }
    IVsThemeSnapshot GetSnapshot();
    void ShowContextMenu(ContextMenuKind kind, short screenX, short screenY);
  }

  /// <summary>Sets up the designer's menus and toolbars in the shell once it has started.</summary>
  public static class EntityDeveloperUI
  {
    public static void Setup() => ModelDocumentFactories.Register();
  }
}

namespace EntityDeveloper
{
  public enum ExtendedPropertiesOwner { Model, Class, Property }

  /// <summary>A property that templates add to the objects of a model.</summary>
  public class ExtendedObjectProperty
  {
    public ExtendedPropertiesOwner Owner { get; set; }
  }

  /// <summary>The extended properties of a model, by the kind of object they belong to.</summary>
  public class ExtendedPropertiesStorage
  {
    public List<ExtendedObjectProperty> Properties { get; } = new List<ExtendedObjectProperty>();
    public IEnumerable<ExtendedObjectProperty> GetProperties(ExtendedPropertiesOwner owner) => Properties.Where(p => p.Owner == owner);
  }

  public partial class ContextModel
  {
    public ExtendedPropertiesStorage ExtendedPropertiesStorage { get; } = new ExtendedPropertiesStorage();
  }
}

namespace EntityDeveloper.TemplateEngine
{
  /// <summary>An assembly a template's code refers to, and the namespace it imports from it.</summary>
  public class TemplateReference
  {
    public TemplateReference(string ns, string location) { Namespace = ns; Location = location; }
    public string Namespace { get; }
    public string Location { get; }
  }

  /// <summary>A template's text split into its directives (&lt;#@ ... #&gt;) and its body.</summary>
  public class Template
  {
    public string FileName { get; set; }
    public List<string> Directives { get; } = new List<string>();
    public string Body { get; set; }
  }

  public class TemplateTranslator
  {
    public static TemplateTranslator Instance { get; } = new TemplateTranslator();

    public Template Parse(string text, string fileName)
    {
      var t = new Template { FileName = fileName };
      var body = new StringBuilder();
      int pos = 0;
      for (int i = text.IndexOf("<#@", StringComparison.Ordinal); i >= 0; i = text.IndexOf("<#@", pos, StringComparison.Ordinal))
      {
        int end = text.IndexOf("#>", i, StringComparison.Ordinal);
        if (end < 0)
          throw new FormatException("Unclosed template directive in '" + fileName + "'.");
        body.Append(text, pos, i - pos);
        t.Directives.Add(text.Substring(i + 3, end - i - 3).Trim());
        pos = end + 2;
      }
      t.Body = body.Append(text.Substring(pos)).ToString();
      return t;
    }
  }

  /// <summary>The base of the classes a template compiles to (their assembly is what templates refer to).</summary>
  public abstract class TemplateExecutorBase { }

  /// <summary>
  /// A model property added by a scaffolding template: it names the action in the menu and the templates to
  /// run, and can be limited to some objects (EnableFor) or turned off for a run (Disable).
  /// </summary>
  public class TemplateExtendedObjectProperty : ExtendedObjectProperty
  {
    public bool IsScaffoldProperty { get; set; }
    public string ScaffoldAction { get; set; }
    public List<ModelTemplate> Templates { get; } = new List<ModelTemplate>();
    public bool Enabled { get; private set; } = true;
    public HashSet<object> EnabledObjects { get; private set; }

    public void EnableFor(HashSet<object> objects) { Enabled = true; EnabledObjects = objects; }
    public void Disable() { Enabled = false; EnabledObjects = null; }
    public void Enable() { Enabled = true; EnabledObjects = null; }
  }
}
