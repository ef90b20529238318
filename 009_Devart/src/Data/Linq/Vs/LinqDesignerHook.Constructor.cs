namespace Devart.Data.Linq.Vs
{
  internal partial class LinqDesignerHook
  {
    /// <summary>
    /// The hook's handler adds the license files of the trial LINQ providers before each build.
    /// </summary>
    public LinqDesignerHook(EnvDTE._DTE dte)
    {
      this.dte = dte;
      trialAssemblyVersion = "";
      BuildBeginHandler = new EnvDTE._dispBuildEvents_OnBuildBeginEventHandler(AddLicenseFiles);
    }
  }
}
