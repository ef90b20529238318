using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>The package wizard's first page: what the wizard makes.</summary>
  internal class ModePage : StartEndPage
  {
    internal Label WelcomeLabel;
    private Label lbDescription;

    public ModePage(Wizard wizard) : base(wizard)
    {
      WelcomeLabel = new Label();
      WelcomeLabel.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
      WelcomeLabel.Location = new Point(176, 16);
      WelcomeLabel.Size = new Size(300, 48);
      WelcomeLabel.Text = "Welcome to the " + PackageWizard.WizardTitle;
      lbDescription = new Label();
      lbDescription.Location = new Point(176, 72);
      lbDescription.Size = new Size(300, 120);
      lbDescription.Text = "This wizard generates a typed class for an Oracle package: a class derived from OraclePackage " +
        "with a method for each procedure and function of the package, adds it to your project and, if you wish, " +
        "places an instance of it on the designed form.";
      pnPage.Controls.Add(WelcomeLabel);
      pnPage.Controls.Add(lbDescription);
    }
  }
}
