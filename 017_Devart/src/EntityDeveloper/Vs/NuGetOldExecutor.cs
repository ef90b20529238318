/*
 * Runs NuGet Install-Package commands through an older form of the Package Manager PowerShell
 * host, reaching all NuGet members by reflection and caching each one in a static field on first
 * use. Types are resolved with Type.GetType and throwOnError, so a missing NuGet assembly or type
 * throws at first use. IsVS2015 chooses between two OutputConsoleProvider types and also sets the
 * host's initialize flag and whether a completion line is written. Packages install synchronously
 * in list order, each with its own new host and console, which are created, started, initialized
 * and cleared in that order before the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Devart.EntityDeveloper.Vs
{
    internal static class NuGetOldExecutor
    {
        #region PowerShellHostService

        private static MethodInfo createHostMethod;
        /// <summary>
        /// CreateHost is called here with two arguments, name and initialize, unlike the
        /// three-argument form in NuGetNewExecutor.
        /// </summary>
        private static MethodInfo PowerShellHostService_CreateHostMethod
        {
            get
            {
                if (createHostMethod == null)
                {
                    createHostMethod = Type.GetType("NuGetConsole.Host.PowerShell.Implementation.PowerShellHostService, NuGetConsole.Host.PowerShell", true)
                        .GetMethod("CreateHost", BindingFlags.Public | BindingFlags.Static);
                    if (createHostMethod == null)
                        throw new InvalidOperationException("NuGetConsole.Host.PowerShell.Implementation.PowerShellHostService.CreateHost not found.");
                }

                return createHostMethod;
            }
        }

        /// <summary>
        /// Creates a new provider on every call through the cached parameterless constructor.
        /// </summary>
        private static object CreateOutputConsoleProvider()
        {
            return OutputConsoleProviderConstructor.Invoke(null);
        }

        private static bool? isVs2015;
        /// <summary>
        /// True when NuGetConsole.OutputConsoleProvider resolves from NuGet.Console; the result is
        /// computed once and kept in a nullable field so a false answer is cached too.
        /// </summary>
        private static bool IsVS2015
        {
            get
            {
                if (isVs2015 == null)
                    isVs2015 = Type.GetType("NuGetConsole.OutputConsoleProvider, NuGet.Console", false) != null;

                return isVs2015.Value;
            }
        }

        private static ConstructorInfo outputConsoleProviderConstructor;
        /// <summary>
        /// Picks the provider type by IsVS2015 and caches its parameterless constructor; if the
        /// chosen type is missing, Type.GetType throws.
        /// </summary>
        private static ConstructorInfo OutputConsoleProviderConstructor
        {
            get
            {
                if (outputConsoleProviderConstructor == null)
                {
                    Type typeInfo;
                    if (IsVS2015)
                        typeInfo = Type.GetType("NuGetConsole.OutputConsoleProvider, NuGet.Console", true);
                    else
                        typeInfo = Type.GetType("NuGet.VisualStudio.OutputConsoleProvider, NuGet.VisualStudio", true);

                    outputConsoleProviderConstructor = typeInfo.GetConstructor(new Type[] { });
                    if (outputConsoleProviderConstructor == null)
                        throw new InvalidOperationException("NuGet.VisualStudio.OutputConsoleProvider constructor not found.");
                }

                return outputConsoleProviderConstructor;
            }
        }

        private static MethodInfo createOutputConsoleMethod;
        /// <summary>
        /// Always asks the provider for a console with the boolean argument false.
        /// </summary>
        private static object OutputConsoleProviderConstructor_CreateOutputConsole(object provider)
        {
            return OutputConsoleProvider_CreateOutputConsoleMethod.Invoke(provider, new object[] { false });
        }
        /// <summary>
        /// Looked up on the constructor's declaring type, so it follows whichever provider type
        /// IsVS2015 selected.
        /// </summary>
        private static MethodInfo OutputConsoleProvider_CreateOutputConsoleMethod
        {
            get
            {
                if (createOutputConsoleMethod == null)
                {
                    createOutputConsoleMethod = OutputConsoleProviderConstructor.DeclaringType.GetMethod("CreateOutputConsole", new Type[] { typeof(bool) });
                    if (createOutputConsoleMethod == null)
                        throw new InvalidOperationException("NuGet.VisualStudio.OutputConsoleProvider.CreateOutputConsole not found.");
                }

                return createOutputConsoleMethod;
            }
        }

        private static PropertyInfo dispatcherProperty;
        /// <summary>
        /// The Dispatcher property is read from the IConsole interface type, and Start from the
        /// property's declared type.
        /// </summary>
        private static PropertyInfo Console_DispatcherProperty
        {
            get
            {
                if (dispatcherProperty == null)
                {
                    dispatcherProperty = ConsoleType.GetProperty("Dispatcher");
                    if (dispatcherProperty == null)
                        throw new InvalidOperationException("NuGetConsole.IConsole.Dispatcher not found.");
                }

                return dispatcherProperty;
            }
        }

        private static MethodInfo dispatcherStartMethod;
        private static MethodInfo Dispatcher_StartMethod
        {
            get
            {
                if (dispatcherStartMethod == null)
                {
                    dispatcherStartMethod = Console_DispatcherProperty.PropertyType.GetMethod("Start", new Type[] { });
                    if (dispatcherStartMethod == null)
                        throw new InvalidOperationException("NuGet.Console.Types.IConsoleDispatcher.Start not found.");
                }

                return dispatcherStartMethod;
            }
        }

        /// <summary>
        /// Throws if the console exposes no dispatcher; otherwise starts it, which InstallPackage
        /// does before initializing the host.
        /// </summary>
        private static void Console_Start(object console)
        {
            var dispatcher = Console_DispatcherProperty.GetValue(console, null);
            if (dispatcher == null)
                throw new InvalidOperationException("NuGetConsole.IConsole.Dispatcher is null.");

            Dispatcher_StartMethod.Invoke(dispatcher, new object[] { });
        }

        private static MethodInfo writeLineMethod;
        private static void Console_WriteLine(object console, string message)
        {
            Console_WriteLineMethod.Invoke(console, new object[] { message });
        }

        /// <summary>
        /// Only a synchronous WriteLine(string) is accepted here; there is no async fallback.
        /// </summary>
        private static MethodInfo Console_WriteLineMethod
        {
            get
            {
                if (writeLineMethod == null)
                {
                    writeLineMethod = ConsoleType.GetMethod("WriteLine", new Type[] { typeof(string) });
                    if (writeLineMethod == null)
                        throw new InvalidOperationException("NuGet.Console.Types.IConsole.WriteLine not found.");
                }

                return writeLineMethod;
            }
        }

        private static MethodInfo clearMethod;
        private static void Console_Clear(object console)
        {
            Console_ClearMethod.Invoke(console, new object[] { });
        }
        private static MethodInfo Console_ClearMethod
        {
            get
            {
                if (clearMethod == null)
                {
                    clearMethod = ConsoleType.GetMethod("Clear", new Type[] { });
                    if (clearMethod == null)
                        throw new InvalidOperationException("NuGet.Console.Types.IConsole.Clear not found.");
                }

                return clearMethod;
            }
        }

        private static MethodInfo initializeMethod;
        private static void Host_Initialize(object host, object console)
        {
            Host_InitializeMethod.Invoke(host, new object[] { console });
        }

        /// <summary>
        /// Initialize and Execute are looked up on the IHost interface with exact parameter types,
        /// ConsoleType first.
        /// </summary>
        private static MethodInfo Host_InitializeMethod
        {
            get
            {
                if (initializeMethod == null)
                {
                    initializeMethod = HostType.GetMethod("Initialize", new Type[] { ConsoleType });
                    if (initializeMethod == null)
                        throw new InvalidOperationException("NuGetConsole.IHost.Initialize not found.");
                }

                return initializeMethod;
            }
        }

        private static MethodInfo executeMethod;
        /// <summary>
        /// Always passes an empty argument array as Execute's third parameter.
        /// </summary>
        private static void Host_Execute(object host, object console, string command)
        {
            Host_ExecuteMethod.Invoke(host, new object[] { console, command, new object[] { } });
        }

        private static MethodInfo Host_ExecuteMethod
        {
            get
            {
                if (executeMethod == null)
                {
                    executeMethod = HostType.GetMethod("Execute", new Type[] { ConsoleType, typeof(string), typeof(object[]) });
                    if (executeMethod == null)
                        throw new InvalidOperationException("NuGetConsole.IHost.Execute not found.");
                }

                return executeMethod;
            }
        }

        private static Type consoleType;
        /// <summary>
        /// ConsoleType and HostType both resolve interfaces from NuGet.Console.Types; the console
        /// object itself comes from the provider.
        /// </summary>
        private static Type ConsoleType
        {
            get
            {
                if (consoleType == null)
                    consoleType = Type.GetType("NuGetConsole.IConsole, NuGet.Console.Types", true);

                return consoleType;
            }
        }

        private static Type hostType;
        private static Type HostType
        {
            get
            {
                if (hostType == null)
                    hostType = Type.GetType("NuGetConsole.IHost, NuGet.Console.Types", true);

                return hostType;
            }
        }

        #endregion

        #region HostExecutor

        /// <summary>
        /// Precondition: packages must hold at least one entry, since commands[0] and packages[0]
        /// are read unconditionally. All commands are generated first, so an empty package id
        /// throws before any install starts. Each install returns only after its Execute call does.
        /// </summary>
        public static void InstallPackage(List<global::EntityDeveloper.NetPackageDescriptor> packages, string targetProject)
        {
            var commands = packages.Select(package => GenerateCommand(package.GetPackageId(), package.GetPackageDefaultVersion(), package.GetIsPrerelease(), package.GetPackageSource(), targetProject)).ToList();

            NuGetOldExecutor.InstallPackage(commands[0], packages[0].GetPackageId());
            if (packages.Count > 1)
            {
                for (var s = 1; s < packages.Count; s++)
                {
                    var packageName = commands[s];
                    var packageFriendlyName = packages[s].GetPackageId();
                    NuGetOldExecutor.InstallPackage(packageName, packageFriendlyName);
                }
            }
        }

        /// <summary>
        /// Same format as the other executor: package "Foo", version "2.0" and no target project or
        /// source give Install-Package Foo -Version:2.0 -Source: followed by the quoted default
        /// feed address. An empty or null id throws ArgumentNullException.
        /// </summary>
        private static string GenerateCommand(string packageName, string version, bool preRelease, string source, string targetProject)
        {
            if (string.IsNullOrEmpty(packageName))
                throw new ArgumentNullException(nameof(packageName));

            var command = new StringBuilder(200);
            command.Append("Install-Package ");
            command.Append(packageName);

            if (!string.IsNullOrEmpty(version))
            {
                command.Append(" -Version:");
                command.Append(version);
            }

            if (preRelease)
                command.Append(" -PreRelease");

            if (!string.IsNullOrEmpty(targetProject))
            {
                command.Append(" -ProjectName:");
                command.Append(QuoteArgument(targetProject));
            }

            command.Append(" -Source:");
            if (!string.IsNullOrEmpty(source))
                command.Append(QuoteArgument(source));
            else
                command.Append(QuoteArgument("https://www.nuget.org/api/v2/"));

            return command.ToString();
        }

        /// <summary>
        /// Wraps value in single quotes and doubles every single-quote character, including the
        /// typographic variants U+2018 to U+201B; It's becomes 'It''s'.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder(value.Length + 2);
            builder.Append('\'');
            foreach (var ch in value)
            {
                if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
                    builder.Append(ch);
                builder.Append(ch);
            }
            builder.Append('\'');
            return builder.ToString();
        }

        /// <summary>
        /// packageName carries the full generated command text, which is both echoed and executed,
        /// while packageFriendlyName appears only in the messages.
        /// </summary>
        private static void InstallPackage(string packageName, string packageFriendlyName)
        {
            var isVs2015 = IsVS2015;
            // The host's initialize flag follows IsVS2015.
            var host = NuGetOldExecutor.GetHost("Package Manager Host", isVs2015);
            var provider = NuGetOldExecutor.CreateOutputConsoleProvider();
            object console = NuGetOldExecutor.OutputConsoleProviderConstructor_CreateOutputConsole(provider);
            NuGetOldExecutor.Console_Start(console);
            NuGetOldExecutor.Host_Initialize(host, console);
            NuGetOldExecutor.Console_Clear(console);
            NuGetOldExecutor.Console_WriteLine(console, string.Empty);
            NuGetOldExecutor.Console_WriteLine(console, "------ '" + packageFriendlyName + "' NuGet package installation started ------");
            NuGetOldExecutor.Console_WriteLine(console, packageName);
            // Pumps pending Windows Forms messages so the console output can appear before the
            // blocking Execute call.
            System.Windows.Forms.Application.DoEvents();
            try
            {
                NuGetOldExecutor.Host_Execute(host, console, packageName);
            }
            catch (Exception ex)
            {
                // The exception is reported on the console and not rethrown, so the remaining
                // packages in the public InstallPackage loop still install.
                NuGetOldExecutor.Console_WriteLine(console, string.Format("'{0}' NuGet package installation failed with message: '{1}'.", packageFriendlyName, ex.Message));
            }
            finally
            {
                // The completion banner is written only when IsVS2015 is false, whether Execute
                // succeeded or failed.
                if (!isVs2015)
                    NuGetOldExecutor.Console_WriteLine(console, "------ '" + packageFriendlyName + "' NuGet package installation compete ------");
            }
        }

        /// <summary>
        /// CreateHost takes only the name and the initialize flag here.
        /// </summary>
        private static object GetHost(string name, bool initialize)
        {
            return PowerShellHostService_CreateHostMethod.Invoke(null, new object[] { name, initialize });
        }

        #endregion
    }
}
