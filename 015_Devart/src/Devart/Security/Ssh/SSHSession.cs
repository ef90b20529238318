/*
 * Runs the client side of an SSH-2 session: key exchange, the ssh-userauth service request, user
 * authentication, then routing of incoming packets to channels, forwarding replies and rekeying.
 * Until authentication succeeds, the decoder feeds a packet queue that ReceivePacket reads
 * synchronously. On USERAUTH_SUCCESS the decoder sink becomes a SessionPacketSink, and
 * DispatchPacket handles the established session. Every outgoing packet goes through SendLocked,
 * which holds SyncRoot while framing, encrypting and numbering it. A KeyExchange held in
 * current_handler marks a rekey until ActivateKeys or ActivateCipher clears it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Devart.Common;

namespace Devart.Security.Ssh
{
    internal sealed class SshSession : SessionBase
    {
        public SshSession(SessionConfig config, SshChannelBase eventSink, string serverVersion, string clientVersion)
            : base(config, eventSink)
        {
            // The server and client version strings are kept in the descriptor's name and label
            // fields.
            connectionParams = new PublicKeyInfo();
            connectionParams.name = serverVersion;
            connectionParams.label = clientVersion;
            incoming = new PacketQueue();
            DataTransport = new PacketDecoder(null);
            // The queue must be the sink while Authenticate runs, because ReceivePacket casts the
            // sink to PacketQueue.
            DataTransport.SetSink(incoming);
        }

        internal override IReceiveHandler Processor
        {
            get { return DataTransport; }
        }

        public override SshKeyDescriptor ConnectionParams
        {
            get { return connectionParams; }
        }

        public override bool IsRekeying
        {
            // True from the moment a KeyExchange is stored until ActivateKeys or ActivateCipher
            // sets the field to null. While it holds, channel writes wait and window adjusts are
            // skipped.
            get { return current_handler != null;}
        }

        internal override AuthenticationState Authenticate(TransportBase transport)
        {
            // Transport must be set before the exchange, because every Send writes to it.
            Transport = transport;
            KeyExchange hs = new KeyExchange(this, null);
            // If the exchange fails, the transport is closed and no service request or
            // authentication is attempted.
            if (!hs.RunClientExchange())
            {
                Transport.Close();
                return AuthenticationState.Failure;
            }
            // The userauth service has to be accepted before a userauth request is sent;
            // SendServiceRequest throws otherwise.
            SendServiceRequest("ssh-userauth");
            CurrentAuthState = Authenticate();
            return CurrentAuthState;
        }

        private void SendServiceRequest(string serviceName)
        {
            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.SERVICE_REQUEST);
            pkt.Put(serviceName);
            Send(pkt.Buffer);
            // The answer is read synchronously from the queue, and ReceivePacket has already
            // skipped any IGNORE and DEBUG packets.
            SshDataReader packet = new SshDataReader(ReceivePacket().Payload());
            PacketTypeSsh2 packetType = packet.ReadPacketType();
            if (packetType != PacketTypeSsh2.SERVICE_ACCEPT)
            {
                throw new SshProtocolException("service establishment failed " + packetType);
            }
            // The accepted service name must echo the requested one exactly.
            string protocol = ByteUtils.BytesToAsciiString(packet.ReadBlob());
            if (serviceName != protocol)
            {
                throw new SshProtocolException("protocol error");
            }
        }

        private AuthenticationState Authenticate()
        {
            string service = "ssh-connection";
            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
            pkt.Put(ConfigSnapshot.UserName());
            // For the password method, the false flag marks a plain login rather than a password
            // change, and the password string follows.
            if (ConfigSnapshot.AuthMethod() == SshAuthenticationMethod.Password)
            {
                pkt.Put(service);
                pkt.Put("password");
                pkt.Put(false);
                pkt.Put(ConfigSnapshot.Password());
            }
            else if (ConfigSnapshot.AuthMethod() == SshAuthenticationMethod.KeyboardInteractive)
            {
                pkt.Put(service);
                pkt.Put("keyboard-interactive");
                // The two empty strings are the language tag and the submethods; the server
                // answers with an info request, which AuthAck handles.
                pkt.Put("");
                pkt.Put("");
            }
            else
            {
                // The key source depends on the storage type. For Binary the KeyFile string itself
                // supplies the key bytes, for Memory it is passed to KeyStorage.GetBytes, and any
                // unlisted type reads from a file.
                PublicKey key = null;
                StorageType varStorageType = ConfigSnapshot.Storage();
                switch (varStorageType)
                {
                    case StorageType.WinStorage:
                        key = PublicKey.PublicPrivatKeyFromWin(ConfigSnapshot.KeyFile(), ConfigSnapshot.Password());
                        break;
                    case StorageType.Resource:
                        key = PublicKey.PublicPrivatKeyFromResource(ConfigSnapshot.KeyFile(), ConfigSnapshot.Password());
                        break;
                    case StorageType.Binary:
                        key = PublicKey.PublicPrivatKeyFromBinary(System.Text.Encoding.ASCII.GetBytes(ConfigSnapshot.KeyFile()), ConfigSnapshot.Password());
                        break;
                    case StorageType.Memory:
                        key = PublicKey.PublicPrivatKeyFromBinary(KeyStorage.GetBytes(ConfigSnapshot.KeyFile()), ConfigSnapshot.Password());
                        break;
                    default:
                        key = PublicKey.PublicPrivatKeyFromFile(ConfigSnapshot.KeyFile(), ConfigSnapshot.Password());
                        break;
                }
                // The signed data is the session id followed by the same fields the request
                // carries, with true saying a signature follows. The server rebuilds these bytes
                // to check the signature, so their order and values must match the packet built
                // below.
                MpintWriter buf = new MpintWriter();
                buf.Put(SessionId);
                buf.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
                buf.Put(ConfigSnapshot.UserName());
                buf.Put(service);
                buf.Put("publickey");
                buf.Put(true);
                buf.Put(SshAlgorithmNames.ToSshName(key.Algorithm));
                buf.Put(key.Blob);
                // The signature is wrapped as the algorithm name plus the signature bytes, and the
                // whole buffer goes into the request as one string.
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
            // Each keyboard-interactive round returns MoreData after its reply is sent, so the
            // loop keeps reading until Success or Failure.
            do
            {
                CurrentAuthState = AuthAck();
            } while (CurrentAuthState == AuthenticationState.MoreData);
            return CurrentAuthState;
        }

        /// <summary>
        /// Reads the next authentication reply. Banners are skipped, failure returns Failure,
        /// success switches the decoder sink, and an info request is answered at once and reported
        /// as MoreData. Any other packet type throws.
        /// </summary>
        private AuthenticationState AuthAck()
        {
            SshDataReader packet;
            PacketTypeSsh2 packetType;
            while (true)
            {
                packet = new SshDataReader(ReceivePacket().Payload());
                packetType = packet.ReadPacketType();
                if (packetType == PacketTypeSsh2.USERAUTH_FAILURE)
                {
                    // The list of methods that may continue is read and dropped.
                    ByteUtils.BytesToAsciiString(packet.ReadBlob());
                    return AuthenticationState.Failure;
                }
                if (packetType == PacketTypeSsh2.USERAUTH_BANNER)
                    continue;
                break;
            }

            if (packetType == PacketTypeSsh2.USERAUTH_SUCCESS)
            {
                // From here the queue gets no more packets, so ReceivePacket must not be called
                // after success.
                DataTransport.SetSink(new SessionPacketSink(this));
                return AuthenticationState.Success;
            }
            if (packetType == PacketTypeSsh2.USERAUTH_INFO_REQUEST)
            {
                string name = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                string instruction = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                // The language tag is read and ignored.
                ByteUtils.BytesToAsciiString(packet.ReadBlob());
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
                    messages[i] = ByteUtils.BytesToAsciiString(packet.ReadBlob());
                    // A prompt whose answer is not echoed asks for the secret: the password answers it.
                    replies[i] = packet.ReadBoolean() ? string.Empty : ConfigSnapshot.Password();
                }
                // The listener sees the prompts and replies only when there is at least one
                // prompt; with zero prompts an empty response is still sent.
                if (messages.Length!=0)
                     ListenerInstance.SendRequest(name, instruction, messages, replies);
                SendAuthenticationResponse(replies);
                return AuthenticationState.MoreData;
            }
            throw new SshProtocolException("protocol error: unexpected packet type " + packetType);
        }

        /// <summary>
        /// The reply count is written first, then each reply in the order of the prompts.
        /// </summary>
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

        /// <summary>
        /// Sends caller-supplied replies to an info request and reads one answer. On Failure it
        /// sends a fresh keyboard-interactive request, and that answer becomes the result. The new
        /// answer may itself be an info request that AuthAck answers with the password and reports
        /// as MoreData.
        /// </summary>
        public AuthenticationState AnswerKeyboardInteractive(string[] responses)
        {
            if (ConfigSnapshot.AuthMethod() != SshAuthenticationMethod.KeyboardInteractive)
                throw new SshProtocolException(
                    "DoKeyboardInteractiveAuth() must be called with keyboard-interactive authentication");

            MpintWriter pkt = new MpintWriter();
            pkt.WriteMessageType(PacketTypeSsh2.USERAUTH_INFO_RESPONSE);
            pkt.Put(responses.Length);
            foreach (string response in responses)
               pkt.Put(response);
            Send(pkt.Buffer);
            CurrentAuthState = AuthAck();
            if (CurrentAuthState == AuthenticationState.Failure)
            {
                MpintWriter buf = new MpintWriter();
                buf.WriteMessageType(PacketTypeSsh2.USERAUTH_REQUEST);
                buf.Put(ConfigSnapshot.UserName());
                buf.Put("ssh-connection");
                buf.Put("keyboard-interactive");
                buf.Put("");
                buf.Put("");
                Send(buf.Buffer);
                CurrentAuthState = AuthAck();
            }
            return CurrentAuthState;
        }

        /// <summary>
        /// Sends CHANNEL_OPEN and returns without waiting. The channel becomes usable when
        /// DispatchPacket routes the server's confirmation to it, which sets its remote id, window
        /// and maximum packet size.
        /// </summary>
        public override ChannelBase OpenDirectChannel(IChannelSink sink, string destinationHost,
                                                      int destinationPort, string originatorHost,
                                                      int originatorPort)
        {
            SshChannel channel = new SshChannel(this, sink, SshChannelType.DirectTcpip);
            MpintWriter buf = new MpintWriter();
            buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN);
            buf.Put("direct-tcpip");
            buf.Put(channel.LocalId());
            buf.Put(ConfigSnapshot.BufferSize());
            buf.Put(ConfigSnapshot.MaxPacketSize());
            buf.Put(destinationHost);
            buf.Put(destinationPort);
            buf.Put(originatorHost);
            buf.Put(originatorPort);
            Send(buf.Buffer);
            return channel;
        }

        /// <summary>
        /// Sets _do_tcpip so that DispatchPacket treats the next packet after the DISCONNECT check
        /// as the answer to this request.
        /// </summary>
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

        /// <summary>
        /// Unlike RequestPortForward, this leaves _do_tcpip unchanged, so the reply reaches the
        /// listener through OnSignal like any other unrouted packet.
        /// </summary>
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

        /// <summary>
        /// Answers a server-opened forwarded channel. The fields are read in order: channel type
        /// (ignored), sender channel, initial window (ignored), maximum packet size, connected host
        /// and port, originator host and port. The listener decides whether to accept, and the
        /// answer goes back with the server's channel id as recipient.
        /// </summary>
        private void Doforward(SshChannelBase session, SshDataReader packet)
        {
            ByteUtils.BytesToAsciiString(packet.ReadBlob());
            int remote_id = packet.ReadInt32();
            packet.ReadInt32();
            int lwsize = packet.ReadInt32();
            string remotehost = ByteUtils.BytesToAsciiString(packet.ReadBlob());
            int remotePort = packet.ReadInt32();
            string originHost = ByteUtils.BytesToAsciiString(packet.ReadBlob());
            int originPort = packet.ReadInt32();
            SshOpenResult channel = session.OpenChannel(remotehost, remotePort, originHost, originPort);
            MpintWriter buf = new MpintWriter();
            if (channel.HasValue)
            {
                // The server's maximum packet size becomes this channel's maximum packet size. Its
                // send window starts at zero, so writes wait until a window adjust arrives.
                SshChannel nChannel = new SshChannel(this, channel.Handle, SshChannelType.ForwardedTcpip, remote_id, ConfigSnapshot.BufferSize(), lwsize);
                buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION);
                buf.Put(remote_id);
                buf.Put(nChannel.LocalId());
                buf.Put(ConfigSnapshot.BufferSize());
                buf.Put(ConfigSnapshot.MaxPacketSize());
                session.Initialize(channel.Handle, nChannel);
            }
            else
            {
                // The rejection carries the listener's Id as the reason code and Name as the
                // description, followed by an empty language tag.
                buf.WriteMessageType(PacketTypeSsh2.CHANNEL_OPEN_FAILURE);
                buf.Put(remote_id);
                buf.Put(channel.Id);
                buf.Put(channel.Name);
                buf.Put("");
            }
            Send(buf.Buffer);
        }

        /// <summary>The queue the synchronous key exchange and authentication read from.</summary>
        internal PacketQueue IncomingQueue()
        {
            return incoming;
        }

        /// <summary>A read error: the owner and every open channel hear of it.</summary>
        internal void ReportError(Exception error, string message)
        {
            if (ClosedFlag)
                return;
            ListenerInstance.Abort(error, message);
            Fail(error, message);
        }

        internal void Send(byte[] buf)
        {
            SendLocked(buf, 0, buf.Length);
        }

        /// <summary>
        /// Holding the lock makes framing, encryption, MAC and the sequence-number step one unit,
        /// so packets from several threads go out whole and in number order. Padding uses 8-byte
        /// blocks until an encryptor is set, then the encryptor's output block size.
        /// </summary>
        internal void SendLocked(byte[] buf, int start, int len)
        {
            object _libLock = SyncRoot;
            System.Threading.Monitor.Enter(_libLock);
            try
            {
                SshPacket.CreateOutbound(buf, start, len,
                                         Encryptor == null
                                             ? 8
                                             : Encryptor.OutputBlockSize, ConfigSnapshot.RandomSource(),
                                         _macWrite).WriteTo(Transport, Encryptor, _macWrite, outputSequenceNumber++);
            }
            finally
            {
                System.Threading.Monitor.Exit(_libLock);
            }
        }
    
        /// <summary>
        /// Returns the next packet that is neither IGNORE nor DEBUG, blocking while the queue is
        /// empty.
        /// </summary>
        internal SshPacket ReceivePacket()
        {
            while (true)
            {
                PacketQueue queue = (PacketQueue)DataTransport.GetSink();
                if (!queue.HasPackets())
                {
                    queue.WaitForPacket();
                    // After a wait the queue state is checked, and an error or closed queue throws
                    // SshProtocolException instead of dequeuing.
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
                SshDataReader packet2 = new SshDataReader(packet.Payload());
                PacketTypeSsh2 packetType = packet2.ReadPacketType();
                if (packetType == PacketTypeSsh2.IGNORE)
                {
                    if (ListenerInstance != null)
                    {
                        ListenerInstance.OnData(packet2.ReadBlob());
                    }
                    continue;
                }
                if (packetType == PacketTypeSsh2.DEBUG)
                {
                    // A DEBUG payload starts with the always-display flag, then the message text;
                    // both go to OnRequestReply.
                    bool debugMsgAlways = packet2.ReadBoolean();
                    if (ListenerInstance != null)
                    {
                        ListenerInstance.OnRequestReply(debugMsgAlways, packet2.ReadBlob());
                    }
                    continue;
                }
                return packet;
            }
        }

        /// <summary>
        /// Exceptions from dispatch are handed to the listener's Abort unless the session is
        /// closed, so they never reach the caller.
        /// </summary>
        internal void ProcessPacket(SshPacket buf)
        {
            try
            {
                DispatchPacket(buf);
            }
            catch (Exception e)
            {
                if (ClosedFlag) 
                   return;
                ListenerInstance.Abort(e, e.Message);
            }
        }

        /// <summary>
        /// The checks run in a fixed order: DISCONNECT, a pending forward reply, server channel
        /// opens, channel messages, IGNORE, an active key exchange, a new KEXINIT, and finally
        /// OnSignal. While _do_tcpip is set, even a channel message is taken as the forward reply.
        /// </summary>
        private bool DispatchPacket(SshPacket buf)
        {
            SshDataReader packet = new SshDataReader(buf.Payload());
            PacketTypeSsh2 packetType = packet.ReadPacketType();
            if (packetType == PacketTypeSsh2.DISCONNECT)
            {
                // The reason code is read; the rest of the message is not used.
                packet.ReadInt32();
                ListenerInstance.Close();
                return false;
            }
            if (_do_tcpip)
            {
                // Only a failure reply is passed on; a success just clears the flag.
                if (packetType != PacketTypeSsh2.REQUEST_SUCCESS)
                {
                    ListenerInstance.OnSignal((byte)packetType, packet.Data);
                }
                _do_tcpip = false;
                return true;
            }
            if (packetType == PacketTypeSsh2.CHANNEL_OPEN)
            {
                Doforward(ListenerInstance, packet);
                return true;
            }
            // byte #91 to #100 - Channel Related Messages
            if (packetType >= PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION && packetType <= PacketTypeSsh2.CHANNEL_FAILURE)
            {
                // The recipient id is this side's local channel id, and packets for unknown ids
                // are dropped. Monitor is reentrant, so the channel can reply through SendLocked
                // while this lock is held.
                int recipientChannel = packet.ReadInt32();
                object _irp_lock = SyncRoot;
                System.Threading.Monitor.Enter(_irp_lock);
                try
                {
                    SessionBase.ChannelEntry _channel = GetChannel(recipientChannel);
                    if (_channel != null)
                    {
                        ((SshChannel)_channel.Channel()).HandlePacket(_channel.Channel().Endpoint(), packetType, 5 + packet.Length, packet, true);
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
                ListenerInstance.OnData(packet.ReadBlob());
                return true;
            }
            // During a rekey every remaining packet goes to the handler. If the field is null
            // after the call, the new keys are active and the deferred window adjusts are sent.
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
                // A server-initiated KEXINIT starts a rekey that keeps the existing session id.
                current_handler = new KeyExchange(this, SessionId);
                current_handler.HandlePacket(buf);
                return true;
            }
            ListenerInstance.OnSignal((byte)packetType, packet.Data);
            return false;
        }

        /// <summary>
        /// Sends DISCONNECT with reason code 0, the description and an empty language tag, flushes,
        /// then marks the session closed before closing the transport. A second call does nothing.
        /// </summary>
        public override void Disconnect(string description)
        {
            if (ClosedFlag) return;
            MpintWriter memoryPacket = new MpintWriter();
            memoryPacket.WriteMessageType(PacketTypeSsh2.DISCONNECT);
            memoryPacket.Put(0);
            memoryPacket.Put(description);
            memoryPacket.Put("");
            Send(memoryPacket.Buffer);
            Transport.Flush();
            ClosedFlag = true;
            Transport.Close();
        }

        public override void CloseTransport()
        {
            if (ClosedFlag) return;
            ClosedFlag = true;
            Transport.Close();
        }

        public override void SendIgnore(string msg)
        {
            MpintWriter memoryPacket = new MpintWriter();
            memoryPacket.WriteMessageType(PacketTypeSsh2.IGNORE);
            memoryPacket.Put(msg);
            Send(memoryPacket.Buffer);
        }

        /// <summary>
        /// Window adjustments are held back while keys change; each channel sends its own now.
        /// </summary>
        private void OnKeyExchangeCompleted()
        {
            // Channels is locked so the set cannot change while each channel sends its window
            // adjust.
            lock (Channels)
            {
                foreach (SessionBase.ChannelEntry entry in Channels.Values)
                    entry.Channel().AdjustWindow();
            }
        }

        public void StartKeyExchange()
        {
            // The handler is stored before Rekey, so IsRekeying is already true while the exchange
            // starts and channel writes pause.
            current_handler = new KeyExchange(this, SessionId);
            current_handler.Rekey();
        }

        /// <summary>
        /// Installs both directions at once and ends the rekey. The read MAC reaches the decoder
        /// only when UseSecureDefaults is true; otherwise the decoder gets null for it.
        /// </summary>
        internal void ActivateKeys(byte[] sessionID, ICryptoTransform writeCipher,
                                   ICryptoTransform readCipher, MacSettings writeMac,
                                   MacSettings readMac)
        {
            SessionId = sessionID;
            Encryptor = writeCipher;
            _macWrite = writeMac;
            DataTransport.SetCipher(readCipher, ConfigSnapshot.UseSecureDefaults() ? readMac : null);
            current_handler = null;
        }

        /// <summary>
        /// Switches only the outgoing side; the rekey stays in progress until ActivateCipher
        /// installs the incoming side and clears current_handler.
        /// </summary>
        internal void SetKeys(byte[] sessionID, ICryptoTransform writeCipher,
                              MacSettings writeMac)
        {
            SessionId = sessionID;
            Encryptor = writeCipher;
            _macWrite = writeMac;
        }

        internal void ActivateCipher(ICryptoTransform readCipher, MacSettings readMac)
        {
            DataTransport.SetCipher(readCipher, ConfigSnapshot.UseSecureDefaults() ? readMac : null);
            current_handler = null;
        }

        private readonly PublicKeyInfo connectionParams;
        private readonly PacketDecoder DataTransport;
        private readonly PacketQueue incoming;
        /// <summary>
        /// Set by RequestPortForward and cleared by the next packet DispatchPacket handles after
        /// the DISCONNECT check.
        /// </summary>
        private bool _do_tcpip;
        private KeyExchange current_handler;
        /// <summary>
        /// Incremented only inside SendLocked under SyncRoot, so each outgoing packet gets the next
        /// number.
        /// </summary>
        private int outputSequenceNumber;
        private MacSettings _macWrite;
    }
}
