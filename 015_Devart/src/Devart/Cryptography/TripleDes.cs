/*
 * Triple DES in CBC mode, built on SymmetricAlgorithm. Setting Key turns a 16- or 24-byte key into
 * three DES key schedules. The transforms made by CreateEncryptor and CreateDecryptor call
 * EncryptBlocks and DecryptBlocks, which run each 8-byte block through three DesCore steps and
 * chain it through IVValue. IVValue is updated as blocks are processed, so consecutive calls
 * continue one CBC chain. DecryptMode reverses the order and direction of the three DES steps in
 * both methods.
 */
using System;
using System.Security.Cryptography;
using Devart.Common;

namespace Devart.Cryptography
{
  internal sealed class TripleDes : TripleDesBase
  {
    private const int BLOCK_BYTE_SIZE = 8;
    /// <summary>
    /// The 24 bytes hold three 8-byte DES keys, which the Key setter reads at offsets 0, 8 and 16.
    /// </summary>
    private const int KEY_BYTE_SIZE = 24;

    private byte[] key;
    private bool decryptMode;

    private uint[] KSEnc1;
    private uint[] KSEnc2;
    private uint[] KSEnc3;

    private static KeySizes[] s_legalBlockSizes = new KeySizes[] { new KeySizes(64, 64, 0 )}; 
    private static KeySizes[] s_legalKeySizes = new KeySizes[] { new KeySizes(64, 64, 0 )};

    public TripleDes()
    {
      KeySizeValue = 192;
      BlockSizeValue = 64;
      LegalBlockSizesValue = s_legalBlockSizes;
      LegalKeySizesValue = s_legalKeySizes;
      
      this.key = new byte[KEY_BYTE_SIZE];
      // Going through the Key setter builds KSEnc1 to KSEnc3 here, so the schedules exist before
      // any key is supplied.
      this.Key = new byte[KEY_BYTE_SIZE];
      this.KeyValue = new byte[KEY_BYTE_SIZE];
      // Only the first 8 bytes of IVValue take part in chaining and are returned by IV.
      this.IVValue = new byte[KEY_BYTE_SIZE];
    }

    public override ICryptoTransform CreateEncryptor()
    {
      // SymmetricAlgorithm starts ModeValue at CBC, so this check fails only after Mode is
      // changed.
      if (ModeValue != CipherMode.CBC)
      {
        throw new NotSupportedException("Only CBC cipher mode is supported.");
      }
      return new TripleDesEncryptor(this);
    }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
      Key = key;
      IV = iv;
      return CreateEncryptor();
    }

    public override ICryptoTransform CreateDecryptor()
    {
      if (ModeValue != CipherMode.CBC)
      {
        throw new NotSupportedException("Only CBC cipher mode is supported.");
      }
      return new TripleDesDecryptor(this);
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
      Key = key;
      IV = iv;
      return CreateDecryptor();
    }

