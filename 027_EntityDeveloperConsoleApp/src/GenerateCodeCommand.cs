/*
 * Generates code for an existing model. Execute requires exactly one model file, given or found in
 * the current directory, and loads it through CommandBase. It then passes the model to
 * GenerateCode, which runs the standalone generator over the enabled templates and lists each
 * produced file with its full path. Any failure propagates to Run, which ends the process with
 * exit code -1.
 */
using EntityDeveloper.Serialization;
using Devart.Shell;
using Devart.Shell.Services;
using System;
using System.Linq;
using EntityDeveloper.EntityModel;
using EntityDeveloper.TemplateEngine;

namespace EntityDeveloper.ConsoleApp
{
    class GenerateCodeCommand : CommandBase
    {
        /// <summary>
        /// Holds the parsed options for the single run of this command.
        /// </summary>
        GenerateCodeOptions m_Options;
        public GenerateCodeCommand(GenerateCodeOptions options)
        {
            m_Options = options;
        }

        protected override void Execute()
        {
            // Passing true requires a single match, so a directory holding zero or several model
            // files throws instead of returning.
            string model = ResolveModelFile(m_Options.ModelFile, true);
            if (String.IsNullOrEmpty(model))
            {
                return;
            }


            ContextModel m = LoadModel(model);
            if (m != null)
            {
                GenerateCode(m);
            }
        }

        /// <summary>
        /// Requires at least one enabled template. Generation errors are caught here and printed
        /// with the innermost exception's message, then rethrown so they reach Run and the exit
        /// code is set to -1.
        /// </summary>
        public static void GenerateCode(ContextModel m)
        {
            if (!m.Settings.Templates.Any(x => x.Enabled))
            {
                throw new EDApplicationException("No enabled templates are specified for current model.");
            }
            ConsoleOutput.Write("Generator is running... ");
            try
            {
                StandaloneCodeGenerationService service = new StandaloneCodeGenerationService(m);
                service.Generate(true);
                ConsoleOutput.ConsoleStatus.WriteOk();
                ConsoleOutput.WriteLine("  Code generation finished successfully.");
                var files = service.Model.Settings.GeneratedFiles;
                // One file gets a singular header. Any other count, zero included, uses the
                // numbered form, e.g. 'The list of 3 generated files:'.
                if (files.Count == 1)
                {
                    ConsoleOutput.WriteLine("  The generated file:");
                }
                else
                {
                    ConsoleOutput.WriteLine(String.Format("  The list of {0} generated files:", files.Count));
                }
                foreach (var f in files)
                {
                    // GetFullFileName turns each GeneratedFiles entry into the path that is
                    // printed.
                    ConsoleOutput.WriteLine("  " + service.GetFullFileName(f));
                }
            }
            catch (Exception ex)
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                ConsoleOutput.WriteLine("Code generation failed.");
                while (ex.InnerException != null) ex = ex.InnerException;
                ConsoleOutput.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
