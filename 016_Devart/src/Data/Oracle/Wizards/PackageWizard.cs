/*
 * Main part of PackageWizard: its title, its provider name, the selected package and schema, and a
 * constructor that binds a GeneratorSettings helper to this wizard.
 */
using System;
using Devart.Data.Design;
using Devart.Data.Oracle.Design;
using Devart.Data.Oracle.Wizards;
using Devart.Common.Design.WizardBase;
using Devart.Common;

namespace Devart.Data.Oracle.Wizards
{
  partial class PackageWizard : DesignWizard
  {
    public const string WizardTitle = "dotConnect for Oracle Package Wizard";

    private const string ProviderName = "dotConnect for Oracle";

    internal string selectedPackage;
    internal string selectedSchema;
    private Type customCodeProviderType;

    /// <summary>
    /// Creates a new instance
    /// </summary>
    public PackageWizard()
    {
      helper = new GeneratorSettings(this);
      providerName = ProviderName;
      // master is set by its field initializer, which runs before this constructor body, so it is
      // non-null here.
      helper.ActivateOraDdexSupport(master);
    }
  }
}
