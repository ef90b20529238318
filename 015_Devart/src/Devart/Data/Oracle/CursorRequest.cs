/*
 * Sends one cursor id after the base header, then reads the reply by looping over marker bytes.
 * Marker 4 passes the rest of the stream to a ServerResponse, which throws for most nonzero error
 * codes, and ends the call. Marker 9 consumes one more byte, resets the stored cursor id to 0 and
 * ends the loop. Any other marker goes to OracleHelper.ThrowUnknownError.
 */
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class CursorRequest : OracleMessage
    {
        private short cursorId;
        public CursorRequest(short cursorId, OracleNetSession session) : base(session)
        {
            this.cursorId = cursorId;
            this.SetFunctionCode(8);
        }

        public override void Write()
        {
            base.Write();
            OutputWriter.WriteInt32((int) this.cursorId);
        }

        public override void Read()
        {
            bool done = false;
            while (!done)
            {
                switch (InputReader.ReadRawByte())
                {
                    case 4:
                        {
                            ServerResponse response = new ServerResponse(this.ProtocolInfo);
                            response.Read();
                            return;
                        }

                    case 9:
                        {
                            InputReader.ReadByte();
                            done = true;
                            this.cursorId = 0;
                            break;
                        }

                    default:
                        {
                            OracleHelper.ThrowUnknownError(1);
                            break;
                        }
                }
            }
        }
    }
}
