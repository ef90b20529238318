/*
 * A tool window pane whose only customization is the "Find" caption, which is set after base
 * creation.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs {
  [Guid("A7D0A6D0-237D-445a-AC7E-A2FE10118094")]
  public class FindInModelToolWindow : VsToolWindowPane {
    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();

      this.Caption = "Find";
    }
  }
}
