using System;
using Microsoft;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("A7D0A6D0-237D-445a-AC7E-A2FE10118094")]
  public class FindInModelToolWindow : Devart.Shell.Vs.VsToolWindowPane
  {
    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();

      // No icon is set, unlike the other tool windows.
      this.Caption = "Find";

    }
  }
}
