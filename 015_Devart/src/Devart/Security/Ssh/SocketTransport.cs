using System;
using System.Net.Sockets;

using Devart.Common;

namespace Devart.Security.Ssh
{
	internal class SocketTransport : TransportBase
	{
		internal SocketTransport(Socket socket, PacketProcessor eventSource)
			: base(eventSource)
		{
			this.socket = socket;
			receiveBuffer = new byte[65536];
            closed = false;
            packetBuilder = new PacketBuilder();
		}

		internal override void Send(byte[] buf, int packStart, int packLen)
		{
            socket.Send(buf, packStart, packLen, SocketFlags.None);
		}

		internal override void SendByte(byte b)
		{
            socket.Send(new byte[] { b }, 0, 1, SocketFlags.None);
		}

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
                ((TransportEventSource)EventSource).ConnectionClosed();
                return;
            }
            packetBuilder.Ensure(1024);
            socket.BeginReceive(packetBuilder.Buffer, packetBuilder.Length, packetBuilder.Buffer.Length - packetBuilder.Length,
                                SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
		}

		private void ReceiveCallback( IAsyncResult ar )
		{
            if (closed)
            {
                ((TransportEventSource)EventSource).ConnectionClosed();
                return;
            }
            int plen = 0;
            try
            {
                int nrecv = socket.EndReceive( ar );
                if ( nrecv > 0 )
                {
                    packetBuilder.Length += nrecv;
                    EventSource.Process(packetBuilder, out plen);
                    while (plen > 0)
                    {
                        if (plen > 35840)
                        {
                            throw new Exception(String.Format("Invalide packet size: {0}", plen));
                        }
                        packetBuilder.Ensure(plen);
                        nrecv = socket.Receive(packetBuilder.Buffer, packetBuilder.Length, plen, SocketFlags.None);
                        packetBuilder.Length += nrecv;
                        EventSource.Process(packetBuilder, out plen);
                    }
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
                    ((TransportEventSource)EventSource).ConnectionClosed();
                }
            }
            catch (Exception e)
            {
                if (e is SocketException && ((SocketException)e).ErrorCode == 995)
                {
                    socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
                }
                else if (!closed)
                {
                    ((TransportEventSource)EventSource).ErrorOccured(e, e.Message);
                }
                else
                {
                    ((TransportEventSource)EventSource).ConnectionClosed();
                }
            }
		}

		private readonly Socket socket;
		private readonly byte[] receiveBuffer;
		private bool closed;
	}
}
