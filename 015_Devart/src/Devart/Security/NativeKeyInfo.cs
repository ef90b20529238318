/*
 * Declares a sequentially laid out struct of integers and two strings for exchange with unmanaged
 * code; the display-name properties read and write the same two string fields.
 */
using System;

namespace Devart.Security
{
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential)]
  internal struct NativeKeyInfo
  {
    public int ProcessId;
    public int Version;
    public int KeyType;
    public int KeySpec;
    public int Reserved;
    public int Flags;
    /// <summary>
    /// Marshaled as a pointer to a null-terminated UTF-16 string, so both the field order and this
    /// attribute shape the native layout.
    /// </summary>
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string ProviderName;
    public int Length;
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
    public string ContainerName;

    public string ProviderDisplayName
    {
      get { return this.ProviderName; }
      set { this.ProviderName = value; }
    }

    public string ContainerDisplayName
    {
      get { return this.ContainerName; }
      set { this.ContainerName = value; }
    }
  }
}
