/*
 * Declares the Get-Update-Script verb; ScriptCommand detects this type to build an update script.
 */
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	[Verb("Get-Update-Script", HelpText = "Get update database from model DDL script and save it to file.")]
	class GetUpdateScriptOptions : GetScriptOptions
	{
	}
}
