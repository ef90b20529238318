/*
 * Turns an SSH channel into a byte stream that callers read from and write to. The nested
 * ChannelBuffer is the channel's endpoint. Channel-side callbacks reach it through IChannelSink:
 * incoming bytes are appended to its StreamBuffer, and open and close events flip two flags, where
 * a change to closed wakes readers. The outer class finds that buffer by casting
 * channel.Endpoint() on every call. Read checks the queue's read-ready handle through StringUtil.a
 * with an optional timeout, Write forwards to the channel only while it is open, and Close shuts
 * the channel before returning the session to SessionCache.
 */
using System;
using System.Threading;
using Devart.Security.Ssh;

namespace Devart.Common
{
    internal class SshChannelStream
    {
        internal class ChannelBuffer : SshChannelBase, IChannelSink
        {
            private bool isOpen;

            /// <summary>
            /// Starts true, so closing before MarkOpen is no change of state and wakes no reader;
            /// MarkOpen clears it.
            /// </summary>
            private bool isClosed;

            /// <summary>
            /// Filled by OnData(buffer, offset, count) and drained by the outer Read through
            /// ReadInto.
            /// </summary>
            private StreamBuffer receiveQueue;

            public ChannelBuffer()
            {
                // DefaultBufferSize is a mutable static read here, so changing it affects only
                // buffers created afterwards.
                receiveQueue = new StreamBuffer(10, DefaultBufferSize);
                this.isOpen = false;
                this.isClosed = true;
            }

            public SshOpenResult OpenChannel(string host, int port, string originatorHost, int originatorPort)
            {
                return default(SshOpenResult);
            }

            public void Initialize(IChannelSink sink, ChannelBase channel)
            {
            }

            public void SendRequest(string requestType, string command, string[] names, string[] values)
            {
            }

            /// <summary>
            /// Close, Abort, Disconnect and Terminate all end in the same state: not open, closed,
            /// with readers woken once.
            /// </summary>
            public void Close()
            {
                this.isOpen = false;
                this.SetClosed(true);
            }

            public void OnRequestReply(bool success, byte[] data)
            {
            }

            public void Abort(Exception exception, string message)
            {
                this.isOpen = false;
                this.SetClosed(true);
            }

            public void OnData(byte[] data)
            {
            }

            public void OnSignal(byte code, byte[] data)
            {
            }

            public void Disconnect()
            {
                this.isOpen = false;
                this.SetClosed(true);
            }

            /// <summary>
            /// Channel-side callbacks are explicit interface members that forward to public
            /// methods: end-of-file to Disconnect, close to Terminate, error to Fail, ready to
            /// MarkOpen.
            /// </summary>
            void IChannelSink.OnEof()
            {
                this.Disconnect();
            }

            public void Terminate()
            {
                this.isOpen = false;
                this.SetClosed(true);
            }

            void IChannelSink.OnClose()
            {
                this.Terminate();
            }

            /// <summary>The server refused the channel: the opener reads why.</summary>
            public void Fail(Exception exception, string message)
            {
                // Falls back from message to the exception's text and then to an empty string. For
                // example, a null message with exception text "refused" stores "refused", and both
                // null stores "", so after any failure OpenError returns non-null.
                this.openError = message ?? (exception != null ? exception.Message : "");
            }

            internal string openError;

            void IChannelSink.RaiseError(Exception exception, string message)
            {
                this.Fail(exception, message);
            }

            public void MarkOpen()
            {
                this.isOpen = true;
                this.isClosed = false;
            }

            void IChannelSink.MarkReady()
            {
                this.MarkOpen();
            }

            public void OnData(byte[] buffer, int offset, int count)
            {
                this.receiveQueue.WriteFrom(buffer, offset, count);
            }

            public void OnExtendedData(int size, byte[] data)
            {
            }

            public void OnRequest(byte type, byte[] buffer, int offset, int count)
            {
            }

