using System;
using System.Runtime.InteropServices;

namespace Devart.Common.Addin
{
  /// <summary>
  /// The COM service provider (IServiceProvider of OLE) that the IDE's automation object implements:
  /// QueryService returns the service as an object instead of an interface pointer.
  /// </summary>
  [Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface ServiceProviderAdapter
  {
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object GetService(ref Guid guidService, ref Guid riid);
  }
}
