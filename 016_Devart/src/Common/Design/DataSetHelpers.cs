using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>A provider's DataSet helper: the provider DataSet class it serves and how it readies a set and its adapters before the schema is written.</summary>
  public interface IDataSetHelperService
  {
    Type DataSetType { get; }
    void PrepareAdapters(IDbDataAdapter[] adapters);
    void PrepareDataSet(DataSet dataSet);
  }

  /// <summary>What a DataSet schema is written with: the adapters of its tables.</summary>
  public class DataSetSchemaContext
  {
    private readonly List<IDbDataAdapter> adapters = new List<IDbDataAdapter>();
    public List<IDbDataAdapter> Adapters { get { return adapters; } }
    public bool ShareConnection;
  }

  public static class DataSetHelpers
  {
    /// <summary>The helper service named by an assembly-qualified type name; null where the name is empty or names no loadable helper.</summary>
    public static IDataSetHelperService LoadDataSetHelper(string typeName)
    {
      Type type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
      return type == null ? null : Activator.CreateInstance(type) as IDataSetHelperService;
    }

    /// <summary>
    /// Writes the schema of the set under the given name to schemaFileName and makes the file an
    /// item of the project run by customTool. On a failure the message is shown under caption
    /// (or the error is thrown on when showErrors is false) and false is returned.
    /// </summary>
    public static bool CreateDataSetProjectItem(DataSet dataSet, string dataSetName, string schemaFileName, IIdeProject project, bool showErrors, string customTool, string caption, DataSetSchemaContext context, IDataSetHelperService helper)
    {
      try
      {
        helper.PrepareAdapters(context.Adapters.ToArray());
        helper.PrepareDataSet(dataSet);
        string oldName = dataSet.DataSetName;
        dataSet.DataSetName = dataSetName;
        try { dataSet.WriteXmlSchema(schemaFileName); }
        finally { dataSet.DataSetName = oldName; }
        VsIdeProject vsProject = project as VsIdeProject;
        if (vsProject == null)
          return true;
        foreach (IIdeProjectItem item in project.Items)
          if (string.Equals(item.Path, schemaFileName, StringComparison.OrdinalIgnoreCase))
            return true;
        EnvDTE.ProjectItem newItem = vsProject.Project.ProjectItems.AddFromFile(schemaFileName);
        newItem.Properties.Item("CustomTool").Value = customTool;
        return true;
      }
      catch (Exception ex)
      {
        if (!showErrors)
          throw;
        MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
    }
  }

  public static class TypeHelpers
  {
    /// <summary>
    /// Records, under each typed DataSet's full type name, the schema file of the project it is
    /// generated from: a project .xsd whose set (in the project's default namespace) is a loaded
    /// class derived from baseType.
    /// </summary>
    public static void GetTypedDataSetInfo(IIdeProject project, Type baseType, IDictionary typedDataSets)
    {
      foreach (string file in project.GetFiles())
      {
        if (!string.Equals(Path.GetExtension(file), ".xsd", StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
          continue;
        DataSet schema = new DataSet();
        schema.ReadXmlSchema(file);
        string typeName = project.DefaultNamespace + "." + schema.DataSetName;
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
          Type type = assembly.GetType(typeName, false);
          if (type != null && type.IsSubclassOf(baseType))
          {
            typedDataSets[typeName] = file;
            break;
          }
        }
      }
    }
  }
}
