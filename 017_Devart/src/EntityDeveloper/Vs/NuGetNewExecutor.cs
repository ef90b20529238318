/*
 * Runs NuGet Install-Package commands through the Package Manager PowerShell host. It reaches
 * every NuGet type by reflection and caches each resolved type, method, property and event in a
 * static field on first use. The public InstallPackage records whether a custom tool must be
 * re-run and hands the rest to a new task. That task creates the host and a console on the Visual
 * Studio Output window, then starts the console's dispatcher, initializes the host and clears the
 * console, in that order. The first command starts directly; further commands wait in a static
 * queue that AsyncConsoleMethod drains one per ExecuteEnd event, re-running the custom tool once
 * the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
    internal static class NuGetNewExecutor
    {
        #region PowerShellHostService

        private static MethodInfo createHostMethod;
        /// <summary>
        /// Resolves the public static CreateHost once and caches it; throws when the type resolves
        /// but the method does not, while a type that cannot be resolved fails inside ResolveType.
        /// </summary>
        private static MethodInfo PowerShellHostService_CreateHostMethod
        {
            get
            {
                if (createHostMethod == null)
                {
                    createHostMethod = ResolveType("NuGetConsole.Host.PowerShell.Implementation.PowerShellHostService, NuGetConsole.Host.PowerShell")
                        .GetMethod("CreateHost", BindingFlags.Public | BindingFlags.Static);
                    if (createHostMethod == null)
                        throw new InvalidOperationException("NuGetConsole.Host.PowerShell.Implementation.PowerShellHostService.CreateHost not found.");
                }

                return createHostMethod;
            }
        }

        #endregion

        #region ScriptRestoreCommand

        private static PropertyInfo dispatcherProperty;
        /// <summary>
        /// Looked up on ConsoleType, so the dispatcher's type, and with it Dispatcher_StartMethod,
        /// depends on which console class ResolveType found.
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
        /// <summary>
        /// Takes the parameterless Start from the declared type of the Dispatcher property, not
        /// from the runtime dispatcher object.
        /// </summary>
        private static MethodInfo Dispatcher_StartMethod
        {
            get
            {
                if (dispatcherStartMethod == null)
                {
                    dispatcherStartMethod = Console_DispatcherProperty.PropertyType.GetMethod("Start", new Type[] { });
                    if (dispatcherStartMethod == null)
                        throw new InvalidOperationException("NuGet.VisualStudio.IConsoleDispatcher.Start not found.");
                }

                return dispatcherStartMethod;
            }
        }

        private static MethodInfo writeLineMethod;
        /// <summary>
        /// Branches on the cached method's name, because Console_WriteLineMethod may have resolved
        /// to either of two methods; any other name throws.
        /// </summary>
        private static void Console_WriteLine(object console, string message)
        {
            if (Console_WriteLineMethod.Name == "WriteLine")
            {
                Console_WriteLineMethod.Invoke(console, new object[] { message });
            }
            else if (Console_WriteLineMethod.Name == "WriteLineAsync")
            {
                // now NuGet run in async mode, therefore we should wait as previous behavior was synchronous
                ((System.Threading.Tasks.Task)Console_WriteLineMethod.Invoke(console, new object[] {message})).Wait();
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Prefers a synchronous WriteLine(string) and falls back to WriteLineAsync(string); the
        /// choice is cached for the process, so every later write uses the same method.
        /// </summary>
        private static MethodInfo Console_WriteLineMethod
        {
            get
            {
                if (writeLineMethod == null)
                {
                    writeLineMethod = ConsoleType.GetMethod("WriteLine", new Type[] { typeof(string) });
                    if (writeLineMethod == null)
                        writeLineMethod = ConsoleType.GetMethod("WriteLineAsync", new Type[] { typeof(string) });

                    if (writeLineMethod == null)
                        throw new InvalidOperationException("NuGet.VisualStudio.IConsole.WriteLine not found.");
                }

                return writeLineMethod;
            }
        }

        private static MethodInfo clearMethod;
        private static void Console_Clear(object console)
        {
            Console_ClearMethod.Invoke(console, new object[] { });
        }
        /// <summary>
        /// Same fallback scheme as writing: Clear() first, then ClearConsole(), otherwise an
        /// exception.
        /// </summary>
        private static MethodInfo Console_ClearMethod
        {
            get
            {
                if (clearMethod == null)
                {
                    clearMethod = ConsoleType.GetMethod("Clear", new Type[] { });
                    if (clearMethod == null)
                        clearMethod = ConsoleType.GetMethod("ClearConsole", new Type[] { });

                    if (clearMethod == null)
                        throw new InvalidOperationException("NuGet.VisualStudio.IConsole.Clear not found.");
                }

                return clearMethod;
            }
        }

        private static MethodInfo initializeMethod;
        private static void Host_Initialize(object host, object console)
        {
            Host_InitializeMethod.Invoke(host, new object[]{console});
        }
        /// <summary>
        /// Matches Initialize by an exact parameter type of ConsoleType, so it depends on the same
        /// resolved console class.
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
        private static void Host_Execute(object host, object console, string command)
        {
            Host_ExecuteMethod.Invoke(host, new object[]{console, command, new object[] {}});
        }
        /// <summary>
        /// Execute must take (console, command text, object[]); Host_Execute always passes an empty
        /// argument array.
        /// </summary>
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
        /// Resolves the concrete console class rather than an interface, because InstallPackage
        /// constructs it with Activator from the Output window and UI shell services.
        /// </summary>
        private static Type ConsoleType
        {
            get
            {
                if (consoleType == null)
                    consoleType = ResolveType("NuGetConsole.OutputConsole, NuGet.Console");

                return consoleType;

            }
        }

        private static Type hostType;
        private static Type HostType
        {
            get
            {
                if (hostType == null)
                    hostType = ResolveType("NuGet.VisualStudio.IHost, NuGet.VisualStudio.Common");

                return hostType;
            }
        }

        private static Type asyncHostType;
        /// <summary>
        /// Holds the type that declares the ExecuteEnd event; the host returned by CreateHost must
        /// be an instance of it for AddEventHandler to accept it.
        /// </summary>
        private static Type AsyncHostType
        {
            get
            {
                if (asyncHostType == null)
                    asyncHostType = ResolveType("NuGet.VisualStudio.IAsyncHost, NuGet.VisualStudio.Common");

                return asyncHostType;
            }
        }

        /// <summary>
        /// Filled by CreateLazyLogger on its first call and reused afterwards.
        /// </summary>
        private static ConstructorInfo restoreEventPublisherConstructor;

        private static EventInfo executeEndEvent;
        private static EventInfo AsyncHost_ExecuteEndEvent
        {
            get
            {
                if (executeEndEvent == null)
                {
                    executeEndEvent = AsyncHostType.GetEvent("ExecuteEnd");
                    if (executeEndEvent == null)
                        throw new InvalidOperationException("NuGetConsole.IAsyncHost.ExecuteEnd event not found.");
                }

                return executeEndEvent;
            }
        }
        #endregion

        #region HostExecutor

        /// <summary>
        /// These three fields are shared between the public InstallPackage, which sets them, and
        /// AsyncConsoleMethod, which reads them after the last queued command ends.
        /// </summary>
        private static bool runCustomTool = false;
        private static Project rootProject = null;
        private static string rootItemName = null;
        public static void InstallPackage(DTE dte, List<global::EntityDeveloper.NetPackageDescriptor> packages, string targetProject, string rootName)
        {
            // Only arms the re-run when a root name is given and at least one package is a main
            // package; with no active project the flag stays false.
            if (!string.IsNullOrEmpty(rootName) && packages.Any(o => o.GetIsMainPackage()))
            {
                var projects = (Array)dte.ActiveSolutionProjects;
                if (projects.Length > 0)
                {
                    rootProject = (Project)projects.GetValue(0);
                    rootItemName = rootName;
                    runCustomTool = true;
                }
            }

            // Returns at once; the installation proceeds on a separate task.
            System.Threading.Tasks.Task.Factory.StartNew(() => NuGetNewExecutor.InstallPackage(dte, packages, targetProject));
        }
        /// <summary>
        /// Precondition: packages must hold at least one entry, since commands[0] and packages[0]
        /// are read unconditionally.
        /// </summary>
        private static void InstallPackage(DTE dte, List<global::EntityDeveloper.NetPackageDescriptor> packages, string targetProject)
        {
            // Passed to CreateHost as its initialize argument, so the host is always created with
            // that flag set to true.
            var bRunCustomTool = true;
            var host = NuGetNewExecutor.GetHost("Package Manager Host", bRunCustomTool);
            // Wraps the DTE object as an OLE service provider so the UI shell and Output window
            // services can be fetched for the console constructor.
            var serviceProvider = new ServiceProvider((object)dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            var uiShell = (IVsUIShell)((System.IServiceProvider)serviceProvider).GetService(typeof(SVsUIShell));
            var outputWindow = (IVsOutputWindow)((System.IServiceProvider)serviceProvider).GetService(typeof(SVsOutputWindow));
            var console = Activator.CreateInstance(NuGetNewExecutor.ConsoleType, new object[] { outputWindow, uiShell });
            // The dispatcher is started and the host initialized before anything is written or
            // executed, and Clear runs last so the window starts empty.
            Console_Start(console);
            NuGetNewExecutor.Host_Initialize(host, console);
            NuGetNewExecutor.Console_Clear(console);
            var commands = packages.Select(package => NuGetNewExecutor.GenerateCommand(package.GetPackageId(), package.GetPackageDefaultVersion(), package.GetIsPrerelease(), package.GetPackageSource(), targetProject)).ToList();
            // The first command is not queued; it is started directly at the end of this method.
            var firstCommand = new NuGetCommand { Console = console, Host = host, CommandText = commands[0], PackageName = packages[0].GetPackageId() };

            // The ExecuteEnd handler is needed only when something must happen after a command
            // ends. With packages A, B, C: A starts below and B and C are queued. A's end dequeues
            // B, B's end dequeues C, and C's end finds the queue empty and, if runCustomTool is
            // set, re-runs the tool.
            if (packages.Count > 1 || runCustomTool)
            {
                // Finds AsyncConsoleMethod by its (object, EventArgs) signature; Single throws if
                // another non-public static method with that exact signature is added to this
                // class.
                var asyncConsoleMethod = typeof(NuGetNewExecutor).GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.InvokeMethod)
                    .Where(o =>
                    {
                        ParameterInfo[] parameters = o.GetParameters();
                        return parameters.Length == 2 && parameters[0].ParameterType == typeof(object) && parameters[1].ParameterType == typeof(EventArgs);
                    }).Single();
                // The handler is attached and the queue filled before the first command starts, so
                // that command's ExecuteEnd already finds both.
                NuGetNewExecutor.AddExecuteEndHandler(host, asyncConsoleMethod);

                for (var s = 1; s < packages.Count; s++)
                {
                    var command = new NuGetCommand { Console = console, Host = host, CommandText = commands[s], PackageName = packages[s].GetPackageId() };
                    queue.Enqueue(command);
                }
            }
            System.Threading.Tasks.Task.Factory.StartNew(() => NuGetNewExecutor.ExecuteCommand(firstCommand));
        }

        /// <summary>
        /// Shared by all installations in the process and read from ExecuteEnd handlers.
        /// </summary>
        private static Queue<NuGetCommand> queue = new Queue<NuGetCommand>();

        /// <summary>
        /// Builds one Install-Package line. Package "Foo", version "1.2.0", no prerelease, target
        /// project "My App" and no source give: Install-Package Foo -Version:1.2.0 -ProjectName:'My
        /// App' -Source: followed by the quoted default feed address. An empty name throws
        /// ArgumentNullException as well as a null one.
        /// </summary>
        private static string GenerateCommand(string packageName, string version, bool preRelease, string source, string targetProject)
        {
            if (string.IsNullOrEmpty(packageName))
                throw new ArgumentNullException(nameof(packageName));

            var command = new StringBuilder(200);
            command.Append("Install-Package ");
            command.Append(packageName);

            // The version is appended unquoted, so it must form a single PowerShell token.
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
            
            // -Source is always emitted; an empty source falls back to the default feed address.
            command.Append(" -Source:");
            if (!string.IsNullOrEmpty(source))
                command.Append(QuoteArgument(source));
            else
                command.Append(QuoteArgument("https://www.nuget.org/api/v2/"));

            return command.ToString();
        }

        /// <summary>
        /// Wraps value in single quotes and doubles each single-quote character, including the
        /// typographic variants U+2018 to U+201B, which PowerShell also treats as single quotes in
        /// such a string; It's becomes 'It''s'. A null value throws on value.Length.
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

        private class NuGetCommand
        {
            public object Console = null;
            public object Host = null;
            public string CommandText = null;
            public string PackageName = null;
        }

        /// <summary>
        /// Echoes a blank line, a banner with the package name and the command text before running
        /// it. An exception from Host_Execute is written to the console and not rethrown.
        /// </summary>
        private static void ExecuteCommand(NuGetCommand command)
        {
            NuGetNewExecutor.Console_WriteLine(command.Console, string.Empty);
            NuGetNewExecutor.Console_WriteLine(command.Console, "------ '" + command.PackageName + "' NuGet package installation started ------");
            NuGetNewExecutor.Console_WriteLine(command.Console, command.CommandText);
            // Pumps pending Windows Forms messages before the possibly long Execute call.
            System.Windows.Forms.Application.DoEvents();
            try
            {
                NuGetNewExecutor.Host_Execute(command.Host, command.Console, command.CommandText);
            }
            catch (Exception ex)
            {
                NuGetNewExecutor.Console_WriteLine(command.Console, string.Format("'{0}' NuGet package installation failed with message: '{1}'.", command.PackageName, ex.Message));
            }
        }

        /// <summary>
        /// Starts at most one queued command per ExecuteEnd, so commands run one after another
        /// rather than in parallel.
        /// </summary>
        private static void AsyncConsoleMethod(object sender, EventArgs e)
        {
            if (queue.Count > 0)
            {
                var command = queue.Dequeue();
                // A null entry starts nothing, and because of the else-if the custom tool is not
                // re-run on that call either.
                if (command != null)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() => ExecuteCommand(command));
                    return;
                }
            }
            else if (runCustomTool)
            {
                try
                {
                    // Looks the item up by rootItemName, then by that name without its extension;
                    // any exception from the project model is swallowed so the handler never
                    // throws into NuGet.
                    var item = rootProject.FindProjectItem(rootItemName);
                    if (item == null)
                        item = rootProject.FindProjectItem(System.IO.Path.GetFileNameWithoutExtension(rootItemName));
                    if (item != null)
                        item.RunCustomTool();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Calls CreateHost(name, logger, initialize), building a new logger argument on every
        /// call.
        /// </summary>
        private static object GetHost(string name, bool initialize)
        {
            return PowerShellHostService_CreateHostMethod.Invoke(null, new object[] { name, CreateLazyLogger(), initialize });
        }

        /// <summary>
        /// Builds a Lazy&lt;ILogger&gt; with the parameterless Lazy constructor and wraps it in a
        /// RestoreEventPublisher, whose constructor is looked up by that exact Lazy type and
        /// cached.
        /// </summary>
        private static object CreateLazyLogger()
        {
            var loggerLazyType = typeof(Lazy<>).MakeGenericType(ResolveType("NuGet.Common.ILogger, NuGet.Common"));
            var loggerLazy = loggerLazyType.GetConstructor(new Type[] { }).Invoke(null);
            if (restoreEventPublisherConstructor == null)
            {
                restoreEventPublisherConstructor = ResolveType("NuGet.SolutionRestoreManager.RestoreEventPublisher, NuGet.SolutionRestoreManager")
                    .GetConstructor(new []{ loggerLazyType});

                if (restoreEventPublisherConstructor == null)
                    throw new InvalidOperationException("NuGet.SolutionRestoreManager.RestoreEventPublisher constructor not found.");
            }

            return restoreEventPublisherConstructor.Invoke(new[] { loggerLazy });
        }

        /// <summary>
        /// Throws if the console has no dispatcher; otherwise calls its Start.
        /// </summary>
        private static void Console_Start(object console)
        {
            var dispatcher = Console_DispatcherProperty.GetValue(console, null);
            if (dispatcher == null)
                throw new InvalidOperationException("NuGetConsole.IConsole.Dispatcher is null.");

            Dispatcher_StartMethod.Invoke(dispatcher, new object[] { });
        }

        /// <summary>
        /// Binds the static methodInfo to the event's handler type with a null target and
        /// subscribes it on this host; each call adds another subscription.
        /// </summary>
        private static void AddExecuteEndHandler(Object host, MethodInfo methodInfo)
        {
            var executeEnd = AsyncHost_ExecuteEndEvent;
            Delegate @delegate = Delegate.CreateDelegate(executeEnd.EventHandlerType, null, methodInfo);
            executeEnd.AddEventHandler(host, @delegate);
        }

        /// <summary>
        /// Resolution order: first Type.GetType without throwing. Then, for a name of exactly
        /// "Type, Assembly", an already loaded assembly with that simple name, or else
        /// AssemblyName.dll loaded from the folder of the loaded NuGet.VisualStudio assembly.
        /// Errors in these steps are swallowed, and the final Type.GetType with throwOnError raises
        /// the load error when nothing matched. Names with version or culture parts have more
        /// commas and skip the middle steps.
        /// </summary>
        private static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName, false);
            if (type != null)
                return type;

            try
            {
                var parts = typeName.Split(',');
                if (parts.Length == 2)
                {
                    var TypeName = parts[0].Trim();
                    var AssemblyName = parts[1].Trim();
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(loaded => loaded.GetName().Name == AssemblyName);

                    if (assembly == null)
                    {
                        Assembly loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(loaded => loaded.GetName().Name == "NuGet.VisualStudio");
                        if (loadedAssembly != null)
                        {
                            var targetPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(loadedAssembly.Location), AssemblyName + ".dll");
                            if (System.IO.File.Exists(targetPath))
                                assembly = Assembly.LoadFile(targetPath);
                        }
                    }

                    if (assembly != null)
                    {
                        type = assembly.GetType(TypeName, false);
                        if (type != null)
                            return type;
                    }
                }
            }
            catch
            {
            }

            return Type.GetType(typeName, true);
        }

        #endregion
    }
}
