/*
 * Turns bytes from a receive buffer into SSH packets and hands each complete packet to the sink.
 * Before SetCipher is called, packets are read in the clear; afterwards each is decrypted and its
 * MAC checked, with one sequence counter running across both modes. Reading can be paused through
 * a reset event, and any exception raised while reading is forwarded to the sink's error handler.
 */
using System;
using System.Threading;
using Devart.Common;
using Devart.Cryptography;
namespace Devart.Security.Ssh
{
    internal class PacketDecoder : IReceiveHandler, IPacketErrorSink
    {
        private IPacketSink sink;
        private byte[] buffer;
        /// <summary>
        /// Start of a packet whose remainder has not yet arrived, either a decrypted first block
        /// or, under encrypt-then-MAC, the copied clear length. It is kept across calls because a
        /// block cannot be decrypted twice.
        /// </summary>
        private byte[] header;
        /// <summary>
        /// Counts every packet received, plain ones included, because MAC inputs number packets
        /// from the start of the connection.
        /// </summary>
        private int sequenceNumber;
        private System.Security.Cryptography.ICryptoTransform decryptor;
        private MacSettings mac;
        private ManualResetEvent receiveGate;
        public PacketDecoder(IPacketSink receiver)
        {
            sink = receiver;
            buffer = new byte[4096];
            this.sequenceNumber = 0;
            this.decryptor = null;
            this.mac = null;
            this.header = null;
        }
		/// <summary>
		/// Created in the signaled state on first use, so reading proceeds until it is disabled.
		/// </summary>
		public void SetReceiveEnabled(bool enabled)
		{
		    if (this.receiveGate == null)
			{
			    this.receiveGate = new ManualResetEvent(true);
			}
            if (enabled)
			{
			    this.receiveGate.Set();
				return;
			}
            this.receiveGate.Reset();
        }
		public void SetCipher(System.Security.Cryptography.ICryptoTransform transform, MacSettings macSettings)
		{
		    this.decryptor = transform;
            this.mac = macSettings;
        }
        public IPacketSink GetSink()
        {
            return sink;
        }
        public void SetSink(IPacketSink receiver)
        {
            sink = receiver;
        }
		/// <summary>
		/// Delivers every complete packet in the buffer and then compacts it. missing tells the
		/// caller how many more bytes the plain path needs. On an exception the error goes to the
		/// sink and the buffer is not compacted.
		/// </summary>
		void IReceiveHandler.ProcessReceived(ReceiveBuffer bufToRead, out int missing)
		{
            missing = 0;
            SshPacket packet = null;
            try
			{
				while ((packet = ReadPacket(bufToRead, out missing)) != null)
				{
					sink.Deliver(packet);
				}
				bufToRead.Compact();
			}
			catch (System.Exception ex)
			{
			    ForwardError(ex, ex.Message);
			}
		}
		private SshPacket ReadPacket(ReceiveBuffer bufToRead, out int missing)
		{
		    SshPacket packet = null;
            missing = 0;
			int length = 0;
			// Blocks while receiving is disabled. The TimeSpan of 30000 ticks is 3 milliseconds,
			// after which an exception is thrown and forwarded.
			if (this.receiveGate != null && !this.receiveGate.WaitOne(new TimeSpan(30000L), false))
			{
			    throw new System.Exception("waithandle timed out");
			}
			if (bufToRead.End() == bufToRead.Position())
			{
			    return null;
			}
            if (this.decryptor == null)
			{
			    // Plain path: first 4 bytes for the length, then the whole packet. Example: 10
			    // bytes available and a length of 100 give missing = 4 + 100 - 10 = 94.
			    missing = 4 - (bufToRead.End() - bufToRead.Position());
                if (missing > 0)
				{
				    return null;
				}
				if (bufToRead.End() - bufToRead.Position() < 4)
				{
				    return null;
				}
				length = SshWire.DecodeInt32(bufToRead.Data(), bufToRead.Position());
				missing = 4 + length - (bufToRead.End() - bufToRead.Position());
				// Rejects a packet that would need more than 35840 further bytes.
				if (missing > 35840)
				{
				    throw new System.Exception(string.Format("Invalide packet size: {0}", missing));
				}
				if (missing > 0)
				{
				    return null;
				}
				bufToRead.SetPosition(bufToRead.Position() + 4);
				packet = SshPacket.ParsePlain(bufToRead.Data(), bufToRead.Position(), length);
				bufToRead.SetPosition(bufToRead.Position() + length);
				this.sequenceNumber++;
			}
			else
			{
			    // Encrypted path; missing stays 0 here.
			    if (this.header == null)
				{
				    if (bufToRead.End() - bufToRead.Position() < this.decryptor.OutputBlockSize)
					{
					    return null;
					}
					// Without encrypt-then-MAC the length sits inside the ciphertext, so the first
					// cipher block is decrypted to read it. With encrypt-then-MAC the 4-byte
					// length is in the clear and is copied.
					if (!this.mac.EncryptThenMac)
					{
					    this.header = new byte[this.decryptor.OutputBlockSize];
						this.decryptor.TransformBlock(bufToRead.Data(), bufToRead.Position(), this.decryptor.OutputBlockSize, this.header, 0);
					}
					else
					{
					    this.header = new byte[4];
						Buffer.BlockCopy(bufToRead.Data(), bufToRead.Position(), this.header, 0, this.header.Length);
					}
					bufToRead.SetPosition(bufToRead.Position() + this.header.Length);
				}
				length = SshWire.DecodeInt32(this.header, 0);
				// Bytes still needed are the packet minus what header already covered, plus the
				// MAC. Example: 16-byte blocks without encrypt-then-MAC and a length of 28 need 28
				// + 4 - 16 = 16 bytes plus the MAC.
				if (bufToRead.End() - bufToRead.Position() < length + (4 - this.header.Length) + this.mac.Authenticator.BlockSize)
				{
				    return null;
				}
				packet = SshPacket.ParseEncrypted(this.header, bufToRead.Data(), bufToRead.Position(), this.decryptor, this.sequenceNumber++, this.mac);
				bufToRead.SetPosition(bufToRead.Position() + length + (4 - this.header.Length) + this.mac.Authenticator.BlockSize);
                // Cleared only after a whole packet is consumed, so a partial packet resumes from
                // the saved header.
                this.header = null;
			}
            return packet;
		}
		public void ForwardError(System.Exception error, string message)
		{
		    ((IPacketErrorSink)sink).HandleError(error, message);
        }
		void IPacketErrorSink.HandleError(System.Exception error, string message)
		{
		    ForwardError(error, message);
		}
        /// <summary>
        /// Closes the sink first, then disposes the gate. A later SetReceiveEnabled call would
        /// create a new gate.
        /// </summary>
        public void Shutdown()
        {
            ((IPacketErrorSink)sink).Close();
            if (this.receiveGate != null)
			{
			    this.receiveGate.Close();
                this.receiveGate = null;
			}
        }
		void IPacketErrorSink.Close()
		{
		    Shutdown();
        }
    }
}
