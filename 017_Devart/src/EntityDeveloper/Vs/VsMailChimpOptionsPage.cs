/*
 * An empty VsDialogPageEx subclass whose only content is its COM Guid and the MailChimpOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("452C3932-9CAA-43EC-91D7-D120F3540E38")]
  [FormattingGroup("MailChimpOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsMailChimpOptionsPage : VsDialogPageEx
  {
  }
}
