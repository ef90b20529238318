/*
 * Four empty VsDialogPageEx subclasses. Each differs only in its COM Guid and formatting group
 * name, and all four share the same second FormattingGroup GUID. All behaviour comes from the base
 * class.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("FA0FCAF0-B7DA-4B3C-BE61-1C27D7BA776E")]
  [FormattingGroup("DiagramGeneral", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsDiagramGeneralOptionsPage : VsDialogPageEx
  {
  }

  /// <summary>
  /// The group name here is DiagramDefaultDocument, which differs from the class name's Notation
  /// wording.
  /// </summary>
  [Guid("FA4E79FC-2D78-42CC-9D08-C0F6FAE9B0AB")]
  [FormattingGroup("DiagramDefaultDocument", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsDiagramNotationOptionsPage : VsDialogPageEx
  {
  }

  [Guid("CFAAF05D-599B-4017-BCF4-C9F30963434D")]
  [FormattingGroup("DiagramPage", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsDiagramPageOptionsPage : VsDialogPageEx
  {
  }

  [Guid("B5B602DB-C581-4813-B55F-2186A7A7CEEA")]
  [FormattingGroup("DiagramPrint", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
  public class VsDiagramPrintOptionsPage : VsDialogPageEx
  {
  }
}
