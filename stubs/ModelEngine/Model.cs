// Stand-in for the model designer engine's model layer: product/trial info, ORM descriptors, the context
// model with its entities, templates and settings, services, validator and usage statistics (kept local).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Devart.Shell.Services;
using EntityDeveloper.Common;
using EntityDeveloper.EntityModel;
using EntityDeveloper.Serialization;
using EntityDeveloper.UpdatingServices;
using EntityDeveloper.UpdatingServices.Database;

namespace EntityDeveloper
{
  public class EDApplicationException : ApplicationException
  {
    public EDApplicationException(string message) : base(message) { }
    public object Tag { get; set; }
  }

  /// <summary>The designer's product; no licence store exists here, so its licence check always fails.</summary>
  public class EdProductInfo : Devart.Shell.IProductInfo, Devart.Shell.ILaysenseInfo
  {
    public static EdProductInfo Instance { get; } = new EdProductInfo();

    public void ValidateLaysense(int code) => throw new EDApplicationException("Entity Developer is not licensed on this machine: the trial is finished.");
    public void ValidateLaysense(int code, object document) => ValidateLaysense(code);

    /// <summary>No licence store exists here, so the status is never known.</summary>
    public Devart.Shell.LaysenseStatus LaysenseStatus => Devart.Shell.LaysenseStatus.Unknown;
    public Version Version => typeof(EdProductInfo).Assembly.GetName().Version;
    public string BuildType => "Release";

    /// <summary>No update server is known here: its address and proxy are empty.</summary>
    public string GetString(Devart.Shell.ProductInfoString name) =>
      name == Devart.Shell.ProductInfoString.ProductShortName ? "Entity Developer" : name == Devart.Shell.ProductInfoString.InstallerRelativeUrl ? "entitydeveloper" : null;
  }

  /// <summary>
  /// Trial state of one ORM edition. No licence store exists here, so no edition is licensed and every
  /// trial is over: LaysenseStatus has TrialFlag in the high word and no days left in the low word.
  /// </summary>
  public class OrmEvalInfo
  {
    public const int TrialFlag = 0x10000;

    public OrmEvalInfo(string ormSuffix) { OrmSuffix = ormSuffix; }
    public string OrmSuffix { get; }

    public int LaysenseStatus => TrialFlag;
  }

  public class TemplateInfo
  {
    public TemplateInfo(string name, string displayName, string description) { Name = name; DisplayName = displayName; Description = description; }
    public string Name { get; }
    public string DisplayName { get; }
    public string Description { get; }
  }

  /// <summary>One ORM: its model file extension, templates and trial edition.</summary>
  public partial class ModelDescriptor
  {
    readonly TemplateInfo[] templates;

    public ModelDescriptor(string ormDescription, string extension, bool isMethodSupported, params TemplateInfo[] templates)
    {
      OrmDescription = ormDescription;
      DefaultFileExtension = extension;
      IsMethodSupported = isMethodSupported;
      this.templates = templates;
      OrmEvalInfo = new OrmEvalInfo(ormDescription);
    }

    public string OrmDescription { get; }
    public string DefaultFileExtension { get; }
    public IEnumerable<string> FileExtensions => new[] { DefaultFileExtension };
    public bool IsMethodSupported { get; }
    public OrmEvalInfo OrmEvalInfo { get; }

    public ContextModel CreateContextModel() => createModel == null ? new ContextModel(this) : createModel(this);
    internal Func<ModelDescriptor, ContextModel> createModel;
    /// <summary>Whether the model's connection string goes into the application's configuration file.</summary>
    public bool ConnectionStringInAppConfig { get; set; } = true;
    public IEnumerable<TemplateInfo> GetPredefinedTemplates() => templates;
    public ModelToDbObjectConverterBase CreateModelToDbObjectConverter(ContextModel model) => new ModelToDbObjectConverter(model);
    public ModelDifferenciesRejector CreateDifferenciesRejector() => new ModelDifferenciesRejector();
  }

  public static class EdConfiguration
  {
    static TemplateInfo T(string name, string description) => new TemplateInfo(name, name, description);

