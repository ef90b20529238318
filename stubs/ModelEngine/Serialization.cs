// Stand-in for the model designer engine's model serializers and standalone code generator. A model
// (and its .edps settings) is plain XML with the root <EntityDeveloper>; code is one C# class per entity
// plus the context class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using EntityDeveloper.EntityModel;

namespace EntityDeveloper.Serialization
{
  public abstract class ModelSerializerBase
  {
    protected const string RootName = "EntityDeveloper";
  }

  public class ModelSerializer : ModelSerializerBase
  {
    readonly ContextModel model;
    public ModelSerializer(ContextModel model) { this.model = model; }

    public void Save(string file)
    {
      XElement root = SettingsElement();
      root.Add(new XElement("Entities", model.Entities.Select(e => new XElement("Entity",
        Attr("Name", e.Name), Attr("Table", e.Table), Attr("Schema", e.Schema),
        e.Properties.Select(p => new XElement("Property", Attr("Name", p.Name), Attr("Type", p.TypeName), Attr("Column", p.Column), Attr("DbType", p.DbType),
          p.Length > 0 ? Attr("Length", p.Length.ToString(CultureInfo.InvariantCulture)) : null,
          p.Precision > 0 ? Attr("Precision", p.Precision.ToString(CultureInfo.InvariantCulture)) : null,
          p.Scale > 0 ? Attr("Scale", p.Scale.ToString(CultureInfo.InvariantCulture)) : null,
          Attr("Nullable", p.Nullable ? "true" : null), Attr("PrimaryKey", p.PrimaryKey ? "true" : null)))))));
      if (model.Methods.Count > 0)
        root.Add(new XElement("Methods", model.Methods.Select(m => new XElement("Method", Attr("Name", m.Name), Attr("Schema", m.Schema), Attr("Package", m.Package),
          Attr("Function", m.IsFunction ? "true" : null), Attr("ResultSetParameter", m.ResultSetParameterName), m.ResultColumns.Select(c => new XElement("ResultColumn", Attr("Name", c)))))));
      new XDocument(root).Save(file);
      model.FullFileName = Path.GetFullPath(file);
    }

    public void SaveModelSettings(string file) => new XDocument(SettingsElement()).Save(file);

    public void Load(string file)
    {
      XElement root = LoadModelSettings(file);
      model.FullFileName = Path.GetFullPath(file);
      model.Entities.Clear();
      foreach (XElement e in root.Elements("Entities").Elements("Entity"))
      {
        var entity = new EntityClass { Name = (string)e.Attribute("Name"), Table = (string)e.Attribute("Table"), Schema = (string)e.Attribute("Schema") };
        foreach (XElement p in e.Elements("Property"))
          entity.Properties.Add(new EntityProperty
          {
            Name = (string)p.Attribute("Name"), Type = (string)p.Attribute("Type"), Column = (string)p.Attribute("Column"), DbType = (string)p.Attribute("DbType"),
            Length = (int?)p.Attribute("Length") ?? 0, Precision = (int?)p.Attribute("Precision") ?? 0, Scale = (int?)p.Attribute("Scale") ?? 0, Nullable = (bool?)p.Attribute("Nullable") ?? false, PrimaryKey = (bool?)p.Attribute("PrimaryKey") ?? false,
          });
        model.Entities.Add(entity);
      }
      model.Methods.Clear();
      foreach (XElement m in root.Elements("Methods").Elements("Method"))
      {
        var method = new ModelMethod { Name = (string)m.Attribute("Name"), Schema = (string)m.Attribute("Schema"), Package = (string)m.Attribute("Package"), IsFunction = (bool?)m.Attribute("Function") ?? false, ResultSetParameterName = (string)m.Attribute("ResultSetParameter") };
        method.ResultColumns.AddRange(m.Elements("ResultColumn").Select(c => (string)c.Attribute("Name")));
        model.Methods.Add(method);
      }
    }

