/*
 * Protects a byte payload together with one flag byte under a key hashed from a machine
 * identifier, and reverses that. Protect puts the flag in front of the payload and rounds its
 * length up to a multiple of 16. It then writes the real and rounded lengths, each XOR-masked with
 * KeyHasher's hash of the key, as an 8-byte header, followed by the result of c.a. Unprotect
 * unmasks and checks that header, hands the body to c.a, and splits off the flag again. The
 * identifier is read from one of two registry values, with a fixed string used when both are
 * empty.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using Devart.Cryptography;

namespace Devart.Licensing
{
  internal static class MachineBoundCipher
  {
    [DllImport("Advapi32.dll", EntryPoint="RegOpenKeyEx")]
    private static extern uint RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int samDesired, out int result);

    [DllImport("Advapi32.dll", EntryPoint="RegCloseKey")]
    private static extern uint RegCloseKey(int hKey);

    [DllImport("Advapi32.dll", EntryPoint="RegQueryValueEx")]
    private static extern int RegQueryValueEx(int hKey, string valueName, int reserved, ref uint type, StringBuilder data, ref uint dataSize);

    /// <summary>
    /// A null key falls back to the same machine key that Protect always uses.
    /// </summary>
    internal static byte[] Unprotect(byte[] data, out bool flag, byte[] key)
    {
      byte[] index1 = key;
      if (index1 == null)
        index1 = MachineBoundCipher.GetMachineKey();
      byte[] index2 = index1;
      int int32 = KeyHasher.ComputeHash(index2);
      int index3 = MachineBoundCipher.ReadInt32(data, 0) ^ int32;
      int index4 = MachineBoundCipher.ReadInt32(data, 4) ^ int32;
      // Both lengths must unmask to a positive real length that is no larger than a padded length,
      // and the padded length must be a nonzero multiple of 16.
      if (index3 <= 0 || index4 < index3 || index4 < 16 || index4 % 16 != 0)
        throw new InvalidDataException();
      byte[] buffer = c.a(index2, data, 8, index3);
      flag = buffer[0] != 0;
      // The first byte is the flag, so the returned payload is one byte shorter than what c.a
      // returned.
      byte[] numArray = new byte[buffer.Length - 1];
      Buffer.BlockCopy(buffer, 1, numArray, 0, numArray.Length);
      return numArray;
    }

    internal static byte[] Protect(byte[] data, bool flag)
    {
      byte[] datain = new byte[data.Length + 1];
      datain[0] = flag ? (byte) 1 : (byte) 0;
      Buffer.BlockCopy(data, 0, datain, 1, data.Length);
      int length1 = datain.Length;
      // Rounds up to the next multiple of 16. For example, 21 bytes gives (21 + 15) >> 4 << 4 =
      // 32, and 32 stays 32.
      int length2 = length1 + 15 >> 4 << 4;
      byte[] index1 = MachineBoundCipher.GetMachineKey();
      int int32 = KeyHasher.ComputeHash(index1);
      byte[] numArray1 = new byte[8 + length2];
      // Both lengths are stored little-endian and XOR-masked with the key hash. Unprotect reverses
      // this with the same hash.
      MachineBoundCipher.WriteInt32(numArray1, 0, length1 ^ int32);
      MachineBoundCipher.WriteInt32(numArray1, 4, length2 ^ int32);
      byte[] buffer = c.a(index1, datain, 0);
      byte[] numArray2 = numArray1;
      Buffer.BlockCopy(buffer, 0, numArray2, 8, buffer.Length);
      return numArray2;
    }

    private static byte[] GetMachineKey()
    {
      return MachineBoundCipher.DeriveKey(MachineBoundCipher.GetMachineId());
    }

    private static byte[] DeriveKey(string text)
    {
      Digest digest = new Digest();
      byte[] numArray = new byte[digest.GetHashSize()];
      byte[] bytes = Encoding.Unicode.GetBytes(text);
      digest.Update(bytes, 0, bytes.Length);
      digest.CopyHashTo(numArray, 0);
      return numArray;
    }

    private static string GetMachineId()
    {
      string machineId = string.Empty;
      try
      {
        // Any exception from these reads is swallowed. The constant below is used when neither
        // read returns text.
        machineId = MachineBoundCipher.ReadRegistryString("SOFTWARE\\Microsoft\\Cryptography", "MachineGuid");
        if (string.IsNullOrEmpty(machineId))
          machineId = MachineBoundCipher.ReadRegistryString("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductId");
      }
      catch (Exception)
      {
      }
      if (string.IsNullOrEmpty(machineId))
        machineId = "{ADB0FE93-556D-4CA2-946D-3E10DE9031A6}";
      return machineId;
    }

    private static void WriteInt32(byte[] buffer, int offset, int value)
    {
      buffer[offset] = (byte) value;
      buffer[offset + 1] = (byte) (value >> 8);
      buffer[offset + 2] = (byte) (value >> 16);
      buffer[offset + 3] = (byte) (value >> 24);
    }

    private static int ReadInt32(byte[] buffer, int offset)
    {
      // Little-endian read that matches WriteInt32: bytes b0 to b3 give b0 | b1<<8 | b2<<16 |
      // b3<<24.
      return buffer[offset++] | buffer[offset++] << 8 | buffer[offset++] << 16 | buffer[offset++] << 24;
    }

    private static string ReadRegistryString(string keyName, string valueName)
    {
      UIntPtr hive = new UIntPtr(2147483650U);
      int access = 257;
      int handle = 0;
      try
      {
        if (MachineBoundCipher.RegOpenKeyEx(hive, keyName, 0U, access, out handle) != 0U)
          return null;
        uint type = 0;
        // size passes in the buffer capacity. The query's return code is ignored, so the result is
        // whatever text the StringBuilder holds afterwards.
        uint size = 1024;
        StringBuilder data = new StringBuilder(1024);
        MachineBoundCipher.RegQueryValueEx(handle, valueName, 0, ref type, data, ref size);
        return data.ToString();
      }
      finally
      {
        // handle stays 0 unless the open call wrote one, so a key is closed only when a nonzero
        // handle was set.
        if (handle != 0)
          MachineBoundCipher.RegCloseKey(handle);
      }
    }
  }
}
