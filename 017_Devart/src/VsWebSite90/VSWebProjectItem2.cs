/*
 * Declares a COM interop interface extending VSWebProjectItem; a placeholder reserves vtable slots
 * so RunCustomTool, with dispatch ID 2000, binds correctly.
 */
namespace VsWebSite90
{
  using System;
  using System.Windows.Forms;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  [ComImport, Guid("AC170AC6-D938-4796-BADA-BB4DECE4C2C5"), TypeIdentifier]
  public interface VSWebProjectItem2 : VsWebSite.VSWebProjectItem
  {
    [SpecialName]
    void _VtblGap1_9();
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(2000)]
    void RunCustomTool();
  }
}