    public void EncryptBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      // Each pass handles one 8-byte block; with inputCount 16, i takes 0 and then 8.
      for (int i = 0; i < inputCount; i += BLOCK_BYTE_SIZE)
      {
        ByteUtils.XorBytes(inputBuffer, inputOffset + i, BLOCK_BYTE_SIZE, IVValue, 0);
        if (!DecryptMode)
        {
          // The block combined into IVValue is encrypted with KSEnc1, decrypted with KSEnc2, then
          // encrypted with KSEnc3.
          DesCore.EncryptBlock(IVValue, 0, outputBuffer, outputOffset + i, KSEnc1);
          DesCore.DecryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc2);
          DesCore.EncryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc3);
        }
        else
        {
          DesCore.DecryptBlock(IVValue, 0, outputBuffer, outputOffset + i, KSEnc3);
          DesCore.EncryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc2);
          DesCore.DecryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc1);
        }
        // The ciphertext block becomes the chain value for the next block and for the next call.
        Buffer.BlockCopy(outputBuffer, outputOffset + i, IVValue, 0, BLOCK_BYTE_SIZE);
      }
    }

    public void DecryptBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      byte[] ivTmp = new byte[BLOCK_BYTE_SIZE];
      for (int i = 0; i < inputCount; i += BLOCK_BYTE_SIZE)
      {
        // The ciphertext is saved first because the output may overwrite it when both buffers are
        // the same array.
        Buffer.BlockCopy(inputBuffer, inputOffset + i, ivTmp, 0, BLOCK_BYTE_SIZE);
        if (!DecryptMode)
        {
          DesCore.DecryptBlock(inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, KSEnc3);
          DesCore.EncryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc2);
          DesCore.DecryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc1);
        }
        else
        {
          DesCore.EncryptBlock(inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, KSEnc1);
          DesCore.DecryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc2);
          DesCore.EncryptBlock(outputBuffer, outputOffset + i, outputBuffer, outputOffset + i, KSEnc3);
        }
        // XORing in the previous chain value turns the DES output into plaintext.
        ByteUtils.XorBytes(IVValue, 0, BLOCK_BYTE_SIZE, outputBuffer, outputOffset + i);
        // The saved ciphertext becomes the chain value for the next block.
        Buffer.BlockCopy(ivTmp, 0, IVValue, 0, BLOCK_BYTE_SIZE);
      }
    }

    public override void GenerateIV()
    {
      IVValue = ByteUtils.GenerateRandomBytes(KEY_BYTE_SIZE);
    }

    public override void GenerateKey()
    {
      KeyValue = ByteUtils.GenerateRandomBytes(KEY_BYTE_SIZE);
      // Assigning through Key copies the bytes into key and rebuilds the three schedules.
      Key = KeyValue;
    }

    public override byte[] Key
    {
      get
      {
        // A copy is returned, so callers cannot alter the bytes the schedules were built from.
        byte[] key2 = new byte[KEY_BYTE_SIZE];
        Buffer.BlockCopy(key, 0, key2, 0, KEY_BYTE_SIZE);
        return key2;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        if (value.Length != KEY_BYTE_SIZE && value.Length != 16)
        {
          throw new ArgumentException("Invalid key length.");
        }
        if (value.Length == KEY_BYTE_SIZE)
        {
          Buffer.BlockCopy(value, 0, key, 0, KEY_BYTE_SIZE);
        }
        else
        {
          // A 16-byte key becomes K1 K2 K1: bytes 0-15 fill offsets 0-15, and bytes 0-7 are
          // repeated at offset 16.
          Buffer.BlockCopy(value, 0, key, 0, 16);
          Buffer.BlockCopy(value, 0, key, 16, 8);
        }

        KSEnc1 = DesCore.DESKeySchedule(key, 0);
        KSEnc2 = DesCore.DESKeySchedule(key, BLOCK_BYTE_SIZE);
        KSEnc3 = DesCore.DESKeySchedule(key, BLOCK_BYTE_SIZE << 1);
      }
    }

    public override byte[] IV
    {
      get
      {
        if (IVValue == null)
        {
          return null;
        }
        byte[] rgbIV = new byte[BLOCK_BYTE_SIZE];
        Buffer.BlockCopy(IVValue, 0, rgbIV, 0, BLOCK_BYTE_SIZE);
        return rgbIV;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        if (value.Length != BLOCK_BYTE_SIZE)
        {
          throw new ArgumentException("Invalid IV length.");
        }
        // The IV is copied, so later changes to the caller's array do not affect chaining.
        byte[] rgbIV = new byte[BLOCK_BYTE_SIZE];
        Buffer.BlockCopy(value, 0, rgbIV, 0, BLOCK_BYTE_SIZE);
        IVValue = rgbIV;
      }
    }

    public bool DecryptMode
    {
      // When true, EncryptBlocks runs decrypt-encrypt-decrypt with the keys in reverse order, and
      // DecryptBlocks runs encrypt-decrypt-encrypt.
      get { return decryptMode; } set { decryptMode = value; }
    }

    private static bool CompareBits(byte[] bits1, int wOffset1, int wOffset2, int count)
    {
      for (int i = 0; i < count; ++i) // Testing each bits...
        if (bits1[wOffset1 + i] != bits1[wOffset2 + i])
          return false;
      return true;
    }

    private static bool IsLegalKeySize(byte[] key)
    {
      // Check that the key length is valid
      if ((key.Length != BLOCK_BYTE_SIZE*3) && (key.Length != 16))
      {
        return false;
      }
      return true;
    }

    public static bool IsWeakKey(byte[] key)
    {
      if (!IsLegalKeySize(key))
      {
        throw new CryptographicException("Specified key is not a valid size for this algorithm.");
      }
      // A 24-byte key whose second and third 8-byte parts match returns true; a 16-byte key always
      // returns false.
      if (key.Length == BLOCK_BYTE_SIZE*3 && CompareBits(key, BLOCK_BYTE_SIZE, BLOCK_BYTE_SIZE*2, BLOCK_BYTE_SIZE))
      {
        return true;
      }
      return false;
    }
  }
}
