/*
 * Holds a 32-byte Ed25519 private key with its public key in dup. Sign uses SHA-512 over the
 * registry's default curve, and Verify hands off to the public key. Both constructors look up the
 * curve before anything else, because DerivePublicKey relies on it. The first constructor also
 * rejects a supplied public key that differs from the one derived from the private key.
 */
using Devart.Cryptography.Ed;
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography.PKI
{
  internal partial class Ed25519PrivateKey : PublicKeyBase, IPrivateKey, IPublicKey
  {
    private byte[] privateKey;

    private EdCurveParameters curve;

    public Ed25519PrivateKey(byte[] privateKey, byte[] publicKey, bool isSeed = true) {
      this.curve = EdCurveRegistry.Find(EdCurveRegistry.DefaultCurveName);
      if (privateKey == null || privateKey.Length != 32) {
        throw new Exception("Invalid private key.");
      }
      if (publicKey == null || publicKey.Length != 32) {
        throw new Exception("Invalid public key.");
      }
      if (!this.IsMatchingPublicKey(publicKey, privateKey, isSeed)) {
        throw new Exception("Invalid public key.");
      }
      this.dup = new Ed25519PublicKey(publicKey);
      this.privateKey = privateKey;
    }

    public Ed25519PrivateKey(byte[] privateKey, bool isSeed = true) {
      this.curve = EdCurveRegistry.Find(EdCurveRegistry.DefaultCurveName);
      if (privateKey.Length != 32) {
        throw new Exception("Invalid private key.");
      }
      this.privateKey = privateKey;
      this.dup = new Ed25519PublicKey(this.DerivePublicKey(privateKey, isSeed));
    }

    public override PublicKeyAlgorithm Algorithm {
      get {
        return PublicKeyAlgorithm.ED25519;
      }
    }

    public override PublicKeyFormat Parameters {
      get {
        return this.dup;
      }
    }

    public byte[] PrivateKey {
      get {
        return this.privateKey;
      }
    }

    public byte[] Sign(byte[] message) {
      byte[] signature;
      using (SHA512 sha512 = SHA512.Create()) {
        EdPointEncoding encoding = this.curve.Encoding();
        byte[] expandedKey = sha512.ComputeHash(this.privateKey);
        // Clears the low three bits of byte 0, clears the top two bits of byte 31 and sets bit 6
        // of byte 31. DerivePublicKey applies the same steps, so signing and derivation use the
        // same scalar.
        expandedKey[0] = (byte) (expandedKey[0] & 248);
        expandedKey[31] = (byte) (expandedKey[31] & 63);
        expandedKey[31] = (byte) (expandedKey[31] | 64);
        int length = message.Length;
        // buffer is used in two layouts. First, bytes 32 to 63 hold the upper half of expandedKey,
        // followed by the message. Then the commitment and public key overwrite bytes 0 to 63,
        // still ahead of the same message.
        byte[] buffer = new byte[64 + length];
        Buffer.BlockCopy(message, 0, buffer, 64, length);
        Buffer.BlockCopy(expandedKey, 32, buffer, 32, 32);
        // Hashing starts at offset 32, so only the key half and the message are covered. This hash
        // must be taken before the public key overwrites bytes 32 to 63 below.
        byte[] nonce = sha512.ComputeHash(buffer, 32, buffer.Length - 32);
        nonce = encoding.a(nonce);
        byte[] commitment = this.curve.KeyParameters().c(nonce).g();
        Buffer.BlockCopy(commitment, 0, buffer, 0, commitment.Length);
        Buffer.BlockCopy(this.dup.KeyBytes, 0, buffer, 32, 32);
        // This hash covers commitment, public key and message, in that order.
        byte[] challenge = sha512.ComputeHash(buffer);
        challenge = encoding.a(challenge);
        byte[] response = encoding.a(challenge, expandedKey, nonce);
        // The 64-byte signature is the first 32 bytes of buffer, which hold the commitment,
        // followed by the first 32 bytes of response.
        byte[] result = new byte[64];
        Buffer.BlockCopy(buffer, 0, result, 0, 32);
        Buffer.BlockCopy(response, 0, result, 32, 32);
        signature = result;
      }
      return signature;
    }

    public void Verify(byte[] signature, byte[] message) {
      this.dup.Verify(signature, message);
    }

    /// <summary>
    /// With isSeed the key is hashed and clamped exactly as in Sign. Otherwise the raw key goes to
    /// the encoding together with X25519BasePoint.U.
    /// </summary>
    private byte[] DerivePublicKey(byte[] key, bool isSeed) {
      byte[] publicKey;
      if (!isSeed) {
        publicKey = this.curve.Encoding().a(key, global::Devart.Cryptography.Ed.X25519BasePoint.U);
      }
      else {
        using (SHA512 sha512 = SHA512.Create()) {
          byte[] expandedKey = sha512.ComputeHash(key);
          expandedKey[0] = (byte) (expandedKey[0] & 248);
          expandedKey[31] = (byte) (expandedKey[31] & 63);
          expandedKey[31] = (byte) (expandedKey[31] | 64);
          publicKey = this.curve.KeyParameters().c(expandedKey).g();
        }
      }
      return publicKey;
    }

    private bool IsMatchingPublicKey(byte[] publicKey, byte[] privateKey, bool isSeed) {
      byte[] derived = this.DerivePublicKey(privateKey, isSeed);
      // Lengths are compared first; a ConstantTimeEquals result of 1 means the keys match.
      if (publicKey.Length != derived.Length) {
        return false;
      }
      return global::Devart.Cryptography.Ed.EdByteUtils.ConstantTimeEquals(derived, publicKey) == 1;
    }
  }
}
