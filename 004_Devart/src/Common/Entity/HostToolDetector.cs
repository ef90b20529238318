/*
 * Works out which kind of tool is hosting the code from the current process name, and caches the
 * answer in a static field. Current runs DetectEnv only while the cached value still equals the
 * enum default. DetectEnv maps the lowercased name to a HostToolKind and, for the dotnet host,
 * refines the result from the entry assembly name.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provide functions to determine edmgen, visual studio or other load.
  /// </summary>
  internal static class HostToolDetector
  {
    private static HostToolKind current;

    public static HostToolKind Current
    {
      get
      {
        if (current == default(HostToolKind))
        {
          DetectEnv();
        }

        return current;
      }
    }

    private static void DetectEnv()
    {
      string appPath = null;
      // Any failure reading the process name yields Unknown rather than an exception.
      try
      {
        appPath = GetAppPath();
      }
      catch (Exception)
      {
        current = HostToolKind.Unknown;
        return;
      }

      switch (appPath)
      {
        case "devenv":
        case "entitydeveloper":
        case "entitydeveloper.vshost":
          current = HostToolKind.VisualStudio;
          break;
        case "edmgen":
        case "edmgen2":
          current = HostToolKind.EdmGen;
          break;
        case "migrate":
        case "ef6":
          current = HostToolKind.EntityFramework6;
          break;
        // A failed entry-assembly lookup is swallowed and leaves EFCore; an entry assembly named
        // "ef" gives EFCore3 and "ef6" gives DotNetEntityFramework6.
        case "dotnet":
          current = HostToolKind.EFCore;
          try
          {
            string assemblyName = GetEntryAssemblyName();

            if (assemblyName == "ef")
              current = HostToolKind.EFCore3;
            else if (assemblyName == "ef6")
              current = HostToolKind.DotNetEntityFramework6;
          }
          catch
          {
          }

          break;
        default:
          current = HostToolKind.Other;
          break;
      }
    }

    private static string GetAppPath()
    {
      Process process = Process.GetCurrentProcess();
      string result = process.ProcessName;
      // An empty process name falls back to the main module's file name without extension; both
      // paths lowercase the result so the switch cases match.
      if (String.IsNullOrEmpty(result))
        result = System.IO.Path.GetFileNameWithoutExtension(process.MainModule.FileName).ToLowerInvariant();
      else
        result = result.ToLowerInvariant();
      return result;
    }

    private static string GetEntryAssemblyName()
    {
      return Assembly.GetEntryAssembly().GetName().Name;
    }
  }
}
