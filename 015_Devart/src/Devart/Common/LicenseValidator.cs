/*
 * Checks product licence keys and builds a licence record that ValidateLicense reads back.
 * ReadRegistryLicense reads a binary value from a subkey of HKEY_CLASSES_ROOT and hands it, as
 * Base64, to ValidateLicense. EncodeLicense wraps that value with an application name, a flags
 * byte and either a key block from a file beside the assembly or a list of names from another such
 * file. It pads the record to a multiple of 8 bytes, runs it through the shared cipher's a method
 * and returns it as Base64. ValidateLicense runs its input through b and checks the header, the
 * machine code or the names and flags, and finally the day count stored at offset 40. The cipher
 * and the 8-byte machine code are static, so they are built once and shared by every instance.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security;

using Microsoft.Win32;
using Devart.Cryptography;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
    /// <summary>
    /// Methods report through an int: 0 means accepted and any other value names the failed check.
    /// Where licenseIdOut is set, it carries a step number or the name that did not match.
    /// </summary>
    internal class LicenseValidator
    {
        public LicenseValidator() { }

        /// <summary>
        /// Starts true, so the first EncodeLicense looks for a key block. It becomes false once a
        /// call finds neither a block nor a block error, and it stays false for this instance after
        /// that.
        /// </summary>
        private bool usedDTables = true;
		/// <summary>
		/// Eight bytes, filled once by the MachineCode getter and reused by all instances.
		/// </summary>
		private static byte[] machineCode;

		/// <summary>
		/// Bit 4 is set in a 64-bit process. The low bits give the source of the machine code: 1 or
		/// 2 for the first or second registry key tried, 3 for the fallback key.
		/// </summary>
		private static byte machineCodeType;
		protected static LicenseValidator instance;
		/// <summary>
		/// Built and keyed only by the Cipher getter. Because it is static, the first instance to
		/// read Cipher decides the key for all instances.
		/// </summary>
		private static SymmetricCipher cipherInstance;

		protected static Encoding DefaultEncoding {
			get {
				return Encoding.Default;
			}
		}

        /// <summary>
        /// Read only when the shared cipher is first created, so an override has no effect once the
        /// cipher exists.
        /// </summary>
        protected virtual byte[] GetCipherKey() {
        return Encoding.ASCII.GetBytes("CIPHER_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// The first eight bytes of every key that ValidateLicense passes through b must equal
        /// these.
        /// </summary>
        protected virtual byte[] GetHeaderSignature() {
        return new byte[] {232, 43, 85, 244, 200, 43, 77, 240};
        }

        /// <summary>
        /// Passed through LengthPrefixedCipher.DecodeString to give the subkey path that
        /// ReadRegistryLicense opens under ClassesRoot.
        /// </summary>
        protected virtual byte[] GetRegistryKeyPath() {
        return new byte[] {66, 224, 234, 17, 11, 135, 114, 84, 127, 108, 100, 60, 7, 134, 204, 118, 177, 103, 151, 76, 79, 206, 192, 220, 18, 226, 70, 39, 28, 246, 209, 20, 62, 38, 84, 213, 9, 39, 83, 239};
        }

        /// <summary>
        /// The reference block that CheckLicenseKey compares each candidate key block against.
        /// </summary>
        protected virtual byte[] GetVerificationBytes() {
        return new byte[] {125, 68, 255, 57, 213, 57, 196, 206, 45, 86, 211, 92, 160, 189, 198, 183};
        }

		/// <summary>
		/// The text of a licence message; a product's message provider gives its own wording.
		/// </summary>
		internal virtual string BuildLicenseKey(int messageId, string argument) {
			return argument == null ? "License check failed (" + messageId + ")." : "License check failed (" + messageId + "): " + argument;
		}

		/// <summary>
		/// The base returns an empty string; ProductLicense stores whatever this returns.
		/// </summary>
		internal virtual string GetLicenseCheckDescription(int licenseVal, string providerId) {
			return "";
		}

		/// <summary>
		/// Returns null when the location is empty or the list file is missing. Otherwise each line
		/// is cut to its file-name part and trimmed, and blank lines are dropped; for example
		/// "C:\bin\App.exe  " becomes "App.exe".
		/// </summary>
		internal string[] ReadLicenseFileLines(string assemblyLocation) {
			if (assemblyLocation == null || assemblyLocation == "") {
				return null;
			}

			string tableFile = Path.Combine(Path.GetDirectoryName(assemblyLocation), this.LicenseFileName);
			if (!File.Exists(tableFile)) {
				return null;
			}

			StreamReader reader = null;
			ArrayList tables = new ArrayList();

			try {
				// ASCII is used unless a byte-order mark at the start of the file says otherwise.
				reader = new StreamReader(tableFile, Encoding.ASCII, true, 512);
				string line;
				while ((line = reader.ReadLine()) != null) {
					line = Path.GetFileName(line).Trim();
					if (line != "") {
						tables.Add(line);
					}
				}
			} finally {
				reader.Close();
			}
			return (string [])tables.ToArray(typeof(string));
		}

		/// <summary>
		/// Returns 0 with key null when there is no location or no block file. Returns 0 with key
		/// set to the first Base64 line that passes CheckLicenseKey, or 2 when no line passes. A
		/// line that is not Base64 throws out of this method.
		/// </summary>
		protected int ReadValidLicenseBlock(string assemblyLocation, out byte [] key) {
			key = null;

			if (assemblyLocation == null || assemblyLocation == "") {
				return 0;
			}
			string licenseFile = Path.Combine(Path.GetDirectoryName(assemblyLocation), LicenseBlockFileName);
			if (!File.Exists(licenseFile)) {
				return 0;
			}

			StreamReader reader = null;
			string str = null;
			try {
				reader = new StreamReader(licenseFile, Encoding.ASCII, true, 512);
				while ((str = reader.ReadLine()) != null) {
					byte [] current = Convert.FromBase64String(str);
					if (CheckLicenseKey(current)) {
						key = current;
						break;
					}
				}
			} finally {
				reader.Close();
			}
			
			if (key == null) {
				return 2;
			}
			return 0;
		}
		
		/// <summary>
		/// Runs both the reference bytes and the candidate through b; each then starts with a
		/// 2-byte little-endian length. Candidate bytes 2 to 5 give a shift, and the shift is
		/// subtracted from every later byte. The first len reference bytes after its length prefix
		/// must then equal the candidate bytes from index 6. For example, reference bytes 4,0 give
		/// len 4, so reference[2..5] is compared with candidate[6..9].
		/// </summary>
		private bool CheckLicenseKey(byte [] key) {
			int keyLen = 0;
			SymmetricCipher des = Cipher;
            byte [] mktByte = GetVerificationBytes();
            // The candidate must be longer than the reference, so the comparison below stays
            // inside the buffer.
            if (key == null || key.Length <= mktByte.Length)
				return false;

			byte [] tmpBuffer = new byte[mktByte.Length];
			byte [] decryptedKey = new byte[key.Length];

            des.b(mktByte, 0, tmpBuffer.Length, tmpBuffer, 0, new byte[8]);
			des.b(key, 0, decryptedKey.Length, decryptedKey, 0, new byte[8]);

			int len = (tmpBuffer[1] << 8)|tmpBuffer[0];
			int realLen = (decryptedKey[1] << 8)|decryptedKey[0];
			// Rejects lengths that overrun their own buffers, and a candidate whose declared
			// length is shorter than the reference's.
			if (len > tmpBuffer.Length - 2|| realLen > decryptedKey.Length - 2 || len > realLen) {
				return false;
			}
			keyLen = 2;
            // The shift is assembled little-endian, but the byte cast in the loop means only its
            // low 8 bits change each byte.
            int shift = (decryptedKey[keyLen + 3] << 24) | (decryptedKey[keyLen + 2] << 16) | (decryptedKey[keyLen + 1] << 8) | decryptedKey[keyLen];
            keyLen += 4;
            for (int i = keyLen; i < decryptedKey.Length; i++)
            {
                byte tmp = (byte)(decryptedKey[i] - shift);
                decryptedKey[i] = tmp;
            }

			for(int i = 0; i < len; i++) {
				if ( tmpBuffer[i + 2]!= decryptedKey[keyLen + i]) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Record layout: bytes 0-1 total length (filled in at the end), byte 2 version, bytes 3-4
		/// payload length, then the payload. A 256-byte zero-filled name follows, then the flags
		/// byte, then either a 2-byte-length key block or a count byte with zero-terminated names.
		/// Zero padding and the trailer 0x53 0xA9 close it. ValidateLicense reads these same
		/// offsets when checkTrial is true.
		/// </summary>
		public int EncodeLicense(string keySrc, string assemblyLocation, out string message, out string licenseIdOut) {
            licenseIdOut = null;
            
			MemoryStream ms = new MemoryStream();
			message = null;
            byte[] stream = null;
            // A null or non-Base64 message throws inside the try below and leaves stream null.
            int res = ReadRegistryLicense(out message, out licenseIdOut);
            try
            {
                stream = Convert.FromBase64String(message);
            }
            catch { }
            // Having no payload is not allowed to count as success; it becomes result 2 with id
            // "10".
            if (stream == null && res == 0)
            {
                licenseIdOut = "10";
                res = 2;
            }
			int len;
			if (stream == null) {
				len = 0;
			}
			else {
				// Only a nonzero registry result changes the payload. Bytes 19-26 receive the
				// machine code and byte 27 its type, or 255 when there is no machine code; the
				// bytes are then run through a again.
				if ( 0 != res)
				{
					byte[] inBytes = new byte[stream.Length];
					Cipher.b(stream, 0, stream.Length, inBytes, 0, new byte[8]);
					byte [] mkt = MachineCode;
					if (mkt != null) {
						for(int i = 0; i < 8; i++)
							inBytes[19+i] = mkt[i];
						inBytes[27] = machineCodeType;
					}
					else {
						inBytes[27] = 255;
					}
					stream = new byte[inBytes.Length];
					Cipher.a(inBytes, 0, inBytes.Length, stream, 0, new byte[8]);
				}
				len = stream.Length;
			}

			ms.WriteByte((byte)0x00);
			ms.WriteByte((byte)0x00);
			ms.WriteByte((byte)0x02);         // Version
			ms.WriteByte((byte)len);
			ms.WriteByte((byte)(len >> 8));
			if (stream != null) 
				ms.Write(stream, 0, len);

			// The name is encoded with the system ANSI encoding and cut to 255 bytes. Padding it
			// to 256 means at least one zero always ends it.
			byte[] ansi = Encoding.Default.GetBytes(keySrc);
			int assemblyNameLen = ansi.Length;
			if (assemblyNameLen > 255)
				assemblyNameLen = 255;
			ms.Write(ansi, 0, assemblyNameLen);
			for(int i = 0; i < 256 - assemblyNameLen; i++) 
				ms.WriteByte(0);

			byte[] bt = null;
			// This call can clear usedDTables, and the flag tests below read HasEmbeddedBlock
			// again, so they see the updated value.
			if (HasEmbeddedBlock)
			{
				int blockRes = ReadValidLicenseBlock(assemblyLocation, out bt);
				usedDTables = (bt != null || blockRes != 0);
				// A block error replaces only a successful result, and its id is "13".
				if (blockRes != 0 && res == 0)
				{
					res = blockRes;
					licenseIdOut = "13";
				}
			}
         
            // Bits 0x01 and 0x04 are always set; UseExtendedFlags adds 0x02. For the base class
            // with no block and result 0 the byte is 0x05. With a block and result 2 it is 0x3D.
            byte flags = 5;
            if (UseExtendedFlags)
                flags |= 3;
            switch (res)
            {
                // Results 0 and 3 leave 0x08 clear. Any other result sets it, and ValidateLicense
                // then returns 9.
                case 0:
                case 3:
                    break;
                default:
                    flags |= 8;
                    break;
            }

            bool validateType = IsPrimaryLicense;
            // Bit 0x10 makes ValidateLicense skip its name checks, and 0x20 tells it a key block
            // follows the flags byte.
            if (!validateType || HasEmbeddedBlock)
                flags |= 0x10;
            if (HasEmbeddedBlock)
                flags |= 0x20;
            ms.WriteByte(flags);
            if (HasEmbeddedBlock && bt != null)
            {
                ms.WriteByte((byte)bt.Length);
                ms.WriteByte((byte)(bt.Length >> 8));
                ms.Write(bt, 0, bt.Length);
            }

            if (validateType && !HasEmbeddedBlock)
            {
                string[] assemblyList = ReadLicenseFileLines(assemblyLocation);
                int assemblyListSize;
                if (assemblyList == null)
                    assemblyListSize = 0;
                else
                    assemblyListSize = assemblyList.Length;
                // The name count fits in one byte, and each name is followed by a zero terminator.
                ms.WriteByte((byte)assemblyListSize);
                for (int i = 0; i < assemblyListSize; i++)
                {
                    ansi = Encoding.Default.GetBytes(assemblyList[i]);
                    ms.Write(ansi, 0, ansi.Length);
                    ms.WriteByte((byte)0);
                }
            }

            // Rounds the length up to the smallest multiple of 8 that leaves room for the 2-byte
            // trailer. With 300 bytes written it pads to 302, and the trailer brings the record to
            // 304; with 303 bytes the record ends at 312.
            int remaining = ((int)(ms.Length + 2 - 1) / 8 + 1) * 8;
            while (ms.Length + 2 < remaining)
                ms.WriteByte(0);
            // Read back by ValidateLicense as the little-endian value 0xA953 in the last two
            // bytes.
            ms.WriteByte((byte)0x53);
            ms.WriteByte((byte)0xA9);

            byte[] buf = new byte[ms.Length];
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(buf, 0, buf.Length);
            // Overwrites the two leading zeros with the padded total, which ValidateLicense reads
            // as len.
            buf[0] = (byte)(remaining);
            buf[1] = (byte)(remaining >> 8);

			SymmetricCipher des = Cipher;
			byte[] doutbuf = new byte[buf.Length];
			des.a(buf, 0, buf.Length, doutbuf, 0, new byte[8]);
			message = Convert.ToBase64String(doutbuf, 0, doutbuf.Length);
            return res;
        }

		/// <summary>
		/// When true and no key block is used, the name list is appended and 0x10 stays clear.
		/// </summary>
		protected virtual bool IsPrimaryLicense
		{
			get {
				return true;
			}
		}

		/// <summary>
		/// Adds flag 0x02, which ValidateLicense reads as compile mode; in that mode the 365000-day
		/// marker returns 0 instead of 4.
		/// </summary>
		protected virtual bool UseExtendedFlags
		{
			get {
				return false;
			}
		}

		protected virtual bool HasEmbeddedBlock
		{
			get {
				return usedDTables;
			}
		}

        /// <summary>
        /// Returns 11 with the exception message when opening the key is refused. Returns 1 when
        /// the key or its default binary value is missing. Otherwise it returns ValidateLicense's
        /// result for the whole value with checkTrial false, and message holds the value as Base64.
        /// </summary>
        public int ReadRegistryLicense(out string message, out string licenseOut) {
            licenseOut = null;
            message = null;
			byte [] storageKeyByte = null;
			
			byte [] serverKeyByte = GetRegistryKeyPath();
			RegistryKey machineKey = null;

			try {
				machineKey = Registry.ClassesRoot.OpenSubKey(LengthPrefixedCipher.DecodeString(serverKeyByte));
			} catch (SecurityException ex) {
				licenseOut = ex.Message;
				return 11;
			}
			
			if (machineKey == null)
				return 1;
			try {
				// The default value is read; a value that is not a byte array counts as missing.
				storageKeyByte = machineKey.GetValue(null) as byte[];
			} finally {
				machineKey.Close();
			}
			if (storageKeyByte == null)
				return 1;

			message = Convert.ToBase64String(storageKeyByte, 0, storageKeyByte.Length);
            return ValidateLicense(message, null, false, out licenseOut);
        }
		
		/// <summary>
		/// Returns the text before the first zero within size bytes. If no zero is found, len stays
		/// 0 and the result is empty: "Ab\0" gives "Ab", while "Abc" with size 3 gives "".
		/// </summary>
		private string GetString(byte[] buf, int offset, int size) {
			int len = 0;
			for(int i = 0; i < size; i++) {
				if (buf[offset + i] == 0) {
					len = i;
					break;
				}
			}
			return DefaultEncoding.GetString(buf, offset, len);
		}

        /// <summary>
        /// Joins the simple name before the first comma of FullName with the extension of the file.
        /// The extension comes from Location, or from ManifestModule.ScopeName when Location throws
        /// or is empty. "MyApp, Version=..." at "...\MyApp.exe" gives "MyApp.exe".
        /// </summary>
        internal static string GetAssemblyFileName(Assembly assembly)
        {
            string fullName = assembly.FullName;
            string location = null;
            try
            {
                location = assembly.Location;
            }
            catch { }
            if (location == null || location == "") {
                location = assembly.ManifestModule.ScopeName;
            }
			return fullName.Substring(0, fullName.IndexOf(',')) + Path.GetExtension(location);
        }
        
        public int ValidateLicenseForAssembly(string licenseKey, Assembly assembly, bool checkTrial, out string appNameOut, out string licenseIdOut)
        {
            if (assembly != null)
            {
                // A null assembly passes a null appName to ValidateLicense.
                appNameOut = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));
            }
            else
            {
                appNameOut = null;
            }

            return ValidateLicense(licenseKey, appNameOut, checkTrial, out licenseIdOut);
        }

        /// <summary>
        /// Returns 1 for an empty key or an unavailable machine code, and 2 for a malformed or
        /// mismatched key. Returns 9 for a short payload or flag 0x08, 6 or 7 for name mismatches,
        /// 4 for the 365000-day marker outside compile mode, and 3 for a failed date check.
        /// </summary>
        public int ValidateLicense(string licenseKey, string appName, bool checkTrial, out string licenseIdOut)
        {
            licenseIdOut = null;
			if (licenseKey == null || licenseKey == "")
				return 1;

			byte[] binLicKey = null;
			
			try {
				binLicKey = Convert.FromBase64String(licenseKey);
			}
			catch {}
			
			if (binLicKey == null)
			{
				licenseIdOut = "1";
				return 2;
			}

            SymmetricCipher des = Cipher;
			byte [] inBytes = null;
			byte [] decryptedKey;
			int len;
			// A plain key is the whole Base64 value, must be at least 48 bytes long, and is run
			// through b in one pass.
			if (!checkTrial) {
				decryptedKey = new byte[binLicKey.Length];
				if (binLicKey.Length < 48) {
					licenseIdOut = "2";
					return 2;
				}
				des.b(binLicKey, 0, binLicKey.Length, decryptedKey, 0, new byte[8]);
			}
			else {
				// A record from EncodeLicense goes through b once as a whole. Its payload, at
				// offset 5 with the length from bytes 3-4, then goes through b again.
				inBytes = new byte[binLicKey.Length];
				des.b(binLicKey, 0, binLicKey.Length, inBytes, 0, new byte[8]);
				len = (inBytes[1] << 8)|inBytes[0];
				if (len > inBytes.Length) {
					licenseIdOut = "3";
					return 2;
				}
				if (((inBytes[len-1] << 8)|inBytes[len-2]) != 0xA953) {
					licenseIdOut = "4";
					return 2;
				}
				int realLen = (inBytes[4] << 8)|inBytes[3];
				// A payload under 48 bytes returns 9 rather than 2.
				if (realLen < 48) {
					licenseIdOut = "4";
					return 9;
				}
				decryptedKey = new byte[realLen];
				des.b(inBytes, 5, decryptedKey.Length, decryptedKey, 0, new byte[8]);
			} // if (!checkTrial)
			
			byte [] etk = GetHeaderSignature();
			for(int i = 0; i < etk.Length; i++)
			{
				if (etk[i] != decryptedKey[i])
				{
					licenseIdOut = "5";
					return 2;
				}
			}

            bool assemplyCompileMode = false;

            if (!checkTrial)
            {
                // Bytes 8 and 9 must be 1 and 8, and bytes 10-17 are compared with the machine
                // code. On a mismatch the check still passes when byte 18 differs from
                // machineCodeType, or when the type is 3. For example, stored type 1 with local
                // type 1 fails with "7", while stored 2 with local 1 is accepted.
                if (decryptedKey[8] != 1 || decryptedKey[9] != 8)
                {
					licenseIdOut = "6";
					return 2;
                }
                byte[] mrt = MachineCode;
                if (mrt == null || mrt.Length != 8)
                    return 1;
                for (int i = 0; i < 8; i++)
                {
                    if (decryptedKey[i + 10] != mrt[i])
                    {
                        if (decryptedKey[18] != machineCodeType || machineCodeType == 3)
                            break;
						licenseIdOut = "7";
						return 2;
                    }
                }
                assemplyCompileMode = false;
            }
            else
            {
                // The name field follows the payload, and the flags byte follows the 256-byte
                // name.
                int assemblyHeaderPos = 5 + decryptedKey.Length;
                int headerPos = assemblyHeaderPos + 256;

                assemplyCompileMode = (inBytes[headerPos] & 0x02) != 0;

                if (inBytes[2] == 0)
                    return 2;

				// With 0x10 clear, records of version 2 or later list names after the flags. The
				// entry assembly's file name must match one of them, ignoring case, or 6 is
				// returned with that name. An empty entry moves the offset past its terminator
				// only.
				if ((inBytes[headerPos] & 0x10) == 0)
				{
					int assemblyNumber = 0;
					Assembly currentAssembly = Assembly.GetEntryAssembly();
					if (inBytes[2] >= 2)
					{
						int offset = headerPos + 1;
						assemblyNumber = (int)(inBytes[offset++]);
						bool found = false;
						if (assemblyNumber > 0 && currentAssembly != null)
						{
							for(int i = 0; i < assemblyNumber; i++)
							{
								string assemblyName = GetString(inBytes, offset, inBytes.Length - offset);
								offset++;

								if (assemblyName != null && assemblyName != "")
								{
									offset += assemblyName.Length;
									if (String.Compare(assemblyName, GetAssemblyFileName(currentAssembly), true, CultureInfo.InvariantCulture) == 0)
									{
										found = true;
										break;
									}
								}
							}
							if (!found)
							{
								licenseIdOut = GetAssemblyFileName(currentAssembly);
								return 6;
							}
						}
					}

					// With flag 0x04 set, this decoded name is also accepted as appName.
					byte[] encodedName = new byte[] {79, 137, 36, 89, 85, 59, 42, 13, 42, 95, 8, 202, 6, 182, 43, 128};
					bool useAssemlyName = (inBytes[headerPos] & 0x04) != 0;
					// When no names are listed, the entry assembly's simple name must equal
					// appName.
					if (currentAssembly != null && assemblyNumber == 0 &&
						String.Compare(currentAssembly.GetName().Name, appName, true, CultureInfo.InvariantCulture) != 0)
					{
						licenseIdOut = currentAssembly.GetName().Name;
						return 6;
					}
					// The stored name must equal appName under the current culture, ignoring case,
					// or 7 is returned.
					if(String.Compare(GetString(inBytes, assemblyHeaderPos, 255), appName, StringComparison.CurrentCultureIgnoreCase) != 0)
					{
						if (!useAssemlyName || String.Compare(appName, LengthPrefixedCipher.DecodeString(encodedName), StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							licenseIdOut = appName;
							return 7;
						}
					}
				}
				// A key block follows the flags: a 2-byte length is bounds-checked against the
				// record, then the block must pass CheckLicenseKey.
				if ((inBytes[headerPos] & 0x20) != 0)
				{
					int keyOffset = headerPos + 1;
					int streamKeyLen = (inBytes[keyOffset+1] << 8) | (inBytes[keyOffset]);
					if (streamKeyLen + keyOffset + 2 > inBytes.Length)
					{
						licenseIdOut = "11";
						return 2;
					}
					byte [] binTables = new byte[streamKeyLen];
					Buffer.BlockCopy(inBytes, keyOffset + 2, binTables, 0, binTables.Length);
					if (!CheckLicenseKey(binTables))
					{
						licenseIdOut = "12";
						return 2;
					}
				}
				if ((inBytes[headerPos] & 0x08) != 0)
					return 9;
            }
            

			// Reads an 8-byte double at offset 40 of the decrypted key. A value within 1 of 365000
			// is a marker that skips the date test.
			double days = GetDoubleFromBytes(decryptedKey, 40);
			DateTime today = DateTime.Today;
			if (days > 364999 && days < 365001) {
				if (assemplyCompileMode)
					return 0;
				else
					return 4;
			}

			bool checkOk = true;
			// Values outside this range return 3. Otherwise the check passes only when (int)days
			// is between today's day count since 1899-12-30 and 29 below it. A value equal to that
			// count shifts today to 1900-01-01 and passes; one above it lands in 1899, and one 30
			// below it lands on January 31, so both fail.
			if (days < -657435 || days > 2958466) {
				checkOk = false;
			}
			else {
				today = today.AddDays( - (int)days + 2);
				if (today.Year != 1900 || (today.Month > 1 || today.Day > 30))
					checkOk = false;
			}
			if (!checkOk) {
				return 3;
			}
			return 0;
        }

		/// <summary>
		/// Reads a little-endian IEEE double; on a big-endian host the 8 bytes are reversed first.
		/// </summary>
		private static double GetDoubleFromBytes(byte [] key, int pos) {
			if (!BitConverter.IsLittleEndian) {
				byte [] tmp = new byte[8];
				int j = pos + 7;
				for(int i = 0; i < 8; i++) {
					tmp[i] = key[j--];
				}
				key = tmp;
				pos = 0;
			}
			return BitConverter.ToDouble(key, pos);
		}

		/// <summary>
		/// Computed once under a lock and cached in the static field. A string value is read from
		/// the first of two HKLM keys that has it, with a different pair for 64-bit and 32-bit
		/// processes. If neither has it, three values of a fallback key are joined. The text, cut
		/// to 30 characters, keys a new cipher, and an 8-byte seed is run through it to give the
		/// code.
		/// </summary>
		private byte[] MachineCode
		{
			get
			{
				lock (this)
				{
					byte[] res = LicenseValidator.machineCode;
					if (res != null)
						return res;

					byte [] ansiStr = null;
			        ArrayList byteMtks = new ArrayList();
		            if (IntPtr.Size == 8) {
		                byte[] bt1 = new byte[]{137, 148, 139, 180, 142, 206, 60, 16, 70, 210, 163, 247, 158, 118, 163, 172, 71, 182, 174, 238, 103, 244, 173, 140, 198, 6, 46, 135,
		                                           240, 152, 94, 1, 193, 147, 102, 39, 25, 189, 30, 72, 164, 91, 249, 118, 75, 78, 145, 154, 165, 149, 124, 122, 22, 100, 73, 29};

		                
		                byte[] bt2 = new byte[]{58, 167, 137, 127, 189, 20, 60, 240, 154, 124, 50, 189, 139, 128, 168, 125, 25, 247, 7, 110, 138, 121, 161, 213, 184, 244, 38, 176, 99, 242, 149, 156,
		                                            100, 81, 164, 144, 244, 180, 67, 235, 252, 5, 219, 177, 36, 197, 78, 165, 5, 8, 23, 30, 225, 5, 189, 149, 187, 206, 49, 226, 32, 116, 56, 191};
		                byteMtks.Add(bt1);
		                byteMtks.Add(bt2);
		            }
		            else {
		                byteMtks.Add(new byte[]{103, 26, 209, 7, 170, 211, 50, 25, 192, 11, 80, 22, 33, 98, 6, 241, 95, 188, 52, 186, 32, 167, 78, 246, 71, 81, 31, 137, 
		                                            195, 163, 240, 202, 133, 66, 57, 109, 110, 224, 3, 90, 127, 52, 62, 253, 193, 192, 37, 172});
		                byteMtks.Add(new byte[]{48, 36, 79, 47, 67, 162, 135, 100, 135, 175, 66, 171, 148, 19, 226, 228, 
		                                            168, 104, 99, 126, 167, 202, 221, 41, 170, 43, 245, 119, 227, 245, 5, 222, 6, 249, 209, 28, 25, 42, 175, 198, 165, 239, 89, 225, 23, 229, 168, 184});
		            }

					byte[] valueName = new byte[] {
						146, 217, 33, 147, 63, 49, 86, 165, 137, 244, 29, 158, 254, 146, 160, 104
					};

					string bios = null;
		            

					machineCodeType = (IntPtr.Size == 8) ? (byte)4 : (byte)0;

					int i;
					RegistryKey regKey;
		            for (i = 0; i < byteMtks.Count; i++) {
						regKey = Registry.LocalMachine.OpenSubKey(LengthPrefixedCipher.DecodeString((byte[])byteMtks[i]));
		                if (regKey != null) {
			                try {
								bios = regKey.GetValue(LengthPrefixedCipher.DecodeString(valueName)) as string;
							}
							finally {
								regKey.Close();
							}
		                    if (bios != null) {
		                        // i is 0 or 1 here, so the low bits become 1 or 2.
		                        machineCodeType |= (byte)(i + 1);
		                        break;
		                    }
		                }
		            }

					if (bios == null) {
		                machineCodeType |= 3;
		                if (IntPtr.Size == 8) {
		                    ansiStr = new byte[] { 58, 167, 137, 127, 189, 20, 60, 240, 154, 124, 50, 189, 139, 128, 168, 125, 25, 247, 7, 110, 138, 121, 161, 213, 
		                                               184, 244, 38, 176, 99, 242, 149, 156, 100, 81, 164, 144, 244, 180, 67, 235, 252, 5, 219, 177, 36, 197, 78,
		                                               165, 5, 8, 23, 30, 225, 5, 189, 149, 187, 206, 49, 226, 32, 116, 56, 191 };
		                }
		                else {
		                    ansiStr = new byte[] { 48, 36, 79, 47, 67, 162, 135, 100, 135, 175, 66, 171, 148, 19, 226, 228, 168, 104, 99, 
		                                               126, 167, 202, 221, 41, 170, 43, 245, 119, 227, 245, 5, 222, 6, 249, 209, 28, 25, 42, 175, 198, 165, 239, 89, 225, 23, 229, 168, 184 };
		                }
		                regKey = Registry.LocalMachine.OpenSubKey(LengthPrefixedCipher.DecodeString(ansiStr));
		                // Returns null without caching when the fallback key is missing, so the
		                // next read tries again.
		                if (regKey == null) 
							return null;
		                try {
		                    byte[][] subKeys = new byte[][] {
								new byte[] { 130, 84, 160, 167, 48, 25, 223, 219, 229, 179, 88, 73, 232, 38, 248, 37, 68, 74, 217, 57, 218, 140, 57, 69 },
								new byte[] { 47, 193, 13, 9, 98, 139, 30, 49, 110, 81, 52, 81, 34, 224, 222, 165 },
								new byte[] { 197, 206, 29, 171, 22, 175, 101, 157, 217, 22, 28, 108, 55, 41, 242, 155, 24, 44, 52, 78, 201, 62, 25, 2 }
							};
		                    // Missing values are skipped; if all are missing, the empty text still
		                    // yields a code.
		                    bios = "";
		                    for (i = 0; i < subKeys.Length; i++) {
		                        object val = regKey.GetValue(LengthPrefixedCipher.DecodeString(subKeys[i]));
		                        if (val != null)
		                            bios = bios + val.ToString();
		                    }
		                }
		                finally {
		                    regKey.Close();
		                }
		            }
					if (bios.Length > 30)
						bios = bios.Substring(0, 30);
					
					byte[] biosBytes = DefaultEncoding.GetBytes(bios);
					if (biosBytes == null)
						return null;

					SymmetricCipher des = new SymmetricCipher();
					des.b(biosBytes);
					machineCode = new byte[8];
					byte [] seed = new byte[] { 160, 156, 123, 139, 42, 56, 43, 87 };
					des.a(seed, 0, seed.Length, machineCode, 0, new byte[8]);
					return machineCode;
				}
			}
        }

		/// <summary>
		/// Creates a base LicenseValidator on the first call, under a type lock, and returns that
		/// same object on every later call.
		/// </summary>
		public static LicenseValidator GetInstance()
		{
			lock(typeof(LicenseValidator)) {
				if (instance == null) {
					instance = new LicenseValidator();
				}
				return instance;
			}
		}

		/// <summary>
		/// Built at most once for all instances and handed to each caller afterwards.
		/// </summary>
		private SymmetricCipher Cipher
		{
			get
			{
				lock (this)
				{
					if (cipherInstance != null)
						return cipherInstance;

					// Keyed before it is shared, so a key that cannot be had leaves no keyless cipher behind.
					SymmetricCipher cipher = new SymmetricCipher();
					cipher.b(GetCipherKey());
					cipherInstance = cipher;

					return cipherInstance;
				}
			}
		}

		/// <summary>
		/// The list file that ReadLicenseFileLines reads from beside the assembly.
		/// </summary>
		protected virtual string LicenseFileName {
			get {
				return LengthPrefixedCipher.DecodeString(new byte[] {23, 92, 239, 149, 235, 66, 187, 65, 108, 226, 84, 205, 190, 138, 68, 139, 0, 11, 231, 116, 237, 207, 197, 230});
			}
        }

		/// <summary>
		/// The key-block file that ReadValidLicenseBlock reads from beside the assembly.
		/// </summary>
		protected virtual string LicenseBlockFileName {
			get {
				return LengthPrefixedCipher.DecodeString(new byte[] {254, 230, 177, 206, 187, 33, 180, 133, 11, 133, 96, 115, 33, 165, 13, 148});
			}
		}
    }
}
