/*
 * Shared base for the console commands. Run wraps a subclass's Execute so that any exception is
 * printed in red and ends the process with exit code -1. The static helpers find a model file,
 * either by its path or by scanning the current directory. They also map a file to the ORM
 * provider whose extension it ends with, load it, split template lists, stop the process when a
 * provider's trial has run out, and open a file with the shell. Status output goes through
 * ConsoleOutput, which pairs each 'Doing... ' prompt with [OK] or [ERROR] on the same line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using Devart.Shell;
using CommandLine;
using CommandLine.Text;

using EntityDeveloper.TemplateEngine;
using System.Diagnostics;
using EntityDeveloper.EntityModel;
using Devart.Shell.Studio;

namespace EntityDeveloper.ConsoleApp
{
    /// <summary>
    /// Subclasses supply Execute and are started through Run. The helpers throw
    /// EDApplicationException for expected failures, so Run can print those without a type name.
    /// </summary>
    abstract class CommandBase
    {
        protected abstract void Execute();

        /// <summary>
        /// Environment.Exit ends the process on any caught failure, so nothing after Run executes
        /// in that case. A normal return leaves the exit code to the caller.
        /// </summary>
        public void Run()
        {
            ConsoleOutput.WriteEmptyLine();
            try
            {
                Execute();
            }
            catch (EDApplicationException ex)
            {
                ConsoleOutput.WriteError(ex.Message);
                // HelpLink carries extra text here, such as the list of available templates, and
                // is printed after a blank line rather than used as a link.
                if (!String.IsNullOrEmpty(ex.HelpLink))
                {
                    ConsoleOutput.WriteEmptyLine();
                    ConsoleOutput.WriteLine(ex.HelpLink);
                }
                Environment.Exit(-1);
            }
            catch (Exception ex)
            {
                // Unexpected exceptions get their type name as a prefix, e.g. 'IOException: ...',
                // which tells them apart from expected errors.
                ConsoleOutput.WriteError(ex.GetType().Name + ": " + ex.Message);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// With an explicit path, the extension is checked before existence, and the path is
        /// returned in full form. Without one, the current directory is scanned. In unique mode
        /// exactly one match is required and returned. Otherwise finding none returns null and
        /// finding any throws.
        /// </summary>
        protected static string ResolveModelFile(string model, bool requireUniqueModel)
        {
            var supportedExtensions = EdConfiguration.GetOrmProviders().SelectMany(e => e.FileExtensions).ToList();
            if (!String.IsNullOrEmpty(model))
            {
                // EndsWith(string) compares case-sensitively, so a name whose extension differs
                // only in letter case is rejected.
                if (!supportedExtensions.Any(x => model.EndsWith(x)))
                {
                    throw new EDApplicationException("File '" + model + "' is not supported and cannot be loaded.");
                }
                if (!File.Exists(model))
                {
                    throw new EDApplicationException("File '" + model + "' does not exist.");
                }
                FileInfo file = new FileInfo(model);
                model = file.FullName;
                ConsoleOutput.WriteLine("Using model file '" + model + "'.");
                return model;
            }

            ConsoleOutput.Write("Searching for model file in current directory... ");
            // GetFiles returns full paths and does not look into subdirectories, so models[0]
            // below is already a complete path.
            var models = Directory.GetFiles(Directory.GetCurrentDirectory()).Where(x => supportedExtensions.Any(y => x.EndsWith(y))).ToList();
            if (requireUniqueModel)
            {
                if (models.Count == 1)
                {
                    ConsoleOutput.ConsoleStatus.WriteOk();
                }
                else
                {
                    ConsoleOutput.ConsoleStatus.WriteFailed();
                    if (models.Count == 0)
                    {
                        throw new EDApplicationException("No model file in current directory.");
                    }
                    if (models.Count > 1)
                    {
                        throw new EDApplicationException("Multiple model files in current directory.");
                    }
                }
            }
            else
            {
                // In this mode the caller expects the directory to hold no model, so finding none
                // counts as success.
                if (models.Count == 0)
                {
                    ConsoleOutput.ConsoleStatus.WriteOk();
                    ConsoleOutput.WriteLine("No model file in current directory.");
                    return null;
                }
                else
                {
                    ConsoleOutput.ConsoleStatus.WriteFailed();
                    if (models.Count == 1)
                    {
                        throw new EDApplicationException("Model file '" + models[0] + " found in current directory.");
                    }
                    if (models.Count > 1)
                    {
                        throw new EDApplicationException("Multiple model files in current directory.");
                    }
                }
            }
            // Reached only in unique mode with exactly one match, because every other branch has
            // already returned or thrown.
            model = models[0];
            ConsoleOutput.WriteLine("  '" + model + "' file found.");
            return model;
        }

        /// <summary>
        /// The provider is the first one whose extension list matches the file name. The trial
        /// check runs before loading. A load failure prints [ERROR] and a message, then rethrows so
        /// that Run also reports the exception.
        /// </summary>
        protected ContextModel LoadModel(string model)
        {
            ConsoleOutput.Write("Model is loading... ");
            var descriptor = EdConfiguration.GetOrmProviders().FirstOrDefault(x => x.FileExtensions.Any(y => model.EndsWith(y)));
            if (descriptor == null)
            {
                throw new EDApplicationException("Cannot detect active model descriptor for model file '" + model + "'.");
            }
            CheckTrialStatus(descriptor);
            ContextModel m = descriptor.CreateContextModel();
            var modelSerializer = Services.GetModelSerializer(m);
            try
            {
                modelSerializer.Load(model);
                ConsoleOutput.ConsoleStatus.WriteOk();
                ConsoleOutput.WriteLine("  Model loaded successfully from file '" + model + "'.");
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                ConsoleOutput.WriteError("Deserialization failed for model file '" + model + "'.");
                throw;
            }
            // Validation is suspended once loading succeeds, and the model is returned in that
            // state.
            m.Validator.Suspend();
            // The option value is cast directly to bool, and the event is sent only when that
            // general option is enabled.
            if ((bool)ServiceManager.Options.GetValue("GeneralOptions", "AutomaticallySendUsageStatistics")) 
                UsageStatisticsHelper.SendOpenModelEvent(m);

            return m;
        }

        /// <summary>
        /// Trailing commas are trimmed from each value, and only a single value is then split on
        /// commas, with empty entries dropped. For example ['A,B,'] gives ['A','B'], while
        /// ['A,','B'] gives ['A','B'] without any splitting.
        /// </summary>
        protected static IEnumerable<string> NormalizeTemplates(IEnumerable<string> templates)
        {
            templates = templates.Select(t => t.TrimEnd(new[] { ',' }));
            if (templates.Count() == 1)
            {
                templates = templates.First().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return templates;
        }

        /// <summary>
        /// A null eval info or a status of 0 lets the command continue. Otherwise the process exits
        /// with -1 when the low 16 bits of the status are all zero. For example, 0x10000 exits
        /// while 0x10001 continues.
        /// </summary>
        protected static void CheckTrialStatus(ModelDescriptor descriptor)
        {
            var evalInfo = descriptor.OrmEvalInfo;
            if (evalInfo == null)
            {
                return;
            }
            int usageStatus = evalInfo.LaysenseStatus;
            if (usageStatus == 0)
            {
                return;
            }
            if ((usageStatus & 0xFFFF) == 0)
            {
                ConsoleOutput.WriteError(descriptor.OrmEvalInfo.OrmSuffix + " trial is finished.");
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Prefers the 'open' shell verb, then 'openas', and otherwise keeps the default verb. If
        /// the shell start fails with Win32Exception, the file is passed to notepad. If that also
        /// fails, the first exception's message is thrown as EDApplicationException.
        /// </summary>
        protected static void OpenFile(string fileName)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName);
            startInfo.UseShellExecute = true;

            string verb = startInfo.Verbs.FirstOrDefault(s => string.Equals(s, "open", StringComparison.InvariantCultureIgnoreCase));
            if (!string.IsNullOrEmpty(verb))
            {
                startInfo.Verb = verb;
            }
            else
            {
                verb = startInfo.Verbs.FirstOrDefault(s => string.Equals(s, "openas", StringComparison.InvariantCultureIgnoreCase));
                if (!string.IsNullOrEmpty(verb))
                {
                    startInfo.Verb = verb;
                }
            }
            
            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception ex)
            {
                startInfo = new ProcessStartInfo("notepad", fileName);
                try
                {
                    Process.Start(startInfo);
                }
                catch
                {
                    throw new EDApplicationException(ex.Message);
                }
            }
        }
    }
}
