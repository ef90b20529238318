/*
 * Hooks AppDomain.AssemblyResolve so that assemblies the runtime cannot find are searched for in a
 * fixed list of install folders and loaded by path. Subcribe attaches the handler once and stores
 * the calling assembly, whose own folder is one of the search places; Unsubscribe detaches it and
 * clears that state. The handler chooses a file extension from the requested name's prefix and, in
 * redirect mode, may return an already-loaded assembly. It then probes folders in order, adding
 * provider folders found through the registry for Devart.Data names. Any failure while probing
 * gives null, so the runtime reports its usual load error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart;
using Devart.Common;
using Microsoft.Win32;

namespace EntityDeveloper
{
  internal static class AssemblyResolver
  {
    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW")]
    public static extern IntPtr LoadLibraryW(IntPtr pPath);

    /// <summary>
    /// Non-null only while the handler is attached, which keeps it from being added twice.
    /// </summary>
    private static ResolveEventHandler handler;
    /// <summary>
    /// Set only when the handler is first attached; later Subcribe calls made while subscribed do
    /// not replace it.
    /// </summary>
    private static Assembly callingAssembly;
    private static bool useBindingRedirectToLoadedAssembly;

    /// <summary>
    /// Only the first call attaches the handler, but the flag is overwritten on every call, so a
    /// later call changes how the existing subscription behaves.
    /// </summary>
    public static void Subcribe(Assembly callingAssembly, bool useAlreadyLoadedAssembly = false)
    {
      if (callingAssembly == null)
        throw new ArgumentNullException("callingAssembly");

      useBindingRedirectToLoadedAssembly = useAlreadyLoadedAssembly;

      if (handler == null)
      {
        AssemblyResolver.callingAssembly = callingAssembly;
        handler = CurrentDomain_AssemblyResolve;
        AppDomain.CurrentDomain.AssemblyResolve += handler;
      }
    }

    public static void Unsubscribe()
    {
      if (handler != null)
      {
        callingAssembly = null;
        AppDomain.CurrentDomain.AssemblyResolve -= handler;
        // Cleared after detaching so that a later Subcribe can attach again.
        handler = null;
      }
    }

    public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      // A name containing a backslash is treated as a file path and compared with the calling
      // assembly's location after doubled backslashes are collapsed.
      if (args.Name.Contains("\\"))
      {
        Assembly callingAssembly = AssemblyResolver.callingAssembly;
        if (callingAssembly.Location == args.Name.Replace("\\\\", "\\"))
        {
          return callingAssembly;
        }
      }

      // For example, "Devart.Data.Oracle, Version=..." maps to ".dll" and "EntityDeveloper,
      // Version=..." maps to ".exe", because dotted "EntityDeveloper." names are tested first;
      // other names are handled only in redirect mode.
      string extension = null;
      if (args.Name.StartsWith("Devart.") || args.Name.StartsWith("EntityDeveloper.") ||
          args.Name.StartsWith("netstandard") || args.Name.StartsWith("Newtonsoft.Json"))
        extension = ".dll";
      else if (args.Name.StartsWith("EntityDeveloper"))
        extension = ".exe";
      else if (!useBindingRedirectToLoadedAssembly)
        return null;

      AssemblyName assemblyName = new AssemblyName(args.Name);
      string shortName = assemblyName.Name;

      // Returns any loaded assembly with the same short name, whatever its version; names with no
      // known extension stop here.
      if (useBindingRedirectToLoadedAssembly)
      {
        Assembly loadedAssembly = AppDomain.CurrentDomain.GetAssemblies()
          .FirstOrDefault(x => x.GetName().Name == shortName);
        if (loadedAssembly != null)
          return loadedAssembly;

        if (extension == null)
          return null;
      }

      try
      {
        string commonDirectory = GetCommonDirectory();
        // Folders are probed in this order and the first existing file wins.
        List<string> directories = new List<string>
        {
          Path.Combine(commonDirectory, "NET4"),
          commonDirectory,
          Path.GetDirectoryName(callingAssembly.Location)
        };

        if (args.Name.StartsWith("Devart.Data"))
        {
          string commonProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
          directories.Add(Path.Combine(commonProgramFiles, @"Devart\dotConnect\NET4"));
          directories.Add(Path.Combine(commonProgramFiles, @"Devart\dotConnect\NET2"));

          // A 64-bit process sees the 64-bit common files folder, so the x86 folders are added as
          // well.
          if (Environment.Is64BitProcess)
          {
            string commonProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            directories.Add(Path.Combine(commonProgramFilesX86, @"Devart\dotConnect\NET4"));
            directories.Add(Path.Combine(commonProgramFilesX86, @"Devart\dotConnect\NET2"));
          }

          if (args.Name.StartsWith("Devart.Data.") && args.Name.Contains(".Entity."))
          {
            // For example, "Devart.Data.Oracle.Entity.EF6, ..." gives "Devart.Data.Oracle", whose
            // provider folder is then searched under "\Entity\EF6".
            string invariantName = args.Name.Remove(args.Name.IndexOf(".Entity."));
            string providerFolder = GetDevartProviderFolder(invariantName);
            if (!string.IsNullOrEmpty(providerFolder))
            {
              string entitySubfolder = "";
              string frameworkSubfolder = "";
              if (args.Name.Contains(".EF1"))
                entitySubfolder = @"\Entity\EF1";
              else if (args.Name.Contains(".EF4"))
                entitySubfolder = @"\Entity\EF4";
              else if (args.Name.Contains(".EF5"))
              {
                entitySubfolder = @"\Entity\EF5";
                // For EF5 with these two providers, the net47 folder is used when it exists;
                // otherwise the plain EF5 folder is used.
                if (invariantName == "Devart.Data.MySql" || invariantName == "Devart.Data.PostgreSql")
                  frameworkSubfolder = entitySubfolder + @"\net47";
              }
              else if (args.Name.Contains(".EF6"))
                entitySubfolder = @"\Entity\EF6";

              string directory = providerFolder + frameworkSubfolder;
              if (!string.IsNullOrEmpty(frameworkSubfolder) && Directory.Exists(directory))
              {
                directories.Add(directory);
              }
              else
              {
                directory = providerFolder + entitySubfolder;
                if (!string.IsNullOrEmpty(entitySubfolder) && Directory.Exists(directory))
                  directories.Add(directory);
              }
            }
          }
        }

        string fileName = shortName + extension;
        bool found = false;
        string path = null;
        foreach (string directory in directories)
        {
          path = Path.Combine(directory, fileName);
          if (File.Exists(path))
          {
            found = true;
            break;
          }
        }

        if (!found)
          return null;

        return Assembly.LoadFrom(path);
      }
      catch
      {
        // Errors from building paths, file checks or LoadFrom all become null, leaving the runtime
        // to fail the load.
        return null;
      }
    }

    private static string GetCommonDirectory()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Devart\EntityDeveloper");
    }

    /// <summary>
    /// Takes the text after the last dot, so "Devart.Data.MySql" becomes "MySql" and then "MySQL".
    /// It reads UninstallPath from the matching HKLM key and returns the part before "\Uninstall".
    /// It returns null if the key, the value or that marker is missing.
    /// </summary>
    public static string GetDevartProviderFolder(string invariantName)
    {
      int idx = invariantName.LastIndexOf('.');
      string shortName = invariantName.Substring(idx + 1);
      if (shortName == "MySql")
        shortName = "MySQL";

      RegistryKey registryKey = null;
      try
      {
        // Registry access errors are treated the same as a missing key.
        registryKey = Registry.LocalMachine.OpenSubKey(ProductInfo.InstalledProductsNet2RegKey + shortName, false);
      }
      catch
      {
        // ignored
      }

      if (registryKey == null)
        return null;

      string asmLocation = registryKey.GetValue("UninstallPath") as string;
      if (string.IsNullOrEmpty(asmLocation))
        return null;

      idx = asmLocation.IndexOf("\\Uninstall");
      if (idx < 0)
        return null;

      return asmLocation.Substring(0, idx);
    }
  }
}
