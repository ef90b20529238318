using System;
using System.Security.Cryptography;
using System.Text;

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
  internal static class Sha1PasswordVerifier
  {
    private const uint Sha1Verifier = 6949;

    public static byte[] ComputeProof(Encoding encoding, string user, string password, byte serverType, uint verifierType, byte[] sessionKey, byte[] verifierData, byte[] cskSalt, int vgenCount, int sderCount, ref byte[] clientKey, ref byte[] encryptedSessionKey, ref byte[] authData, ref byte[] derivedKey, out byte[] speedyKey)
    {
      return ComputeProof(encoding, user, password, password, serverType, verifierType, sessionKey, verifierData, cskSalt, vgenCount, sderCount, ref clientKey, ref encryptedSessionKey, ref authData, ref derivedKey, out speedyKey);
    }

    /// <summary>
    /// The proof of secret, made with the key of password; the first call makes the client key,
    /// a second call (for a new password) reuses it so that both proofs share the combined key.
    /// </summary>
    public static byte[] ComputeProof(Encoding encoding, string user, string password, string secret, byte serverType, uint verifierType, byte[] sessionKey, byte[] verifierData, byte[] cskSalt, int vgenCount, int sderCount, ref byte[] clientKey, ref byte[] encryptedSessionKey, ref byte[] authData, ref byte[] derivedKey, out byte[] speedyKey)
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

    internal static byte[] Aes(byte[] key, byte[] data, bool encrypt, PaddingMode padding)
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

  /// <summary>
  /// The password proof for servers that send an 8-byte session key (16 hex digits) and no
  /// verifier: the key is the DES hash of the upper-cased user and password (UTF-16BE, zero
  /// padded to 8 bytes, DES-CBC under 0123456789ABCDEF, then again under the last block); the
  /// server's session key is decrypted with it, and the password, zero padded, is encrypted
  /// (DES-CBC) with the session key. The proof is the hex text of the cipher and a final digit
  /// with the number of pad bytes.
  /// </summary>
  internal static class DesPasswordVerifier
  {
    public static byte[] ComputeProof(Encoding encoding, string user, string password, byte[] sessionKey)
    {
      return ComputeProof(encoding, user, password, password, sessionKey);
    }

    public static byte[] ComputeProof(Encoding encoding, string user, string password, string secret, byte[] sessionKey)
    {
      byte[] key = Des(PasswordHash(user, password), Sha1PasswordVerifier.FromHex(Encoding.ASCII.GetString(sessionKey)), false);
      byte[] secretBytes = encoding.GetBytes(secret);
      int pad = (8 - secretBytes.Length % 8) % 8;
      byte[] plain = new byte[secretBytes.Length + pad];
      Buffer.BlockCopy(secretBytes, 0, plain, 0, secretBytes.Length);
      return Encoding.ASCII.GetBytes(Sha1PasswordVerifier.ToHex(Des(key, plain, true)) + pad);
    }

    /// <summary>The DES hash of the upper-cased user name and password (8 bytes).</summary>
    internal static byte[] PasswordHash(string user, string password)
    {
      byte[] text = Encoding.BigEndianUnicode.GetBytes((user + password).ToUpperInvariant());
      byte[] data = new byte[(text.Length + 7) / 8 * 8];
      Buffer.BlockCopy(text, 0, data, 0, text.Length);
      byte[] first = Des(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF }, data, true);
      byte[] key = new byte[8];
      Buffer.BlockCopy(first, first.Length - 8, key, 0, 8);
      byte[] second = Des(key, data, true);
      Buffer.BlockCopy(second, second.Length - 8, key, 0, 8);
      return key;
    }

    private static byte[] Des(byte[] key, byte[] data, bool encrypt)
    {
      using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
      {
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.None;
        using (ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, new byte[8]) : des.CreateDecryptor(key, new byte[8]))
          return transform.TransformFinalBlock(data, 0, data.Length);
      }
    }
  }

  /// <summary>
  /// The password proof for servers that send a 16-byte session key (32 hex digits) and no
  /// verifier: the key is the DES password hash of DesPasswordVerifier padded with zeros to 16 bytes; the server's
  /// session key is decrypted with it (AES-128-CBC, zero IV), and the password, after 16 random
  /// bytes, is encrypted (PKCS#7) with the session key. Upper-case hex text.
  /// </summary>
  internal static class AesPasswordVerifier
  {
    public static byte[] ComputeProof(Encoding encoding, string user, string password, byte[] sessionKey)
    {
      return ComputeProof(encoding, user, password, password, sessionKey);
    }

    public static byte[] ComputeProof(Encoding encoding, string user, string password, string secret, byte[] sessionKey)
    {
      byte[] key = new byte[16];
      Buffer.BlockCopy(DesPasswordVerifier.PasswordHash(user, password), 0, key, 0, 8);
      byte[] session = Sha1PasswordVerifier.Aes(key, Sha1PasswordVerifier.FromHex(Encoding.ASCII.GetString(sessionKey)), false, PaddingMode.None);
      byte[] secretBytes = encoding.GetBytes(secret);
      byte[] plain = new byte[16 + secretBytes.Length];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(plain, 0, 16);
      Buffer.BlockCopy(secretBytes, 0, plain, 16, secretBytes.Length);
      return Encoding.ASCII.GetBytes(Sha1PasswordVerifier.ToHex(Sha1PasswordVerifier.Aes(session, plain, true, PaddingMode.PKCS7)));
    }
  }
}
