/*
 * Runs one SSH2 channel over a shared session. It frames outgoing data, EOF, close, env and break
 * messages with one MpintWriter that is reset after each message. It takes incoming channel
 * packets from the session and hands them to an IChannelSink. It tracks two flow-control windows:
 * the local one is charged for every incoming packet and refilled by window-adjust messages, and
 * the remote one is spent by WriteData and refilled by the peer's adjusts. The state field is 1
 * while an open reply is awaited, 0 once the channel is open and -1 after a failed open.
 */
using System;
using System.Threading;

using Devart.Common;

namespace Devart.Security.Ssh
{
    internal class SshChannel : ChannelBase
    {
        public SshChannel(SessionBase session, IChannelSink sink, SshChannelType type)
            : base(session, sink, type)
        {
            windowAdjusted = new ManualResetEvent(false);
            // The local window starts at the configured buffer size, and localWindowSize is also
            // the amount each window adjust grants back.
            localWindow = localWindowSize = session.Config().BufferSize();
            // With no remote window, WriteData blocks until an open confirmation or a window
            // adjust supplies one.
            remoteWindow = 0;
            int initialState;
            // DirectTcpip, Exec and Session channels start in state 1 and wait for an open reply;
            // any other type starts open in state 0.
            switch (type)
            {
                case SshChannelType.DirectTcpip:
                    initialState = 1;
                    break;
                case SshChannelType.Exec:
                    initialState = 1;
                    break;
                default:
                    initialState = type != SshChannelType.Session ? 0 : 1;
                    break;
            }
            state = initialState;
            writer = new MpintWriter();
        }

        public SshChannel(SessionBase session, IChannelSink sink, SshChannelType type,
                          int remoteChannelId, int windowSize, int maxPacketSize)
            : base(session, sink, type)
        {
            windowAdjusted = new ManualResetEvent(false);
            // The given window size sets only the local window; the remote window stays 0 until
            // the peer sends an adjust.
            localWindowSize = localWindow = windowSize;
            remoteWindow = 0;
            RemoteChannelId = remoteChannelId;
            remoteMaxPacketSize = maxPacketSize;
            // The remote channel id is already known, so this channel starts open and skips the
            // open-reply handlers.
            state = 0;
            writer = new MpintWriter();
        }

        public override void WriteBytes(byte[] data)
        {
            WriteData(data, 0, data.Length);
        }

        public override void WriteData(byte[] buf, int offset, int count)
        {
            // Each pass sends one packet no larger than the remote window or the peer's maximum
            // packet size. With count 70000, max packet 32768 and window 100000, the chunks are
            // 32768, 32768 and 4464, leaving a window of 30000.
            while (count > 0)
            {
                try
                {
                    // The cast requires the endpoint to be a SshChannelStream.ChannelBuffer; a
                    // closed buffer stops the write with an exception.
                    if (!((SshChannelStream.ChannelBuffer)Endpoint()).IsOpen())
                        throw new SshProtocolException("Channel not ready");
                    // Writes pause while the session rekeys, polling every 100 ms.
                    while (SessionOwner.IsRekeying)
                        Thread.Sleep(100);
                    while (remoteWindow <= 0)
                    {
                        // A single one-second wait without an adjust throws. Resetting the event
                        // makes the next wait need a new adjust, because HandlePacket sets it on
                        // each one.
                        if (!windowAdjusted.WaitOne(1000, false))
                            throw new SshProtocolException("Seesion timeout expired.");
                        windowAdjusted.Reset();
                    }
                    writer.WriteMessageType(PacketTypeSsh2.CHANNEL_DATA);
                    writer.Put(RemoteChannelId);
                    // The guard keeps a negative window from producing a negative length.
                    int length = Math.Min(remoteWindow < 0 ? 0 : remoteWindow, Math.Min(remoteMaxPacketSize, count));
                    writer.Put(buf, offset, length);
                    Send(writer.Buffer);
                    offset += length;
                    count -= length;
                    remoteWindow -= length;
                }
                finally
                {
                    writer.Reset();
                }
            }
        }

        /// <summary>
        /// Does nothing once the session is closed.
        /// </summary>
        public override void SendEof()
        {
            if (SessionOwner.IsClosed())
                return;
            try
            {
                writer.WriteMessageType(PacketTypeSsh2.CHANNEL_EOF);
                writer.Put(RemoteChannelId);
                Send(writer.Buffer);
            }
            finally
            {
                writer.Reset();
            }
        }

