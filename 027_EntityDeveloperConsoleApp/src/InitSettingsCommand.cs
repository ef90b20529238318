/*
 * Creates a model settings (.edps) file. The template names pick the ORM descriptor. The target
 * name is then settled by forcing the .edps extension, asking before an overwrite, or taking the
 * first free ModelN.edps name. An empty context model receives the chosen predefined templates,
 * and only its settings are saved, after which the file can be opened with the shell.
 */
using EntityDeveloper.EntityModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

namespace EntityDeveloper.ConsoleApp
{
    class InitSettingsCommand : CommandBase
    {
        InitSettingsOptions m_Options;
        public InitSettingsCommand(InitSettingsOptions options)
        {
            m_Options = options;
        }

        /// <summary>
        /// The descriptor is resolved before any file checks, so an unknown template or an expired
        /// trial stops the command before the user is asked about overwriting.
        /// </summary>
        protected override void Execute()
        {
            var providers = EdConfiguration.GetOrmProviders();
            ModelDescriptor descriptor = NormalizeTemplates(m_Options.Templates);
            string settingsFile = m_Options.SettingsFile;
            if (!String.IsNullOrEmpty(settingsFile))
            {
                if (System.IO.Path.GetExtension(settingsFile).ToLowerInvariant() != "edps")
                {
                    // ChangeExtension replaces any existing extension, so 'out.txt' becomes
                    // 'out.edps' and 'out' becomes 'out.edps'.
                    settingsFile = Path.ChangeExtension(settingsFile, "edps");
                }
                if (File.Exists(settingsFile))
                {
                    // With Force, the notice is printed and saving continues. Without it, the
                    // prompt repeats until a yes or no answer in any letter case. 'N' or 'NO' ends
                    // the command without writing anything.
                    if (m_Options.Force)
                    {
                        ConsoleOutput.Write("The file '" + settingsFile + "' already exists. The file will be overwritten.");
                    }
                    else
                    {
                        string response;
                        do
                        {
                            ConsoleOutput.Write("The file '" + settingsFile + "' already exists. Overwrite file? (Yes/No):");
                            response = Console.ReadLine();
                            response = response.Trim().ToUpperInvariant();
                            if (response == "N" || response == "NO") return;
                        } while (response != "Y" && response != "YES");
                    }
                }
            }
            // With no name given, 'Model.edps' is tried first, then Model1.edps, Model2.edps and
            // so on until a free name turns up. If the counter reaches Int32.MaxValue, the command
            // returns without saving.
            if (String.IsNullOrEmpty(settingsFile))
            {
                settingsFile = "Model.edps";
                int index = 1;
                while (File.Exists(settingsFile))
                {
                    settingsFile = "Model" + index.ToString(CultureInfo.InvariantCulture) + ".edps";
                    index++;
                    if (index == Int32.MaxValue)
                    {
                        return;
                    }
                }
            }
            ContextModel model = descriptor.CreateContextModel();
            ApplyTemplates(model, descriptor, m_Options.Templates);
            SaveSettingsToFile(model, settingsFile);

            if (m_Options.Open)
            {
                OpenFile(settingsFile);
            }
        }

        /// <summary>
        /// Each requested name must exactly equal the Name of one of this descriptor's predefined
        /// templates. Otherwise the unknown names are reported: singular for one, and joined with
        /// "','" for several, e.g. Specified templates 'A','B' not found. Matched templates are
        /// added in the descriptor's predefined order, not the requested order.
        /// </summary>
        public static void ApplyTemplates(ContextModel model, ModelDescriptor descriptor, IEnumerable<string> templateNames)
        {
            var predefinedTemplates = descriptor.GetPredefinedTemplates();
            var templates = predefinedTemplates.Where(x => templateNames.Any(t => t == x.Name)).ToList();
            if (templates.Count != templateNames.Count())
            {
                var unknown = templateNames.Where(x => predefinedTemplates.All(t => t.Name != x)).ToList();
                if (unknown.Count == 1)
                {
                    throw new EDApplicationException("Specified template '" + unknown[0] + "' not found.");
                }

                throw new EDApplicationException("Specified templates '" + String.Join("','", unknown) + "' not found.");
            }

            foreach (var t in templates)
            {
                var mt = new ModelTemplate(t.DisplayName, t.Name, model);
                mt.Description = t.Description;
                model.Settings.AddTemplate(mt);
            }
        }

