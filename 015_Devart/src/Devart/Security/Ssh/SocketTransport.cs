/*
 * Carries SSH bytes over a socket. Writes go straight to Socket.Send, and reads run as a chain of
 * asynchronous receives into a growing ReceiveBuffer that the event source parses. After each
 * receive, the event source reports how many more bytes the current packet needs, and those are
 * read synchronously before the next asynchronous receive starts. Close sets a flag, after which
 * the next callback or restart closes the event source instead of reading.
 */
using System;
using System.Net.Sockets;

using Devart.Common;

namespace Devart.Security.Ssh
{
	internal class SocketTransport : TransportBase
	{
		internal SocketTransport(Socket socket, IReceiveHandler eventSource)
			: base(eventSource)
		{
			this.socket = socket;
			receiveBuffer = new byte[65536];
            closed = false;
            packetBuilder = new ReceiveBuffer();
		}

		internal override void Write(byte[] buf, int packStart, int packLen)
		{
            socket.Send(buf, packStart, packLen, SocketFlags.None);
		}

		internal override void WriteByte(byte b)
		{
            socket.Send(new byte[] { b }, 0, 1, SocketFlags.None);
		}

        /// <summary>
        /// Does nothing, because Write hands bytes to the socket at once.
        /// </summary>
        internal override void Flush()
        {
        }

		internal override void Close()
		{
            closed = true;
            socket.Close();
		}

		internal override bool HasData
		{
            get { return (socket.Available > 0); }
		}

		internal void StartReceive()
		{
            if (closed)
            {
                ((IPacketErrorSink)EventSource).Close();
                return;
            }
            // At least 1024 free bytes are ensured, and new data lands after what the buffer
            // already holds, so a partial packet from the last read is kept.
            packetBuilder.Ensure(1024);
            socket.BeginReceive(packetBuilder.Buffer, packetBuilder.Length, packetBuilder.Buffer.Length - packetBuilder.Length,
                                SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
		}

		private void ReceiveCallback( IAsyncResult ar )
		{
            if (closed)
            {
                ((IPacketErrorSink)EventSource).Close();
                return;
            }
            int plen = 0;
            try
            {
                int nrecv = socket.EndReceive( ar );
                if ( nrecv > 0 )
                {
                    packetBuilder.Length += nrecv;
                    // ProcessReceived sets plen to the number of bytes still missing for the
                    // current packet, or to 0 when it needs no more.
                    EventSource.ProcessReceived(packetBuilder, out plen);
                    while (plen > 0)
                    {
                        // A request for more than 35840 bytes throws, and the catch below reports
                        // it through HandleError.
                        if (plen > 35840)
                        {
                            throw new Exception(String.Format("Invalide packet size: {0}", plen));
                        }
                        packetBuilder.Ensure(plen);
                        // Receive may return fewer than plen bytes, so the loop asks
                        // ProcessReceived again and continues with whatever plen it reports next.
                        nrecv = socket.Receive(packetBuilder.Buffer, packetBuilder.Length, plen, SocketFlags.None);
                        // A zero-byte read means the peer closed the connection.
                        if (nrecv == 0)
                        {
                            ((IPacketErrorSink)EventSource).Close();
                            return;
                        }
                        packetBuilder.Length += nrecv;
                        EventSource.ProcessReceived(packetBuilder, out plen);
                    }
                    // Close may have been called while this callback ran, and then no new receive
                    // is started.
                    if (closed)
                    {
                        Close();
                        return;
                    }
                    StartReceive();
                }
                else if (nrecv < 0)
                {
                    socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback),
                                null );
                }
                else
                {
                    ((IPacketErrorSink)EventSource).Close();
                }
            }
            catch (Exception e)
            {
                // Socket error 995 restarts the receive chain. Other errors go to HandleError
                // while the transport is open, and after Close they only close the event source.
                if (e is SocketException && ((SocketException)e).ErrorCode == 995)
                {
                    StartReceive();
                }
                else if (!closed)
                {
                    ((IPacketErrorSink)EventSource).HandleError(e, e.Message);
                }
                else
                {
                    ((IPacketErrorSink)EventSource).Close();
                }
            }
		}

		private readonly Socket socket;
		private readonly byte[] receiveBuffer;
		private bool closed;
		private ReceiveBuffer packetBuilder;
	}
}
