/*
 * Describes the result of a monitored operation and carries it over the monitor wire format. Write
 * and Read move the ids, text, a counted list of parameter items and a trailing Checksum through
 * MonitorWriter and MonitorReader after the ClientEvent header, in matching order.
 */
using System.Collections.Generic;

namespace Devart.DbMonitor
{
    internal class ResultMessage : ClientEvent
    {
        private int objectId;
        private int parentId;
        private int connectionId;
        private string text;
        private List<ParameterItem> items;
        private int checksum;

        public ResultMessage()
        {
            // Source tags the event as a result, and the item list exists up front because Write
            // reads its Count and Read only adds to it.
            Source = MonitorSource.Result;
            items = new List<ParameterItem>();
        }

        /// <summary>
        /// Order must match Read: base header, ids, text, counted items, then Checksum last.
        /// </summary>
        public override void Write(MonitorWriter writer)
        {
            base.Write(writer);
            writer.WriteInt32(ObjectId);
            writer.WriteInt32(ParentId);
            writer.WriteInt32(ConnectionId);
            writer.WriteString(Text);
            // An empty list is written as a single 0; each item then takes four strings.
            writer.WriteInt32(Items.Count);
            foreach (ParameterItem item in Items)
            {
                writer.WriteString(item.Name);
                writer.WriteString(item.DbType);
                writer.WriteString(item.Direction);
                writer.WriteString(item.Value);
            }
            writer.WriteInt32(Checksum);
        }

        /// <summary>
        /// Mirrors Write; because Checksum is read last, any field added before it must be added at
        /// the same place in both methods.
        /// </summary>
        public override void Read(MonitorReader reader)
        {
            base.Read(reader);
            ObjectId = reader.ReadInt32();
            ParentId = reader.ReadInt32();
            ConnectionId = reader.ReadInt32();
            Text = reader.ReadString();

            // Items are appended, so reading twice into one instance doubles the list.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ParameterItem item = new ParameterItem();
                item.Name = reader.ReadString();
                item.DbType = reader.ReadString();
                item.Direction = reader.ReadString();
                item.Value = reader.ReadString();
                Items.Add(item);
            }

            Checksum = reader.ReadInt32();
        }

        public int ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        }

        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        public int ConnectionId
        {
            get { return connectionId; }
            set { connectionId = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        internal List<ParameterItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Only stored and sent here; no value is computed or checked by this class.
        /// </summary>
        public int Checksum
        {
            get { return checksum; }
            set { checksum = value; }
        }
    }
}
