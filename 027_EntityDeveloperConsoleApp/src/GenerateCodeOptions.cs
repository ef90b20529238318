/*
 * Declares the Generate-Code verb, whose single option is an optional model file path.
 */
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	[Verb("Generate-Code", HelpText = "Apply all enabled model templates and generate code.")]
	class GenerateCodeOptions
	{
		[Option("ModelFile", Required = false, HelpText = "Model file name.")]
		public string ModelFile { get; set; }
	}
}
