/*
 * An empty VsDialogPageEx subclass whose only content is its COM Guid and the SQLiteOptions
 * formatting group.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("680A1EB4-75CD-4553-B2A4-CFDAB6418FA4")]
  [FormattingGroup("SQLiteOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsSQLiteOptionsPage : VsDialogPageEx
  {
  }
}
