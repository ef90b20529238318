using System;

namespace Devart.Data.Oracle.Vs
{
  /// <summary>
  /// Provider identifiers. The Guid value holds the same value as the text CLSID.
  /// </summary>
  static class ProviderIds
  {
    public const string ProviderClsidText = "7A24CFC5-F408-4574-8B07-078DFE413305";
    public static readonly Guid ProviderClsid = new Guid(ProviderClsidText);
  };
}
