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

    public object GetService(Type serviceType)
    {
      if (serviceType == typeof(IIde))
        return this;
      return serviceProvider.GetService(serviceType);
    }
  }
}
