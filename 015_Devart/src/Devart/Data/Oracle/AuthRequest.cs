/*
 * Builds and parses the authentication exchange. WriteAuth sends the user, privilege flags and a
 * counted list of named key/value entries. Read takes the server's reply and stores the session
 * key, the verifier data and the PBKDF2 counts it finds. The next WriteAuth uses those stored
 * values: it computes a password proof only when GetKeepAlive() is false, so sessionKey must
 * already have been filled by Read. ChangePassword runs one write/read round that adds the new
 * password's proof, then clears newPassword.
 */
using System.Text;

namespace Devart.Data.Oracle
{
	internal class AuthRequest : ConnectionRequestBase
	{
		private bool noCredentials;
		private string newPassword;
		private byte[] clientKey;
		private byte[] encryptedSessionKey;
		private byte[] authData;
		private byte[] derivedKey;
		private byte[] speedyKey;
		private uint verifierType;
		private byte[] verifierData;
		private byte[] cskSalt;
		private int vgenCount;
		private int sderCount;

		/// <summary>
		/// No-credentials form with an empty user and empty passwords. noCredentials makes
		/// WriteAuth use function code 115 and lets Read accept a reply without a session key.
		/// </summary>
		public AuthRequest(OracleConnectMode connectMode, OracleNetSession session) : this("", "", "", connectMode, session)
		{
			this.noCredentials = true;
		}

		public AuthRequest(string user, string password, OracleConnectMode connectMode, OracleNetSession session) : this(user, password, password, connectMode, session)
		{
			this.noCredentials = false;
		}

		public AuthRequest(string user, string password, string newPassword, OracleConnectMode connectMode, OracleNetSession session) : base(user, password, connectMode, session)
		{
			this.noCredentials = false;
			this.newPassword = newPassword;
		}

		public override void Write()
		{
			WriteAuth(false);
		}

		public void ChangePassword(string newPassword)
		{
			// Turning keep-alive off makes WriteAuth compute proofs from the stored session key.
			// The finally block blanks newPassword even when the write or the read throws.
			SetKeepAlive(false);
			this.newPassword = newPassword;
			try
			{
				WriteAuth(true);
				Read();
				userName = newPassword;
			}
			finally
			{
				this.newPassword = "";
			}
		}

