/*
 * Holds the options shared by both script verbs. ScriptCommand accepts this base type and tells
 * create from update only by the concrete subclass.
 */
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	abstract class GetScriptOptions
	{
		[Option("ModelFile", Required = false, HelpText = "Model file name.")]
		public string ModelFile { get; set; }

		/// <summary>
		/// When left empty, ScriptCommand writes next to the model file with a .sql extension.
		/// </summary>
		[Option("ScriptFile", Required = false, HelpText = "Script file name.")]
		public string ScriptFile { get; set; }

		/// <summary>
		/// Skips the interactive overwrite prompt.
		/// </summary>
		[Option("Force", Required = false, HelpText = "Overwrite existing script file.")]
		public bool Force { get; set; }

		[Option("Open", Required = false, HelpText = "Open script file after creation using default application.")]
		public bool Open { get; set; }
	}
}
