using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace Devart.Common.Design
{
  /// <summary>
  /// Visual Studio as an IIde: its services are those of the DTE automation object.
  /// </summary>
  public class VsIde : IIde
  {
    private readonly DTE dte;
    private readonly ServiceProvider serviceProvider;

    public VsIde(DTE dte)
    {
      this.dte = dte;
      serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);
    }

    public static VsIde Create(DTE dte)
    {
      return new VsIde(dte);
    }

    public DTE Dte { get { return dte; } }

    public object GetService(string serviceGuid)
    {
      Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
      if (sp == null)
        return null;
      Guid guid = new Guid(serviceGuid);
      Guid iunknown = new Guid("00000000-0000-0000-C000-000000000046");
      IntPtr ptr;
      if (sp.QueryService(ref guid, ref iunknown, out ptr) != 0 || ptr == IntPtr.Zero)
        return null;
      try
      {
        return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
      }
      finally
      {
        System.Runtime.InteropServices.Marshal.Release(ptr);
      }
    }

    public object GetService(Type serviceType)
    {
      if (serviceType == typeof(IIde))
        return this;
      return serviceProvider.GetService(serviceType);
    }
  }
}
