/*
 * Visual Studio package that registers the dataset manager and editor tool windows and exposes
 * itself through a static Instance set in its constructor. Base initialization is skipped when
 * Visual Studio runs with the setup command-line option.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common;
using Devart.Common.Vs;
using System.Threading.Tasks;

namespace Devart.Data.Vs
{
	[PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
	[Guid("074D6159-E0E8-46d6-8ACE-E7D3152BF733")]
	[ComVisible(true)]
	[ProvideToolWindow(typeof(DataSetManagerToolWindow))]
	[ProvideToolWindow(typeof(DataSetEditorToolWindow))]
	public sealed class DevartDataProviderPackage : AsyncPackage
	{
		/// <summary>
		/// Last constructed package; null until Visual Studio creates one.
		/// </summary>
		static private DevartDataProviderPackage instance;

		public DevartDataProviderPackage()
		{
			instance = this;
		}

		public static DevartDataProviderPackage Instance
		{
			get
			{
				return instance;
			}
		}

		public object GetVsService(Type serviceType)
		{
			return GetService(serviceType);
		}

		#region Package Members

		protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
		{
			// Base initialization runs when the setup option cannot be queried or is zero; during
			// a setup run the package stays uninitialized.
			IVsAppCommandLine appCommandLineService = await GetServiceAsync(typeof(SVsAppCommandLine)) as IVsAppCommandLine;
			int isSetup = 0;
			if (ErrorHandler.Failed(appCommandLineService.GetOption("setup", out isSetup, out string setupStr)) || isSetup == 0)
			{
				await base.InitializeAsync(cancellationToken, progress);
			}
		}

		#endregion
	}
}
