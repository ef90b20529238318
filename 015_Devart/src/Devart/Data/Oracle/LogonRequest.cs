/*
 * Builds and parses a logon exchange that uses only the DES password proof. Write sends a header
 * of presence flags and lengths for each string, plus privilege and fixed values, then the byte
 * arrays in the same order. In keep-alive mode Read accepts one 16-byte session key. It also
 * handles info messages and the closing server response. A later non-keep-alive Write computes its
 * proof from that stored key.
 */
using System.Text;

namespace Devart.Data.Oracle
{
	internal class LogonRequest : ConnectionRequestBase
	{
		public LogonRequest(string user, string password, OracleConnectMode connectMode, OracleNetSession session) : base(user, password, connectMode, session)
		{
		}
		public override void Write()
		{
			// Keep-alive uses function code 82 and sends no proof. Otherwise the code is 81 and a
			// DES proof is computed from the stored sessionKey.
			if (this.GetKeepAlive())
			{
				SetFunctionCode(82);
			}
			else
			{
				SetFunctionCode(81);
			}
			base.Write();
			_ = OracleHelper.MachineName;
			byte[] passwordHash;
			if (this.GetKeepAlive())
			{
				passwordHash = null;
			}
			else
			{
				passwordHash = DesPasswordVerifier.ComputeProof(ProtocolInfo.ClientNEncoding, this.TrimQuotes(this.GetDataSource()), this.GetUserName(), sessionKey);
			}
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
			// Without a proof, the header carries a false flag and length 0.
			if (passwordHash == null)
			{
				OutputWriter.WriteFalse();
				OutputWriter.WriteInt32(0);
			}
			else
			{
				OutputWriter.WriteTrue();
				OutputWriter.WriteInt32(passwordHash.Length);
			}
			OutputWriter.WriteInt32(0);
			OracleConnectMode oracleConnectMode = this.GetConnectMode();
			byte privilegeFlag;
			// Only SysDba (8) and SysOper (16) are encoded. Every other mode, including SysAsm and
			// the later ones, sends 0.
			switch (oracleConnectMode)
			{
				case OracleConnectMode.SysDba:
					privilegeFlag = 8;
					break;
				case OracleConnectMode.SysOper:
					privilegeFlag = 16;
					break;
				default:
					privilegeFlag = 0;
					break;
			}
			OutputWriter.WriteUInt32((uint)privilegeFlag);
			OutputWriter.WriteInt32(0);
			OutputWriter.WriteBoolean(false);
			byte[] terminalBytes = ProtocolInfo.ClientNEncoding.GetBytes(OracleHelper.MachineName);
			if (terminalBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(terminalBytes.Length);
			// The machine field reuses the terminal bytes, so both carry the same value.
			byte[] machineBytes = terminalBytes;
			if (machineBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(machineBytes.Length);
			byte[] osUserBytes = ProtocolInfo.ClientNEncoding.GetBytes(OracleHelper.UserName);
			if (osUserBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(osUserBytes.Length);
			OutputWriter.WriteInt32(4096);
			byte[] processBytes = ProtocolInfo.ClientNEncoding.GetBytes(OracleHelper.ProcessThreadId);
			if (processBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(processBytes.Length);
			byte[] programBytes = ProtocolInfo.ClientNEncoding.GetBytes(OracleHelper.ApplicationName);
			if (programBytes.Length == 0)
			{
				OutputWriter.WriteFalse();
			}
			else
			{
				OutputWriter.WriteTrue();
			}
			OutputWriter.WriteInt32(programBytes.Length);
			OutputWriter.WriteInt16((short)0);
			OutputWriter.WriteInt32(0);
			OutputWriter.WriteBoolean(false);
			OutputWriter.WriteInt32(0);
			OutputWriter.WriteBoolean(this.GetKeepAlive());
			OutputWriter.WriteInt32(16);
			OutputWriter.WriteBoolean(this.GetKeepAlive());
			// The bodies follow in exactly the header's order: user, proof, terminal, machine, OS
			// user, process and program.
			OutputWriter.WriteBytes(userBytes);
			OutputWriter.WriteBytes(passwordHash);
			OutputWriter.WriteBytes(terminalBytes);
			OutputWriter.WriteBytes(machineBytes);
			OutputWriter.WriteBytes(osUserBytes);
			OutputWriter.WriteBytes(processBytes);
			OutputWriter.WriteBytes(programBytes);
		}
		public override void Read()
		{
			bool sessionKeyReceived = false;
			while (true)
			{
				byte code = InputReader.ReadRawByte();
				switch (code)
				{
					case 4:
						new ServerResponse(ProtocolInfo).Read();
						return;
					case 8:
						// A key packet is valid only in keep-alive mode and only once. A second
						// one, or one outside keep-alive, raises unknown error 1, and a missing
						// key raises 210.
						if (this.GetKeepAlive())
						{
							InputReader.ReadByte();
							if (sessionKeyReceived)
							{
								OracleHelper.ThrowUnknownError(1);
							}
							InputReader.ReadUInt16();
							sessionKey = InputReader.ReadByteArray(16);
							if (sessionKey == null)
							{
								OracleHelper.ThrowUnknownError(210);
							}
							sessionKeyReceived = true;
							continue;
						}
						OracleHelper.ThrowUnknownError(1);
						continue;
					case 15:
					{
						InfoMessage message = new InfoMessage(ProtocolInfo);
						message.Read();
						if (message.GetMessage() != null)
						{
							this.SetLastInfoMessage(new OracleInfoMessageEventArgs(message.GetMessage(), message.GetErrorNumber(), "Devart.Data.Oracle"));
						}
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
	}
}
