/*
 * An empty VsDialogPageEx subclass that carries only a COM Guid and the BigcommerceOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("C0476411-37E2-49DC-AFC4-721955493058")]
  [FormattingGroup("BigcommerceOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsBigcommerceOptionsPage : VsDialogPageEx
  {
  }
}
