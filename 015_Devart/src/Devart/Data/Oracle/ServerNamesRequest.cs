/*
 * Asks the server for the bind parameter names of a cursor, starting at a given position, and
 * parses them into BindParameterInfo entries. Read advances position by the number of names
 * received, so GetCursorPosition returns the next start point. Position resets to 0 once the total
 * is reached.
 */
namespace Devart.Data.Oracle
{
	internal class ServerNamesRequest : OracleMessage
	{
		public ServerNamesRequest(short cursorId, string commandText, ushort position, OracleNetSession session) : base(session)
		{
			this.SetFunctionCode(43);
			this.commandText = commandText;
			this.position = position;
			this.cursorId = cursorId;
		}

		public override void Write()
		{
			base.Write();
			OutputWriter.WriteInt32((int)cursorId);
			OutputWriter.WriteInt32((int)position);
			OutputWriter.WriteBoolean(true);
			OutputWriter.WriteBoolean(true);
			OutputWriter.WriteInt32(NameBufferSize);
			OutputWriter.WriteBoolean(true);
			OutputWriter.WriteBoolean(true);
			// Requests name buffers of up to 960 bytes, the same limit Read enforces on the reply.
			OutputWriter.WriteInt32(960);
			OutputWriter.WriteBoolean(true);
		}

		public override void Read()
		{
			bool done = false;
			byte[] nameBytes = null;
			byte[] namesBuffer = null;
			while (!done)
			{
				byte code = InputReader.ReadRawByte();
				switch (code)
				{
					case 4:
						new ServerResponse(ProtocolInfo).Read();
						return;
					case 8:
					{
						InputReader.ReadSByte();
						int total = InputReader.ReadUInt16();
						int count = InputReader.ReadUInt16();
						byte[] nameLengths = new byte[count];
						this.parameters = new BindParameterInfo[count];
						for (int i = 0; i < count; i++)
						{
							OracleBindMessage bindMessage = new OracleBindMessage(ProtocolInfo);
							bindMessage.ReadBind(ref this.parameters[i]);
							byte flag = InputReader.ReadByte();
							nameLengths[i] = InputReader.ReadByte();
							if (ProtocolInfo.ServerNCharsetId >= 8000)
							{
								nameBytes = InputReader.ReadOptionalBlob();
								InputReader.ReadBlob();
								InputReader.ReadBlob();
								this.parameters[i].Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
							}
							this.parameters[i].IsNullable = (flag != 0);
						}
						int bufferLength = InputReader.ReadUInt16();
						if (bufferLength > 960)
						{
							OracleHelper.ThrowUnknownError(107);
						}
						if (bufferLength == 0 && (count > 0 || total > 0))
						{
							OracleHelper.ThrowUnknownError(112);
						}
						namesBuffer = InputReader.ReadChunkedBytes();
						if (namesBuffer == null || bufferLength == 0)
						{
							OracleHelper.ThrowUnknownError(210);
						}
						// Names are packed in namesBuffer, each followed by one separator byte.
						// With lengths 3 and 4 the names sit at offsets 0 and 4. These names
						// replace any read from the per-parameter blobs.
						int offset = 0;
						for (int j = 0; j < count; j++)
						{
							this.parameters[j].Name = ProtocolInfo.ClientNEncoding.GetString(namesBuffer, offset, (int)nameLengths[j]);
							offset += (int)(nameLengths[j] + 1);
						}

						// Example: position 1, count 3 and total 3 give position 4, and because 3
						// equals 4 - 1 the position resets to 0.
						position = (ushort)(position + count);

						if (total == position - 1)
							position = 0;
						break;
					}
					// Code 9 ends the reply after one byte, while code 4 returns through
					// ServerResponse instead.
					case 9:
						InputReader.ReadSByte();
						done = true;
						break;
					default:
						OracleHelper.ThrowUnknownError(1);
						break;
				}
			}
		}

		public ushort GetCursorPosition()
		{
			return position;
		}

		public BindParameterInfo[] GetNames()
		{
			return this.parameters;
		}

		private string commandText;
		private short cursorId;
		private ushort position;
		private BindParameterInfo[] parameters;
		private const int NameBufferSize = 32;
	}
}
