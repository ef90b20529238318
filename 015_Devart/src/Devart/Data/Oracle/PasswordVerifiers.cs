using System;
using System.Security.Cryptography;
using System.Text;
using Devart.Common.Devart.Data.Oracle197064;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The password proof of the two-step logon for servers that send a verifier (AUTH_VFR_DATA)
  /// with a session key longer than 32 hex digits. Verifier type 6949 is the SHA-1 (11g) scheme:
  /// the key is SHA1(password + salt) padded to 24 bytes; the server's session key is decrypted
  /// with it (AES-192-CBC, zero IV), a random client key of the same length is encrypted with it
  /// and sent back, and the password, after 16 random bytes, is encrypted (PKCS#7) under the key
  /// made of MD5 of the two halves of bytes 16 to 40 of server key XOR client key. Keys and
  /// proofs travel as upper-case hex text.
  /// </summary>
  internal static class bn
  {
    private const uint Sha1Verifier = 6949;

    public static byte[] a(Encoding encoding, string user, string password, byte serverType, uint verifierType, byte[] sessionKey, byte[] verifierData, byte[] cskSalt, int vgenCount, int sderCount, ref byte[] clientKey, ref byte[] encryptedSessionKey, ref byte[] authData, ref byte[] derivedKey, out byte[] speedyKey)
    {
      return a(encoding, user, password, password, serverType, verifierType, sessionKey, verifierData, cskSalt, vgenCount, sderCount, ref clientKey, ref encryptedSessionKey, ref authData, ref derivedKey, out speedyKey);
    }

    /// <summary>
    /// The proof of secret, made with the key of password; the first call makes the client key,
    /// a second call (for a new password) reuses it so that both proofs share the combined key.
    /// </summary>
    public static byte[] a(Encoding encoding, string user, string password, string secret, byte serverType, uint verifierType, byte[] sessionKey, byte[] verifierData, byte[] cskSalt, int vgenCount, int sderCount, ref byte[] clientKey, ref byte[] encryptedSessionKey, ref byte[] authData, ref byte[] derivedKey, out byte[] speedyKey)
    {
      speedyKey = null;
      if (verifierType != Sha1Verifier)
        throw new OracleException(1017, "ORA-01017: invalid username/password; logon denied (password verifier type " + verifierType + " is not supported)");
      byte[] salt = FromHex(Encoding.ASCII.GetString(verifierData));
      byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
      byte[] key = new byte[24];
      using (SHA1 sha = SHA1.Create())
      {
        byte[] input = new byte[passwordBytes.Length + salt.Length];
        Buffer.BlockCopy(passwordBytes, 0, input, 0, passwordBytes.Length);
        Buffer.BlockCopy(salt, 0, input, passwordBytes.Length, salt.Length);
        Buffer.BlockCopy(sha.ComputeHash(input), 0, key, 0, 20);
      }
      byte[] serverKey = Aes(key, FromHex(Encoding.ASCII.GetString(sessionKey)), false, PaddingMode.None);
      if (clientKey == null)
      {
        clientKey = new byte[serverKey.Length];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
          random.GetBytes(clientKey);
        encryptedSessionKey = Encoding.ASCII.GetBytes(ToHex(Aes(key, clientKey, true, PaddingMode.None)));
      }
      byte[] mix = new byte[24];
      for (int i = 0; i < 24; i++)
        mix[i] = (byte)(serverKey[16 + i] ^ clientKey[16 + i]);
      byte[] combined = new byte[24];
      using (MD5 md5 = MD5.Create())
      {
        Buffer.BlockCopy(md5.ComputeHash(mix, 0, 16), 0, combined, 0, 16);
        Buffer.BlockCopy(md5.ComputeHash(mix, 16, 8), 0, combined, 16, 8);
      }
      derivedKey = key;
      authData = combined;
      byte[] secretBytes = encoding.GetBytes(secret);
      byte[] plain = new byte[16 + secretBytes.Length];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(plain, 0, 16);
      Buffer.BlockCopy(secretBytes, 0, plain, 16, secretBytes.Length);
      return Encoding.ASCII.GetBytes(ToHex(Aes(combined, plain, true, PaddingMode.PKCS7)));
    }

    private static byte[] Aes(byte[] key, byte[] data, bool encrypt, PaddingMode padding)
    {
      using (Rijndael aes = Rijndael.Create())
      {
        aes.BlockSize = 128;
        aes.Mode = CipherMode.CBC;
        aes.Padding = padding;
        aes.Key = key;
        aes.IV = new byte[16];
        using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
          return transform.TransformFinalBlock(data, 0, data.Length);
      }
    }

    internal static byte[] FromHex(string text)
    {
      byte[] bytes = new byte[text.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
      return bytes;
    }

    internal static string ToHex(byte[] bytes)
    {
      return BitConverter.ToString(bytes).Replace("-", "");
    }
  }
}
