using System;
using System.Security.Cryptography;
using System.Text;
using Devart.Common;

namespace Devart.Security.Ssh
{
    internal sealed class SshSession : SessionBase
    {
        public SshSession(SSH2ProtocolEventSource EventSource, SshChannelBase eventSink, string username, string password)
            : base(EventSource, eventSink)
        {
            connectionParams = new Authentications();
            connectionParams.name = username;
            connectionParams.label = password;
            connectionParams.identifier = EventSource.ClientVersion;
            connectionParams.size = EventSource.ServerVersion;
            DataTransport = new PacketDecoder(null);
            DataTransport.SetSink(new PacketQueue());
        }

        internal override PacketProcessor Transport
        {
            get { return DataTransport; }
        }

        public override SshKeyDescriptor ConnectionParams
        {
            get { return connectionParams; }
        }

        public override bool IsRekeying
        {
            get { return current_handler != null;}
        }

        internal override NonSecureTransport Authenticate(TransportBase transport)
        {
            _socket = transport;
            KeyExchange hs = new KeyExchange(this, null);
            if (!hs.RunClientExchange())
            {
                _socket.Close();
                return NonSecureTransport.Failure;
            }
            SendServiceRequest("ssh-userauth");
            transportStatus = Authenticate();
            return transportStatus;
        }

        private void SendServiceRequest(string serviceName)
        {
            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.SERVICE_REQUEST);
            pkt.Put(serviceName);
            Send(pkt.Buffer);
            SshDataReader packet = new SshDataReader(ReceivePacket().Payload);
            PacketTypeSsh2 packetType = packet.ReadPacketType();
            if (packetType != PacketTypeSsh2.SERVICE_ACCEPT)
            {
                throw new SshProtocolException("service establishment failed " + packetType);
            }
            string protocol = ByteUtils.GetString(packet.ReadBlob());
            if (serviceName != protocol)
            {
                throw new SshProtocolException("protocol error");
            }
        }

        private NonSecureTransport Authenticate()
        {
            string service = "ssh-connection";
            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
            pkt.Put(auth.UserName);
            if (auth.AuthType == AuthType.Password)
            {
                pkt.Put(service);
                pkt.Put("password");
                pkt.Put(false);
                pkt.Put(auth.Password);
            }
            else if (auth.AuthType == AuthType.KeyboardInteractive)
            {
                pkt.Put(service);
                pkt.Put("keyboard-interactive");
                pkt.Put("");
                pkt.Put("");
            }
            else
            {
                PublicKey key = null;
                StorageType varStorageType = auth.KeyStorageType;
                switch (varStorageType)
                {
                    case StorageType.WinStorage:
                        key = PublicKey.PublicPrivatKeyFromWin(auth.PrivateKey, auth.Password);
                        break;
                    case StorageType.Resource:
                        key = PublicKey.PublicPrivatKeyFromResource(auth.PrivateKey, auth.Password);
                        break;
                    case StorageType.Binary:
                        key = PublicKey.PublicPrivatKeyFromBinary(System.Text.Encoding.ASCII.GetBytes(auth.PrivateKey), auth.Password);
                        break;
                    case StorageType.Memory:
                        key = PublicKey.PublicPrivatKeyFromBinary(KeyStorage.GetBytes(auth.PrivateKey), auth.Password);
                        break;
                    default:
                        key = PublicKey.PublicPrivatKeyFromFile(auth.PrivateKey, auth.Password);
                        break;
                }
                MpintWriter buf = new MpintWriter();
                buf.Put(_sessionIdentifier);
                buf.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
                buf.Put(auth.UserName);
                buf.Put(service);
                buf.Put("publickey");
                buf.Put(true);
                buf.Put(SshAlgorithmNames.ToSshName(key.Algorithm));
                buf.Put(key.Blob);
                MpintWriter msg = new MpintWriter();
                msg.Put(SshAlgorithmNames.ToSshName(key.Algorithm));
                msg.Put(key.Sign(buf.Buffer));
                
                pkt.Put(service);
                pkt.Put("publickey");
                pkt.Put(true);
                pkt.Put(SshAlgorithmNames.ToSshName(key.Algorithm));
                pkt.Put(key.Blob);
                pkt.Put(msg.Buffer);
            }
            Send(pkt.Buffer);
            do
            {
                transportStatus = AuthAck();
            } while (transportStatus == NonSecureTransport.MoreData);
            return transportStatus;
        }