    /// <summary>Reads the settings part (name, namespaces, connection, target server, templates).</summary>
    public XElement LoadModelSettings(string file)
    {
      XElement root = XDocument.Load(file).Root;
      if (root == null || root.Name.LocalName != RootName)
        throw new EDApplicationException("File '" + file + "' is not a model file.");
      string orm = (string)root.Attribute("Orm");
      if (orm != null && orm != model.Descriptor.OrmDescription)
        throw new EDApplicationException("File '" + file + "' holds a " + orm + " model, not " + model.Descriptor.OrmDescription + ".");
      model.Name = (string)root.Attribute("Name") ?? model.Name;
      model.SetDefaultNamespace((string)root.Attribute("DefaultNamespace"));
      model.SetContextNamespace((string)root.Attribute("ContextNamespace"));
      model.Settings.UseDatabaseComments = (bool?)root.Attribute("UseDatabaseComments") ?? false;
      ModelSettings s = model.Settings;
      s.TargetFramework = Parse(root, "TargetFramework", s.TargetFramework);
      s.ConnectionStringInAppConfig = (bool?)root.Attribute("ConnectionStringInAppConfig") ?? true;
      s.ValidationFramework = Parse(root, "ValidationFramework", s.ValidationFramework);
      if (s is EntityFramework.EntityModelSettings ef)
        ef.EntityFrameworkVersion = Parse(root, "EntityFrameworkVersion", ef.EntityFrameworkVersion);
      if (s is EntityFrameworkCore.EntityModelSettings efCore)
        efCore.EntityFrameworkCoreVersion = Parse(root, "EntityFrameworkCoreVersion", efCore.EntityFrameworkCoreVersion);
      if (model is NHibernate.HibernateContextModel hibernate)
        hibernate.DefaultAssembly = (string)root.Attribute("DefaultAssembly");
      XElement c = root.Element("Connection");
      if (c != null)
      {
        model.Connection.ProviderName = (string)c.Attribute("Provider");
        model.Connection.ConnectionString = (string)c.Attribute("ConnectionString");
      }
      XElement mf = root.Element("ModelFirst");
      if (mf != null)
      {
        model.Settings.ModelFirstSettings.TargetSchema = (string)mf.Attribute("TargetSchema");
        model.Settings.ModelFirstSettings.TargetProviderName = (string)mf.Attribute("TargetProvider");
        model.Settings.ModelFirstSettings.TargetServerInfo.TargetServerName = (string)mf.Attribute("TargetServer");
        model.Settings.ModelFirstSettings.TargetServerInfo.TargetVersion = (string)mf.Attribute("TargetVersion");
      }
      model.Settings.Templates.Clear();
      foreach (XElement t in root.Elements("Templates").Elements("Template"))
        model.Settings.AddTemplate(new ModelTemplate((string)t.Attribute("Name"), (string)t.Attribute("PredefinedTemplateName") ?? (string)t.Attribute("Name"), model)
        {
          Description = (string)t.Attribute("Description"),
          Enabled = (bool?)t.Attribute("Enabled") ?? true,
          OverwriteMode = t.Attribute("OverwriteMode") == null ? TemplateEngine.OverwriteMode.Overwrite : (TemplateEngine.OverwriteMode)Enum.Parse(typeof(TemplateEngine.OverwriteMode), (string)t.Attribute("OverwriteMode")),
        });
      return root;
    }

    XElement SettingsElement()
    {
      ModelFirstSettings mf = model.Settings.ModelFirstSettings;
      return new XElement(RootName, Attr("Orm", model.Descriptor.OrmDescription), Attr("Name", model.Name),
        Attr("DefaultNamespace", model.DefaultNamespace), Attr("ContextNamespace", model.ContextNamespace),
        Attr("UseDatabaseComments", model.Settings.UseDatabaseComments ? "true" : null),
        Attr("TargetFramework", model.Settings.TargetFramework.ToString()), Attr("ConnectionStringInAppConfig", model.Settings.ConnectionStringInAppConfig ? null : "false"),
        Attr("ValidationFramework", model.Settings.ValidationFramework == ValidationFramework.None ? null : model.Settings.ValidationFramework.ToString()),
        Attr("EntityFrameworkVersion", (model.Settings as EntityFramework.EntityModelSettings)?.EntityFrameworkVersion.ToString()),
        Attr("EntityFrameworkCoreVersion", (model.Settings as EntityFrameworkCore.EntityModelSettings)?.EntityFrameworkCoreVersion.ToString()),
        Attr("DefaultAssembly", (model as NHibernate.HibernateContextModel)?.DefaultAssembly),
        new XElement("Connection", Attr("Provider", model.Connection.ProviderName), Attr("ConnectionString", model.Connection.ConnectionString)),
        new XElement("ModelFirst", Attr("TargetSchema", mf.TargetSchema), Attr("TargetProvider", mf.TargetProviderName),
          Attr("TargetServer", mf.TargetServerInfo.TargetServerName), Attr("TargetVersion", mf.TargetServerInfo.TargetVersion)),
        new XElement("Templates", model.Settings.Templates.Select(t => new XElement("Template", Attr("Name", t.DisplayName),
          Attr("PredefinedTemplateName", t.Name), Attr("Description", t.Description), Attr("Enabled", t.Enabled ? "true" : "false"), Attr("OverwriteMode", t.OverwriteMode.ToString())))));
    }

