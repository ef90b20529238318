/*
 * Declares the Init-Settings verb options: a target settings file, overwrite and open flags, and
 * the template names to record.
 */
using System.Collections.Generic;
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	[Verb("Init-Settings", HelpText = "Initialize model settings (.edps file).")]
	class InitSettingsOptions
	{
		[Option("SettingsFile", Required = false, HelpText = ".edps file name.")]
		public string SettingsFile { get; set; }

		[Option("Force", Required = false, HelpText = "Overwrite existing .edps file.")]
		public bool Force { get; set; }

		/// <summary>
		/// Required with at least one value; a single comma-separated argument is split, so
		/// Templates A,B yields two names.
		/// </summary>
		[Option("Templates", Required = true, Min = 1, Separator = ',', HelpText = "One template name or comma-separated list of template names.")]
		public IEnumerable<string> Templates { get; set; }

		[Option("Open", Required = false, HelpText = "Open model settings file after creation using default application.")]
		public bool Open { get; set; }
	}
}
