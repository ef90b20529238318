/*
 * Checks whether NuGet is registered for the running Visual Studio instance, and installs a list
 * of package descriptors into a project given by name. IsAvailable looks for a NuGetPackage subkey
 * under HKLM at RegistryRoot\InstalledProducts, and returns false if that key cannot be opened.
 * InstallPackage picks the installer by Visual Studio version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EntityDeveloper;
using Microsoft.Win32;
using static Devart.Shell.ServiceManager;
using Devart.Common.Design;


namespace Devart.EntityDeveloper.Vs
{
  internal static class NuGetLoader
  {
    private const string ProductName = "Entity Developer";

    public static bool IsAvailable(DTE dte)
    {
      var registryRoot = dte.RegistryRoot;
      RegistryKey hklmRegistryKey = Registry.LocalMachine;
      var hklmRegistryKeyForInstalledProducts = hklmRegistryKey.OpenSubKey(registryRoot + @"\InstalledProducts", false);

      if (hklmRegistryKeyForInstalledProducts == null)
        return false;

      return hklmRegistryKeyForInstalledProducts.GetSubKeyNames().Any(c => c == "NuGetPackage");
    }

    public static void InstallPackage(DTE dte, List<NetPackageDescriptor> packages, string targetProject, string rootName = null)
    {
      Output.Window.Activate();

      // Without next statement VS isn't redrawed and becomes inactive.
      Application.DoEvents();

      try
      {
        // VS2022 and later use the newer executor, which also receives dte and rootName; earlier
        // versions pass only the packages and the project name.
        if (DesignHelper.GetVsVersion() >= VsVersion.VS2022)
        {
          NuGetNewExecutor.InstallPackage(dte, packages, targetProject, rootName);
        }
        else
        {
          NuGetOldExecutor.InstallPackage(packages, targetProject);          
        }
      }
      catch
      {
        // Ignore installation errors.
      }
      
      Output.Window.ShowNoActivate();
      
      // Without next statement VS isn't redrawed and becomes inactive.
      Application.DoEvents();
    }
  }
}