        /// <summary>
        /// Hides the base method and returns a descriptor instead of names. After splitting, the
        /// first branch whose test matches any name wins, so a list mixing ORMs gets the earliest
        /// checked one; e.g. ['NHibernate X', 'EF Core Y'] gives the EF Core descriptor. When
        /// nothing matches, the exception's HelpLink lists each provider's template names, which
        /// Run then prints.
        /// </summary>
        public static new ModelDescriptor NormalizeTemplates(IEnumerable<string> templateNames)
        {
            templateNames = CommandBase.NormalizeTemplates(templateNames);
            ModelDescriptor descriptor = null;
            if (templateNames.Any(t => t.StartsWith("EF Core")))
            {
                descriptor = EdConfiguration.GetEFCoreDescriptor();
            }
            else if (templateNames.Any(t => t.StartsWith("Entity")))
            {
                descriptor = EdConfiguration.GetEntityFrameworkDescriptor();
            }
            else if (templateNames.Any(t => t.StartsWith("NHibernate")))
            {
                descriptor = EdConfiguration.GetHibernateDescriptor();
            }
            else if (templateNames.Any(t => t.StartsWith("LinqConnect")))
            {
                descriptor = EdConfiguration.GetLinqConnectDescriptor();
            }
            else if (templateNames.Any(t => t.StartsWith("LINQ to SQL")))
            {
                descriptor = EdConfiguration.GetMsLinqDescriptor();
            }
            else if (templateNames.Any(t => t.StartsWith("Telerik Data Access")))
            {
                descriptor = EdConfiguration.GetDataAccessDescriptor();
            }
            else if (templateNames.Any(t => t.EndsWith("MappedEntity")))
            {
                // This test checks the end of the name rather than its start.
                descriptor = EdConfiguration.GetEntityDacDescriptor();
            }
            else
            {
                var helpLink = new System.Text.StringBuilder();
                helpLink.AppendLine("Available templates:").AppendLine();
                foreach (var p in EdConfiguration.GetOrmProviders())
                {
                    helpLink.AppendFormat("{0}: \"", p.OrmDescription);
                    helpLink.Append(String.Join("\", \"", p.GetPredefinedTemplates().Select(x => x.Name).ToArray()));
                    helpLink.AppendLine("\"").AppendLine();
                }
                throw new EDApplicationException("Cannot detect ORM by specified template(s).") { HelpLink = helpLink.ToString() };
            }
            // The trial check runs here too, so an expired provider ends the process before any
            // file name is chosen.
            CheckTrialStatus(descriptor);
            return descriptor;
        }

        /// <summary>
        /// Only the model's settings are written, and the saved path is then printed in full form.
        /// A serializer failure prints [ERROR] before rethrowing to Run.
        /// </summary>
        private void SaveSettingsToFile(ContextModel model, string fileName)
        {
            ConsoleOutput.Write("Model settings saving... ");
            try
            {
                var modelSerializer = Services.GetModelSerializer(model);
                modelSerializer.SaveModelSettings(fileName);

                ConsoleOutput.ConsoleStatus.WriteOk();
                FileInfo fi = new FileInfo(fileName);
                fileName = fi.FullName;
                ConsoleOutput.WriteLine("  The model settings file '" + fileName + "' successfully created.");
            }
            catch
            {
                ConsoleOutput.ConsoleStatus.WriteFailed();
                throw;
            }

        }
    }
}
