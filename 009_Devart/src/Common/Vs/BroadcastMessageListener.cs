/*
 * Listens to shell broadcast messages. On the first ActivateAppMessage that arrives once the
 * package can supply a DTE object, it calls the package's ConnectBuildEvents, and it ignores later
 * messages.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace Devart.Common.Vs
{
  internal class BroadcastMessageListener : IVsBroadcastMessageEvents
  {
    private VsPackageBase package;
    private bool initialized;
    private const int ActivateAppMessage = 28;
    private object syncRoot = new object();

    public BroadcastMessageListener(VsPackageBase package)
    {
      this.package = package;
    }

    #region IVsBroadcastMessageEvents Members

    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      if (!initialized)
      {
        if (msg == ActivateAppMessage)
        {
          IServiceProvider serviceProvider = package;
          if (serviceProvider != null && serviceProvider.GetService(typeof(EnvDTE.DTE)) is EnvDTE.DTE)
          {
            // Double-checked: the flag is read again under the lock, so concurrent callers connect
            // the build events only once.
            lock (syncRoot)
            {
              if (!initialized)
              {
                initialized = true;
                package.ConnectBuildEvents();
              }
            }
          }
        }
      }
      return VSConstants.S_OK;
    }

    #endregion
  }
}
