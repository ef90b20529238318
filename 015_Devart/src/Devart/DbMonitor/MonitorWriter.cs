using System;
using System.IO;
using System.Net;
using System.Text;

namespace Devart.DbMonitor
{
    /// <summary>
    /// Sink of the monitor wire format that ServerConnection writes.
    /// </summary>
    internal interface MonitorWriter
    {
        void WriteByte(byte value);
        void WriteInt32(int value);
        void WriteString(string value);
    }

    /// <summary>
    /// Reads what ServerConnection writes: big-endian integers, strings as a length then UTF-8 bytes.
    /// </summary>
    internal class MonitorReader
    {
        private readonly Stream stream;

        public MonitorReader(Stream stream) => this.stream = stream;

        public int ReadInt32() => IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadBytes(4), 0));

        public string ReadString() => Encoding.UTF8.GetString(ReadBytes(ReadInt32()));

        /// <summary>
        /// Reads one event framed as ServerConnection.Transmit frames it.
        /// </summary>
        public MonitorEvent ReadEvent()
        {
            MonitorEvent monitorEvent;
            switch ((MonitorSource)ReadInt32())
            {
                case MonitorSource.Client: monitorEvent = new ClientEvent(); break;
                case MonitorSource.ExtendedClient: monitorEvent = new ExtendedClientEvent(); break;
                case MonitorSource.Query: monitorEvent = new QueryMessage(); break;
                case MonitorSource.Result: monitorEvent = new ResultMessage(); break;
                default: throw new InvalidDataException("Unknown monitor event source.");
            }
            monitorEvent.Read(this);
            return monitorEvent;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(bytes, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return bytes;
        }
    }

    internal enum MonitorSource
    {
        Client = 0,
        ExtendedClient = 1,
        Query = 2,
        Result = 3,
    }

    internal enum MonitorClientEventType
    {
        Started = 0,
        Finished = 1,
    }

    internal class ParameterItem
    {
        public string Name;
        public string DbType;
        public string Direction;
        public string Value;
    }
}
