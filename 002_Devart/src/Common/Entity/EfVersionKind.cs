namespace Devart.Common.Entity
{
  /// <summary>
  /// The kind of process the provider runs in, as HostDetector tells it from the process name.
  /// The aliases are the names the callers use for the same hosts.
  /// </summary>
  internal enum EfVersionKind
  {
    Undefined,
    Unknown,
    /// <summary>An ordinary application.</summary>
    Runtime,
    /// <summary>Visual Studio or the model designer (devenv, entitydeveloper).</summary>
    Designer,
    /// <summary>EdmGen, the command-line model generator.</summary>
    EdmGen,
    /// <summary>The EF6 migrations tools (migrate, ef6).</summary>
    EF6,

    DesignTime = Designer,
    Advanced = Designer,
    Tooling = EdmGen,
    Auto = EdmGen,
    EntityFramework6 = EF6,
    EntityFramework61 = EF6,
    Latest = EF6
  }
}
