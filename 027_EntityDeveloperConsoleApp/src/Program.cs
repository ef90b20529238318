/*
 * Sets up assembly resolution and the application shell, then parses the command line and hands
 * the options of the recognized verb to a matching command object. Both script verbs go to
 * ScriptCommand, which picks create or update from the options type. Resolvers are subscribed
 * before any shell object is constructed.
 */
using System;
using CommandLine;
using Devart.Shell.Studio;
using Devart.Shell.Studio.ED;

namespace EntityDeveloper.ConsoleApp
{
	class Program
	{
		static void Main(string[] args)
		{
			AssemblyResolver.Subcribe(typeof(Program).Assembly, true);
			Prepare();
			AppShell();

			// Option and verb names match case-insensitively, unknown arguments make parsing fail,
			// and help and error text go to standard error rather than standard output.
			new Parser(settings =>
				{
					settings.AutoHelp = true;
					settings.AutoVersion = true;
					settings.CaseSensitive = false;
					settings.EnableDashDash = true;
					settings.HelpWriter = Console.Error;
					settings.IgnoreUnknownArguments = false;
				})
				.ParseArguments<InitSettingsOptions, CreateModelOptions, GenerateCodeOptions, ValidateModelOptions, GetCreateScriptOptions, GetUpdateScriptOptions>(args)
				.WithParsed<InitSettingsOptions>(options => new InitSettingsCommand(options).Run())
				.WithParsed<CreateModelOptions>(options => new CreateModelCommand(options).Run())
				.WithParsed<ValidateModelOptions>(options => new ValidateModelCommand(options).Run())
				.WithParsed<GenerateCodeOptions>(options => new GenerateCodeCommand(options).Run())
				.WithParsed<GetCreateScriptOptions>(options => new ScriptCommand(options).Run())
				.WithParsed<GetUpdateScriptOptions>(options => new ScriptCommand(options).Run());
		}

		private static void Prepare()
		{
			NuGetCacheAssemblyResolver.Subscribe();
		}

		private static void AppShell()
		{
			// The shell instance is used only to initialize core settings and is not kept.
			var initParameters = new StudioInitParameters(EdProductInfo.Instance);
			var appShell = new EdAppShell(initParameters);

			appShell.InitializeCoreSettings();
			StartupInfo.SetStartupInfo(false, true, true);
		}
	}
}