    static readonly ModelDescriptor ef = new ModelDescriptor("Entity Framework", ".edml", true, T("Entity Framework", "Entity classes and object context")) { createModel = d => new EntityFramework.EntityContextModel(d), runtimeAssembly = m => "EntityFramework" };
    static readonly ModelDescriptor efCore = new ModelDescriptor("EF Core", ".efml", true, T("EF Core", "Entity classes and DbContext")) { createModel = d => new EntityFrameworkCore.EntityContextModel(d), runtimeAssembly = m => "Microsoft.EntityFrameworkCore" };
    static readonly ModelDescriptor hibernate = new ModelDescriptor("NHibernate", ".hbml", true, T("NHibernate", "Entity classes and session factory")) { createModel = d => new NHibernate.HibernateContextModel(d), runtimeAssembly = m => "NHibernate" };
    static readonly ModelDescriptor linqConnect = new ModelDescriptor("LinqConnect", ".lqml", true, T("LinqConnect", "Entity classes and data context")) { createModel = d => new Linq.LinqConnectContextModel(d), runtimeAssembly = m => m.Connection.ProviderName == null ? null : m.Connection.ProviderName + ".Linq" };
    static readonly ModelDescriptor msLinq = new ModelDescriptor("LINQ to SQL", ".dbml", true, T("LINQ to SQL", "Entity classes and data context")) { createModel = d => new Linq.LinqToSqlContextModel(d), runtimeAssembly = m => "System.Data.Linq" };
    static readonly ModelDescriptor dataAccess = new ModelDescriptor("Telerik Data Access", ".daml", false, T("Telerik Data Access", "Entity classes and context")) { createModel = d => new DataAccess.DataAccessContextModel(d), runtimeAssembly = m => "Telerik.OpenAccess" };
    static readonly ModelDescriptor entityDac = new ModelDescriptor("EntityDAC", ".enml", false, T("DacMappedEntity", "Mapped entity classes"));

    public static IEnumerable<ModelDescriptor> GetOrmProviders() => new[] { ef, efCore, hibernate, linqConnect, msLinq, dataAccess, entityDac };
    public static ModelDescriptor GetEntityFrameworkDescriptor() => ef;
    public static ModelDescriptor GetEFCoreDescriptor() => efCore;
    public static ModelDescriptor GetHibernateDescriptor() => hibernate;
    public static ModelDescriptor GetLinqConnectDescriptor() => linqConnect;
    public static ModelDescriptor GetMsLinqDescriptor() => msLinq;
    public static ModelDescriptor GetDataAccessDescriptor() => dataAccess;
    public static ModelDescriptor GetEntityDacDescriptor() => entityDac;
  }

  public class ModelConnection
  {
    public string ProviderName { get; set; }
    public string ConnectionString { get; set; }
    /// <summary>The connection string as the user saved it with the model (the model keeps only that one).</summary>
    public string GetSavedUsersConnectionString() => ConnectionString;
  }

  public static class ModelUtils
  {
    /// <summary>The name (each dotted part) escaped as an identifier of the provider's language where it is a keyword.</summary>
    public static string GetEscapedString(string name, System.CodeDom.Compiler.CodeDomProvider provider) =>
      string.IsNullOrEmpty(name) ? name : string.Join(".", name.Split('.').Select(provider.CreateEscapedIdentifier));

