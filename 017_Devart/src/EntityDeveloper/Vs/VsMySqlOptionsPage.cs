/*
 * An empty VsDialogPageEx subclass whose only content is its COM Guid and the MySqlOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("945B26FC-5D4B-40EB-84B6-D071D3D072CE")]
  [FormattingGroup("MySqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsMySqlOptionsPage : VsDialogPageEx
  {
  }
}
