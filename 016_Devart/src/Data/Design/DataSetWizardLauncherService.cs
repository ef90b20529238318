using System;
using System.ComponentModel.Design;
using System.Data;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Design
{
  /// <summary>
  /// Entry point that opens the DataSet wizard. The callers name the wizard's service by an
  /// assembly-qualified type name (a provider's DSW helper service, or a registry value); the
  /// service the designer host or the IDE offers for that type is used, else a new one is made.
  /// The wizard works on the adapter or the DataSet it is started on, where given.
  /// </summary>
  public class DataSetWizardLauncherService
  {
    public static void ActivateDataSetWizard(IDesignerHost designerHost, IIdeProject project, IIde ide, string resourceFileName, IDbDataAdapter dataAdapter, DataSet dataSet, string path)
    {
      Type serviceType = string.IsNullOrEmpty(path) ? null : FindType(path);
      if (serviceType == null)
        throw new InvalidOperationException("DataSet Wizard is not installed" + (string.IsNullOrEmpty(path) ? "." : ": " + path + " is not found."));
      object service = designerHost == null ? null : designerHost.GetService(serviceType);
      if (service == null && ide != null)
        service = ide.GetService(serviceType);
      if (service == null)
        service = Activator.CreateInstance(serviceType);
      // A provider's DataSet helper service is run by the DataSet wizard.
      Devart.Common.Design.DataSetWizard.DbDswHelperService helper = service as Devart.Common.Design.DataSetWizard.DbDswHelperService;
      DesignWizard wizard = helper != null ? new Devart.Common.Design.DataSetWizard.DataSetWizard(helper, dataAdapter, dataSet) : service as DesignWizard;
      if (wizard == null)
        throw new NotSupportedException("DataSet Wizard cannot be started by " + serviceType.FullName + ".");
      if (project == null)
        project = IdeFactory.CreateProject(designerHost);
      wizard.ShowWizard(designerHost, project, resourceFileName);
    }

    // "type, assembly", where the assembly is a name or the path of its file (as a designer names its own assembly).
    private static Type FindType(string path)
    {
      int comma = path.IndexOf(',');
      string file = comma < 0 ? null : path.Substring(comma + 1).Trim();
      if (file != null && System.IO.Path.IsPathRooted(file))
        return System.IO.File.Exists(file) ? System.Reflection.Assembly.LoadFrom(file).GetType(path.Substring(0, comma).Trim(), false) : null;
      return Type.GetType(path, false);
    }
  }
}
