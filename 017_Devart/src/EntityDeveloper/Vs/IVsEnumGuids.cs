/*
 * Declares a COM enumerator over GUIDs, bound to the unmanaged object by its interface GUID, with
 * each call forwarded by the runtime interop layer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [ComImport]
  [Guid("BEC804F7-F5DE-4F3E-8EBB-DAB26649F33F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IVsEnumGuids
  {
    /// <summary>
    /// PreserveSig keeps the raw HRESULT, so callers must check the int; rgelt's length is taken
    /// from celt, and pceltFetched reports how many entries were filled.
    /// </summary>
    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    int Next([In][ComAliasName("OLE.ULONG")] uint celt, [Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] rgelt, [ComAliasName("OLE.ULONG")] out uint pceltFetched);
    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    int Skip([In][ComAliasName("OLE.ULONG")] uint celt);
    /// <summary>
    /// Without PreserveSig, a failing HRESULT from Reset or Clone surfaces as an exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void Reset();
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumGuids ppEnum);
  }
}
