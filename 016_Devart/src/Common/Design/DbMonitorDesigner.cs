using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.Win32;

namespace Devart.Common.Design
{
	/// <summary>
	/// Designer of a provider's monitor component: where the dbMonitor application is installed
	/// (its path under the user's Software\Devart\DBMonitor key), a verb starts it.
	/// </summary>
	public class DbMonitorDesigner : CRComponentDesigner
	{
		public const string RunVerbCaption = "Run dbMonitor";
		private const string SubKey = @"Software\Devart\DBMonitor";
		private const string SelfValue = "Self";

		/// <summary>The dbMonitor executable's path, or null where it is not installed.</summary>
		public static string MonitorLocation
		{
			get
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey))
					return key == null ? null : key.GetValue(SelfValue) as string;
			}
		}

		public static bool IsDbMonitorInstalled()
		{
			return !string.IsNullOrEmpty(MonitorLocation);
		}

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			if (IsDbMonitorInstalled())
				verbs.Add(new DesignerVerb(RunVerbCaption, delegate { Process.Start(MonitorLocation); }));
		}
	}
}
