/*
 * Connects the decoder to the session: packets go to the session's ProcessPacket, errors are
 * reported to both the session and its incoming queue, and closing terminates that queue.
 */
using System;
namespace Devart.Security.Ssh
{
    internal partial class SessionPacketSink : IPacketSink, IPacketErrorSink
    {
        private SshSession session;
        internal SessionPacketSink(SshSession owner)
        {
            session = owner;
        }
		public void Deliver(SshPacket packet)
		{
		    session.ProcessPacket(packet);
        }
		public void HandleError(System.Exception error, string message)
		{
		    session.ReportError(error, message);
            session.IncomingQueue().ReportError(error, message);
        }
		public void Close()
		{
		    session.IncomingQueue().Close();
        }
    }
}
