/*
 * Value types used with CryptoAPI certificate and key-provider calls, plus a MessageAuthenticator
 * adapter over a .NET HashAlgorithm. CertPublicKeyInfo copies a certificate's subject public-key
 * fields, CryptProviderInfo carries provider and container names as wide strings, and
 * HashAlgorithmWrapper makes sure the hash is initialized before its first computation.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
    internal struct CertPublicKeyInfo
    {
        // Fields
        public IntPtr algorithmObjectId;
        public int algorithmParametersLength;
        public IntPtr algorithmParametersData;
        public int publicKeyLength;
        public IntPtr publicKeyData;
        public int publicKeyUnusedBits;

        // Methods
        public CertPublicKeyInfo(CertificateInfo cert)
        {
            // Only pointer values are copied, so the memory behind the object identifier,
            // parameters and key must stay valid for as long as this struct is used.
            this.algorithmObjectId = cert.SubjectPublicKeyInfoAlgorithmpszObjId;
            this.algorithmParametersLength = cert.SubjectPublicKeyInfoAlgorithmParameterscbData;
            this.algorithmParametersData = cert.SubjectPublicKeyInfoAlgorithmParameterspbData;
            this.publicKeyLength = cert.SubjectPublicKeyInfoPublicKeycbData;
            this.publicKeyData = cert.SubjectPublicKeyInfoPublicKeypbData;
            this.publicKeyUnusedBits = cert.SubjectPublicKeyInfoPublicKeycUnusedBits;
        }
    }

    internal struct CryptProviderInfo
    {
        /// <summary>
        /// Marshalled as null-terminated UTF-16 strings.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        private string containerName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string providerName;
        public int providerTypeValue;
        public int flags;
        public int keySpec;
        public IntPtr hProv;
        public int reserved;

        public string ContainerName
        {
            get
            {
                return this.containerName;
            }
            set
            {
                this.containerName = value;
            }
        }

        public string ProviderName
        {
            get
            {
                return this.providerName;
            }
            set
            {
                this.providerName = value;
            }
        }
    }

    internal class HashAlgorithmWrapper : MessageAuthenticator
    {
        // Fields
        private HashAlgorithm hashAlgorithm;
        private bool initialized;

        // Methods
        public HashAlgorithmWrapper(HashAlgorithm algorithm)
        {
            this.hashAlgorithm = algorithm;
            this.initialized = false;
        }

        public void Reset()
        {
            this.hashAlgorithm.Initialize();
            // Once Reset has run the flag stays true, so later ComputeHash calls no longer call
            // Initialize themselves.
            this.initialized = true;
        }

        public byte[] ComputeHash(byte[] data)
        {
            if (!this.initialized)
            {
                this.hashAlgorithm.Initialize();
            }
            return this.hashAlgorithm.ComputeHash(data);
        }

        public int BlockSize
        {
            // HashSize is in bits, so this is the digest length in bytes, for example 20 for a
            // 160-bit hash, not an input block size.
            get { return (this.hashAlgorithm.HashSize / 8); }
        }
    }
}
