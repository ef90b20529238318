using System;
using System.Diagnostics;

namespace VelneNo.Common
{
	/// <summary>
	/// Where the editor reports the exceptions that it catches and goes on after (file and
	/// settings I/O): they are written to the trace listeners.
	/// </summary>
	internal static class ErrorLog
	{
		public static void Write(Exception e)
		{
			Trace.WriteLine(e.ToString(), "VelneNo");
		}
	}
}
