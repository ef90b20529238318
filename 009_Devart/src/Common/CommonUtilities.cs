using System;
using System.Diagnostics;

namespace Devart.Common
{
  internal static class CommonUtilities
  {
    /// <summary>How the started program's window is shown.</summary>
    internal enum ProcessWindowMode
    {
      Normal,
      Hidden,
      Minimized,
      Maximized
    }

    /// <summary>
    /// Starts a command line: the program (quoted when its path holds spaces) and its arguments.
    /// Waits up to waitMilliseconds for it to end where that is positive; returns the process.
    /// </summary>
    internal static Process RunProcess(string commandLine, ProcessWindowMode windowMode, bool useShellExecute, int waitMilliseconds)
    {
      commandLine = commandLine.Trim();
      string fileName, arguments = "";
      int end = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ');
      if (end < 0)
        fileName = commandLine.Trim('"');
      else
      {
        fileName = commandLine.Substring(0, end).Trim('"');
        arguments = commandLine.Substring(end + 1).Trim();
      }
      ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
      info.UseShellExecute = useShellExecute;
      info.WindowStyle = windowMode == ProcessWindowMode.Hidden ? ProcessWindowStyle.Hidden :
        windowMode == ProcessWindowMode.Minimized ? ProcessWindowStyle.Minimized :
        windowMode == ProcessWindowMode.Maximized ? ProcessWindowStyle.Maximized : ProcessWindowStyle.Normal;
      Process process = Process.Start(info);
      if (process != null && waitMilliseconds > 0)
        process.WaitForExit(waitMilliseconds);
      return process;
    }
  }
}