    /// <summary>The path of the folder relative to the base folder, its parts joined by the splitter
    /// ("" when they are the same folder, e.g. "Data." for the subfolder Data and ".").</summary>
    public static string GetRelationalDirectoryPath(string folder, string baseFolder, string splitter)
    {
      string full = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
      string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar);
      if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length == root.Length)
        return string.Empty;
      return string.Join(splitter, full.Substring(root.Length + 1).Split(Path.DirectorySeparatorChar)) + splitter;
    }

    /// <summary>The value with each double quote doubled, as a quoted connection-string value needs.</summary>
    public static string GetQuotedString(string value) => value?.Replace("\"", "\"\"");

    /// <summary>Clears the read-only attribute of an existing file so that generated code can overwrite it.</summary>
    public static void CleanReadOnlyAttribute(string fileName)
    {
      if (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
        File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);
    }
  }

  public class TargetServerInfo
  {
    public string TargetServerName { get; set; }
    public string TargetVersion { get; set; }
    public ServerInfoBase TargetServer => string.IsNullOrEmpty(TargetServerName) ? null : ServerInfoBase.Get(TargetServerName);
    public IBaseDataTypeGenerator DataTypeGenerator => TargetServer.CreateDataTypeGenerator(
      string.IsNullOrEmpty(TargetVersion) ? TargetServer.GetVersion(TargetServer.SupportedVersions.First()) : TargetServer.GetVersion(TargetVersion));
  }

  public class ModelFirstSettings
  {
    public string TargetSchema { get; set; }
    public string TargetProviderName { get; set; }
    public TargetServerInfo TargetServerInfo { get; } = new TargetServerInfo();
  }

  public class ModelSettings
  {
    public List<ModelTemplate> Templates { get; } = new List<ModelTemplate>();
    public List<TemplateEngine.GeneratedFile> GeneratedFiles { get; } = new List<TemplateEngine.GeneratedFile>();
    public List<ModelDiagram> Diagrams { get; } = new List<ModelDiagram>();
    public string AppConnectionStringName { get; set; }
    public bool RegenareteConnectionStringInAppConfig { get; set; } = true;
    public TargetFramework TargetFramework { get; set; } = TargetFramework.NetFramework4;
    /// <summary>The model's connection string goes into the application's configuration file.</summary>
    public bool ConnectionStringInAppConfig { get; set; } = true;
    /// <summary>The validation attributes the generated classes carry, and so the package they need.</summary>
    public ValidationFramework ValidationFramework { get; set; }
    public static string GetDefaultAppConnectionStringName(string modelName) => modelName + "ConnectionString";
    public ModelFirstSettings ModelFirstSettings { get; } = new ModelFirstSettings();
    public bool UseDatabaseComments { get; set; }
    public void AddTemplate(ModelTemplate template) => Templates.Add(template);
  }

  public class ModelTemplate
  {
    public ModelTemplate(string displayName, string name, ContextModel model) { DisplayName = displayName; Name = name; Model = model; }
    public string DisplayName { get; }
    public string Name { get; }
    public ContextModel Model { get; }
    public string Description { get; set; }
    public bool Enabled { get; set; } = true;
    /// <summary>Built into the designer, or a template file of the user's (FullFileName).</summary>
    public TemplateType Type { get; set; }
    public string FullFileName { get; set; }
    /// <summary>How the template's files replace existing ones: Protect merges the user's edits into the new code.</summary>
    public TemplateEngine.OverwriteMode OverwriteMode { get; set; }
  }

  public enum TemplateType { BuiltIn, Hand }

  public enum ValidationFramework { None, DataAnnotations }

  public class ModelMethod
  {
    public string Name { get; set; }
    public string Schema { get; set; }
    public string Package { get; set; }
    public bool IsFunction { get; set; }
    /// <summary>The output parameter (a cursor) that gives the method's result set, if any.</summary>
    public string ResultSetParameterName { get; set; }
    public List<string> ResultColumns { get; } = new List<string>();
    public List<MethodParameter> Parameters { get; } = new List<MethodParameter>();
  }

  public class MethodParameter
  {
    public string Name { get; set; }
    public object Type { get; set; }
  }

  public partial class ContextModel : ModelObjectBase
  {
    public ContextModel(ModelDescriptor descriptor)
    {
      Name = "DataContext";
      Entities = new ModelObjectCollection<EntityClass>(() => this);
      ComplexTypes = new ModelObjectCollection<ComplexType>(() => this);
      EnumTypes = new ModelObjectCollection<EnumType>(() => this);
      Descriptor = descriptor;
      Settings = CreateSettings();
      Validator = new Validator(this);
    }

    protected virtual ModelSettings CreateSettings() => new ModelSettings();

    public ModelDescriptor Descriptor { get; }
    public override ContextModel Model { get => this; set { } }
    string defaultNamespace;
    public string DefaultNamespace { get => defaultNamespace; set => SetValue("DefaultNamespace", ref defaultNamespace, value); }
    public string ContextNamespace { get; private set; }
    public string FullFileName { get; set; }
    public string FileName => Path.GetFileNameWithoutExtension(FullFileName);
    public ModelConnection Connection { get; } = new ModelConnection();
    public ModelSettings Settings { get; }
    public ModelObjectCollection<EntityClass> Entities { get; }
    public IEnumerable<Class> Classes => Entities;
    public ModelObjectCollection<ComplexType> ComplexTypes { get; }
    public ModelObjectCollection<EnumType> EnumTypes { get; }
    /// <summary>The namespace of the model's classes: the default namespace, else the model's name.</summary>
    public string GetDefaultNamespace() => string.IsNullOrEmpty(DefaultNamespace) ? Name : DefaultNamespace;
    public List<ModelMethod> Methods { get; } = new List<ModelMethod>();
    public Validator Validator { get; }
    internal Vendor Vendor { get; set; }

    public void SetDefaultNamespace(string ns) => DefaultNamespace = ns;
    public void SetContextNamespace(string ns) { string v = ContextNamespace; SetValue("ContextNamespace", ref v, ns); ContextNamespace = v; }
  }

  /// <summary>Adds database objects read from a data source to a model as entities and methods.</summary>
  public class ActionProvider
  {
    readonly ContextModel model;
    public ActionProvider(ContextModel model) { this.model = model; }

    public void AddDbObjectsToModel(List<DbSchemaObject> objects)
    {
      foreach (DbTable table in objects.OfType<DbTable>())
      {
        var entity = new EntityClass { Name = Unique(CodeNames.ToClassName(table.Name), model.Entities.Select(e => e.Name)), Table = table.Name, Schema = table.Schema };
        foreach (DbColumn c in table.Columns)
          entity.Properties.Add(new EntityProperty
          {
            Name = Unique(CodeNames.ToClassName(c.Name), entity.Properties.Select(p => p.Name).Concat(new[] { entity.Name })),
            Column = c.Name, DbType = c.DataType, Length = c.Length, Precision = c.Precision, Scale = c.Scale, Nullable = c.Nullable, PrimaryKey = c.PrimaryKey,
            Type = CodeNames.ClrType(c.DataType, c.Precision, c.Scale),
          });
        model.Entities.Add(entity);
      }
      foreach (DbProcedure p in objects.OfType<DbProcedure>())
      {
        var method = new ModelMethod { Name = p.Name, Schema = p.Schema, Package = p.Package?.Name, IsFunction = p is DbFunction };
        if (p is LazyDbProcedure lazy && !lazy.LoadedResultSets)
          method.ResultColumns.AddRange(lazy.LoadResultSet());
        model.Methods.Add(method);
      }
    }

    static string Unique(string name, IEnumerable<string> taken)
    {
      var set = new HashSet<string>(taken);
      string result = name;
      for (int i = 1; set.Contains(result); i++)
        result = name + i.ToString(CultureInfo.InvariantCulture);
      return result;
    }
  }

  public static partial class Services
  {
    public static ModelSerializer GetModelSerializer(ContextModel model) => new ModelSerializer(model);
    public static ModelDescriptor GetModelDescriptor(ContextModel model) => model.Descriptor;
    public static ActionProvider GetActionProvider(ContextModel model) => new ActionProvider(model);
    public static Vendor GetVendor(ContextModel model) => model.Vendor;

    public static void InitVendor(ContextModel model, Vendor vendor)
    {
      model.Vendor = vendor;
      model.Connection.ProviderName = vendor.InvariantName;
      model.Connection.ConnectionString = vendor.ConnectionString;
    }
  }

  public enum ValidationErrorSerevity { Error, Warning }

  public class ValidationError
  {
    public ValidationError(string message, ValidationErrorSerevity severity, object target)
    {
      Message = message;
      Severity = severity;
      if (target != null)
        Targets.Add(target);
    }
    public string Message { get; }
    public ValidationErrorSerevity Severity { get; }
    public List<object> Targets { get; } = new List<object>();
  }

  public class ValidationErrorList : List<ValidationError>
  {
    public bool HasErrors => ErrorMessages.Count > 0;
    public List<string> ErrorMessages => this.Where(e => e.Severity == ValidationErrorSerevity.Error).Select(e => e.Message).ToList();
    public List<string> WarningMessages => this.Where(e => e.Severity == ValidationErrorSerevity.Warning).Select(e => e.Message).ToList();
  }

  /// <summary>
  /// Checks the model's rules: names are identifiers, entity and property names are unique, an entity has
  /// properties and a key, each property has a known type, and no two entities map one table (errors);
  /// a model with no enabled template or a string key is warned about.
  /// </summary>
  public class Validator
  {
    static readonly HashSet<string> KnownTypes = new HashSet<string> { "bool", "byte", "short", "int", "long", "decimal", "float", "double", "string", "DateTime", "DateTimeOffset", "TimeSpan", "Guid", "byte[]" };
    readonly ContextModel model;

    public Validator(ContextModel model) { this.model = model; }

    public bool Suspended { get; private set; }
    public bool UseErrorList { get; set; } = true;
    public ValidationErrorList Result { get; private set; } = new ValidationErrorList();

    /// <summary>Validation runs synchronously here, so its result is there when Validate returns.</summary>
    public void WaitResult() { }

    public void Suspend() => Suspended = true;
    public void Resume() => Suspended = false;

    public void Validate()
    {
      var r = new ValidationErrorList();
      void Error(string m, object t) => r.Add(new ValidationError(m, ValidationErrorSerevity.Error, t));
      if (!CodeNames.IsIdentifier(model.Name))
        Error("Context name '" + model.Name + "' is not a valid identifier.", model);
      foreach (var g in model.Entities.GroupBy(e => e.Name).Where(g => g.Count() > 1))
        Error("Entity name '" + g.Key + "' is used more than once.", g.First());
      foreach (var g in model.Entities.GroupBy(e => ((e.Schema ?? "") + "." + e.TableName).ToUpperInvariant()).Where(g => g.Count() > 1))
        Error("Entities '" + string.Join("', '", g.Select(e => e.Name)) + "' are mapped to the same table '" + g.First().TableName + "'.", g.First());
      foreach (EntityClass e in model.Entities)
      {
        if (!CodeNames.IsIdentifier(e.Name))
          Error("Entity name '" + e.Name + "' is not a valid identifier.", e);
        if (e.Name == model.Name)
          Error("Entity '" + e.Name + "' has the name of the context class.", e);
        if (e.Properties.Count == 0)
          Error("Entity '" + e.Name + "' has no properties.", e);
        else if (!e.Properties.Any(p => p.PrimaryKey))
          Error("Entity '" + e.Name + "' has no key defined.", e);
        foreach (var g in e.Properties.GroupBy(p => p.Name).Where(g => g.Count() > 1))
          Error("Property name '" + e.Name + "." + g.Key + "' is used more than once.", e);
        foreach (EntityProperty p in e.Properties)
        {
          if (!CodeNames.IsIdentifier(p.Name))
            Error("Property name '" + e.Name + "." + p.Name + "' is not a valid identifier.", p);
          if (p.Name == e.Name)
            Error("Property '" + e.Name + "." + p.Name + "' has the name of its entity.", p);
          if (!KnownTypes.Contains(p.TypeName))
            Error("Property '" + e.Name + "." + p.Name + "' has unknown type '" + p.Type + "'.", p);
          else if (p.PrimaryKey && p.Nullable)
            Error("Key property '" + e.Name + "." + p.Name + "' is nullable.", p);
        }
      }
      if (!model.Settings.Templates.Any(t => t.Enabled))
        r.Add(new ValidationError("No enabled templates are specified for the model.", ValidationErrorSerevity.Warning, model));
      Result = r;
    }
  }

  /// <summary>Usage events are written to a local log only; nothing leaves the machine.</summary>
  public static class UsageStatisticsHelper
  {
    public static string LogFile => Path.Combine(OptionsService.DataFolder, "UsageStatistics.log");

    static void Write(string evt, ContextModel model, string detail)
    {
      Directory.CreateDirectory(OptionsService.DataFolder);
      File.AppendAllText(LogFile, string.Join("\t", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture), evt,
        model.Descriptor.OrmDescription, model.Connection.ProviderName, model.Entities.Count.ToString(CultureInfo.InvariantCulture), detail) + Environment.NewLine);
    }

    public static void SendOpenModelEvent(ContextModel model) => Write("OpenModel", model, "");
    public static void SendCreateModelEvent(ContextModel model, string approach) => Write("CreateModel", model, approach);
    public static void SendGenerateScriptEvent(ContextModel model, int addedTablesCount) => Write("GenerateScript", model, addedTablesCount.ToString(CultureInfo.InvariantCulture));
  }
}

