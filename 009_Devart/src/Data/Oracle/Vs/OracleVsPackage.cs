using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Common.Addin;
using Devart.Common.Vs;
using Devart.Data.Oracle.Addin;

namespace Devart.Data.Oracle.Vs
{
/// <summary>
/// The package Visual Studio loads for the provider. It holds the add-in, and names the product by
/// the add-in's settings. It loads with the IDE, so that the add-in's first start fills the toolbox.
/// </summary>
[PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
[Guid(OracleVsGuids.PackageGuidString)]
[ComVisible(true)]
[InstalledProductRegistration(true, null, null, null)]
[ProvideMenuResource(1000, 1)]
[ProvideAutoLoad(UIContextGuids80.NoSolution, PackageAutoLoadFlags.BackgroundLoad)]
[ProvideAutoLoad(UIContextGuids80.SolutionExists, PackageAutoLoadFlags.BackgroundLoad)]
public sealed class OracleVsPackage : VsPackageBase
{
	private readonly OracleAddin addin = new OracleAddin();
	private readonly AddInSettings settings;

	public OracleVsPackage()
	{
		settings = addin.CreateSettings();
	}

	protected override Guid CommandSetGuid { get { return OracleVsGuids.CommandSetGuid; } }

	protected override string ProductName { get { return settings.ProviderFullName; } }

	protected override string ProductDescription { get { return settings.ProviderShortDescription; } }

	protected override string ProductIdentifier { get { return settings.ProductVersion; } }

	internal override AddInBase Addin { get { return addin; } }

	protected override string CompanyName { get { return "Devart"; } }

	protected override string ProductVersion { get { return settings.ProductVersion; } }

	protected override string ProductEdition { get { return "Professional"; } }
}
}
