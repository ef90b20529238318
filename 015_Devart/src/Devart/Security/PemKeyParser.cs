/*
 * Turns PEM text into RSAParameters for RSA private keys and public keys, and also fills two
 * block-state structures from a size value. A private key goes through ParsePrivateKey: it strips
 * any OpenSSL encryption headers, DecodePemBlock extracts the label and DER bytes, and the bytes
 * are decrypted when there is a DEK-Info header or an ENCRYPTED PRIVATE KEY label. DerReader then
 * walks the DER in order to read the eight key integers. A public key goes through DecodePublicPem
 * and an Asn1Element tree instead. The label constants are shared by both paths and by the
 * Is…Label checks.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Devart.Security
{
  internal sealed class PemKeyParser
  {
    /// <summary>
    /// Labels are compared exactly and case-sensitively with the trimmed text between "-----BEGIN"
    /// and the next "-----".
    /// </summary>
    private static string EncryptedPrivateKeyLabel = "ENCRYPTED PRIVATE KEY";
    private static string PrivateKeyLabel = "PRIVATE KEY";
    private static string RsaPrivateKeyLabel = "RSA PRIVATE KEY";
    private static string DsaPrivateKeyLabel = "DSA PRIVATE KEY";

    private const string Ssh2PublicKeyLabel = "SSH2 PUBLIC KEY";
    private const string RsaPublicKeyLabel = "RSA PUBLIC KEY";
    private const string PublicKeyLabel = "PUBLIC KEY";

    #region PKCS#8 Private Key encoding parser

    /// <summary>
    /// Both parse paths compare the algorithm element byte for byte with this table; any difference
    /// in length or content rejects the key.
    /// </summary>
    private static byte[] RsaAlgorithmIdentifier = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

    /// <summary>
    /// The whole file is read and parsed with no passphrase, so an encrypted key file makes
    /// ParsePrivateKey throw "a passphrase is required".
    /// </summary>
    public static RSAParameters ReadPrivateKeyFile(string fileName)
    {
      using (FileStream stream = File.OpenRead(fileName))
      {
        byte[] data = new byte[stream.Length];
        stream.Read(data, 0, data.Length);

        return ParsePrivateKey(data);
      }
    }

    public static RSAParameters ParsePrivateKey(byte[] pem)
    {
      return ParsePrivateKey(pem, null);
    }

    /// <summary>
    /// An ENCRYPTED PRIVATE KEY, or a key under "Proc-Type: 4,ENCRYPTED" and "DEK-Info" headers,
    /// is opened with the passphrase first.
    /// </summary>
    public static RSAParameters ParsePrivateKey(byte[] pem, string passphrase)
    {
      string label = "";
      byte[] der = null;

      string dekInfo = null;
      string text = Encoding.ASCII.GetString(pem);
      // Only text with a DEK-Info header is rebuilt here; other input goes to DecodePemBlock
      // unchanged.
      if (text.IndexOf("DEK-Info:") >= 0)
      {
        // The headers are taken out: only the base64 body goes to DecodePemBlock.
        StringBuilder body = new StringBuilder();
        foreach (string line in text.Split('\n'))
        {
          // Each line containing a colon, such as Proc-Type, is dropped, and the BEGIN and END
          // lines are kept because they have no colon. The DEK-Info value is taken after its
          // 9-character prefix, for example "AES-128-CBC,<32 hex digits>".
          if (line.StartsWith("DEK-Info:"))
            dekInfo = line.Substring(9).Trim();
          else if (line.IndexOf(':') < 0)
            body.Append(line.Trim()).Append('\n');
        }
        pem = Encoding.ASCII.GetBytes(body.ToString());
      }

      DecodePemBlock(pem, ref label, ref der);
      // The DEK-Info decryption must run after base64 decoding and before the label checks,
      // because it yields the plain DER that the rest of the method walks.
      if (dekInfo != null)
        der = DecryptPemBody(der, dekInfo, passphrase);
      if (label == EncryptedPrivateKeyLabel)
      {
        // The decrypted PrivateKeyInfo is then handled exactly like an unencrypted "PRIVATE KEY".
        der = DecryptPrivateKeyInfo(der, passphrase);
        label = PrivateKeyLabel;
      }

      // The offset is shared by every DerReader call below; each call advances it, so the reads
      // must stay in this order.
      long offset = 0;

      // For the PKCS#8 wrapper, the outer length is checked against the bytes remaining, one byte
      // is consumed, and the next element must match RsaAlgorithmIdentifier. A length is then read
      // and discarded before the inner key.
      if (label == PrivateKeyLabel)
      {
        if (DerReader.ReadLength(der, ref offset) > (der.Length - offset))
          throw new Exception("Invalid key.");

        DerReader.ReadByte(der, ref offset);
        byte[] algorithm = DerReader.ReadBytes(der, ref offset);

        if (algorithm.Length != RsaAlgorithmIdentifier.Length)
          throw new Exception("Invalid key: Sequence OID is not rsaEncryption.");

        for (int i = 0; i < algorithm.Length; i++)
        {
          if (algorithm[i] != RsaAlgorithmIdentifier[i])
            throw new Exception("Invalid key: Sequence OID is not rsaEncryption.");
        }

        // Private key
        DerReader.ReadLength(der, ref offset);
      }

      // For other labels the offset is still 0, so this check applies to the outermost element.
      // The inner key's length must fit in the remaining bytes, and one byte is consumed before
      // the integers.
      if (DerReader.ReadLength(der, ref offset) > (der.Length - offset))
        throw new Exception("Invalid key.");

      RSAParameters parameters = new RSAParameters();
      DerReader.ReadByte(der, ref offset);

      // The eight integers are read in this fixed order: modulus, public exponent, private
      // exponent, the two primes, the two CRT exponents and the coefficient.
      parameters.Modulus = DerReader.ReadBytes(der, ref offset);
      parameters.Exponent = DerReader.ReadBytes(der, ref offset);
      parameters.D = DerReader.ReadBytes(der, ref offset);
      parameters.P = DerReader.ReadBytes(der, ref offset);
      parameters.Q = DerReader.ReadBytes(der, ref offset);
      parameters.DP = DerReader.ReadBytes(der, ref offset);
      parameters.DQ = DerReader.ReadBytes(der, ref offset);
      parameters.InverseQ = DerReader.ReadBytes(der, ref offset);

      return parameters;
    }

    /// <summary>
    /// The body of an OpenSSL PEM key encrypted as "DEK-Info: cipher,iv": AES-128/192/256-CBC or
    /// DES-EDE3-CBC with the key of EVP_BytesToKey (MD5, one round, the IV's first 8 bytes as salt).
    /// </summary>
    private static byte[] DecryptPemBody(byte[] data, string dekInfo, string passphrase)
    {
      // A null or empty passphrase is rejected before any parsing, so unencrypted-looking input
      // never reaches the cipher.
      if (string.IsNullOrEmpty(passphrase))
        throw new Exception("The private key is encrypted: a passphrase is required.");
      string[] parts = dekInfo.Split(',');
      SymmetricAlgorithm algorithm;
      if (parts[0] == "DES-EDE3-CBC")
        algorithm = TripleDES.Create();
      else if (parts[0] == "AES-128-CBC" || parts[0] == "AES-192-CBC" || parts[0] == "AES-256-CBC")
      {
        algorithm = Aes.Create();
        // The key size is read from the cipher name, for example "AES-192-CBC".Substring(4, 3)
        // gives "192".
        algorithm.KeySize = int.Parse(parts[0].Substring(4, 3));
      }
      else
        throw new Exception("Invalid key: unsupported key encryption algorithm " + parts[0] + ".");
      using (algorithm)
      using (MD5 md5 = MD5.Create())
      {
        // The IV must have exactly one block of hex digits: 32 digits for AES (16 bytes) and 16
        // digits for TripleDES (8 bytes). Only its first 8 bytes are used as salt below.
        byte[] iv = HexToBytes(parts[1].Trim(), algorithm.BlockSize / 8);
        byte[] secret = Encoding.UTF8.GetBytes(passphrase);
        byte[] key = new byte[algorithm.KeySize / 8];
        byte[] digest = new byte[0];
        // Each round hashes the previous digest, the passphrase and the salt, and copies as much
        // of the digest as still fits. For a 32-byte AES-256 key there are two full 16-byte
        // rounds. For a 24-byte TripleDES key, the second round supplies only 8 bytes.
        for (int filled = 0; filled < key.Length; filled += digest.Length)
        {
          byte[] input = new byte[digest.Length + secret.Length + 8];
          Buffer.BlockCopy(digest, 0, input, 0, digest.Length);
          Buffer.BlockCopy(secret, 0, input, digest.Length, secret.Length);
          Buffer.BlockCopy(iv, 0, input, digest.Length + secret.Length, 8);
          digest = md5.ComputeHash(input);
          Buffer.BlockCopy(digest, 0, key, filled, Math.Min(digest.Length, key.Length - filled));
        }
        algorithm.Mode = CipherMode.CBC;
        algorithm.Padding = PaddingMode.PKCS7;
        algorithm.Key = key;
        algorithm.IV = iv;
        try
        {
          // A wrong passphrase usually shows up as bad PKCS7 padding, so the
          // CryptographicException is reported as an invalid passphrase.
          using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            return decryptor.TransformFinalBlock(data, 0, data.Length);
        }
        catch (CryptographicException)
        {
          throw new Exception("Invalid passphrase for the private key.");
        }
      }
    }

    /// <summary>
    /// PKCS#8 EncryptedPrivateKeyInfo with PBES2 (PKCS#5 2.0): a PBKDF2 key (HMAC-SHA1 or
    /// HMAC-SHA256) decrypts the PrivateKeyInfo with AES-CBC or DES-EDE3-CBC.
    /// </summary>
    private static byte[] DecryptPrivateKeyInfo(byte[] der, string passphrase)
    {
      if (string.IsNullOrEmpty(passphrase))
        throw new Exception("The private key is encrypted: a passphrase is required.");
      // The first child is the encryption scheme and the second child is the encrypted octet
      // string. Only the scheme OID listed here is accepted.
      Asn1Element info = Asn1Element.Parse(der);
      Asn1Element scheme = info.Children[0];
      if (BitConverter.ToString(scheme.Children[0].GetContent()) != "2A-86-48-86-F7-0D-01-05-0D")
        throw new Exception("Invalid key: only PBES2 encryption is supported.");
      // Inside the PBES2 parameters, the first child holds the key derivation function (its
      // parameters are salt, iterations and optional fields), and the second child holds the
      // cipher OID and its IV.
      Asn1Element kdf = scheme.Children[1].Children[0].Children[1];
      Asn1Element cipher = scheme.Children[1].Children[1];
      byte[] salt = kdf.Children[0].GetContent();
      int iterations = 0;
      // The iteration count is read as a big-endian unsigned integer, for example content bytes 08
      // 00 give 2048.
      foreach (byte b in kdf.Children[1].GetContent())
        iterations = iterations << 8 | b;
      // The PRF is optional, so the last child is checked. SHA-256 is used only when that child is
      // a sequence whose OID matches the listed bytes; otherwise it falls back to SHA-1.
      Asn1Element prf = kdf.Children[kdf.Children.Count - 1];
      HashAlgorithmName hash = prf.Tag == Asn1Element.ASN1ObjectType.Sequence
        && BitConverter.ToString(prf.Children[0].GetContent()) == "2A-86-48-86-F7-0D-02-09" ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1;
      byte[] cipherOid = cipher.Children[0].GetContent();
      SymmetricAlgorithm algorithm;
      if (BitConverter.ToString(cipherOid) == "2A-86-48-86-F7-0D-03-07")
        algorithm = TripleDES.Create();
      else if (cipherOid.Length == 9 && cipherOid[7] == 1 && (cipherOid[8] == 2 || cipherOid[8] == 22 || cipherOid[8] == 42))
      {
        algorithm = Aes.Create();
        // The last OID byte selects the AES size: 2 gives 128, 22 gives 128 + 1*64 = 192, and 42
        // gives 128 + 2*64 = 256.
        algorithm.KeySize = 128 + (cipherOid[8] - 2) / 20 * 64;
      }
      else
        throw new Exception("Invalid key: unsupported key encryption algorithm.");
      using (Rfc2898DeriveBytes kdfBytes = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(passphrase), salt, iterations, hash))
      using (algorithm)
      {
        algorithm.Mode = CipherMode.CBC;
        algorithm.Padding = PaddingMode.PKCS7;
        // The key is the first KeySize/8 bytes of PBKDF2 output. The IV is the content of the
        // cipher parameters.
        algorithm.Key = kdfBytes.GetBytes(algorithm.KeySize / 8);
        algorithm.IV = cipher.Children[1].GetContent();
        byte[] data = info.Children[1].GetContent();
        try
        {
          using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            return decryptor.TransformFinalBlock(data, 0, data.Length);
        }
        catch (CryptographicException)
        {
          throw new Exception("Invalid passphrase for the private key.");
        }
      }
    }

    /// <summary>
    /// The label is the trimmed text between "-----BEGIN" and the next "-----", so "-----BEGIN RSA
    /// PRIVATE KEY-----" gives "RSA PRIVATE KEY". The body runs from there to "-----END", and the
    /// footer label is not compared. Newlines are removed first; the remaining carriage returns are
    /// whitespace, which Convert.FromBase64String ignores.
    /// </summary>
    public static void DecodePemBlock(byte[] data, ref string label, ref byte[] body)
    {
      string beginMarker = "-----BEGIN";
      string endMarker = "-----END";
      string dashes = "-----";
      string text = Encoding.ASCII.GetString(data, 0, data.Length);
      text = text.Replace("\n", "");

      int start = text.IndexOf(beginMarker);
      int end = -1;
      string type = string.Empty;
      if (start > -1)
      {
        start = start + beginMarker.Length;
        end = text.IndexOf(dashes, start);
      }
      else
        throw new Exception("Invalid PEM header.");

      if (end > -1)
      {
        type = text.Substring(start, end - start);
        type = type.Trim(new char[] { '\n', '\r', ' ' });

        if (!IsPrivateKeyLabel(type))
          throw new Exception("Invalid PK Encoded type.");

        label = type;
      }
      else
        throw new Exception("Invalid PEM header.");

      start = end + dashes.Length;
      end = text.IndexOf(endMarker, start);

      if (end == -1)
        throw new Exception("Invalid PEM data.");

      string base64 = text.Substring(start, end - start);
      body = Convert.FromBase64String(base64);
    }
    #endregion

    #region Public Key (X509 Encoded) parser
    /// <summary>
    /// Only the "PUBLIC KEY" label passes here, so an "RSA PUBLIC KEY" block that DecodePublicPem
    /// accepts is still rejected by the label check.
    /// </summary>
    public static RSAParameters ParsePublicKey(string pem)
    {
      string label = "";
      byte[] der = null;

      DecodePublicPem(pem, ref label, ref der);

      if (label != PublicKeyLabel)
        throw new Exception(string.Format("Invalid key header: {0}.", label));

      Asn1Element root = Asn1Element.Parse(der);

      if (root.Children.Count < 2 && root.Children[0].Tag != Asn1Element.ASN1ObjectType.Sequence && root.Children[1].Tag != Asn1Element.ASN1ObjectType.BitString)
        throw new Exception("Invalid key.");

      // The content of the first child is the algorithm identifier and must equal
      // RsaAlgorithmIdentifier byte for byte. The first child of the second child is read as the
      // key sequence.
      byte[] algorithm = root.Children[0].GetContent();

      if (algorithm.Length != RsaAlgorithmIdentifier.Length)
        throw new Exception("Invalid key: Sequence OID is not rsaEncryption.");

      for (int i = 0; i < algorithm.Length; i++)
      {
        if (algorithm[i] != RsaAlgorithmIdentifier[i])
          throw new Exception("Invalid key: Sequence OID is not rsaEncryption.");
      }

      if (root.Children[1].Children.Count < 1 && root.Children[1].Children[0].Tag != Asn1Element.ASN1ObjectType.Sequence)
        throw new Exception("Invalid key.");

      Asn1Element keySequence = root.Children[1].Children[0];

      if (keySequence.Children.Count < 2)
        throw new Exception("Invalid key.");

      RSAParameters parameters = new RSAParameters();

      // Only the modulus and exponent are set. The private fields of the returned parameters stay
      // null.
      parameters.Modulus = keySequence.Children[0].GetContent();
      parameters.Exponent = keySequence.Children[1].GetContent();

      return parameters;
    }

    /// <summary>
    /// This works like DecodePemBlock, but it accepts the public labels and also requires the text
    /// between "-----END" and the following "-----" to equal the header label. A missing footer or
    /// a different footer throws an exception.
    /// </summary>
    public static void DecodePublicPem(string pem, ref string label, ref byte[] body)
    {
      string beginMarker = "-----BEGIN";
      string endMarker = "-----END";
      string dashes = "-----";
      string text = pem.Replace("\n", "");

      int start = text.IndexOf(beginMarker);
      int end = -1;
      string type = string.Empty;
      if (start > -1)
      {
        start = start + beginMarker.Length;
        end = text.IndexOf(dashes, start);
      }
      else
        throw new Exception("Invalid PEM header.");

      if (end > -1)
      {
        type = text.Substring(start, end - start);
        type = type.Trim(new char[] { '\n', '\r', ' ' });

        if (!IsPublicKeyLabel(type))
          throw new Exception("Invalid Public Key Encoded type.");

        label = type;
      }
      else
        throw new Exception("Invalid PEM header.");

      start = end + dashes.Length;
      end = text.IndexOf(endMarker, start);

      if (end == -1)
        throw new Exception("Invalid PEM data.");

      int footerEnd = text.IndexOf(dashes, end + endMarker.Length);
      if (footerEnd > -1)
      {
        string footer = text.Substring(end + endMarker.Length, footerEnd - end - endMarker.Length);
        footer = footer.Trim(new char[] { '\n', '\r', ' ' });
        if (footer != label)
        {
          throw new Exception("Invalid Public Key footer " + footer + ".");
        }
      }
      else
      {
        throw new Exception("Invalid PEM footer.");
      }

      string base64 = text.Substring(start, end - start);
      body = Convert.FromBase64String(base64);
    }
    #endregion

    /// <summary>
    /// Detemine if the PK encoding type is valid
    /// </summary>
    /// <param name="label">Encoding type</param>
    /// <returns>Result</returns>
    public static bool IsPrivateKeyLabel(string label)
    {
      if (label.Equals(EncryptedPrivateKeyLabel))
        return true;

      if (label.Equals(PrivateKeyLabel))
        return true;

      if (label.Equals(RsaPrivateKeyLabel))
        return true;

      if (label.Equals(DsaPrivateKeyLabel))
        return true;

      return false;
    }

    /// <summary>
    /// Detemine if the public key encoding type is valid
    /// </summary>
    /// <param name="label">Encoding type</param>
    /// <returns></returns>
    public static bool IsPublicKeyLabel(string label)
    {
      if (label.Equals(PublicKeyLabel))
        return true;

      if (label.Equals(RsaPublicKeyLabel))
        return true;

      return false;
    }

    /// <summary>
    /// The input must have exactly two digits per byte, in upper or lower case. For example, "0A1F"
    /// with length 2 gives { 0x0A, 0x1F }: even positions fill the high nibble and odd positions
    /// fill the low nibble.
    /// </summary>
    public static byte[] HexToBytes(string hex, int length)
    {
      if (hex.Length != (length * 2))
        throw new Exception("Invalid IV string.");

      byte[] result = new byte[length];
      for (int i = 0; i < hex.Length; i++)
      {
        char ch = hex[i];
        int nibble;
        if (ch >= '0' && ch <= '9')
          nibble = (ch - '0');
        else if (ch >= 'A' && ch <= 'F')
          nibble = (ch - 'A' + 10);
        else if (ch >= 'a' && ch <= 'f')
          nibble = (ch - 'a' + 10);
        else
          throw new Exception("Invalid character in IV string.");

        // The first digit of each pair is the high nibble.
        result[i / 2] |= (byte)(nibble << ((i & 1) == 1 ? 0 : 4));
      }
      return (result);
    }

    /// <summary>
    /// Word2 to Word6 are size/16 and Word7 is size/8; for a size of 2048 these are 128 and 256.
    /// Word16 adds 20 to Word1 through Word7. Word9 onward are running sums starting at 20, so each
    /// value equals the previous value plus the next of Word1 to Word6.
    /// </summary>
    public static BlockStateA BuildBlockA(UInt32 size)
    {
      BlockStateA state = new BlockStateA();

      UInt32 first = 8;
      UInt32 second = 12;

      state.Word0Value = 4;

      state.BuildBlockState(size >> 3);
      state.Word2Value = size >> 4;
      state.Word3Value = size >> 4;
      state.Word4Value = size >> 4;
      state.Word5Value = size >> 4;
      state.Word6Value = size >> 4;
      state.Word7Value = size >> 3;

      state.Word16Value = first + second + state.Word1Value + state.Word2Value + state.Word3Value + state.Word4Value + state.Word5Value + state.Word6Value + state.Word7Value;
      state.Word17Value = first + second + state.Word1Value;

      uint current = first;

      state.Word8Value = current + 8;
      state.Word9Value = current + second;
      state.Word10Value = state.Word9Value + state.Word1Value;
      state.Word11Value = state.Word10Value + state.Word2Value;
      state.Word12Value = state.Word11Value + state.Word3Value;
      state.Word13Value = state.Word12Value + state.Word4Value;
      state.Word14Value = state.Word13Value + state.Word5Value;
      state.Word15Value = state.Word14Value + state.Word6Value;

      return state;
    }

    /// <summary>
    /// Field2 and Field4 are both size/8 (256 for 2048). Field7 to Field10 are running sums
    /// starting at 16. Field11 and Field12 both branch from Field10, one adding Field3 and the
    /// other adding Field4, and Field13 and Field14 each add Field5 to them. Field15 counts Field3
    /// and Field16 counts Field4 instead.
    /// </summary>
    public static BlockStateB BuildBlockB(UInt32 size)
    {
      BlockStateB header = new BlockStateB();

      UInt32 first = 8;
      UInt32 second = 8;

      header.BuildHeaderA(size >> 3);
      header.Field1Value = 20;
      header.Field2Value = size >> 3;
      header.Field3Value = 20;
      header.Field4Value = size >> 3;
      header.Field5Value = 4;
      header.Field6Value = 20;

      header.Field15Value = first + second + header.Field0Value + header.Field1Value + header.Field2Value + header.Field3Value + header.Field5Value + header.Field6Value;
      header.Field16Value = first + second + header.Field0Value + header.Field1Value + header.Field2Value + header.Field4Value + header.Field5Value + header.Field6Value;

      uint current = first;

      header.Field7Value = current + second;
      header.Field8Value = header.Field7Value + header.Field0Value;
      header.Field9Value = header.Field8Value + header.Field1Value;
      header.Field10Value = header.Field9Value + header.Field2Value;
      header.Field11Value = header.Field10Value + header.Field3Value;
      header.Field12Value = header.Field10Value + header.Field4Value;
      header.Field13Value = header.Field11Value + header.Field5Value;
      header.Field14Value = header.Field12Value + header.Field5Value;

      return header;
    }
  }
}