namespace EntityDeveloper.EntityModel
{
  public class EntityClass : Class
  {
    public string Table { get; set; }
    public string Schema { get; set; }
    public string TableName => string.IsNullOrEmpty(Table) ? Name : Table;
  }

  public class EntityProperty : Property
  {
    /// <summary>The property's CLR type name.</summary>
    public string TypeName => Convert.ToString(Type, CultureInfo.InvariantCulture);
    public string Column { get; set; }
    public string DbType { get; set; }
    public int Length { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public bool Nullable { get; set; }
    public bool PrimaryKey { get; set; }
    public string ColumnName => string.IsNullOrEmpty(Column) ? Name : Column;
  }

  /// <summary>Names in code for database names, and CLR types for database types.</summary>
  public static class CodeNames
  {
    public static bool IsIdentifier(string name) =>
      !string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');

    /// <summary>"ORDER_ITEMS" and "order items" give "OrderItems"; "orderId" gives "OrderId".</summary>
    public static string ToClassName(string dbName)
    {
      string[] words = dbName.Split(new[] { '_', ' ', '$', '#', '-', '.' }, StringSplitOptions.RemoveEmptyEntries);
      bool upper = dbName.ToUpperInvariant() == dbName;
      string name = string.Concat(words.Select(w => char.ToUpperInvariant(w[0]) + (upper ? w.Substring(1).ToLowerInvariant() : w.Substring(1))));
      return name.Length == 0 || char.IsDigit(name[0]) ? "_" + name : name;
    }