        private NonSecureTransport AuthAck()
        {
            SshDataReader packet;
            PacketTypeSsh2 packetType;
            while (true)
            {
                packet = new SshDataReader(ReceivePacket().Payload);
                packetType = packet.ReadPacketType();
                if (packetType == PacketTypeSsh2.USERAUTH_FAILURE)
                {
                    ByteUtils.GetString(packet.ReadBlob());
                    return NonSecureTransport.Failure;
                }
                if (packetType == PacketTypeSsh2.USERAUTH_BANNER)
                    continue;
                break;
            }

            if (packetType == PacketTypeSsh2.USERAUTH_SUCCESS)
            {
                DataTransport.SetSink(new SessionPacketSink(this));
                return NonSecureTransport.Success;
            }
            if (packetType == PacketTypeSsh2.USERAUTH_INFO_REQUEST)
            {
                string name = ByteUtils.GetString(packet.ReadBlob());
                string instruction = ByteUtils.GetString(packet.ReadBlob());
                ByteUtils.GetString(packet.ReadBlob());
                int packetMessageCount = packet.ReadInt32();
                // each prompt carries at least a 4-byte string length and a 1-byte echo flag
                if (packetMessageCount < 0 || packetMessageCount > (packet.Data.Length - packet.Offset) / 5)
                {
                    throw new SshProtocolException("protocol error: invalid prompt count " + packetMessageCount);
                }
                string[] messages = new string[packetMessageCount];
                string[] replies = new string[packetMessageCount];
                for (int i = 0; i < packetMessageCount; i++)
                {
                    messages[i] = ByteUtils.GetString(packet.ReadBlob());
                    packet.ReadBoolean();
                    replies[i] = string.Empty;
                }
                if (messages.Length!=0)
                     clientEventSource.UserInteraction(name, instruction, messages, replies);
                SendAuthenticationResponse(replies);
                return NonSecureTransport.MoreData;
            }
            throw new SshProtocolException("protocol error: unexpected packet type " + packetType);
        }

        private void SendAuthenticationResponse(string[] responses)
        {
            MpintWriter reply = new MpintWriter();
            reply.WriteMessageType(PacketTypeSsh2.USERAUTH_INFO_RESPONSE);
            reply.Put(responses.Length);
            for (int i = 0; i < responses.Length; i++)
            {
                reply.Put(responses[i]);
            }
            Send(reply.Buffer);
        }

