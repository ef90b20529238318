using System;
using System.Diagnostics;
using System.IO;

namespace Devart.Common.Design
{
  /// <summary>Major versions of Visual Studio; Unknown outside the IDE.</summary>
  internal enum VsVersion
  {
    Unknown = 0,
    Dev8 = 8,
    Dev9 = 9,
    Dev10 = 10,
    Dev11 = 11,
    Dev12 = 12,
    Vs2013 = 12,
    Dev14 = 14,
    VS2015 = 14,
    Dev15 = 15,
    VS2017 = 15,
    VS2019 = 16,
    VS2022 = 17
  }

  internal static class DesignHelper
  {
    /// <summary>
    /// The .NET version of a project's TargetFramework property value, whose bytes hold the major
    /// version in byte 2, the minor in byte 0 and the build in byte 1: 0x40106 gives 0.4.6.1
    /// (.NET Framework 4.6.1), 0x30001 gives 0.3.1.0 (.NET Core 3.1).
    /// </summary>
    public static Version GetFrameworkVersion(int targetFramework)
    {
      byte[] bytes = BitConverter.GetBytes(targetFramework);
      return new Version(0, bytes[2], bytes[0], bytes[1]);
    }

    /// <summary>The version of the Visual Studio this process is; Unknown in any other host.</summary>
    public static VsVersion GetVsVersion()
    {
      ProcessModule module = Process.GetCurrentProcess().MainModule;
      if (!string.Equals(Path.GetFileName(module.FileName), "devenv.exe", StringComparison.OrdinalIgnoreCase))
        return VsVersion.Unknown;
      return (VsVersion)module.FileVersionInfo.FileMajorPart;
    }
  }
}
