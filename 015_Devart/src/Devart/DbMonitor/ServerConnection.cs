/*
 * Sends monitor events to a TCP listener and acts as the MonitorWriter that the events write
 * themselves into. Connect opens the socket and remembers a failure so that retries wait
 * ConnectTimeout milliseconds; Transmit writes the event's Source as an integer tag and then the
 * event body, dropping the connection on an IOException. IsConnected rests solely on whether a
 * stream is held, and every write goes straight to that stream, so Connect must succeed before
 * anything is written.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using Devart.Common;

namespace Devart.DbMonitor
{
    internal class ServerConnection : MonitorWriter, IDisposable
    {
        public const int DefaultRetryDelay = 1000;
        public const int DefaultConnectTimeout = 5000;
        public const int DefaultSendTimeout = 1000;

        private string host;
        private int port;
        private int connectTimeout;
        private int sendTimeout;
        private TcpClient tcpClient;
        private NetworkStream stream;
        /// <summary>
        /// TickCount at the last failed connect; together with failed it throttles reconnect
        /// attempts.
        /// </summary>
        private int lastFailTime;
        private bool failed;

        public ServerConnection()
        {
            connectTimeout = DefaultConnectTimeout;
            sendTimeout = DefaultSendTimeout;
        }

        public void Dispose()
        {
            if (IsConnected)
                Disconnect();
        }

        public bool Connect()
        {
            // After a failure, attempts within ConnectTimeout return false at once; with the 5000
            // ms default, a failure at tick 10000 blocks calls until tick 15000.
            if (failed && Environment.TickCount < lastFailTime + connectTimeout)
                return false;

            // Empty settings are filled in on the object itself, so Host and Port read back as
            // localhost and 1000 afterwards.
            if (string.IsNullOrEmpty(Host))
                Host = "localhost";
            if (Port == 0)
                Port = 1000;

            try
            {
                IPAddress address;
                // A literal address chooses the socket family, such as IPv6 for ::1; a name leaves
                // address null and is resolved by TcpClient.Connect.
                if (IPAddress.TryParse(host, out address))
                    tcpClient = new TcpClient(address.AddressFamily);
                else
                    tcpClient = new TcpClient();

                tcpClient.NoDelay = true;
                tcpClient.SendTimeout = SendTimeout;

                if (address != null)
                {
                    IPAddress ipAddress = IPAddress.Parse(Host);
                    tcpClient.Connect(ipAddress, port);
                }
                else
                    tcpClient.Connect(host, port);

                stream = tcpClient.GetStream();
                failed = false;
                return true;
            }
            catch (SocketException)
            {
                // A failed connect clears any half-built client and stream, then records the time
                // that starts the wait above.
                Disconnect();
                failed = true;
                lastFailTime = Environment.TickCount;
                return false;
            }
        }

        public void Disconnect()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        public bool IsConnected
        {
            get { return stream != null; }
        }

        public bool CheckConnection()
        {
            if (!IsConnected)
                return false;

            try
            {
                // Writes the integer 6 as a probe; the connection counts as alive only if the
                // write does not throw IOException.
                WriteInt32(6);
            }
            catch (IOException)
            {
                Disconnect();
            }
            return IsConnected;
        }

        public void Transmit(MonitorEvent monitorEvent)
        {
            try
            {
                // The Source tag precedes the body; exception types other than IOException are not
                // caught here.
                WriteInt32((int)monitorEvent.Source);
                monitorEvent.Write(this);
            }
            catch (IOException)
            {
                Disconnect();
            }
        }

        public void WriteByte(byte value)
        {
            stream.WriteByte(value);
        }

        public void WriteInt32(int value)
        {
            // On a little-endian host, HostToNetworkOrder reverses the bytes and GetBytes lays
            // them out so that 1 goes out as 00 00 00 01.
            byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
            if (!BitConverter.IsLittleEndian)
                ReverseBytes(bytes);
            stream.Write(bytes, 0, 4);
        }

        public void WriteString(string value)
        {
            // Null and empty strings both send only a length of 0; otherwise the prefix is the
            // UTF-8 byte count, so é sends length 2 and then two bytes.
            byte[] bytes = new byte[0];
            if (value != null)
                bytes = Encoding.UTF8.GetBytes(value);

            if (bytes != null && bytes.Length != 0)
            {
                WriteInt32(bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
                return;
            }
            WriteInt32(0);
        }

        /// <summary>
        /// Swaps mirrored positions up to the midpoint; for four bytes that is index 0 with 3 and 1
        /// with 2.
        /// </summary>
        private static void ReverseBytes(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length / 2; i++)
            {
                byte temp = bytes[i];
                bytes[i] = bytes[bytes.Length - i - 1];
                bytes[bytes.Length - i - 1] = temp;
            }
        }

        public string Host
        {
            get { return host; }
            set { host = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public int ConnectTimeout
        {
            get { return connectTimeout; }
            set { connectTimeout = value; }
        }

        public int SendTimeout
        {
            get { return sendTimeout; }
            set { sendTimeout = value; }
        }
    }
}
