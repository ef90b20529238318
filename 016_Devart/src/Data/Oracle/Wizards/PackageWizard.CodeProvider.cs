/*
 * Searches the loaded assemblies for the assembly RemObjects.Oxygene.CodeModel and takes its
 * OxygeneCodeProvider type. The result is cached in customCodeProviderType. typeof(object) marks a
 * search that found nothing, so the scan runs at most once.
 */
using System;
using System.Reflection;
using Devart.Data.Design;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;

namespace Devart.Data.Oracle.Wizards
{
  partial class PackageWizard : DesignWizard
  {
    /// <summary>
    /// Returns a reference to the type OxygeneCodeProvider
    /// </summary>
    public Type GetCodeProviderType()
    {
      if (this.customCodeProviderType == null)
      {
        try
        {
          //try to find the Oxygene compiler assembly
          foreach (Assembly currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
          {
            // Skips assemblies whose runtime type is an AssemblyBuilder, that is, dynamic
            // assemblies.
            if (currentAssembly != null && !currentAssembly.GetType().Name.Contains("AssemblyBuilder"))
            {
              if (currentAssembly.GetName().Name == "RemObjects.Oxygene.CodeModel")
              {
                this.customCodeProviderType = currentAssembly.GetType("RemObjects.Oxygene.CodeDom.OxygeneCodeProvider");
                return this.customCodeProviderType;
              }
            }
          }
        }
        catch { };

        // Reached when no match is found or the scan throws; either way the object sentinel stops
        // later calls from scanning again.
        this.customCodeProviderType = typeof(object);
      }

      return this.customCodeProviderType; ;
    }
  }
}
