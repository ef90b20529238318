using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    /// <summary>
    /// Sends command code 8 with the cursor id.
    /// </summary>
    internal class CursorRequest : OracleMessage
    {
        private short cursorId;
        public CursorRequest(short cursorId, OracleNetSession session) : base(session)
        {
            this.cursorId = cursorId;
            this.a(8);
        }

        public override void Send()
        {
            base.Send();
            OutputWriter.b((int) this.cursorId);
        }

        public override void Receive()
        {
            bool done = false;
            while (!done)
            {
                switch (InputReader.m())
                {
                    case 4:
                        {
                            ServerResponse response = new ServerResponse(this.ProtocolInfo);
                            response.Receive();
                            return;
                        }

                    case 9:
                        {
                            InputReader.a();
                            done = true;
                            // The stored id is reset to 0 only on a normal end (tag 9). The
                            // status-reply path returns before this and keeps it.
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
