/*
 * Declares managed COM bindings for a shell UI interface, with each call forwarded by the runtime
 * to the unmanaged object that the interface GUID identifies. It also defines a two-value enum
 * that tells GetThemedColor whether a background or a foreground color is wanted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Devart.EntityDeveloper.Vs
{
  #region Enumarations 1

  /// <summary>
  /// TCT_Background is 0 and TCT_Foreground is 1; GetThemedColor takes the type as a uint, so
  /// callers cast these values.
  /// </summary>
  public enum __THEMEDCOLORTYPE
  {
    TCT_Background,
    TCT_Foreground
  }
  #endregion Enumeration 1

  [ComImport()]
  [Guid("2B70EA30-51F2-48BB-ABA8-051946A37283")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IVsUIShell5
  {
    /// <summary>
    /// The file-name structure array is marshaled both in and out, so the dialog's results are read
    /// back from the array the caller passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void GetOpenFileNameViaDlgEx2([In] [Out] [MarshalAs(UnmanagedType.LPArray)] [ComAliasName("VsShell.VSOPENFILENAMEW")] Microsoft.VisualStudio.Shell.Interop.VSOPENFILENAMEW[] openFileName,
                                      [In] [MarshalAs(UnmanagedType.LPWStr)] [ComAliasName("OLE.LPCOLESTR")] string HelpTopic,
                                      [In] [MarshalAs(UnmanagedType.LPWStr)] [ComAliasName("OLE.LPCOLESTR")] string openButtonLabel);

    /// <summary>
    /// The category GUID goes by reference because it maps to REFGUID; the color comes back as a
    /// uint aliased to VS_RGBA.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: ComAliasName("Microsoft.VisualStudio.Shell.Interop.VS_RGBA")]
    uint GetThemedColor([In] [ComAliasName("OLE.REFGUID")] ref System.Guid colorCategory,
                                            [In] [MarshalAs(UnmanagedType.LPWStr)] [ComAliasName("OLE.LPCOLESTR")] string colorName,
                                            [In] [ComAliasName("Microsoft.VisualStudio.Shell.Interop.THEMEDCOLORTYPE")] uint colorType);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetKeyBindingScope([In] [ComAliasName("OLE.REFGUID")] ref Guid keyBindingScope);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IVsEnumGuids EnumKeyBindingScopes();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    bool ThemeWindow([In] IntPtr hwnd);
  }
}