        public NonSecureTransport AnswerKeyboardInteractive(string[] responses)
        {
            if (auth.AuthType != AuthType.KeyboardInteractive)
                throw new SshProtocolException(
                    "DoKeyboardInteractiveAuth() must be called with keyboard-interactive authentication");

            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.USERAUTH_INFO_RESPONSE);
            pkt.Put(responses.Length);
            foreach (string response in responses)
               pkt.Put(response);
            Send(pkt.Buffer);
            transportStatus = AuthAck();
            if (transportStatus == NonSecureTransport.Failure)
            {
                MpintWriter buf = new MpintWriter();
                buf.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
                buf.Put(auth.UserName);
                buf.Put("ssh-connection");
                buf.Put("keyboard-interactive");
                buf.Put("");
                buf.Put("");
                Send(buf.Buffer);
                transportStatus = AuthAck();
            }
            return transportStatus;
        }

        public override ChannelBase OpenDirectChannel(IChannelSink sink, string destinationHost,
                                                      int destinationPort, string originatorHost,
                                                      int originatorPort)
        {
            SshChannel channel = new SshChannel(this, sink, ChannelType.DirectTcpip);
            MpintWriter buf = new MpintWriter();
            buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN);
            buf.Put("direct-tcpip");
            buf.Put(channel.Id);
            buf.Put(auth.MaxWindowSize);
            buf.Put(auth.MaximumPacketSize);
            buf.Put(destinationHost);
            buf.Put(destinationPort);
            buf.Put(originatorHost);
            buf.Put(originatorPort);
            Send(buf.Buffer);
            return channel;
        }

        public override void RequestPortForward(string rhost, int rport)
        {
            MpintWriter buf = new MpintWriter();
            buf.WriteMessageType(PacketTypeSsh2.GLOBAL_REQUEST);
            buf.Put("tcpip-forward");
            buf.Put(true);
            buf.Put(rhost);
            buf.Put(rport);
            _do_tcpip = true;
            Send(buf.Buffer);
        }

        public override void CancelPortForward(string rhost, int rport)
        {
            MpintWriter buf = new MpintWriter();
            buf.WriteMessageType(PacketTypeSsh2.GLOBAL_REQUEST);
            buf.Put("cancel-tcpip-forward");
            buf.Put(true);
            buf.Put(rhost);
            buf.Put(rport);
            Send(buf.Buffer);
        }

        private void Doforward(SshChannelBase session, SshDataReader packet)
        {
            ByteUtils.GetString(packet.ReadBlob());
            int remote_id = packet.ReadInt32();
            packet.ReadInt32();
            int lwsize = packet.ReadInt32();
            string remotehost = ByteUtils.GetString(packet.ReadBlob());
            int remotePort = packet.ReadInt32();
            string originHost = ByteUtils.GetString(packet.ReadBlob());
            int originPort = packet.ReadInt32();
            SshOpenResult channel = session.HandleForwardingRequest(remotehost, remotePort, originHost, originPort);
            MpintWriter buf = new MpintWriter();
            if (channel.Opened)
            {
                SshChannel nChannel = new SshChannel(this, channel.Sink, ChannelType.ForwardedTcpip, remote_id, auth.MaxWindowSize, lwsize);
                buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION);
                buf.Put(remote_id);
                buf.Put(nChannel.Id);
                buf.Put(auth.MaxWindowSize);
                buf.Put(auth.MaximumPacketSize);
                session.BindChannel(channel.Sink, nChannel);
            }
            else
            {
                buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN_FAILURE);
                buf.Put(remote_id);
                buf.Put(channel.Reason);
                buf.Put(channel.Description);
                buf.Put("");
            }
            Send(buf.Buffer);
        }

        internal void Send(byte[] buf)
        {
            SendLocked(buf, 0, buf.Length);
        }

        internal void SendLocked(byte[] buf, int start, int len)
        {
            object _libLock = write_lock;
            System.Threading.Monitor.Enter(_libLock);
            try
            {
                SshPacket.CreateOutbound(buf, start, len,
                                         _cipherWrite == null
                                             ? 8
                                             : _cipherWrite.OutputBlockSize, auth.Random,
                                         _macWrite).WriteTo(_socket, _cipherWrite, _macWrite, outputSequenceNumber++);
            }
            finally
            {
                System.Threading.Monitor.Exit(_libLock);
            }
        }
    
        internal SshPacket ReceivePacket()
        {
            while (true)
            {
                PacketQueue queue = (PacketQueue)DataTransport.GetSink();
                if (!queue.HasPackets())
                {
                    queue.WaitForPacket();
                    if (queue.State == QueueState.Error)
                    {
                        throw new SshProtocolException(queue.ErrorMessage);
                    }
                    if (queue.State == QueueState.Closed)
                    {
                        throw new SshProtocolException("socket closed");
                    }
                }
                SshPacket packet = queue.Dequeue();
                SshDataReader packet2 = new SshDataReader(packet.Payload);
                PacketTypeSsh2 packetType = packet2.ReadPacketType();
                if (packetType == PacketTypeSsh2.IGNORE)
                {
                    if (clientEventSource != null)
                    {
                        clientEventSource.ReceivedIgnorePacket(packet2.ReadBlob());
                    }
                    continue;
                }
                if (packetType == PacketTypeSsh2.DEBUG)
                {
                    bool debugMsgAlways = packet2.ReadBoolean();
                    if (clientEventSource != null)
                    {
                        clientEventSource.ReceivedDebugProtocolMessage(debugMsgAlways, packet2.ReadBlob());
                    }
                    continue;
                }
                return packet;
            }
        }

        internal void ProcessPacket(SshPacket buf)
        {
            try
            {
                DispatchPacket(buf);
            }
            catch (Exception e)
            {
                if (_isClosed) 
                   return;
                clientEventSource.ErrorOccured(e, e.Message);
            }
        }

        private bool DispatchPacket(SshPacket buf)
        {
            SshDataReader packet = new SshDataReader(buf.Payload);
            PacketTypeSsh2 packetType = packet.ReadPacketType();
            if (packetType == PacketTypeSsh2.DISCONNECT)
            {
                packet.ReadInt32();
                clientEventSource.ConnectionClosed();
                return false;
            }
            if (_do_tcpip)
            {
                if (packetType != PacketTypeSsh2.REQUEST_SUCCESS)
                {
                    clientEventSource.UnexpectedPacket((byte)packetType, packet.Data);
                }
                _do_tcpip = false;
                return true;
            }
            if (packetType == PacketTypeSsh2.CHANNEL_OPEN)
            {
                Doforward(clientEventSource, packet);
                return true;
            }
            // byte #91 to #100 - Channel Related Messages
            if (packetType >= PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION && packetType <= PacketTypeSsh2.CHANNEL_FAILURE)
            {
                int recipientChannel = packet.ReadInt32();
                object _irp_lock = write_lock;
                System.Threading.Monitor.Enter(_irp_lock);
                try
                {
                    SessionBase.ChannelEntry _channel = findChannel(recipientChannel);
                    if (_channel != null)
                    {
                        ((SshChannel)_channel.Channel).HandlePacket(_channel.Channel.Sink, packetType, 5 + packet.Length, packet, true);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(_irp_lock);
                }
                return true;
            }
            if (packetType == PacketTypeSsh2.IGNORE)
            {
                clientEventSource.ReceivedIgnorePacket(packet.ReadBlob());
                return true;
            }
            if (current_handler != null)
            {
                current_handler.HandlePacket(buf);
                if (current_handler == null)
                {
                    OnKeyExchangeCompleted();
                }
                return true;
            }
            if (packetType == PacketTypeSsh2.KEXINIT)
            {
                current_handler = new KeyExchange(this, _sessionIdentifier);
                current_handler.HandlePacket(buf);
                return true;
            }
            clientEventSource.UnexpectedPacket((byte)packetType, packet.Data);
            return false;
        }

        public override void Disconnect(string description)
        {
            if (_isClosed) return;
            MpintWriter memoryPacket = new MpintWriter();
            memoryPacket.WriteMessageType(PacketTypeSsh2.DISCONNECT);
            memoryPacket.Put(0);
            memoryPacket.Put(description);
            memoryPacket.Put("");
            Send(memoryPacket.Buffer);
            _socket.Flush();
            _isClosed = true;
            _socket.Close();
        }

        public override void CloseTransport()
        {
            if (_isClosed) return;
            _isClosed = true;
            _socket.Close();
        }

        public override void SendIgnore(string msg)
        {
            MpintWriter memoryPacket = new MpintWriter();
            memoryPacket.WriteMessageType(PacketTypeSsh2.IGNORE);
            memoryPacket.Put(msg);
            Send(memoryPacket.Buffer);
        }

        public void StartKeyExchange()
        {
            current_handler = new KeyExchange(this, _sessionIdentifier);
            current_handler.Rekey();
        }

        internal void ActivateKeys(byte[] sessionID, ICryptoTransform writeCipher,
                                   ICryptoTransform readCipher, SshMac writeMac,
                                   SshMac readMac)
        {
            _sessionIdentifier = sessionID;
            _cipherWrite = writeCipher;
            _macWrite = writeMac;
            DataTransport.SetCipher(readCipher, auth.UseMac ? readMac : null);
            current_handler = null;
        }

        internal void SetKeys(byte[] sessionID, ICryptoTransform writeCipher,
                              SshMac writeMac)
        {
            _sessionIdentifier = sessionID;
            _cipherWrite = writeCipher;
            _macWrite = writeMac;
        }

        internal void ActivateCipher(ICryptoTransform readCipher, SshMac readMac)
        {
            DataTransport.SetCipher(readCipher, auth.UseMac ? readMac : null);
            current_handler = null;
        }

        private readonly Authentications connectionParams;
        private readonly PacketDecoder DataTransport;
        private bool _do_tcpip;
        private KeyExchange current_handler;
        private int outputSequenceNumber;
        private SshMac _macWrite;
    }
}
