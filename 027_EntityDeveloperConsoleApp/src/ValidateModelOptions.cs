/*
 * Declares the Validate-Model verb, taking only an optional model file path.
 */
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	[Verb("Validate-Model", HelpText = "Validate model. Check errors and warnings.")]
	class ValidateModelOptions
	{
		[Option("ModelFile", Required = false, HelpText = "Model file name.")]
		public string ModelFile { get; set; }
	}
}
