namespace Devart.Common.Design
{
  /// <summary>The host DesignUtilities.GetDesignerKind finds the designer running in.</summary>
  internal enum DevEnvironmentKind
  {
    DotNet,
    VisualStudio,
    Borland
  }

  /// <summary>
  /// Visual Studio releases in ascending order, so later versions compare greater. Each release
  /// stands under its internal version (VisualStudio_14) and its year (Vs2015).
  /// </summary>
  internal enum VisualStudioVersion
  {
    None = 0,
    VisualStudio_7 = 70,
    VisualStudio_71 = 71,
    VisualStudio_8 = 80,
    VisualStudio_9 = 90,
    Vs2008 = VisualStudio_9,
    VisualStudio_10 = 100,
    Vs2010 = VisualStudio_10,
    VisualStudio_11 = 110,
    Vs2012 = VisualStudio_11,
    VisualStudio_12 = 120,
    Vs2013 = VisualStudio_12,
    VisualStudio_14 = 140,
    Vs2015 = VisualStudio_14,
    VisualStudio_15 = 150,
    Vs2017 = VisualStudio_15,
    VisualStudio_16 = 160,
    Vs2019 = VisualStudio_16,
    VisualStudio_17 = 170,
    Vs2022 = VisualStudio_17
  }
}