            public bool IsOpen()
            {
                return this.isOpen;
            }

            public bool IsClosed()
            {
                return this.isClosed;
            }

            private void SetClosed(bool closed)
            {
                // Acts only on a change of state, so repeated closes signal at most once.
                // SignalAll on closing lets a reader blocked in Read wake, see IsClosed and return
                // 0 once the queue is empty.
                if (closed != this.isClosed)
                {
                    this.isClosed = closed;
                    if (this.isClosed)
                    {
                        this.receiveQueue.SignalAll();
                    }
                }
            }

            public StreamBuffer ReceiveQueue()
            {
                return this.receiveQueue;
            }

            internal static int DefaultBufferSize = 65536;
        }

        /// <summary>
        /// Read uses it as milliseconds on each call, and a value of 0 or less means no limit.
        /// </summary>
        public void SetReadTimeout(int timeout)
        {
            this.readTimeout = timeout;
        }

        public int ReadTimeout()
        {
            return this.readTimeout;
        }

        public bool IsOpen()
        {
            // Each accessor casts the endpoint to ChannelBuffer, so a channel with any other
            // endpoint throws InvalidCastException here.
            return ((SshChannelStream.ChannelBuffer)this.channel.Endpoint()).IsOpen();
        }

        /// <summary>Why the server refused to open the channel; null while it has not.</summary>
        public string OpenError()
        {
            return ((SshChannelStream.ChannelBuffer)this.channel.Endpoint()).openError;
        }

        public bool HasPendingData()
        {
            // True while received bytes are still queued, even after the channel has closed.
            return ((SshChannelStream.ChannelBuffer)this.channel.Endpoint()).ReceiveQueue().GetBufferedCount() != 0;
        }

        private SessionContext session;

        private ChannelBase channel;

        private int readTimeout;

        public SshChannelStream(SessionContext session, ChannelBase channel)
        {
            this.session = session;
            this.channel = channel;
        }

        /// <summary>
        /// The channel is closed first, so the session goes back to SessionCache only after this
        /// channel is shut.
        /// </summary>
        public void Close()
        {
            this.channel.Close();
            SessionCache.ReleaseConnection(this.session);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            SshChannelStream.ChannelBuffer receiver = (SshChannelStream.ChannelBuffer)this.channel.Endpoint();
            // A closed channel still yields its queued bytes; it returns 0 only when it is both
            // closed and drained.
            if (receiver.IsClosed())
            {
                if (receiver.ReceiveQueue().GetBufferedCount() == 0)
                {
                    return 0;
                }
            }

            // With no handle, the read goes straight to the queue.
            ManualResetEvent readReady = receiver.ReceiveQueue().ReadReadyHandle();
            if (readReady != null)
            {
                bool signaled = false;
                // A positive timeout of 5000 gives a 5-second span, and a false result throws
                // TimeoutException. Zero or less passes -1 ms, the span .NET wait APIs treat as
                // infinite.
                if (this.readTimeout > 0)
                {
                    signaled = StringUtil.a(readReady, new TimeSpan(0, 0, 0, 0, this.readTimeout), false);
                    if (signaled == false)
                    {
                        throw new TimeoutException("Timeout expired");
                    }
                }
                else
                {
                    signaled = StringUtil.a(readReady, new TimeSpan(0, 0, 0, 0, -1), false);
                }

                // A wait that returns unsignaled, or a wake caused by closing with nothing queued,
                // ends the read with 0 rather than reading the queue.
                if (signaled == false || (receiver.IsClosed() && receiver.ReceiveQueue().GetBufferedCount() == 0))
                {
                    return 0;
                }
            }

            return receiver.ReceiveQueue().ReadInto(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Writes made while the channel is not open are dropped without an exception.
            if (this.IsOpen() == false)
            {
                return;
            }

            this.channel.WriteData(buffer, offset, count);
        }
    }
}
