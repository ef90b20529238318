/*
 * Runs the client side of the SSH transport key exchange. It sends and parses KEXINIT and picks
 * each algorithm by taking the first locally configured entry that the server also lists. It then
 * performs fixed-group Diffie-Hellman, group-exchange Diffie-Hellman or a 32-byte curve exchange,
 * checks the server's host-key signature over the exchange hash, and derives the ciphers and MACs
 * it hands to the session. RunClientExchange drives the whole exchange synchronously by pulling
 * each reply from the session, while HandlePacket advances the same steps one incoming packet at a
 * time using the state field. Negotiated choices go onto the shared connection descriptor, and the
 * KEXINIT payloads, DH values and exchange hash stay in fields because later steps hash or derive
 * from them.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Devart.Common;
using Devart.Cryptography;
using Devart.Cryptography.PKI;
namespace Devart.Security.Ssh
{
    internal partial class KeyExchange
    {
        private SshSession session;
        private SessionConfig settings;
        private PublicKeyInfo connectionInfo;
        /// <summary>
        /// Raw server KEXINIT payload, type byte included. Together with clientKexInit it is hashed
        /// verbatim into the exchange hash, so it must not change after receipt.
        /// </summary>
        private byte[] serverKexInit;
        private byte[] clientKexInit;
        /// <summary>
        /// Created per exchange and set once the outgoing keys are installed. ProcessNewKeys blocks
        /// on it so the receive cipher and MAC exist before they are activated.
        /// </summary>
        private ManualResetEvent keysSent;
        /// <summary>
        /// Current step of the packet-driven exchange in HandlePacket. Each Send method sets it
        /// just before sending.
        /// </summary>
        private KeyExchange.KexState state;
        /// <summary>
        /// Group-exchange bounds. SendGexRequest and ProcessDhReply use these same values as
        /// literals, and the values sent and the values hashed must match.
        /// </summary>
        private const int MinGroupSize = 1024;
        private const int PreferredGroupSize = 2048;
        private const int MaxGroupSize = 8192;
        /// <summary>
        /// Prime and generator of the DH group: the fixed table values for group1 and group14, or
        /// the server's values for group exchange.
        /// </summary>
        private BigNumber prime;
        private BigNumber generator;
        /// <summary>
        /// Our secret x and public value e = g^x mod p. sharedSecret is K, computed as f^x mod p or
        /// taken from the curve result.
        /// </summary>
        private BigNumber privateExponent;
        private BigNumber publicValue;
        private BigNumber sharedSecret;
        /// <summary>
        /// Fresh per curve exchange. It supplies both the public value sent to the server and the
        /// private half used for the shared secret.
        /// </summary>
        private Ed25519PrivateKey ephemeralKey;
        /// <summary>
        /// Hash H of the current exchange. sessionId is the first H and stays fixed across rekeys,
        /// because DeriveKey mixes it into every key.
        /// </summary>
        private byte[] exchangeHash;
        private byte[] sessionId;
        /// <summary>
        /// Derived in SendNewKeys. The encrypt and send-MAC pair is installed at once; the decrypt
        /// and receive-MAC pair is installed only after the server's NEWKEYS.
        /// </summary>
        private System.Security.Cryptography.SymmetricAlgorithm decryptionCipher;
        private System.Security.Cryptography.SymmetricAlgorithm encryptionCipher;
        private MacSettings receiveMac;
        private MacSettings sendMac;
        /// <summary>
        /// Fixed group primes, parsed on first use and then shared by every instance.
        /// </summary>
        private static BigNumber group1Prime;
        private static BigNumber group14Prime;
		/// <summary>
		/// A null existingSessionId marks a first exchange, whose exchange hash then becomes the
		/// session id. The owner's connection parameters must be a PublicKeyInfo, or the cast
		/// throws.
		/// </summary>
		public KeyExchange(SshSession owner, byte[] existingSessionId)
		{
		    session = owner;
            settings = owner.Config();
			connectionInfo = (PublicKeyInfo)owner.ConnectionParams;
            this.sessionId = existingSessionId;
			state = KeyExchange.KexState.Initial;
        }
		/// <summary>
		/// Blocks on session.ReceivePacket for each server message in protocol order. The algorithm
		/// switch reads the value ProcessKexInit has just negotiated, so the server's KEXINIT must
		/// be processed first.
		/// </summary>
		public bool RunClientExchange()
		{
		    this.SendKexInit();
			this.ProcessKexInit(session.ReceivePacket());
			switch (connectionInfo.RawCurve)
			{
			case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
				this.SendDhInit();
				if (!this.ProcessDhReply(session.ReceivePacket()))
				{
				    return false;
				}
				break;
			// Group exchange adds a round trip: the server's group must arrive before SendDhInit
			// can compute e.
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256:
				this.SendGexRequest();
				this.ProcessGexGroup(session.ReceivePacket());
				this.SendDhInit();
				if (!this.ProcessDhReply(session.ReceivePacket()))
				{
				    return false;
				}
				break;
			case KeyExchangeAlgorithm.Curve25519Sha256:
				this.SendEcdhInit();
				this.ProcessEcdhReply(session.ReceivePacket());
				break;
			default:
				throw new SshProtocolException("Unknown Key Exchange Algorithm " + connectionInfo.RawCurve);
			}
			// Our NEWKEYS goes out before the server's is read, and ProcessNewKeys waits on the
			// event that SendNewKeys sets.
			this.SendNewKeys();
			this.ProcessNewKeys(session.ReceivePacket());
            return true;
        }
		/// <summary>
		/// Starts a rekey from our side; the host-key callback runs again, as on every exchange.
		/// </summary>
		public void Rekey()
		{
			// From here the server's answering KEXINIT reaches the KexInitSent branch of
			// HandlePacket, which does not send a second KEXINIT as the Initial branch would.
			state = KeyExchange.KexState.KexInitSent;
			this.SendKexInit();
        }
		/// <summary>
		/// Each branch processes the message the current state expects and sends the next one, and
		/// the Send methods move the state forward. Packets arriving in Established are ignored.
		/// </summary>
		public void HandlePacket(SshPacket packet)
		{
		    KeyExchange.KexState currentState = state;
            switch (currentState)
			{
			case KeyExchange.KexState.Initial:
				// A KEXINIT arriving in Initial state means the server started the exchange.
				this.ProcessKexInit(packet);
				this.SendKexInit();
				switch (connectionInfo.RawCurve)
				{
				case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
				case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
					this.SendDhInit();
					return;
				case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1:
				case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256:
					this.SendGexRequest();
					return;
				case KeyExchangeAlgorithm.Curve25519Sha256:
					this.SendEcdhInit();
					return;
				default:
					throw new SshProtocolException("Unknown Key Exchange Algorithm " + connectionInfo.RawCurve);
				}
			// Our KEXINIT has already gone out, from Rekey or an earlier send, so only the
			// server's KEXINIT is processed before the first algorithm-specific message.
			case KeyExchange.KexState.KexInitSent:
				this.ProcessKexInit(packet);
				switch (connectionInfo.RawCurve)
				{
				case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
				case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
					this.SendDhInit();
					return;
				case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1:
				case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256:
					this.SendGexRequest();
					return;
				case KeyExchangeAlgorithm.Curve25519Sha256:
					this.SendEcdhInit();
					return;
				default:
					throw new SshProtocolException("Unknown Key Exchange Algorithm " + connectionInfo.RawCurve);
				}
			// The reply completes the hash and host-key check. Our NEWKEYS follows at once, and
			// the server's NEWKEYS is then handled in the NewKeysSent branch.
			case KeyExchange.KexState.DhInitSent:
				this.ProcessDhReply(packet);
				this.SendNewKeys();
                return;
			case KeyExchange.KexState.EcdhInitSent:
				this.ProcessEcdhReply(packet);
				this.SendNewKeys();
				return;
			case KeyExchange.KexState.NewKeysSent:
				this.ProcessNewKeys(packet);
                return;
			// Leaves the switch so the server's group is read below and e is sent right after it.
			case KeyExchange.KexState.GexRequestSent:
                break;
			case KeyExchange.KexState.Established:
				return;
			default:
			    return;
			}
			this.ProcessGexGroup(packet);
			this.SendDhInit();
        }
		/// <summary>
		/// Writes the type byte, 16 random cookie bytes and the name lists in local preference
		/// order, with the cipher and MAC lists written twice for the two directions. It then
		/// writes none as the only compression offer, empty language lists, first-packet-follows
		/// false and a zero reserved word.
		/// </summary>
		private void SendKexInit()
		{
		    MpintWriter mREKey = new MpintWriter();
			mREKey.WriteMessageType(PacketTypeSsh2.KEXINIT);
			byte[] array = new byte[16];
			settings.RandomSource().NextBytes(array);
			mREKey.Write(array);
			mREKey.Write(this.GetKeyExchangeList());
			mREKey.Write(this.GetHostKeyAlgorithmList());
			mREKey.Write(this.GetCipherList());
			mREKey.Write(this.GetCipherList());
			mREKey.Write(this.GetMacList());
			mREKey.Write(this.GetMacList());
			mREKey.Write("none");
			mREKey.Write("none");
			mREKey.Write("");
			mREKey.Write("");
			((PacketWriterBase)mREKey).Put(false);
			mREKey.WriteInt32(0);
			// Stored before sending, because every later exchange hash reads these exact bytes.
			clientKexInit = mREKey.ToArray();
			state = KeyExchange.KexState.KexInitSent;
			session.Send(clientKexInit);
        }
		/// <summary>
		/// Parses the fields in wire order. For each list the first locally configured algorithm
		/// present in the server's list wins, so local order decides: with local ciphers A,B and a
		/// server list "B,A", A is chosen.
		/// </summary>
		private void ProcessKexInit(SshPacket packet)
		{
		    serverKexInit = packet.Payload();
            SshDataReader reader = new SshDataReader(serverKexInit);
            // 17 bytes: the message type, which must be 20 for KEXINIT, followed by the 16-byte
            // cookie.
            byte[] header = reader.ReadBytes(17);
            if (header[0] != 20)
			{
				throw new SshProtocolException(string.Format("Server response is not KEXINIT but {0}", header[0]));
            }
            string kexList = ByteUtils.BytesToAsciiString(reader.ReadString());
            connectionInfo.RawName = kexList;
            connectionInfo.RawCurve = this.NegotiateKeyExchange(kexList);
            string hostKeyList = ByteUtils.BytesToAsciiString(reader.ReadString());
            connectionInfo.RawComment = hostKeyList;
            connectionInfo.RawAlgorithm = this.NegotiateHostKeyAlgorithm(hostKeyList);
            // The first cipher and MAC lists cover client-to-server traffic and set encryption and
            // the send MAC; the second lists set the receive direction.
            string cipherList = ByteUtils.BytesToAsciiString(reader.ReadString());
			((SshKeyDescriptor)connectionInfo).tag = cipherList;
			((SshKeyDescriptor)connectionInfo).encryptionAlgorithm = this.NegotiateCipher(cipherList);
            string cipherList2 = ByteUtils.BytesToAsciiString(reader.ReadString());
			((SshKeyDescriptor)connectionInfo).decryptionAlgorithm = this.NegotiateCipher(cipherList2);
            string macList = ByteUtils.BytesToAsciiString(reader.ReadString());
			connectionInfo.RawOwner = macList;
			connectionInfo.RawPrimary = this.NegotiateMac(macList);
            string macList2 = ByteUtils.BytesToAsciiString(reader.ReadString());
			connectionInfo.RawSecondary = this.NegotiateMac(macList2);
            // Only uncompressed transport is supported, so both directions must offer none.
            string compression = ByteUtils.BytesToAsciiString(reader.ReadString());
            CheckSupported("compression", compression, "none");
            string compression2 = ByteUtils.BytesToAsciiString(reader.ReadString());
            CheckSupported("compression", compression2, "none");
            // Language lists are read only to advance the reader and are discarded.
            ByteUtils.BytesToAsciiString(reader.ReadString());
            ByteUtils.BytesToAsciiString(reader.ReadString());
            // The reserved word is read before the flag is tested. If the server announces that a
            // guessed key exchange packet follows, negotiation fails instead of consuming that
            // packet.
            bool flag = reader.ReadBoolean();
            reader.ReadInt32();
            if (flag)
			{
			    throw new SshProtocolException("Algorithm negotiation failed");
			}
        }
		/// <summary>
		/// Asks for a group between 1024 and 8192 bits, preferring 2048. The same three values are
		/// hashed again in ProcessDhReply.
		/// </summary>
		private void SendGexRequest()
		{
		    MpintWriter mREKey = new MpintWriter();
			mREKey.WriteMessageType(PacketTypeSsh2.KEXDH_GEX_REQUEST);
			mREKey.WriteInt32(1024);
			mREKey.WriteInt32(2048);
			mREKey.WriteInt32(8192);
			state = KeyExchange.KexState.GexRequestSent;
			session.Send(mREKey.ToArray());
		}
		/// <summary>
		/// Stores the server's p and g. SendDhInit uses them because group-exchange algorithms skip
		/// its fixed-group assignment.
		/// </summary>
		private void ProcessGexGroup(SshPacket packet)
		{
		    SshDataReader reader = new SshDataReader(packet.Payload());
            PacketTypeSsh2 packetType = reader.ReadPacketType();
			if (packetType != PacketTypeSsh2.KEXDH_REPLY)
			{
			    throw new SshProtocolException(string.Format("KeyExchange response is not KEXDH_GEX_GROUP but {0}", packetType));
			}
            prime = reader.ReadMpint();
            generator = reader.ReadMpint();
        }
		/// <summary>
		/// Sends e = g^x mod p. For group1 and group14, g is 2 and p is the table prime; for group
		/// exchange, p and g must already have been set by ProcessGexGroup. IsGroupExchange throws
		/// for the curve algorithm, so only DH algorithms get past the first test.
		/// </summary>
		private void SendDhInit()
		{
		    PacketTypeSsh2 packetType = PacketTypeSsh2.KEXDH_GEX_INIT;
			if (!this.IsGroupExchange(connectionInfo.RawCurve))
			{
			    packetType = PacketTypeSsh2.KEXDH_INIT;
				generator = new BigNumber(2L);
				prime = this.GetGroupPrime(connectionInfo.RawCurve);
			}
			MpintWriter primeWriter = new MpintWriter();
			primeWriter.WriteMpint(prime);
			byte[] randomBytesHMACKey = new byte[primeWriter.ToArray().Length];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
			    rng.GetBytes(randomBytesHMACKey);
			}
			// A private exponent taken from as many random bytes as the encoded prime.
			this.privateExponent = new BigNumber(randomBytesHMACKey);
			this.publicValue = generator.ModPow(this.privateExponent, prime);
			MpintWriter mREKey = new MpintWriter();
			mREKey.WriteMessageType(packetType);
			mREKey.WriteMpint(this.publicValue);
            // Set before sending so that HandlePacket routes the reply to ProcessDhReply.
            state = KeyExchange.KexState.DhInitSent;
            session.Send(mREKey.ToArray());
        }
		/// <summary>
		/// Reads the host key blob K_S, the server value f and the signature, then computes K = f^x
		/// mod p. It hashes V_C, V_S, I_C, I_S, K_S, then min, n, max, p and g for group exchange
		/// only, then e, f and K. Any change of order or content yields a hash the server did not
		/// sign, and verification fails.
		/// </summary>
		private bool ProcessDhReply(SshPacket packet)
		{
		    bool flag = this.IsGroupExchange(connectionInfo.RawCurve);
			PacketTypeSsh2 packetTypeSsh = flag ? PacketTypeSsh2.KEXDH_GEX_REPLY : PacketTypeSsh2.KEXDH_REPLY;
			SshDataReader reader = new SshDataReader(packet.Payload());
            PacketTypeSsh2 packetType = reader.ReadPacketType();
			if (packetType != packetTypeSsh)
			{
			    throw new SshProtocolException(string.Format("KeyExchange response is not {0} but {1}", (flag ? "KEXDH_GEX_REPLY" : "KEXDH_REPLY"), packetType));
			}
            byte[] hostKey = reader.ReadString();
            BigNumber serverValue = reader.ReadMpint();
            byte[] signature = reader.ReadString();
            this.sharedSecret = serverValue.ModPow(this.privateExponent, prime);
            MpintWriter aREQM;
			aREQM = new MpintWriter();
			// label and name fill the first two positions of the hash input, which the protocol
			// reserves for the client and server version strings.
			aREQM.Write(((SshKeyDescriptor)connectionInfo).label);
			aREQM.Write(((SshKeyDescriptor)connectionInfo).name);
			aREQM.WriteBlob(clientKexInit);
			aREQM.WriteBlob(serverKexInit);
			aREQM.WriteBlob(hostKey);
			if (flag)
			{
			    aREQM.WriteInt32(1024);
				aREQM.WriteInt32(2048);
				aREQM.WriteInt32(8192);
				aREQM.WriteMpint(prime);
				aREQM.WriteMpint(generator);
			}
			aREQM.WriteMpint(this.publicValue);
			aREQM.WriteMpint(serverValue);
			aREQM.WriteMpint(this.sharedSecret);
			this.exchangeHash = this.ComputeHash(aREQM.ToArray());
            if (!this.VerifyHostKey(hostKey, signature, this.exchangeHash))
			{
			    throw new SshProtocolException("Host key verification failed.");
			}
            // Only the first exchange sets the session id. On a rekey the stored id is kept, so
            // derived keys stay bound to the original session.
            if (this.sessionId == null)
			{
			    this.sessionId = this.exchangeHash;
			}
			return true;
		}
		/// <summary>
		/// A new key is built from 32 random bytes on every exchange. The same key object later
		/// writes Q_C into the hash and supplies the private half for the shared secret.
		/// </summary>
		private void SendEcdhInit()
		{
		    PacketTypeSsh2 packetType = PacketTypeSsh2.KEXDH_INIT;
            byte[] randomBytesPrivateKey = new byte[32];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
			    rng.GetBytes(randomBytesPrivateKey);
			}
			this.ephemeralKey = new Ed25519PrivateKey(randomBytesPrivateKey, false);
			MpintWriter mREKey = new MpintWriter();
			mREKey.WriteMessageType(packetType);
			this.ephemeralKey.Parameters.WriteTo(mREKey);
			state = KeyExchange.KexState.EcdhInitSent;
			session.Send(mREKey.ToArray());
        }
		/// <summary>
		/// Reads the host key blob, the server's ephemeral public key and the signature, combines
		/// the server key with our private key into a 32-byte secret, and hashes V_C, V_S, I_C,
		/// I_S, K_S, Q_C, Q_S and K in that order.
		/// </summary>
		private bool ProcessEcdhReply(SshPacket packet)
		{
		    PacketTypeSsh2 packetType = PacketTypeSsh2.KEXDH_REPLY;
            SshDataReader reader = new SshDataReader(packet.Payload());
            PacketTypeSsh2 packetType2 = reader.ReadPacketType();
			if (packetType2 != packetType)
			{
			    throw new SshProtocolException(string.Format("KeyExchange response is not KEXDH_REPLY but {0}", packetType2));
			}
            byte[] array = reader.ReadString();
            byte[] array2 = reader.ReadString();
            byte[] array3 = reader.ReadString();
            Ed25519PublicKey diffieHellanKey;
            byte[] secret;
            diffieHellanKey = new Ed25519PublicKey(array2);
            secret = diffieHellanKey.Encode(this.ephemeralKey.PrivateKey);
            this.sharedSecret = new BigNumber(secret);
            // Counts leading zero bytes; the secret is rejected only if all 32 bytes are zero.
            int bitLength = 0;
            while (bitLength < 32)
            {
                if (secret[bitLength] != 0)
                {
                    break;
                }
                bitLength++;
            }
            if (bitLength == 32)
            {
                throw new SshProtocolException("Invalid shared secret.");
            }
            MpintWriter aREQM;
            aREQM = new MpintWriter();
            aREQM.Write(((SshKeyDescriptor)connectionInfo).label);
            aREQM.Write(((SshKeyDescriptor)connectionInfo).name);
            aREQM.WriteBlob(clientKexInit);
            aREQM.WriteBlob(serverKexInit);
            aREQM.WriteBlob(array);
            this.ephemeralKey.Parameters.WriteTo(aREQM);
            aREQM.WriteBlob(array2);
            aREQM.WriteMpint(this.sharedSecret);
            this.exchangeHash = this.ComputeHash(aREQM.ToArray());
            if (!this.VerifyHostKey(array, array3, this.exchangeHash))
            {
                throw new SshProtocolException("Host key verification failed.");
            }
            if (this.sessionId == null)
            {
                this.sessionId = this.exchangeHash;
            }
            return true;
		}
		/// <summary>
		/// Sends NEWKEYS as the single byte 21, then derives keys by letter. C and A give the
		/// client-to-server key and IV, D and B the server-to-client key and IV, and E and F the
		/// send and receive MAC keys.
		/// </summary>
		private void SendNewKeys()
		{
		    state = KeyExchange.KexState.NewKeysSent;
			// A new event per exchange, which ProcessNewKeys closes after waiting on it.
			keysSent = new ManualResetEvent(false);
			session.Send(new byte[]
			{
				21
			});
			this.encryptionCipher = CipherFactory.Create(SshProtocolVersion.Ssh2, ((SshKeyDescriptor)connectionInfo).encryptionAlgorithm, this.DeriveKey(this.sharedSecret, this.exchangeHash, 'C', CipherFactory.GetKeySize(((SshKeyDescriptor)connectionInfo).encryptionAlgorithm)), this.DeriveKey(this.sharedSecret, this.exchangeHash, 'A', CipherFactory.GetIvSize(((SshKeyDescriptor)connectionInfo).encryptionAlgorithm)));
			this.decryptionCipher = CipherFactory.Create(SshProtocolVersion.Ssh2, ((SshKeyDescriptor)connectionInfo).decryptionAlgorithm, this.DeriveKey(this.sharedSecret, this.exchangeHash, 'D', CipherFactory.GetKeySize(((SshKeyDescriptor)connectionInfo).decryptionAlgorithm)), this.DeriveKey(this.sharedSecret, this.exchangeHash, 'B', CipherFactory.GetIvSize(((SshKeyDescriptor)connectionInfo).decryptionAlgorithm)));
			this.sendMac = MacFactory.Create(connectionInfo.Primary(), this.DeriveKey(this.sharedSecret, this.exchangeHash, 'E', MacFactory.GetKeyLength(connectionInfo.Primary())));
			this.receiveMac = MacFactory.Create(connectionInfo.Secondary(), this.DeriveKey(this.sharedSecret, this.exchangeHash, 'F', MacFactory.GetKeyLength(connectionInfo.Secondary())));
			// Outgoing keys are installed only after NEWKEYS has been handed to the session.
			session.SetKeys(this.sessionId, this.encryptionCipher.CreateEncryptor(), this.sendMac);
			keysSent.Set();
        }
		/// <summary>
		/// Accepts only a payload of exactly one byte, 21. It waits until SendNewKeys has derived
		/// the receive keys, then switches incoming packets to them and marks the exchange
		/// Established.
		/// </summary>
		private void ProcessNewKeys(SshPacket packet)
		{
		    byte[] array = packet.Payload();
            if (array.Length != 1 || array[0] != 21)
			{
			    throw new SshProtocolException("NEWKEYS failed");
			}
			keysSent.WaitOne();
            keysSent.Close();
            session.ActivateCipher(this.decryptionCipher.CreateDecryptor(), this.receiveMac);
            state = KeyExchange.KexState.Established;
        }
		/// <summary>
		/// Both the key blob and the signature blob must start with the SSH name of the negotiated
		/// host key algorithm. The matching Verify method parses the rest and stores the key on the
		/// descriptor before the callback below sees it.
		/// </summary>
		private bool VerifyHostKey(byte[] hostKey, byte[] signature, byte[] hash)
		{
		    SshDataReader hostKeyContents = new SshDataReader(hostKey);
            if (ByteUtils.BytesToAsciiString(hostKeyContents.ReadString()) != SshAlgorithmNames.ToSshName(connectionInfo.RawAlgorithm))
			{
			    throw new SshProtocolException("Protocol Error: Host Key Algorithm Mismatch");
			}
            SshDataReader hostKeySignatureContents = new SshDataReader(signature);
            if (ByteUtils.BytesToAsciiString(hostKeySignatureContents.ReadString()) != SshAlgorithmNames.ToSshName(connectionInfo.RawAlgorithm))
			{
			    throw new SshProtocolException("Protocol Error: Host Key Algorithm Mismatch");
			}
            byte[] array = hostKeySignatureContents.ReadString();
            if (connectionInfo.RawAlgorithm == PublicKeyAlgorithm.RSA)
			{
			    this.VerifyRsa(hostKeyContents, array, hash);
			}
			else if (connectionInfo.RawAlgorithm == PublicKeyAlgorithm.DSA)
			{
			    this.VerifyDsa(hostKeyContents, array, hash);
			}
			else
			{
			    if (connectionInfo.RawAlgorithm != PublicKeyAlgorithm.ED25519)
				{
				    throw new SshProtocolException("Bad host key algorithm " + connectionInfo.RawAlgorithm);
				}
				this.VerifyEd25519(hostKeyContents, array, hash);
			}
			// The user callback is asked for every exchange; returning false fails the exchange.
			if (settings.HostKeyCallback() != null && !settings.HostKeyCallback().Invoke(connectionInfo))
			{
			    return false;
			}
			return true;
		}
		/// <summary>
		/// Key blob fields are read in ssh-rsa order, exponent first and modulus second.
		/// </summary>
		private void VerifyRsa(SshDataReader keyReader, byte[] signature, byte[] hash)
		{
		    BigNumber exponent = keyReader.ReadMpint();
            BigNumber modulus = keyReader.ReadMpint();
            RsaPublicKey rSASignature = new RsaPublicKey(exponent, modulus);
			// The exchange hash is hashed again with SHA-1 and checked against the PKCS#1 v1.5
			// signature block, as ssh-rsa signs.
			rSASignature.VerifyPadded(signature, new System.Security.Cryptography.SHA1CryptoServiceProvider().ComputeHash(hash));
			((SshKeyDescriptor)connectionInfo).keyFormat = rSASignature;
        }
		/// <summary>
		/// Fields arrive as p, q, g, y, but the DsaPublicKey constructor takes p, g, q, y, hence
		/// the reordering. As with RSA, the exchange hash is hashed again with SHA-1 before the
		/// check.
		/// </summary>
		private void VerifyDsa(SshDataReader keyReader, byte[] signature, byte[] hash)
		{
		    BigNumber primeP = keyReader.ReadMpint();
            BigNumber subprimeQ = keyReader.ReadMpint();
            BigNumber baseG = keyReader.ReadMpint();
            BigNumber publicY = keyReader.ReadMpint();
			DsaPublicKey dSASignature = new DsaPublicKey(primeP, baseG, subprimeQ, publicY);
			dSASignature.Verify(signature, new System.Security.Cryptography.SHA1CryptoServiceProvider().ComputeHash(hash));
			((SshKeyDescriptor)connectionInfo).keyFormat = dSASignature;
        }
		/// <summary>
		/// The signature is checked over the exchange hash directly, without a second hash.
		/// </summary>
		private void VerifyEd25519(SshDataReader keyReader, byte[] signature, byte[] hash)
		{
		    Ed25519PublicKey dWSignature = new Ed25519PublicKey(keyReader.ReadString());
			dWSignature.Verify(signature, hash);
			((SshKeyDescriptor)connectionInfo).keyFormat = dWSignature;
        }
		/// <summary>
		/// Builds HASH(K || H || letter || session id) and takes a prefix if it is long enough;
		/// otherwise it appends HASH(K || H || first block). Example: a 32-byte key under SHA-1
		/// takes all 20 bytes of the first block and 12 of the second. Requests over 40 bytes (64
		/// with SHA-256) throw.
		/// </summary>
		private byte[] DeriveKey(BigNumber secret, byte[] hash, char letter, int length)
		{
		    byte[] array = new byte[length];
			MpintWriter aREQM = new MpintWriter();
			aREQM.WriteMpint(secret);
			aREQM.Write(hash);
			((PacketWriterBase)aREQM).WriteByte((byte)letter);
			// sessionId is set by the reply processing before SendNewKeys calls this method.
			aREQM.Write(this.sessionId);
			byte[] array2 = this.ComputeHash(aREQM.ToArray());
			if (array2.Length >= length)
			{
			    Buffer.BlockCopy(array2, 0, array, 0, length);
                return array;
			}
			aREQM = new MpintWriter();
			aREQM.WriteMpint(secret);
			aREQM.Write(hash);
			aREQM.Write(array2);
			byte[] array3 = this.ComputeHash(aREQM.ToArray());
			if (array2.Length + array3.Length >= length)
			{
			    Buffer.BlockCopy(array2, 0, array, 0, array2.Length);
				Buffer.BlockCopy(array3, 0, array, array2.Length, length - array2.Length);
				return array;
			}
			throw new SshProtocolException("Necessary key length is too big");
        }
		/// <summary>
		/// Picks SHA-1 or SHA-256 from the negotiated key exchange and creates a new hash object on
		/// each call.
		/// </summary>
		private byte[] ComputeHash(byte[] data)
		{
		    return this.CreateHashAlgorithm(connectionInfo.RawCurve).ComputeHash(data);
        }
		/// <summary>
		/// Succeeds only when required is an exact, case-sensitive entry of the comma-separated
		/// list; otherwise it throws naming the category.
		/// </summary>
		private static void CheckSupported(string category, string list, string required)
		{
		    string[] array = list.Split(new char[]
			{
				','
			});
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
			    string item = array2[i];
				if (item == required)
				{
				    return;
				}
			}
			throw new SshProtocolException("Server does not support " + required + " for " + category);
        }
		/// <summary>
		/// Uses the same first-local-match rule as the other negotiators; the error quotes the
		/// server's whole list.
		/// </summary>
		private KeyExchangeAlgorithm NegotiateKeyExchange(string list)
		{
		    string[] names = list.Split(new char[]
			{
				','
			});
			KeyExchangeAlgorithm[] supported = settings.KeyExchangeAlgorithms();
			for (int i = 0; i < supported.Length; i++)
			{
			    KeyExchangeAlgorithm keyExchangeAlgorithm = supported[i];
				if (SshWire.Contains(names, SshAlgorithmNames.GetKeyExchangeName(keyExchangeAlgorithm)))
				{
				    return keyExchangeAlgorithm;
				}
			}
			throw new SshProtocolException("Server does not support " + list + " for keyexchange");
		}
		private PublicKeyAlgorithm NegotiateHostKeyAlgorithm(string list)
		{
		    string[] names = list.Split(new char[]
			{
				','
			});
			PublicKeyAlgorithm[] supported = settings.HostKeyAlgorithms();
			for (int i = 0; i < supported.Length; i++)
			{
			    PublicKeyAlgorithm publicKeyAlgorithm = supported[i];
				if (SshWire.Contains(names, SshAlgorithmNames.ToSshName(publicKeyAlgorithm)))
				{
				    return publicKeyAlgorithm;
				}
			}
			throw new SshProtocolException("The negotiation of host key verification algorithm is failed");
		}
		private SshAlgorithm NegotiateCipher(string list)
		{
		    string[] array = list.Split(new char[]
			{
				','
			});
			SshAlgorithm[] array2 = settings.Ciphers();
			for (int i = 0; i < array2.Length; i++)
			{
			    SshAlgorithm algorithm = array2[i];
				if (SshWire.Contains(array, CipherFactory.GetName(algorithm)))
				{
				    return algorithm;
				}
			}
			throw new SshProtocolException("The negotiation of encryption algorithm is failed");
		}
        /// <summary>
        /// Joins the configured names with commas in configured order, so two entries give "a,b".
        /// An empty configuration throws instead of sending an empty list. The cipher, key exchange
        /// and MAC lists below are built the same way.
        /// </summary>
        private string GetHostKeyAlgorithmList()
        {
            if (settings.HostKeyAlgorithms().Length == 0)
			{
			    throw new SshProtocolException("HostKeyAlgorithm is not set");
			}
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(SshAlgorithmNames.ToSshName(settings.HostKeyAlgorithms()[0]));
			for (int i = 1; i < settings.HostKeyAlgorithms().Length; i++)
			{
			    stringBuilder.Append(',');
				stringBuilder.Append(SshAlgorithmNames.ToSshName(settings.HostKeyAlgorithms()[i]));
			}
            return stringBuilder.ToString();
        }
		private string GetCipherList()
		{
		    if (settings.Ciphers().Length == 0)
			{
			    throw new SshProtocolException("CipherAlgorithm is not set");
			}
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(CipherFactory.GetName(settings.Ciphers()[0]));
			for (int i = 1; i < settings.Ciphers().Length; i++)
			{
			    stringBuilder.Append(',');
				stringBuilder.Append(CipherFactory.GetName(settings.Ciphers()[i]));
			}
			return stringBuilder.ToString();
        }
        private string GetKeyExchangeList()
        {
            if (settings.KeyExchangeAlgorithms().Length == 0)
			{
			    throw new SshProtocolException("Key Exchange Algorithm is not set");
			}
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(SshAlgorithmNames.GetKeyExchangeName(settings.KeyExchangeAlgorithms()[0]));
			for (int i = 1; i < settings.KeyExchangeAlgorithms().Length; i++)
			{
			    stringBuilder.Append(',');
				stringBuilder.Append(SshAlgorithmNames.GetKeyExchangeName(settings.KeyExchangeAlgorithms()[i]));
			}
            return stringBuilder.ToString();
        }
		private MacAlgorithm NegotiateMac(string list)
		{
		    string[] names = list.Split(new char[]
			{
				','
			});
			MacAlgorithm[] array = settings.MacAlgorithms();
			for (int i = 0; i < array.Length; i++)
			{
			    MacAlgorithm macAlgorithm = array[i];
				if (SshWire.Contains(names, SshAlgorithmNames.GetMacName(macAlgorithm)))
				{
				    return macAlgorithm;
				}
			}
			throw new SshProtocolException("Client does not support MAC algorithms: " + list);
		}
        private string GetMacList()
        {
            if (settings.MacAlgorithms().Length == 0)
			{
			    throw new SshProtocolException("MAC Algorithm is not set");
			}
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(SshAlgorithmNames.GetMacName(settings.MacAlgorithms()[0]));
			for (int i = 1; i < settings.MacAlgorithms().Length; i++)
			{
			    stringBuilder.Append(',');
				stringBuilder.Append(SshAlgorithmNames.GetMacName(settings.MacAlgorithms()[i]));
			}
			return stringBuilder.ToString();
        }
		/// <summary>
		/// Only the two fixed groups have a table prime; group exchange takes its prime from the
		/// server.
		/// </summary>
		private BigNumber GetGroupPrime(KeyExchangeAlgorithm algorithm)
		{
		    switch (algorithm)
			{
			case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
				return KeyExchange.Group1Prime();
			case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
				return KeyExchange.Group14Prime();
			default:
				throw new SshProtocolException("Unsupported diffie-hellam Key Exchange Algorithm " + SshAlgorithmNames.GetKeyExchangeName(algorithm));
            }
        }
		/// <summary>
		/// Throws for the curve algorithm, so it is reached only on the DH paths.
		/// </summary>
		private bool IsGroupExchange(KeyExchangeAlgorithm algorithm)
		{
		    switch (algorithm)
			{
			case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
				return false;
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256:
				return true;
			default:
				throw new SshProtocolException("Unknown diffie-hellam Key Exchange Algorithm " + SshAlgorithmNames.GetKeyExchangeName(algorithm));
            }
        }
		/// <summary>
		/// Uses SHA-1 for group1, group14 and group-exchange-sha1, and SHA-256 for
		/// group-exchange-sha256 and the curve exchange. The same choice serves both the exchange
		/// hash and key derivation.
		/// </summary>
		private System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(KeyExchangeAlgorithm algorithm)
		{
		    switch (algorithm)
			{
			case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1:
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1:
				return new System.Security.Cryptography.SHA1CryptoServiceProvider();
			case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256:
			case KeyExchangeAlgorithm.Curve25519Sha256:
				return System.Security.Cryptography.SHA256.Create();
            default:
                break;
            }
            throw new SshProtocolException("Unknown diffie-hellam Key Exchange Algorithm " + SshAlgorithmNames.GetKeyExchangeName(algorithm));
        }
        /// <summary>
        /// Parses the hex prime once and caches it in the static field; later calls return the same
        /// object.
        /// </summary>
        private static BigNumber Group1Prime()
        {
            if (KeyExchange.group1Prime == null)
			{
			    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1");
				stringBuilder.Append("29024E088A67CC74020BBEA63B139B22514A08798E3404DD");
				stringBuilder.Append("EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245");
				stringBuilder.Append("E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED");
				stringBuilder.Append("EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381");
				stringBuilder.Append("FFFFFFFFFFFFFFFF");
			    KeyExchange.group1Prime = new BigNumber(stringBuilder.ToString(), 16);
			}
			return KeyExchange.group1Prime;
        }
		/// <summary>
		/// Same parse-once caching for the larger fixed prime.
		/// </summary>
		private static BigNumber Group14Prime()
		{
		    if (KeyExchange.group14Prime == null)
			{
			    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1");
				stringBuilder.Append("29024E088A67CC74020BBEA63B139B22514A08798E3404DD");
				stringBuilder.Append("EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245");
				stringBuilder.Append("E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED");
				stringBuilder.Append("EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3D");
				stringBuilder.Append("C2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F");
				stringBuilder.Append("83655D23DCA3AD961C62F356208552BB9ED529077096966D");
				stringBuilder.Append("670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B");
				stringBuilder.Append("E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9");
				stringBuilder.Append("DE2BCBF6955817183995497CEA956AE515D2261898FA0510");
				stringBuilder.Append("15728E5A8AACAA68FFFFFFFFFFFFFFFF");
			    KeyExchange.group14Prime = new BigNumber(stringBuilder.ToString(), 16);
			}
			return KeyExchange.group14Prime;
        }
        /// <summary>
        /// Steps of the packet-driven exchange. GexRequestSent and EcdhInitSent are reached only on
        /// the group-exchange and curve paths.
        /// </summary>
        private enum KexState
        {
            Initial,
            KexInitSent,
            DhInitSent,
            NewKeysSent,
            Established,
            GexRequestSent,
            EcdhInitSent
        }
    }
}
