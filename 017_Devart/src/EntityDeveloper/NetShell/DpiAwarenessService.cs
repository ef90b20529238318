/*
 * Implements IDpiAwarenessService by entering a system-aware DPI scope that lasts until the
 * returned object is disposed.
 */
using Microsoft.VisualStudio.Utilities;
using System;

namespace EntityDeveloper.NetShell
{
  internal class DpiAwarenessService : IDpiAwarenessService
  {
    public IDisposable EnterDpiScope()
    {
      return DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware);
    }
  }
}
