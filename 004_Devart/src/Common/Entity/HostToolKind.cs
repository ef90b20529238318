namespace Devart.Common.Entity
{
  /// <summary>
  /// The program the provider runs in, as HostToolDetector finds it. Zero is left unnamed: it means
  /// "not detected yet".
  /// </summary>
  internal enum HostToolKind
  {
    Uninitialized = 0,
    Unknown = 1,
    VisualStudio,
    EdmGen,
    EntityFramework6,
    EFCore,
    EFCore3,
    DotNetEntityFramework6,
    Other
  }
}
