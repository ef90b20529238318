/*
 * Reads one server info message. Text is read only for a nonzero error number with a positive
 * length; otherwise GetMessage returns null.
 */
using System.Text;

namespace Devart.Data.Oracle
{
	internal class InfoMessage : OracleResponse
	{
		private string message;
		private int errorNumber;

		public InfoMessage(OracleNetSession session) : base(session)
		{
			base.cwg = 15;
		}
		public override void Read()
		{
			base.Read();
			errorNumber = InputReader.ReadUInt16();
			int length = InputReader.ReadUInt16();
			InputReader.ReadUInt16();
			if (errorNumber != 0 && length > 0)
			{
				byte[] text = InputReader.ReadChunkedBytes();
				int end = 0;
				while (end < text.Length && text[end] != 0)
				{
					end++;
				}
				// Example: the bytes ORA-1, CR, LF, NUL stop the scan at index 7. Stepping back
				// and stripping LF and CR leaves end at 4, so 5 bytes decode. An empty buffer
				// gives end -1 and an empty string.
				end--;
				while (end > 0 && (text[end] == 10 || text[end] == 13))
				{
					text[end] = 0;
					end--;
				}
				message = ProtocolInfo.ClientNEncoding.GetString(text, 0, end + 1);
			}
		}
		public string GetMessage()
		{
			return message;
		}
		public int GetErrorNumber()
		{
			return errorNumber;
		}
	}
}
