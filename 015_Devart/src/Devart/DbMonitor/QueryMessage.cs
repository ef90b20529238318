/*
 * Describes one monitored query event and carries it over the monitor wire format. Write and Read
 * move the fields and the two lists through MonitorWriter and MonitorReader, after the ClientEvent
 * header. Context, Result and Root are kept only in memory and never sent.
 */
using System.Collections.Generic;
using Devart.Common;

namespace Devart.DbMonitor
{
    internal class QueryMessage : ClientEvent
    {
        private int objectId;
        private int parentId;
        private int connectionId;
        private string text;
        private DbMonitorEventType kind;
        private string userName;
        private int chunkSize;
        private string database;
        private DbMonitorEventType options;
        private string password;
        private string command;
        /// <summary>
        /// Parameter rows; each is sent as four strings: name, type, direction, value.
        /// </summary>
        private List<ParameterItem> rows;
        /// <summary>
        /// Free-text warnings, sent as a count followed by one string each.
        /// </summary>
        private List<string> warnings;
        private TreeItem context;
        private ResultMessage result;
        private TreeNode2 root;

        /// <summary>
        /// Sets Source so the sender can tag the event as a query, and creates both lists, because
        /// Write reads their Count and Read adds to them without creating them.
        /// </summary>
        public QueryMessage()
        {
            Source = MonitorSource.Query;
            rows = new List<ParameterItem>();
            warnings = new List<string>();
        }

        /// <summary>
        /// The field order here is the wire format and must match Read exactly; the base header
        /// goes first, then the fixed fields, then the two counted lists.
        /// </summary>
        public override void Write(MonitorWriter writer)
        {
            base.Write(writer);
            writer.WriteInt32(ObjectId);
            writer.WriteInt32(ParentId);
            writer.WriteInt32(ConnectionId);
            writer.WriteString(Text);
            // Kind is sent as its integer value and cast back in Read, so the enum's numeric
            // values must stay stable between sender and reader.
            writer.WriteInt32((int)Kind);
            writer.WriteString(UserName);
            writer.WriteInt32(ChunkSize);
            writer.WriteString(Database);
            // Options shares the DbMonitorEventType type with Kind and is sent as its integer value.
            writer.WriteInt32((int)Options);
            writer.WriteString(Password);
            writer.WriteString(Command);
            // Count goes first so Read knows how many four-string groups follow; an empty list
            // writes just 0.
            writer.WriteInt32(Rows.Count);
            foreach (ParameterItem row in Rows)
            {
                writer.WriteString(row.Name);
                writer.WriteString(row.DbType);
                writer.WriteString(row.Direction);
                writer.WriteString(row.Value);
            }
            writer.WriteInt32(Warnings.Count);
            foreach (string warning in Warnings)
                writer.WriteString(warning);
        }

        /// <summary>
        /// Reads in the same order Write writes; any change to one must be mirrored in the other.
        /// </summary>
        public override void Read(MonitorReader reader)
        {
            base.Read(reader);
            ObjectId = reader.ReadInt32();
            ParentId = reader.ReadInt32();
            ConnectionId = reader.ReadInt32();
            Text = reader.ReadString();
            Kind = (DbMonitorEventType)reader.ReadInt32();
            UserName = reader.ReadString();
            ChunkSize = reader.ReadInt32();
            Database = reader.ReadString();
            Options = (DbMonitorEventType)reader.ReadInt32();
            Password = reader.ReadString();
            Command = reader.ReadString();

            // Rows read here are appended to the current list, so reading into a message that
            // already holds rows keeps the old ones ahead of the new.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ParameterItem row = new ParameterItem();
                row.Name = reader.ReadString();
                row.DbType = reader.ReadString();
                row.Direction = reader.ReadString();
                row.Value = reader.ReadString();
                Rows.Add(row);
            }

            // The same counter is reused for the warnings block that follows the rows.
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                Warnings.Add(reader.ReadString());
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

        internal DbMonitorEventType Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public int ChunkSize
        {
            get { return chunkSize; }
            set { chunkSize = value; }
        }

        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        internal DbMonitorEventType Options
        {
            get { return options; }
            set { options = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        /// <summary>
        /// Write and Read use whatever list this holds, so a replacement list is what gets sent or
        /// filled.
        /// </summary>
        internal List<ParameterItem> Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        public List<string> Warnings
        {
            get { return warnings; }
            set { warnings = value; }
        }

        /// <summary>
        /// This and the two properties below are not written or read, so they are lost when the
        /// message crosses the wire.
        /// </summary>
        internal TreeItem Context
        {
            get { return context; }
            set { context = value; }
        }

        internal ResultMessage Result
        {
            get { return result; }
            set { result = value; }
        }

        internal TreeNode2 Root
        {
            get { return root; }
            set { root = value; }
        }
    }
}
