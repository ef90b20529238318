/*
 * Builds the wizard's page sequence: mode, options, package selection, code options and finish
 * pages. It makes a new PackageWizardForm the Parent and returns the mode page as the first page.
 */
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  partial class PackageWizard : DesignWizard
  {
    protected override WizardPageBase AddPages(System.Collections.ArrayList pages)
    {
      PackageWizardForm form = new PackageWizardForm();
      this.Parent = form;

      ModePage page0 = new ModePage(this);

      pages.Add(page0);
      pages.Add(new OptionsPage(this));
      pages.Add(new PackageSelectionPage(this));
      pages.Add(new CodeOptionsPage(this));
      FinishPage page4 = new FinishPage(this);
      // Fills any {0} in the finish page's comment with the document name before the page is
      // added.
      page4.commentLabel.Text = string.Format(page4.commentLabel.Text, this.DocumentName);
      pages.Add(page4);

      return (WizardPageBase)pages[0];
    }
  }
}
