/*
 * Computes an HMAC over any wrapped HashAlgorithm using a 64-byte block. The key, hashed first if
 * it is longer than 64 bytes, is zero-padded into _oPad. That block is XORed with 0x36 for the
 * inner hash and with 0x5C for the outer hash. HashCore builds the pads and feeds the inner pad on
 * the first data call. HashFinal closes the inner hash, wraps the result in the outer hash, then
 * clears the pad so the next message starts over.
 */
using System;
using System.Security.Cryptography;
using Devart.Common;
using Microsoft.Win32.SafeHandles;

namespace Devart.Cryptography
{
    /// <summary>
    /// Provides HMAC encoding using a specified hash algorithm.
    /// </summary>
    internal sealed class Hmac : KeyedHashAlgorithm
    {
        HashAlgorithm _iHash;
        /// <summary>
        /// _oPad holds the zero-padded key block between HashCore and HashFinal. _iPad holds the
        /// inner pad and is reused for the outer pad.
        /// </summary>
        byte[] _oPad, _iPad;
        bool _hashing;
        bool _disposed;

        public Hmac(HashAlgorithm hash)
            : this(hash, null)
        {
            // Runs after the two-argument constructor, so the key it set is replaced here with the
            // 64 bytes from ByteUtils.GenerateRandomBytes.
            this.HashSizeValue = hash.HashSize;
            this.KeyValue = ByteUtils.GenerateRandomBytes(64);
        }

        public Hmac(HashAlgorithm hash, byte[] key)
        {
            if (hash == null)
                throw new ArgumentNullException();

            if (key == null)
            {
                // A missing key is filled with one hash length of bytes, e.g. 16 bytes for a
                // 128-bit hash.
                key = new byte[hash.HashSize / 8];
                new RNGCryptoServiceProvider().GetBytes(key);
            }

            _iHash = hash;
            this.Key = (byte[])key.Clone();
            _disposed = false;
            _oPad = new byte[64];
            _iPad = new byte[64];
            Initialize();
        }

        public override void Initialize()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);

            _iHash.Initialize();
            _hashing = false;
            State = 0;
            System.Array.Clear(_oPad, 0, _oPad.Length);
        }

        protected override void HashCore(byte[] rgb, int ib, int cb)
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);

            if (!_hashing)
            {
                byte[] block;
                // Hashing the key has to happen before the inner pad is fed, because ComputeHash
                // runs on the same _iHash instance.
                if (Key.Length > 64)
                {
                    block = _iHash.ComputeHash(Key);
                }
                else
                {
                    block = Key;
                }

                System.Array.Copy(block, 0, _oPad, 0, block.Length);
                for (int i = 0; i < 64; i++)
                    _iPad[i] = (byte)(_oPad[i] ^ 0x36);

                _iHash.TransformBlock(_iPad, 0, _iPad.Length, _iPad, 0);
                _hashing = true;
            }
            _iHash.TransformBlock(rgb, ib, cb, rgb, ib);
        }

        protected override byte[] HashFinal()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);

            // Closes the inner hash; empty input never reaches HashCore, so the pads are
            // built and the inner pad absorbed here in that case.
            if (!_hashing)
                HashCore(new byte[0], 0, 0);
            _iHash.TransformFinalBlock(new byte[0], 0, 0);
            byte[] hashval = _iHash.Hash;
            for (int i = 0; i < 64; i++)
                _iPad[i] = (byte)(_oPad[i] ^ 0x5C);

            // Restarts the wrapped hash so the outer pass covers only the outer pad followed by
            // the inner digest.
            _iHash.Initialize();
            _iHash.TransformBlock(_iPad, 0, _iPad.Length, _iPad, 0);
            _iHash.TransformFinalBlock(hashval, 0, hashval.Length);
            hashval = _iHash.Hash;
            System.Array.Clear(_oPad, 0, _oPad.Length);
            _hashing = false;
            return hashval;
        }

        public override int HashSize
        {
            get { return _iHash.HashSize; }
        }

        protected override void Dispose(bool disposing)
        {
            _disposed = true;
            base.Dispose(true);
            _iHash.Clear();
            try
            {
                GC.SuppressFinalize(this);
            }
            catch
            {
            }
        }

        ~Hmac()
        {
            _iHash.Clear();
        }
    }
}
