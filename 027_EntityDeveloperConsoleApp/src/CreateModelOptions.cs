/*
 * Declares the Create-Model verb's arguments for the CommandLine parser, which fills these
 * properties from the switch named in each Option attribute. Every option is optional, and the
 * HelpText strings are what the parser shows in its generated help.
 */
using System.Collections.Generic;

using CommandLine;

namespace EntityDeveloper.ConsoleApp
{
    [Verb("Create-Model", HelpText = "Create model from database.")]
    class CreateModelOptions
    {
        [Option("ModelFile", Required =false, HelpText ="Model file name.")]
        public string ModelFile { set; get; }

        /// <summary>
        /// Bool options act as switches: they are false when absent and true when present.
        /// </summary>
        [Option("Force", Required = false, HelpText = "Overwrite existing model file.")]
        public bool Force { set; get; }

        [Option("ContextClass", Required = false, HelpText = "Context class name.")]
        public string ContextClass { set; get; }

        [Option("ContextNamespace", Required = false, HelpText = "Namespace of the generated context class.")]
        public string ContextNamespace { set; get; }

        [Option("DefaultNamespace", Required = false, HelpText = "Namespace of the generated entity classes and complex types.")]
        public string DefaultNamespace { set; get; }

        /// <summary>
        /// The Init-Settings verb named in the help text is handled by InitSettingsCommand, which
        /// writes such an .edps file.
        /// </summary>
        [Option("SettingsFile", Required = false, HelpText = "Model settings (.edps) file name. Your can specify Provider name, Connection string, Templates and many other options in edps file. Edps file can be created by Init-Settings command.")]
        public string SettingsFile { set; get; }

        /// <summary>
        /// Values arrive as the parser's sequence of strings. The help text also allows one
        /// comma-joined value, and CommandBase.NormalizeTemplates is able to split that into
        /// separate names.
        /// </summary>
        [Option("Templates", Required = false, HelpText = "One template name or comma-separated list of template names.")]
        public IEnumerable<string> Templates { set; get; }

        [Option("Provider", Required = false, HelpText = "Provider invariant name.")]
        public string Provider { set; get; }

        [Option("Connection", Required = false, HelpText = "Connection string.")]
        public string Connection { set; get; }

        [Option("Schemas", Required = false, HelpText = "One schema name or comma-separated list of schema names. If this parameter is omitted, all schemas are included.")]
        public IEnumerable<string> Schemas { set; get; }

        [Option("Tables", Required = false, HelpText = "One table name or comma-separated list of table names. If this parameter is omitted, all tables are included.")]
        public IEnumerable<string> Tables { set; get; }

        [Option("Views", Required = false, HelpText = "One view name or comma-separated list of view names. If this parameter is omitted, all views are included.")]
        public IEnumerable<string> Views { set; get; }

        [Option("Procedures", Required = false, HelpText = "One stored procedure name or comma-separated list of  names. If this parameter is omitted, all procedures are included.")]
        public IEnumerable<string> Procedures { set; get; }

        [Option("Functions", Required = false, HelpText = "One user-defined function name or comma-separated list of function names. If this parameter is omitted, all functions are included.")]
        public IEnumerable<string> Functions { set; get; }

        /// <summary>
        /// According to its help text, procedures or functions listed here are executed to read
        /// result-set metadata, so only the names given are run against the database.
        /// </summary>
        [Option("Execute", Required = false, HelpText = "In order to obtain metadata of procedure or function result set it is necessary to execute the procedure or function, which may cause database damage. If this parameter is omitted, no procedures or functions are executed.")]
        public IEnumerable<string> Execute { set; get; }

        [Option("Verbose", Required = false, HelpText = "Displays detailed information about actions performed by the command.")]
        public bool Verbose { set; get; }
    }
}
