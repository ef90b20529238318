/*
 * Queues delivered packets in arrival order for a consumer waiting on the WaitableBuffer base.
 * Enqueue adds a packet under a lock and signals, and Dequeue removes the oldest, resetting the
 * signal once the queue is empty. Errors and close map to the base SetError and Terminate.
 */
using System;
using System.Collections;
using Devart.Common;
namespace Devart.Security.Ssh
{
    internal class PacketQueue : WaitableBuffer, IPacketSink, IPacketErrorSink
    {
        internal ArrayList packets;
        private object syncRoot = new object();
		internal PacketQueue()
        {
			packets = new System.Collections.ArrayList();
        }
		public void Enqueue(SshPacket packet)
		{
		    object syncRoot = this.syncRoot;
			System.Threading.Monitor.Enter(syncRoot);
			try
			{
			    packets.Add(packet);
				if (packets.Count > 0)
				{
				    base.Signal();
				}
			}
			finally
			{
			    System.Threading.Monitor.Exit(syncRoot);
			}
		}
		void IPacketSink.Deliver(SshPacket packet)
		{
		    Enqueue(packet);
		}
		public void ReportError(System.Exception error, string message)
		{
		    base.SetError(message);
        }
		void IPacketErrorSink.HandleError(System.Exception error, string message)
		{
		    ReportError(error, message);
		}
		public void Close()
		{
		    base.Terminate();
        }
        public bool HasPackets()
        {
            return packets.Count > 0;
        }
        /// <summary>
        /// Returns null instead of waiting when nothing is queued.
        /// </summary>
        public SshPacket Dequeue()
        {
            lock (this.syncRoot)
            {
                if (packets.Count == 0)
                {
                    return null;
                }
                SshPacket result = (SshPacket)packets[0];
                packets.RemoveAt(0);
                if (packets.Count == 0)
                {
                    // Reset under the same lock that Enqueue signals under, so the signal tracks
                    // whether packets remain.
                    base.dataAvailable.Reset();
                }
                return result;
            }
        }
    }
}