    static XAttribute Attr(string name, string value) => value == null ? null : new XAttribute(name, value);

    static T Parse<T>(XElement root, string name, T value) where T : struct =>
      root.Attribute(name) == null ? value : (T)Enum.Parse(typeof(T), (string)root.Attribute(name));
  }
}

namespace EntityDeveloper.TemplateEngine
{
  public enum OverwriteMode { Overwrite, ForceOverwrite, Merge, Protect, Skip }

  public enum CopyToOutputDirectory : uint { DoNotCopy, CopyAlways, CopyIfNewer }

  /// <summary>Where a template puts its output: a project and folder of the solution, or beside the model.</summary>
  public class OutputInfo
  {
    public string Project { get; set; }
    public string ProjectFolder { get; set; }
  }

  public class OutputFile
  {
    public OutputFile(string fileName, StringBuilder source) { FileName = fileName; Source = source; }
    public string FileName { get; }
    public StringBuilder Source { get; }
    public OutputInfo OutputInfo { get; } = new OutputInfo();
    public string ParentFileName { get; set; }
    public List<string> References { get; } = new List<string>();
    public CopyToOutputDirectory CopyToDirectory { get; set; }
    public string BuildAction { get; set; }
    public string CustomTool { get; set; }
    public string CustomToolNamespace { get; set; }
    public OverwriteMode OverwriteMode { get; set; } = OverwriteMode.Overwrite;
  }

  /// <summary>A file that an earlier generation wrote (the model's settings keep their names).</summary>
  public class GeneratedFile
  {
    public GeneratedFile(string fileName) { FileName = fileName; }
    public string FileName { get; }
    public OutputInfo OutputInfo { get; } = new OutputInfo();
  }

  /// <summary>
  /// Runs the model's enabled templates: each gives one C# file per entity and one for the context
  /// class. Generate cleans up the files of the last run that this run no longer gives, saves the new
  /// ones next to the model file (or the current folder for an unsaved model) and records their names.
  /// </summary>
  public class CodeGenerationService
  {
    public CodeGenerationService(ContextModel model) { Model = model; }
    public ContextModel Model { get; }

    string Folder => string.IsNullOrEmpty(Model.FullFileName) ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Model.FullFileName);

    public string GetFullFileName(string file) => Path.Combine(Folder, file);
    public string GetFullFileName(GeneratedFile file) => GetFullFileName(file.FileName);

    /// <summary>A scaffolding run writes its files once: it neither removes nor records generated files.</summary>
    public bool Scaffolding { get; set; }

    public List<OutputFile> Generate(bool save) => Generate(save, Model.Settings.Templates.Where(t => t.Enabled));

    public List<OutputFile> Generate(bool save, IEnumerable<ModelTemplate> templates)
    {
      BeforeGeneration();
      List<OutputFile> files = InternalGenerate(templates);
      List<GeneratedFile> generated = files.Select(f => { var g = new GeneratedFile(f.FileName); g.OutputInfo.Project = f.OutputInfo.Project; g.OutputInfo.ProjectFolder = f.OutputInfo.ProjectFolder; return g; }).ToList();
      if (save)
      {
        foreach (GeneratedFile previous in Model.Settings.GeneratedFiles)
        {
          if (!Scaffolding && !generated.Any(g => CompareGeneratedFiles(previous, g)))
            CleanUp(previous);
        }
        Save(files);
      }
      if (Scaffolding)
        generated = Model.Settings.GeneratedFiles.Concat(generated).ToList();
      Model.Settings.GeneratedFiles.Clear();
      foreach (GeneratedFile g in generated)
        if (!Model.Settings.GeneratedFiles.Any(x => CompareGeneratedFiles(x, g)))
          Model.Settings.GeneratedFiles.Add(g);
      AfterGeneration();
      return files;
    }

