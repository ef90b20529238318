namespace Devart.Data.Oracle
{
	/// <summary>
	/// Fetches the bind parameter names of a cursor in batches, starting at position.
	/// </summary>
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
			OutputWriter.b((int)cursorId);
			OutputWriter.b((int)position);
			OutputWriter.a(true);
			OutputWriter.a(true);
			// Requests at most 32 names and a name buffer of up to 960 bytes; Read enforces the
			// same byte limit.
			OutputWriter.b(NameBufferSize);
			OutputWriter.a(true);
			OutputWriter.a(true);
			OutputWriter.b(960);
			OutputWriter.a(true);
		}

		public override void Read()
		{
			bool done = false;
			byte[] nameBytes = null;
			byte[] namesBuffer = null;
			while (!done)
			{
				byte code = InputReader.m();
				switch (code)
				{
					case 4:
						new ServerResponse(ProtocolInfo).Read();
						return;
					case 8:
					{
						InputReader.b();
						int total = InputReader.c();
						int count = InputReader.c();
						byte[] nameLengths = new byte[count];
						this.parameters = new BindParameterInfo[count];
						for (int i = 0; i < count; i++)
						{
							OracleBindMessage bindMessage = new OracleBindMessage(ProtocolInfo);
							bindMessage.ReadBind(ref this.parameters[i]);
							byte flag = InputReader.a();
							nameLengths[i] = InputReader.a();
							// Servers with ids of 8000 or more also send each name inline; the
							// shared buffer below then sets the name again.
							if (ProtocolInfo.ServerNCharsetId() >= 8000)
							{
								nameBytes = InputReader.k();
								InputReader.j();
								InputReader.j();
								this.parameters[i].cwf = ProtocolInfo.ClientNEncoding().GetString(nameBytes, 0, nameBytes.Length);
							}
							this.parameters[i].j = (flag != 0);
						}
						int bufferLength = InputReader.c();
						if (bufferLength > 960)
						{
							OracleHelper.ThrowUnknownError(107);
						}
						// A zero-length buffer is an error while parameters remain.
						if (bufferLength == 0 && (count > 0 || total > 0))
						{
							OracleHelper.ThrowUnknownError(112);
						}
						namesBuffer = InputReader.i();
						if (namesBuffer == null || bufferLength == 0)
						{
							OracleHelper.ThrowUnknownError(210);
						}
						int offset = 0;
						for (int j = 0; j < count; j++)
						{
							this.parameters[j].cwf = ProtocolInfo.ClientNEncoding().GetString(namesBuffer, offset, (int)nameLengths[j]);
							// The names are packed with one separator byte each: lengths 3 and 5
							// begin at offsets 0 and 4.
							offset += (int)(nameLengths[j] + 1);
						}

						// Moves position past this batch; it resets to 0 once total equals
						// position - 1, which tells the caller that no names remain.
						position = (ushort)(position + count);

						if (total == position - 1)
							position = 0;
						break;
					}
					// Code 9 ends the reply.
					case 9:
						InputReader.b();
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
