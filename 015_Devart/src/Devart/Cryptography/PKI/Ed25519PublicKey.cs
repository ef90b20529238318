/*
 * Checks Ed25519 signatures against a 32-byte encoded public key and writes that key as raw bytes.
 * Verify first rejects a wrong length or an s with its top bits set, then decodes the key. It
 * hashes R, the key and the message with SHA-512 and passes the digest through the curve encoding.
 * It then combines the digest with the key and s into a point, whose encoding must match R byte
 * for byte.
 */
using System;
using System.Security.Cryptography;

using global::Devart.Cryptography.Ed;

namespace Devart.Cryptography.PKI
{
    internal class Ed25519PublicKey : PublicKeyFormat, IPublicKey
    {
        private const int EncodedPublicKeySize = 32;
        private const int SignatureSize = 64;
        private const int EncodedRSize = 32;
        private const int EncodedSSize = 32;

        public Ed25519PublicKey(byte[] encodedPublicKey)
        {
            _ed = EdCurveRegistry.Find("Ed25519");

            // Only exactly 32 bytes are accepted. The caller's array is stored as is, so later
            // changes to it show through KeyBytes and Verify.
            if (encodedPublicKey.Length != EncodedPublicKeySize)
            {
                throw new Exception("Invalid public key.");
            }

            _encodedPublicKey = encodedPublicKey;
        }

        public override PublicKeyAlgorithm Algorithm
        {
            get { return PublicKeyAlgorithm.ED25519; }
        }

        public byte[] KeyBytes
        {
            get { return _encodedPublicKey; }
        }

        public void Verify(byte[] signature, byte[] message)
        {
            if (signature.Length != SignatureSize)
            {
                throw new PkiException("Failed to verify: bad signature length.");
            }

            // Byte 63 is the last byte of s; if any of its top three bits is set, the signature is
            // rejected before any curve work.
            if (((signature[63] & 0xE0) != 0))
            {
                throw new PkiException("Failed to verify: invalid signature.");
            }

            KeyParameters pubkey;
            try
            {
                // A decode failure of any exception type becomes a PkiException, so callers handle
                // a single type.
                pubkey = _ed.Curve().DecodePubkey(_encodedPublicKey, true);
            }
            catch (Exception e)
            {
                throw new PkiException("Failed to verify: " + e.Message);
            }

            byte[] encodedR = new byte[EncodedRSize];
            byte[] s = new byte[EncodedSSize];

            Buffer.BlockCopy(signature, 0, encodedR, 0, EncodedRSize);
            Buffer.BlockCopy(signature, EncodedRSize, s, 0, EncodedSSize);

            // The buffer is the message length plus 64, because R and the key are 32 bytes each.
            // The message starts at offset 64, which equals EncodedRSize plus the key size.
            byte[] bytesToHash = new byte[message.Length + signature.Length];

            Buffer.BlockCopy(signature, 0, bytesToHash, 0, EncodedRSize);
            Buffer.BlockCopy(_encodedPublicKey, 0, bytesToHash, EncodedRSize, EncodedPublicKeySize);
            Buffer.BlockCopy(message, 0, bytesToHash, EncodedRSize + EncodedRSize, message.Length);

            byte[] messageDigest = null;
            using (SHA512 sha = SHA512.Create())
            {
                messageDigest = sha.ComputeHash(bytesToHash);
            }
            messageDigest = _ed.Encoding().a(messageDigest);

            byte[] EncodedPoint = _ed.KeyParameters().DoubleScalarMultIgnoreSecret(
                pubkey,
                messageDigest,
                s
                ).g();

            // Only a result of 1 counts as a match, so Verify returns normally only when the point
            // encoding equals R.
            if (EdByteUtils.ConstantTimeEquals(encodedR, EncodedPoint) != 1)
            {
                throw new PkiException("Failed to verify");
            }
        }

        public override void WriteTo(KeyWriter pkt)
        {
            pkt.Put(_encodedPublicKey);
        }

        public byte[] Encode(byte[] H)
        {
            return _ed.Encoding().a(H, _encodedPublicKey);
        }

        EdCurveParameters _ed;
        readonly byte[] _encodedPublicKey;
    }
}