    public static string ClrType(string dbType, int precision, int scale)
    {
      string t = (dbType ?? "").ToUpperInvariant();
      if (t.Contains("CHAR") || t.Contains("TEXT") || t.Contains("CLOB") || t == "XMLTYPE") return "string";
      if (t.Contains("BLOB") || t.Contains("RAW") || t.Contains("BINARY") || t == "IMAGE") return "byte[]";
      if (t.Contains("TIMESTAMP") && t.Contains("ZONE")) return "DateTimeOffset";
      if (t.Contains("DATE") || t.Contains("TIME")) return "DateTime";
      if (t.Contains("BOOL") || t == "BIT") return "bool";
      if (t.Contains("GUID") || t == "UNIQUEIDENTIFIER") return "Guid";
      if (t.Contains("FLOAT") || t.Contains("DOUBLE") || t == "REAL") return "double";
      if (t == "BIGINT" || t == "INT64") return "long";
      if (t == "SMALLINT" || t == "INT16") return "short";
      if (t.Contains("INT")) return "int";
      if (t == "NUMBER" || t == "NUMERIC" || t == "DECIMAL")
      {
        if (scale != 0 || precision == 0) return "decimal";
        return precision < 5 ? "short" : precision < 10 ? "int" : precision < 19 ? "long" : "decimal";
      }
      return "string";
    }
  }
}

namespace EntityDeveloper.SourceControl
{
  /// <summary>Asks the host (Visual Studio's source control) whether files may be changed or saved.</summary>
  public interface IRequestHandler
  {
    bool CanSave(string[] files);
    bool CanModify(string[] files);
  }

  public class EdSourceControlException : EDApplicationException
  {
    public EdSourceControlException(string message) : base(message) { }
  }

  /// <summary>The host's request handler, once the host has set one up; without one, Instance is null.</summary>
  public class RequestManager
  {
    readonly IRequestHandler handler;

    RequestManager(IRequestHandler handler) { this.handler = handler; }

    public static RequestManager Instance { get; private set; }

    public static void Initialize(IRequestHandler handler) => Instance = new RequestManager(handler);

    public bool CanModify(params string[] files) => handler.CanModify(files);
  }
}
