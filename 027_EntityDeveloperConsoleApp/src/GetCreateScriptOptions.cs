/*
 * Declares the Get-Create-Script verb, with every option inherited from GetScriptOptions.
 */
using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
	[Verb("Get-Create-Script", HelpText = "Get create database from model DDL script and save it to file.")]
	class GetCreateScriptOptions : GetScriptOptions
	{
	}
}