        public override void Close()
        {
            CloseChannel(false);
        }

        private void CloseChannel(bool fromReceiver)
        {
            // Skipped after a failed open (state -1), since the peer never created the channel.
            if (SessionOwner.IsClosed() || state == -1)
                return;
            try
            {
                writer.WriteMessageType(PacketTypeSsh2.CHANNEL_CLOSE);
                writer.Put(RemoteChannelId);
                Send(writer.Buffer, fromReceiver);
            }
            finally
            {
                writer.Reset();
            }
        }

        public void RequestEnvironment(string name, string value)
        {
            try
            {
                writer.WriteMessageType(PacketTypeSsh2.CHANNEL_REQUEST);
                writer.Put(RemoteChannelId);
                writer.Put("env");
                // want-reply is false, so the peer sends no success or failure answer.
                writer.Put(false);
                writer.Put(name);
                writer.Put(value);
                Send(writer.Buffer);
            }
            finally
            {
                writer.Reset();
            }
        }

        public void RequestBreak(int length)
        {
            try
            {
                writer.WriteMessageType(PacketTypeSsh2.CHANNEL_REQUEST);
                writer.Put(RemoteChannelId);
                writer.Put("break");
                // want-reply is true, so the answer comes back through HandlePacket as
                // CHANNEL_SUCCESS or CHANNEL_FAILURE.
                writer.Put(true);
                writer.Put(length);
                Send(writer.Buffer);
            }
            finally
            {
                writer.Reset();
            }
        }

        public override void AdjustWindow()
        {
            SendWindowAdjust(false);
        }

        private void SendWindowAdjust(bool fromReceiver)
        {
            // During a rekey no adjust is sent, and the local window can go on falling below zero
            // until a later call.
            if (SessionOwner.IsRekeying)
                return;
            MpintWriter adjust = new MpintWriter();
            // Adjusts repeat until the window is positive. With localWindowSize 65536 and
            // localWindow -70000, two adjusts are sent and the window ends at 61072.
            while (localWindow <= 0)
            {
                adjust.WriteMessageType(PacketTypeSsh2.CHANNEL_WINDOW_ADJUST);
                adjust.Put(RemoteChannelId);
                adjust.Put(localWindowSize);
                Send(adjust.Buffer, fromReceiver);
                localWindow += localWindowSize;
            }
        }

        internal void HandlePacket(IChannelSink sink, PacketTypeSsh2 packetType, int length, SshDataReader packet, bool fromReceiver)
        {
            // Every packet's length is charged here, before the type is checked, so window-adjust
            // and control packets also use up local window.
            localWindow -= length;
            if (localWindow <= 0)
                SendWindowAdjust(fromReceiver);
            if (packetType == PacketTypeSsh2.CHANNEL_WINDOW_ADJUST)
            {
                // Adds the granted bytes and wakes any WriteData that is waiting for window.
                remoteWindow += packet.ReadInt32();
                windowAdjusted.Set();
                return;
            }
            // A channel that has not finished opening routes the packet to an open-reply handler.
            // For other channel types in a nonzero state, the packet is dropped.
            if (state != 0)
            {
                if (TransportContext == SshChannelType.DirectTcpip)
                {
                    HandleDirectOpenReply(sink, packetType, packet, fromReceiver);
                    return;
                }
                if (TransportContext == SshChannelType.Session || TransportContext == SshChannelType.Exec)
                {
                    HandleSessionOpenReply(sink, packetType, packet, fromReceiver);
                    return;
                }
            }
            else
            {
                switch (packetType)
                {
                    case PacketTypeSsh2.CHANNEL_DATA:
                        int dataLength = packet.ReadInt32();
                        // The sink gets the payload from the reader's current offset, directly
                        // after the length field.
                        sink.OnData(packet.Data, packet.Offset, dataLength);
                        return;
                    case PacketTypeSsh2.CHANNEL_EXTENDED_DATA:
                        int dataType = packet.ReadInt32();
                        byte[] data = packet.ReadBlob();
                        sink.OnExtendedData(dataType, data);
                        return;
                    case PacketTypeSsh2.CHANNEL_REQUEST:
                        string request = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                        bool wantReply = packet.ReadBoolean();
                        // The exit-status code is read and discarded; no reply is sent, whatever
                        // want-reply says.
                        if (request == "exit-status")
                        {
                            packet.ReadInt32();
                            return;
                        }
                        if (wantReply)
                        {
                            MpintWriter reply = new MpintWriter();
                            // Message number 100 is SSH2 CHANNEL_FAILURE, so every other request
                            // that asks for a reply is refused.
                            reply.PutByte(100);
                            reply.Put(RemoteChannelId);
                            Send(reply.Buffer, fromReceiver);
                            return;
                        }
                        // Requests that want no reply are ignored.
                        break;
                    case PacketTypeSsh2.CHANNEL_EOF:
                        sink.OnEof();
                        return;
                    case PacketTypeSsh2.CHANNEL_CLOSE:
                        // The channel leaves the session before the sink hears of the close.
                        SessionOwner.Remove(LocalChannelId);
                        sink.OnClose();
                        return;
                    case PacketTypeSsh2.CHANNEL_SUCCESS:
                    case PacketTypeSsh2.CHANNEL_FAILURE:
                        // Success and failure answers go to the sink raw, with the reader's
                        // buffer, offset and length.
                        sink.OnRequest((byte)packetType, packet.Data, packet.Offset, packet.Length);
                        return;
                    default:
                        sink.OnRequest((byte)packetType, packet.Data, packet.Offset, packet.Length);
                        break;
                }
            }
        }