    protected virtual void BeforeGeneration() { }

    protected virtual void AfterGeneration() { }

    protected virtual List<OutputFile> InternalGenerate(IEnumerable<ModelTemplate> templates)
    {
      var files = new List<OutputFile>();
      foreach (ModelTemplate template in templates)
      {
        string ns = Model.DefaultNamespace ?? Model.Name;
        foreach (EntityClass entity in Model.Entities)
          files.Add(new OutputFile(entity.Name + ".cs", Unit(template, ns, EntityCode(entity))) { OverwriteMode = template.OverwriteMode });
        files.Add(new OutputFile(Model.Name + ".cs", Unit(template, Model.ContextNamespace ?? ns, ContextCode(ns))) { OverwriteMode = template.OverwriteMode });
      }
      return files;
    }

    protected virtual bool CompareGeneratedFiles(GeneratedFile file1, GeneratedFile file2) =>
      string.Equals(file1.FileName, file2.FileName, StringComparison.OrdinalIgnoreCase);

    /// <summary>Removes a file of the last run that this run does not give.</summary>
    protected virtual void CleanUp(GeneratedFile file) => DeleteFile(GetFullFileName(file.FileName));

    protected void DeleteFile(string fileName)
    {
      if (File.Exists(fileName))
      {
        ModelUtils.CleanReadOnlyAttribute(fileName);
        File.Delete(fileName);
      }
    }

    protected virtual void Save(List<OutputFile> outputFiles)
    {
      foreach (OutputFile f in outputFiles)
        Save(GetFullFileName(f.FileName), f.Source, f.OverwriteMode);
    }

    /// <summary>Writes the file; Skip keeps an existing one, the other modes replace its text.</summary>
    protected virtual void Save(string fileName, StringBuilder source, OverwriteMode overwriteMode)
    {
      if (overwriteMode == OverwriteMode.Skip && File.Exists(fileName))
        return;
      ModelUtils.CleanReadOnlyAttribute(fileName);
      File.WriteAllText(fileName, source.ToString());
    }

    static StringBuilder Unit(ModelTemplate template, string ns, string body)
    {
      var sb = new StringBuilder();
      sb.AppendLine("// This code was generated by the '" + template.DisplayName + "' template. Changes to this file are lost when the code is regenerated.");
      sb.AppendLine("using System;");
      sb.AppendLine("using System.Collections.Generic;");
      sb.AppendLine();
      sb.AppendLine("namespace " + ns);
      sb.AppendLine("{");
      sb.Append(body);
      sb.AppendLine("}");
      return sb;
    }

    static string EntityCode(EntityClass e)
    {
      var sb = new StringBuilder();
      sb.AppendLine("    /// <summary>Table " + (string.IsNullOrEmpty(e.Schema) ? "" : e.Schema + ".") + e.TableName + "</summary>");
      sb.AppendLine("    public partial class " + e.Name);
      sb.AppendLine("    {");
      foreach (EntityProperty p in e.Properties)
      {
        bool valueType = p.TypeName != "string" && p.TypeName != "byte[]";
        sb.AppendLine("        /// <summary>Column " + p.ColumnName + (p.PrimaryKey ? " (key)" : "") + "</summary>");
        sb.AppendLine("        public " + p.TypeName + (valueType && p.Nullable ? "?" : "") + " " + p.Name + " { get; set; }");
      }
      sb.AppendLine("    }");
      return sb.ToString();
    }

    string ContextCode(string entityNamespace)
    {
      var sb = new StringBuilder();
      sb.AppendLine("    public partial class " + Model.Name);
      sb.AppendLine("    {");
      sb.AppendLine("        public const string ProviderName = " + Literal(Model.Connection.ProviderName) + ";");
      foreach (EntityClass e in Model.Entities)
        sb.AppendLine("        public List<global::" + entityNamespace + "." + e.Name + "> " + e.EntitySet + " { get; } = new List<global::" + entityNamespace + "." + e.Name + ">();");
      sb.AppendLine("    }");
      return sb.ToString();
    }

    static string Literal(string s) => s == null ? "null" : "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
  }

  /// <summary>Code generation outside the IDE (the console program): the base service as it is.</summary>
  public class StandaloneCodeGenerationService : CodeGenerationService
  {
    public StandaloneCodeGenerationService(ContextModel model) : base(model) { }
  }
}
