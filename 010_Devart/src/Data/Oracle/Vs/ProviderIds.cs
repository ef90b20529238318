using System;

namespace Devart.Data.Oracle.Vs
{
  /// <summary>
  /// Provider identifiers. The text CLSID and the Guid value differ, so they are not
  /// interchangeable.
  /// </summary>
  static class ProviderIds
  {
    public const string ProviderClsidText = "7A24CFC5-F408-4574-8B07-078DFE413305";
    public static readonly Guid ProviderClsid = new Guid("96F2727F-B6AC-24EA-1D4D-FEAA14DE530B");
  };
}
