/*
 * Obtains and caches CryptoAPI provider handles through one process-wide CryptoProviderContext
 * instance. GetProviderHandle and GetProviderType acquire a handle without a container name;
 * GetContextHandle acquires one for a container named from a per-process GUID, the user's domain
 * and name, and the process id when running as a service. AcquireContext tries the types in
 * providerTypes in order and records a failure permanently, so after one unsuccessful attempt each
 * later call that finds a zero handle throws. ReleaseContexts asks CryptoAPI to delete the
 * container keyset.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace Devart.Cryptography
{
    internal sealed class NativeConstants
    {
        // Fields
        public const CharSet CryptCharSet = CharSet.Ansi;
        public const string Crypt32Library = "crypt32.dll";
        public const string AdvApi32Library = "advapi32.dll";
        /// <summary>
        /// providerTypes lists 0x18 before 1, so ProvRsaAes is tried before ProvRsaFull.
        /// </summary>
        public const int ProvRsaFull = 1;
        public const int ProvRsaAes = 0x18;
        /// <summary>
        /// Error codes compared against Marshal.GetLastWin32Error; NteBadKeyset makes
        /// AcquireContext create a new keyset.
        /// </summary>
        public const int NteBadKeyset = -2146893802;
        public const int NteExists = -2146893809;
        public const uint CryptVerifyContext = 0xf0000000;
        public const int CryptNewKeyset = 8;
        public const uint CryptDeleteKeyset = 0x10;
        public const int CryptMachineKeyset = 0x20;
        public const int CryptSilent = 0x40;
        public const int CryptVolatile = 0x1000;
        public const int CryptExportable = 1;
        public const int AlgTypeAny = 0;
        public const int AlgTypeDss = 0x200;
        public const int AlgTypeRsa = 0x400;
        public const int AlgTypeBlock = 0x600;
        public const int AlgTypeStream = 0x800;
        public const int AlgTypeDh = 0xa00;
        public const int AlgTypeSecureChannel = 0xc00;
        public const int AlgClassAny = 0;
        public const int AlgClassSignature = 0x2000;
        public const int AlgClassMsgEncrypt = 0x4000;
        public const int AlgClassDataEncrypt = 0x6000;
        public const int AlgClassHash = 0x8000;
        public const int AlgClassKeyExchange = 0xa000;
        public const int AlgClassAll = 0xe000;
        public const int AlgSidAny = 0;
        public const int AlgSidMd2 = 1;
        public const int AlgSidMd4 = 2;
        public const int AlgSidMd5 = 3;
        public const int AlgSidSha1 = 4;
        public const int AlgSidAes128 = 14;
        public const int AlgSidAes192 = 15;
        public const int AlgSidAes256 = 0x10;
        public const int AtSignature = 2;
        public const int AtKeyExchange = 1;
        public const int CalgRsaKeyx = 0xa400;
        public const int CalgAes128 = 0x660e;
        public const int CalgAes192 = 0x660f;
        public const int CalgAes256 = 0x6610;
        public const int CalgRc2 = 0x6602;
        public const int CalgRc4 = 0x6801;
        public const int ErrorMoreData = 0xea;

        // Methods
        private NativeConstants() { }
    }

    internal class CryptoProviderContext
    {
        // Fields
        private IntPtr providerHandle;
        private IntPtr containerHandle;
        private bool acquireFailed;
        private int providerType;
        /// <summary>
        /// Tried in this order; the values equal ProvRsaAes and ProvRsaFull.
        /// </summary>
        private static int[] providerTypes = new int[] { 0x18, 1 };
        /// <summary>
        /// Generated once per process in braces format, so container names differ from run to run.
        /// </summary>
        private static string containerGuid = Guid.NewGuid().ToString("B");
        /// <summary>
        /// Single shared instance behind all static members; both handle kinds share its lock,
        /// providerType and acquireFailed flag.
        /// </summary>
        private static CryptoProviderContext instance = new CryptoProviderContext();

        // Methods
        internal CryptoProviderContext()
        {
            this.providerHandle = IntPtr.Zero;
            this.containerHandle = IntPtr.Zero;
        }

        ~CryptoProviderContext()
        {
            if (this.providerHandle != IntPtr.Zero)
            {
                AdvApi32.CryptReleaseContext(this.providerHandle, 0);
            }
            // Releases the provider handle first, then deletes the container through
            // ReleaseContexts.
            ReleaseContexts();
        }

        public static void ReleaseContexts()
        {
            if (instance.containerHandle != IntPtr.Zero)
            {
                // CryptDeleteKeyset; for a service, CryptSilent and CryptMachineKeyset (0x40 |
                // 0x20) are added so the delete targets the machine keyset AcquireContext used.
                uint num1 = 0x10;
                if (IsServiceContext())
                {
                    num1 |= (uint)0x60;
                }
                // Deletion is attempted under each provider type; return values are not checked.
                for (int k = 0; k < providerTypes.Length; k++)
                {
                    AdvApi32.CryptAcquireContext(ref instance.containerHandle, GetContainerName(), null, providerTypes[k], num1);
                }
            }
        }

        public static string GetContainerName()
        {
            if (IsServiceContext())
            {
                // The process id keeps separate service processes under the same account from
                // sharing one container.
                return (containerGuid + Environment.UserDomainName + Environment.UserName + Process.GetCurrentProcess().Id);
            }
            return (containerGuid + Environment.UserDomainName + Environment.UserName);
        }

        public static IntPtr GetProviderHandle()
        {
            instance.AcquireContext(ref instance.providerHandle, null);
            return instance.providerHandle;
        }

        public static int GetProviderType()
        {
            instance.AcquireContext(ref instance.providerHandle, null);
            return instance.providerType;
        }

        public static IntPtr GetContextHandle()
        {
            instance.AcquireContext(ref instance.containerHandle, GetContainerName());
            return instance.containerHandle;
        }

        public static bool IsServiceContext()
        {
            // Counts as a service when not interactive on Windows NT 5 or later; this turns on the
            // silent and machine-keyset flags.
            return (!Environment.UserInteractive && (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major >= 5));
        }

        public void AcquireContext(ref IntPtr phProv, string szProvider)
        {
            // Double-checked: the unlocked test skips the lock once a handle exists, and the test
            // is repeated under the lock so two threads cannot both acquire.
            if (phProv == IntPtr.Zero)
            {
                object syncRoot = this;
                Monitor.Enter(syncRoot);
                try
                {
                    if ((phProv == IntPtr.Zero) && !acquireFailed)
                    {
                        uint num1 = 0;
                        uint num2 = 0;
                        if (IsServiceContext())
                        {
                            // CryptSilent and CryptMachineKeyset.
                            num1 = 64;
                            num2 = 0x20;
                        }
                        for (int k = 0; k < providerTypes.Length; k++)
                        {
                            uint num3 = num1 | num2;
                            // Set before each attempt, so after a success it names the type that
                            // worked.
                            providerType = providerTypes[k];
                            if (AdvApi32.CryptAcquireContext(ref phProv, szProvider, null, providerTypes[k], num3) == 0)
                            {
                                // NteBadKeyset means the keyset does not exist yet, so the call is
                                // retried with CryptNewKeyset (8) to create it.
                                if (Marshal.GetLastWin32Error() == -2146893802)
                                {
                                    AdvApi32.CryptAcquireContext(ref phProv, szProvider, null, providerTypes[k], num3 | 8);
                                }
                                else if (num2 != 0)
                                {
                                    // Any other failure while the machine-keyset flag is set
                                    // retries once with only the silent flag, again creating the
                                    // keyset if it is missing.
                                    num3 = num1;
                                    if ((AdvApi32.CryptAcquireContext(ref phProv, szProvider, null, providerTypes[k], num3) == 0) && (Marshal.GetLastWin32Error() == -2146893802))
                                    {
                                        AdvApi32.CryptAcquireContext(ref phProv, szProvider, null, providerTypes[k], num3 | 8);
                                    }
                                }
                            }
                            if (phProv != IntPtr.Zero)
                            {
                                break;
                            }
                        }
                        if (phProv == IntPtr.Zero)
                        {
                            // acquireFailed is never reset, so later calls throw without trying
                            // CryptoAPI again, even for the other handle.
                            acquireFailed = true;
                            providerType = 0;
                        }
                    }
                    if (acquireFailed)
                    {
                        // Only reached while this handle is still zero, so a handle already
                        // obtained keeps being returned.
                        throw new CryptographicException("Couldn't acquire crypto service provider context.");
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }
    }
}
