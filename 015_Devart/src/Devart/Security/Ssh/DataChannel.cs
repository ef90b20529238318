/*
 * Adapts an SSH channel to the transport interface: writes go to the assigned ChannelBase, and
 * end-of-file or close notices from the channel are passed to the event source as a close. Set
 * Channel and call MarkReady before Write, WriteByte or Close, which otherwise throw
 * SshProtocolException.
 */
using Devart.Common;

namespace Devart.Security.Ssh
{
	internal class DataChannel : TransportBase, IChannelSink
	{
		internal DataChannel(IReceiveHandler eventSource)
			: base(eventSource)
		{
            ready = false;
		}

        internal ChannelBase Channel
        {
            get { return _session; }
            set { _session = value; }
        }

        internal override void Write(byte[] buf, int packStart, int packLen)
		{
			if (!ready || _session == null)
                throw new SshProtocolException("Channel not ready.");
			_session.WriteData(buf, packStart, packLen);
		}

		internal override void WriteByte(byte b)
		{
			if (!ready || _session == null)
                throw new SshProtocolException("Channel not ready.");
			_session.WriteBytes(new byte[] { b });
		}

		internal override bool HasData
		{
			// Reports whether the channel's session is connected, not whether bytes are waiting.
			get { return _session.Session().IsConnected(); }
		}

		public void DeliverData(byte[] buf, int start, int len)
		{
		}

		void IChannelSink.OnData(byte[] buf, int start, int len)
		{
			DeliverData(buf, start, len);
		}

		public void RaiseClosed()
		{
			((IPacketErrorSink)EventSource).Close();
		}

		/// <summary>
		/// End-of-file and channel close both end in a Close call on the event source.
		/// </summary>
		void IChannelSink.OnEof()
		{
			RaiseClosed();
		}

		public void RaiseError(System.Exception e, string message)
		{
			((IPacketErrorSink)EventSource).HandleError(e, message);
		}

		public void RaiseEof()
		{
			((IPacketErrorSink)EventSource).Close();
		}

		void IChannelSink.OnClose()
		{
			RaiseEof();
		}

		public void MarkReady()
		{
            ready = true;
		}

		public void OnExtendedData(int dataType, byte[] data)
		{
		}

		public void OnRequest(byte packetType, byte[] data, int offset, int length)
		{
		}
		
		internal override void Close()
		{
			if (!ready || _session == null)
				throw new SshProtocolException("channel not ready");
			_session.Close();
            // The transport is closed only when the session counts at most one channel, so a count
            // of 1 closes it and a count of 2 leaves it open.
            if (_session.Session().ChannelCount() <= 1)
                _session.Session().CloseTransport();
		}

		internal override void Flush()
		{
		}

		private ChannelBase _session;
		private bool ready;
    }
}
