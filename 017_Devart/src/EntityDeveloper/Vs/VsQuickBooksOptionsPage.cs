/*
 * An empty VsDialogPageEx subclass whose only content is its COM Guid and the QuickBooksOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs {
  [Guid("40C4D823-C085-48BC-859E-3778135D42B4")]
  [FormattingGroup("QuickBooksOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsQuickBooksOptionsPage : VsDialogPageEx {
  }
}