        private void Send(byte[] data)
        {
            Send(data, false);
        }

        private void Send(byte[] data, bool fromReceiver)
        {
            ((SshSession)SessionOwner).SendLocked(data, 0, data.Length);
        }

        private void HandleDirectOpenReply(IChannelSink sink, PacketTypeSsh2 packetType, SshDataReader packet, bool fromReceiver)
        {
            // Replies that arrive after the open has been settled are ignored.
            if (state != 1)
                return;
            switch (packetType)
            {
                case PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION:
                    // Records the peer's channel id, initial window and maximum packet size, then
                    // opens the channel and tells the sink it is ready.
                    RemoteChannelId = packet.ReadInt32();
                    remoteWindow = packet.ReadInt32();
                    remoteMaxPacketSize = packet.ReadInt32();
                    state = 0;
                    sink.MarkReady();
                    return;
                case PacketTypeSsh2.CHANNEL_OPEN_FAILURE:
                    // The reason code is skipped; only the description text reaches the sink.
                    packet.ReadInt32();
                    string description = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                    // The server holds no channel to close: the channel only leaves the session.
                    state = -1;
                    SessionOwner.Remove(LocalChannelId);
                    sink.RaiseError(null, description);
                    return;
                default:
                    // Any other packet in the opening state raises an error, then falls through to
                    // send CHANNEL_CLOSE.
                    sink.RaiseError(null, "opening channel failed; packet type=" + packetType);
                    break;
            }
            CloseChannel(fromReceiver);
        }

        /// <summary>
        /// Handles Session and Exec open replies the same way HandleDirectOpenReply handles
        /// DirectTcpip.
        /// </summary>
        private void HandleSessionOpenReply(IChannelSink sink, PacketTypeSsh2 packetType, SshDataReader packet, bool fromReceiver)
        {
            if (state != 1)
                return;
            switch (packetType)
            {
                case PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION:
                    RemoteChannelId = packet.ReadInt32();
                    remoteWindow = packet.ReadInt32();
                    remoteMaxPacketSize = packet.ReadInt32();
                    state = 0;
                    sink.MarkReady();
                    return;
                case PacketTypeSsh2.CHANNEL_OPEN_FAILURE:
                    packet.ReadInt32();
                    string description = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                    // The server holds no channel to close: the channel only leaves the session.
                    state = -1;
                    SessionOwner.Remove(LocalChannelId);
                    sink.RaiseError(null, description);
                    return;
                default:
                    sink.RaiseError(null, "opening channel failed; packet type=" + packetType);
                    break;
            }
            CloseChannel(fromReceiver);
        }

        /// <summary>
        /// Set each time the peer grants window; WriteData waits on it and resets it.
        /// </summary>
        private ManualResetEvent windowAdjusted;
        private MpintWriter writer;
        /// <summary>
        /// 1 while the open reply is awaited, 0 when open, -1 after a failed open.
        /// </summary>
        private int state;
        /// <summary>
        /// Bytes the peer may still send before an adjust is due; it can go negative.
        /// </summary>
        private int localWindow;
        private int localWindowSize;
        /// <summary>
        /// Bytes this side may still send; WriteData spends it and window adjusts refill it.
        /// </summary>
        private int remoteWindow;
        private int remoteMaxPacketSize;
    }
}