		public void WriteAuth(bool changePassword)
		{
			// Code 118 is used only for a keep-alive round with credentials. Credential-less
			// requests and every proof-carrying round use 115.
			if (noCredentials || !GetKeepAlive())
			{
				base.SetFunctionCode(115);
			}
			else
			{
				base.SetFunctionCode(118);
			}
			base.Write();
			byte[] passwordHash = null;
			byte[] newPasswordHash = null;
			if (!GetKeepAlive())
			{
				// The session key length picks the verifier. 16 bytes selects DES and 32 selects
				// AES. More than 32 selects the SHA-1/PBKDF2 path, which also needs verifierType,
				// verifierData, cskSalt, vgenCount and sderCount. Any other length raises a
				// generic error.
				int keyLength = sessionKey.Length;
				if (keyLength == 16)
				{
					passwordHash = DesPasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), sessionKey);
					if (changePassword)
					{
						newPasswordHash = DesPasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), this.TrimQuotes(this.GetNewPassword()), sessionKey);
					}
				}
				else
				{
					if (keyLength != 32)
					{
						if (sessionKey.Length <= 32)
						{
							OracleHelper.ThrowGenericError();
						}
						// speedyKey is an out argument and the other key fields are passed by ref,
						// so this call can set them. encryptedSessionKey and speedyKey are written
						// below as AUTH_SESSKEY and AUTH_PBKDF2_SPEEDY_KEY, and authData is what
						// GetAuthData returns.
						passwordHash = Sha1PasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), ProtocolInfo.ServerTypeCode, this.verifierType, sessionKey, this.verifierData, this.cskSalt, this.vgenCount, this.sderCount, ref this.clientKey, ref this.encryptedSessionKey, ref this.authData, ref this.derivedKey, out this.speedyKey);
						if (changePassword)
						{
							newPasswordHash = Sha1PasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), this.TrimQuotes(this.GetNewPassword()), ProtocolInfo.ServerTypeCode, this.verifierType, sessionKey, this.verifierData, this.cskSalt, this.vgenCount, this.sderCount, ref this.clientKey, ref this.encryptedSessionKey, ref this.authData, ref this.derivedKey, out this.speedyKey);
						}
					}
					else
					{
						passwordHash = AesPasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), sessionKey);
						if (changePassword)
						{
							newPasswordHash = AesPasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.TrimQuotes(this.GetUserName()), this.TrimQuotes(this.GetNewPassword()), sessionKey);
						}
					}
				}
			}

			// The data source string is encoded as the user field. Its presence flag and length go
			// here, and its bytes follow after the entry count.
			byte[] userBytes = ProtocolInfo.ClientNEncoding.GetBytes(this.GetDataSource());
			if (userBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(userBytes.Length);

			OracleConnectMode oracleConnectMode = this.GetConnectMode();
			uint privilegeFlags;
			// Each privileged mode maps to a distinct single-bit value, and every other mode sends
			// 0.
			switch (oracleConnectMode)
			{
				case OracleConnectMode.SysDba:
					privilegeFlags = 32;
					break;
				case OracleConnectMode.SysOper:
					privilegeFlags = 64;
					break;
				case OracleConnectMode.SysAsm:
					privilegeFlags = 4194304;
					break;
				case OracleConnectMode.SysBackup:
					privilegeFlags = 16777216;
					break;
				case OracleConnectMode.SysDg:
					privilegeFlags = 33554432;
					break;
				case OracleConnectMode.SysKm:
					privilegeFlags = 67108864;
					break;
				default:
					privilegeFlags = 0U;
					break;
			}
			// Low flags are ORed in: 1 for keep-alive, 257 (256|1) for a normal proof round and
			// 258 (256|2) for a password change. For example, SysDba without keep-alive and
			// without a change sends 32|257 = 289.
			if (GetKeepAlive())
			{
				privilegeFlags = (privilegeFlags | 1U);
			}
			else if (!changePassword)
			{
				privilegeFlags = (privilegeFlags | 257U);
			}
			else
			{
				privilegeFlags = (privilegeFlags | 258U);
			}
			OutputWriter.WriteUInt32(privilegeFlags);
			OutputWriter.WriteBoolean(true);

			// Counts the key/value entries, since the count is written before them. Client strings
			// count only when non-empty and the proof only when one was computed. Session-key
			// entries count only outside keep-alive. Example: keep-alive with all five client
			// strings non-empty gives 5.
			uint fieldCount = 0U;
			if (OracleHelper.MachineName.Length > 0)
			{
				fieldCount += 1U;
			}
			if (OracleHelper.ApplicationName.Length > 0)
			{
				fieldCount += 1U;
			}
			if (OracleHelper.QualifiedMachineName.Length > 0)
			{
				fieldCount += 1U;
			}
			if (OracleHelper.UserName.Length > 0)
			{
				fieldCount += 1U;
			}
			if (OracleHelper.ProcessThreadId.Length > 0)
			{
				fieldCount += 1U;
			}
			if (passwordHash != null && passwordHash.Length != 0)
			{
				fieldCount += 1U;
			}
			if (!GetKeepAlive())
			{
				if (changePassword)
				{
					fieldCount += 1U;
				}
				if (encryptedSessionKey != null)
				{
					fieldCount += 1U;
				}
				if (speedyKey != null)
				{
					fieldCount += 1U;
				}
				if (sessionKey != null && sessionKey.Length > 16)
				{
					fieldCount += 1U;
				}
			}

			OutputWriter.WriteUInt32(fieldCount);
			OutputWriter.WriteBoolean(true);
			OutputWriter.WriteBoolean(true);
			OutputWriter.WriteBytes(userBytes);

			// Each entry is a key string, a value and a trailing integer. The password entries
			// carry 0, and the session key, speedy key and ACL entries carry 1.
			if (!GetKeepAlive())
			{
				if (passwordHash != null && passwordHash.Length != 0)
				{
					OutputWriter.WriteString("AUTH_PASSWORD");
					OutputWriter.WriteLengthPrefixedBytes(passwordHash);
					OutputWriter.WriteInt32(0);
				}
				if (changePassword)
				{
					OutputWriter.WriteString("AUTH_NEWPASSWORD");
					OutputWriter.WriteLengthPrefixedBytes(newPasswordHash);
					OutputWriter.WriteInt32(0);
				}
				if (encryptedSessionKey != null && encryptedSessionKey.Length != 0)
				{
					OutputWriter.WriteString("AUTH_SESSKEY");
					OutputWriter.WriteLengthPrefixedBytes(encryptedSessionKey);
					OutputWriter.WriteInt32(1);
				}
				if (speedyKey != null && speedyKey.Length != 0)
				{
					OutputWriter.WriteString("AUTH_PBKDF2_SPEEDY_KEY");
					OutputWriter.WriteLengthPrefixedBytes(speedyKey);
					OutputWriter.WriteInt32(1);
				}
				// A session key longer than 16 bytes (the AES and SHA-1 paths) adds a fixed
				// AUTH_ACL entry.
				if (sessionKey != null && sessionKey.Length > 16)
				{
					OutputWriter.WriteString("AUTH_ACL");
					OutputWriter.WriteString("4400");
					OutputWriter.WriteInt32(1);
				}
			}

			OutputWriter.WriteString("AUTH_TERMINAL");
			OutputWriter.WriteString(OracleHelper.MachineName);
			OutputWriter.WriteInt32(0);

			OutputWriter.WriteString("AUTH_PROGRAM_NM");
			OutputWriter.WriteString(OracleHelper.ApplicationName);
			OutputWriter.WriteInt32(0);

			OutputWriter.WriteString("AUTH_MACHINE");
			OutputWriter.WriteString(OracleHelper.QualifiedMachineName);
			OutputWriter.WriteInt32(0);

			OutputWriter.WriteString("AUTH_PID");
			OutputWriter.WriteString(OracleHelper.ProcessThreadId);
			OutputWriter.WriteInt32(0);

			OutputWriter.WriteString("AUTH_SID");
			OutputWriter.WriteString(OracleHelper.UserName);
			OutputWriter.WriteInt32(0);
		}

		public override void Read()
		{
			// Reply packets are dispatched on their first raw byte. 4 ends the exchange through
			// ServerResponse, 8 carries key/value pairs and 15 carries an info message. Any other
			// byte raises unknown error 1.
			while (true)
			{
				byte code = InputReader.ReadRawByte();
				switch (code)
				{
					case 4:
						new ServerResponse(ProtocolInfo).Read();
						return;
					case 8:
					{
						InputReader.ReadByte();
						int count = InputReader.ReadUInt16();
						while (count-- != 0)
						{
							// Each pair is a length-prefixed key, length-prefixed data and a
							// 32-bit value. Pairs with unrecognized keys are still read in full,
							// which keeps the stream aligned.
							string key = InputReader.ReadLengthString();
							byte[] data = InputReader.ReadLengthBytes();
							uint value = InputReader.ReadUInt32();
							switch (key)
							{
								case "AUTH_SESSKEY":
									sessionKey = data;
									break;
								case "AUTH_VFR_DATA":
									this.verifierData = data;
									this.verifierType = value;
									break;
								case "AUTH_PBKDF2_CSK_SALT":
									this.cskSalt = data;
									break;
								case "AUTH_PBKDF2_VGEN_COUNT":
									// Parses the number as UTF-8 text. A parse failure, or a value
									// outside 4096..100000000, falls back to 4096. So "1000"
									// becomes 4096 and "10000" is kept.
									try
									{
										this.vgenCount = int.Parse(Encoding.UTF8.GetString(data, 0, data.Length));
										if (this.vgenCount < 4096 || this.vgenCount > 100000000)
										{
											this.vgenCount = 4096;
										}
									}
									catch
									{
										this.vgenCount = 4096;
									}
									break;
								case "AUTH_PBKDF2_SDER_COUNT":
									try
									{
										// Same rule as the VGEN count, but with range 3..100000000
										// and fallback 3.
										this.sderCount = int.Parse(Encoding.UTF8.GetString(data, 0, data.Length));
										if (this.sderCount < 3 || this.sderCount > 100000000)
										{
											this.sderCount = 3;
										}
									}
									catch
									{
										this.sderCount = 3;
									}
									break;
							}
						}
						// After the pairs, a credentialed login must hold a non-empty session key,
						// or unknown error 210 is raised.
						if (!noCredentials && (sessionKey == null || sessionKey.Length == 0))
						{
							OracleHelper.ThrowUnknownError(210);
						}
						continue;
					}
					case 15:
					{
						InfoMessage message = new InfoMessage(ProtocolInfo);
						message.Read();
						if (message.GetMessage() != null)
						{
							this.SetLastInfoMessage(new OracleInfoMessageEventArgs(message.GetMessage(), message.GetErrorNumber(), "Devart.Data.Oracle"));
						}
						// The boolean after the message decides whether more packets follow. False
						// ends Read without a ServerResponse.
						if (InputReader.ReadBoolean())
						{
							continue;
						}
						return;
					}
				}
				OracleHelper.ThrowUnknownError(1);
			}
		}

		public string GetNewPassword()
		{
			return newPassword;
		}

		/// <summary>
		/// Null unless the SHA-1 proof path has set authData.
		/// </summary>
		public byte[] GetAuthData()
		{
			return this.authData;
		}
	}
}
