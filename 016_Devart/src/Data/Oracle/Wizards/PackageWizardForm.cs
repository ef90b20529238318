/*
 * Window for the package wizard; it sets the client size, the title, and an icon loaded from the
 * form's resources under $this.Icon.
 */
using System.Drawing;
using System.ComponentModel;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>
  /// This is generic wizard form.
  /// </summary>
  public class PackageWizardForm : WizardForm
  {
    private IContainer components = null;

    public PackageWizardForm()
    {
      InitializeComponent();
    }

    #region Dispose
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resourceProvider = new System.ComponentModel.ComponentResourceManager(typeof(PackageWizardForm));
      this.SuspendLayout();
      // 
      // PackageWizardForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(490, 359);

      this.Icon = ((System.Drawing.Icon)(resourceProvider.GetObject("$this.Icon")));
      this.Name = "PackageWizardForm";
      this.Text = "dotConnect for Oracle Package Wizard";
      this.ResumeLayout(false);
    }
  }
}
