/*
 * Reports the system's FIPS algorithm policy as 1 (on) or 0 (off), caching the answer in the
 * static state field after the first check; under Mono nothing is checked and -1 is returned. On
 * OS major version 6 or higher it asks bcrypt.dll; below that it reads the Lsa registry key.
 * HashFactory picks the managed Md5Hash only when the result is 1.
 */
using System;
using System.Security;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Cryptography {
	internal class FipsPolicy {
		static int state = -1;

		public static int GetFipsMode() {
			if (state == -1 && Type.GetType("Mono.Runtime") == null) {
				if (Environment.OSVersion.Version.Major >= 6) {
					bool fipsEnabled = false;
					uint res = 0;
					try {
						res = BCryptGetFipsAlgorithmMode(out fipsEnabled);
					}
					catch {
					}
					// A nonzero status other than 0xC0000034, or a true flag, means on. A call
					// that throws leaves res at 0 and the flag false, which gives 0.
					if (((res != 0) && (res != 0xC0000034)) || fipsEnabled) {
						state = 1;
					}
					else {
						state = 0;
					}
				}
				else {
					// The helper's answer is only a default. A FIPSAlgorithmPolicy value that is
					// present replaces it as a raw int, so values other than 0 and 1 pass through
					// unchanged.
					state = (Old_FipsEnabled()) ? 1 : 0;
					using (RegistryKey ccs = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Lsa", false)) {
						if (ccs != null) {
							object obj = ccs.GetValue("FIPSAlgorithmPolicy");
							if (obj != null)
								state = (int)obj;
						}
					}
				}
			}
			return state;
		}

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGetFipsAlgorithmMode")]
		internal static extern uint BCryptGetFipsAlgorithmMode([MarshalAs(UnmanagedType.U1)] out bool fipsEnabled);

		[RegistryPermission(SecurityAction.Assert, Read = @"HKEY_LOCAL_MACHINESystemCurrentControlSetControlLsa")]
		static bool Old_FipsEnabled() {
			try {
				using (RegistryKey CCS = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Lsa", false)) {
					if (CCS == null)
						return false;

					object obj = CCS.GetValue("FIPSAlgorithmPolicy");
					if (obj == null)
						return false;

					if (CCS.GetValueKind("FIPSAlgorithmPolicy") != RegistryValueKind.DWord)
						return true;

					return ((int)obj) != 0;
				}
			}
			catch (SecurityException) {
				return true;
			}
		}
	}
}
