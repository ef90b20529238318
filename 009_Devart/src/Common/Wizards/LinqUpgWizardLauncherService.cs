using System;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Devart.Common.Design;

namespace Devart.Common.Wizards
{
  /// <summary>
  /// The LINQ upgrade wizard: moves a project's code from LINQ to SQL (System.Data.Linq) to the
  /// LINQ runtime of the product (Devart.Data.Linq), whose DataContext, Table and mapping
  /// attributes keep their names, and gives the project a reference to that runtime.
  /// </summary>
  internal static class LinqUpgWizardLauncherService
  {
    private static readonly Regex LinqNamespace = new Regex("(?<string>\"[^\\n\"]*\")|(?<=\\W)System\\.Data\\.Linq(?=[\\s.;])");

    public static void ActivateLinqUpgradeWizard(object application, IDesignerHost designerHost, IIdeProject project, string documentName)
    {
      const string title = "Linq Upgrade Wizard";
      if (MessageBox.Show(string.Format("Upgrade the LINQ to SQL code of {0} to Devart.Data.Linq?", project.Name), title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
        return;
      int count = UpgradeProject(project);
      MessageBox.Show(string.Format("{0} file(s) of {1} upgraded to Devart.Data.Linq.", count, project.Name), title);
    }

    /// <summary>Rewrites the project's .cs and .vb files; returns how many changed.</summary>
    public static int UpgradeProject(IIdeProject project)
    {
      int count = 0;
      foreach (string file in project.GetFiles())
      {
        string extension = Path.GetExtension(file).ToLowerInvariant();
        if (extension != ".cs" && extension != ".vb")
          continue;
        string text = File.ReadAllText(file);
        string upgraded = LinqNamespace.Replace(text, m => m.Groups["string"].Success ? m.Value : "Devart.Data.Linq");
        if (upgraded != text)
        {
          File.WriteAllText(file, upgraded, Encoding.UTF8);
          count++;
        }
      }
      if (count > 0)
        project.AddReference("Devart.Data.Linq");
      return count;
    }
  }
}
