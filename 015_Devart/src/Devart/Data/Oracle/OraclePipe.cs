using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System;
using System.Text;
using System.Data;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents an Oracle pipe used for sending and receiving messages.
    /// </summary>
    /// <remarks>
    /// <para id="desc">This component lets you implement inter-process communication in Oracle environment
    /// using DBMS_PIPE Oracle built-in package.</para>
    /// </remarks>
	[ToolboxItem( true )]
    [ResourceDescription("OraclePipe_Description")]
    [DesignerSerializer("Devart.Data.Oracle.Design.OraclePipeSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [Designer("Devart.Data.Oracle.Design.OraclePipeDesigner, Devart.Data.Oracle.Design")]
    public partial class OraclePipe : Component
    {
        // Maximum timeout allowed when waiting for a message.
        private const int MAX_MESSAGE_WAIT_TIME = 24 * 60 * 60 * 1000;

        // Maximum lifetime allowed for a pipe.
        private const int MAX_PIPE_LIFETIME = 24 * 60 * 60 * 1000; // 1day

        // Maximum allowed pipe size
        private const int    MAX_PIPE_SIZE = 8192;

        private OracleConnection connection;
        private string pipeName = string.Empty;
        /// <summary>
        /// Both timeouts default to one day in milliseconds, 24*60*60*1000 = 86400000.
        /// </summary>
        private int sendTimeout = MAX_PIPE_LIFETIME;
        private int receiveTimeout = MAX_MESSAGE_WAIT_TIME;
        private int maxMessageSize = MAX_PIPE_SIZE;
        private bool connectionSet = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="OraclePipe"/> class.
        /// </summary>
        public OraclePipe()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OraclePipe"/> class with the specified connection and pipe name.
        /// </summary>
        /// <param name="connection">The connection to a data source.</param>
        /// <param name="queueName">The name of the pipe to be accessed or created.</param>
        public OraclePipe(OracleConnection connection, string queueName) : this()
        {
            Connection = connection;
            PipeName = queueName;
        }

        private bool IsConnectionSet()
        {
			return connectionSet || Connection != null;
		}

		/// <summary>
        /// Indicates the <see cref="OracleConnection"/> used by the OraclePipe.
        /// </summary>
        public OracleConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                // Assigning the same connection again skips touching Command, so no command is
                // created lazily.
                if (connection == value) 
                    return;
                connection = value;
                // Going through Command also creates the command on first use, so the pipe command
                // always follows the current connection.
                Command.Connection = connection;
            }
        }

        /// <summary>
        /// Gets or sets the name of the pipe used by the <see cref="OraclePipe"/>.
        /// </summary>
        /// <remarks>
        /// <para id="desc">Names starting with the prefix ORA$ are ignored,
        /// because this prefix is reserved for use by Oracle Corporation.</para>
        /// </remarks>
        public string PipeName
        {
            get { return pipeName; }
            set 
            {
                // A name starting with ORA$ is ignored without any error, and so is an unchanged
                // name. A null value throws NullReferenceException through StartsWith.
                if (pipeName.Equals(value) || value.StartsWith("ORA$"))
                    return;
                pipeName = value;
            }
        }

        /// <summary>
        /// Gets or sets the send timeout of the pipe.
        /// </summary>
        public int SendTimeout
        {
            get { return sendTimeout; }
            set
            {
                // Out-of-range values are dropped silently, so the previous timeout stays in
                // force.
                if (value < 0 || value > MAX_PIPE_LIFETIME)
                    return;
                sendTimeout = value; 
            }
        }

        /// <summary>
        /// Gets or sets the amount of time this pipe will wait to receive a message.
        /// </summary>
        public int ReceiveTimeout
        {
            get { return receiveTimeout; }
            set 
            {
                // Receive timeout is bounded by the pipe lifetime constant, which has the same
                // value as the wait constant.
                if (value < 0 || value > MAX_PIPE_LIFETIME)
                    return;
                receiveTimeout = value; 
            }
        }

        /// <summary>
        /// Gets or sets the maximum amount of memory in bytes that can be allocated for this pipe.
        /// </summary>
        /// <value>A value not greater than 8192 bytes.</value>
        public int MaxMessageSize
        {
            get { return maxMessageSize; }
            set
            {
                // Sizes outside 0 to 8192 bytes are ignored and leave the current limit in place.
                if (value < 0 || value > MAX_PIPE_SIZE)
                    return;
                maxMessageSize = value; 
            }
        }

        /// <summary>
        /// Writes the message into the local message buffer and sends it to the pipe.
        /// </summary>
        /// <param name="message">The value to write.</param>
        public void Send(OraclePipeMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message is not set.");
            // Packing and sending share one command and the session buffer, so the lock keeps
            // another thread's items from interleaving within one send.
            lock(this)
            {
                WriteMessage(message);
                SendPipe();
            }
        }

        /// <summary>
        /// Writes the messages into the local message buffer and sends them to the pipe.
        /// </summary>
        /// <param name="messages">The values to send.</param>
        public void SendMessages(OraclePipeMessageCollection messages)
        {
            // An empty collection is rejected with ArgumentNullException, the same as null.
            if (messages == null || messages.Count == 0)
                throw new ArgumentNullException("messages is not set.");
            lock(this)
            {
                WriteMessages(messages);
                SendPipe();
            }
        }

        /// <summary>
        /// Receives the pipe's next message into the local buffer and reads all its items; empty
        /// when none came within ReceiveTimeout.
        /// </summary>
        /// <returns>The items of the message received</returns>
        public OraclePipeMessageCollection ReceiveMessages()
        {
            OraclePipeMessageCollection messages = null;
            lock(this)
            {
                messages = ReceivePipe() ? ReadMessages() : new OraclePipeMessageCollection();
            }
            return messages;
        }

        /// <summary>
        /// Writes all messages into the pipe buffer.
        /// </summary>
        /// <param name="messages">The <see cref="OraclePipeMessageCollection"/> value to send.</param>
        private void WriteMessages(OraclePipeMessageCollection messages)
        {
            if (messages == null)
                return;
            foreach(OraclePipeMessage message in messages)
            {
                WriteMessage(message);
            }
        }

        private void WriteMessage(OraclePipeMessage message)
        {
            if (message == null)
                return;
            // Each item is packed into the session's local buffer by a separate round trip. Items
            // are packed in collection order.
            StringBuilder sb = new StringBuilder();
            sb.Append("BEGIN ");
			switch (message.DataType)
            {
                case OracleDbType.Number :
                case OracleDbType.VarChar :
                case OracleDbType.NChar :
                case OracleDbType.Date :
                    sb.Append("DBMS_PIPE.PACK_MESSAGE(:item);");
                    break;
                case OracleDbType.Raw: 
                    sb.Append("DBMS_PIPE.PACK_MESSAGE_RAW(:item);");
					break;
                case OracleDbType.RowId: 
                    sb.Append("DBMS_PIPE.PACK_MESSAGE_ROWID(:item);");
					break;
                // Unsupported types are skipped without error, so they are left out of the packed
                // message.
                default:
                    return;
            }
            sb.Append("END;");
            Command.CommandText = sb.ToString();
            command.Parameters.Clear();
            OracleParameter param = command.Parameters.AddParameter("item", message.DataType);
            param.Direction = ParameterDirection.Input;
            param.Value = message.Value;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the waiting message data from the pipe buffer.
        /// </summary>
        /// <returns>Message data from native PIPE buffer.</returns>
        private OraclePipeMessageCollection ReadMessages()
        {
            OraclePipeMessageCollection messages = new OraclePipeMessageCollection();
            int type = 0;
            // The loop runs until NEXT_ITEM_TYPE returns 0, meaning the buffer has no more items.
            while ((type = GetNextItemType()) != 0)
            {
                StringBuilder sb = new StringBuilder();
                string action = string.Empty;
                OracleDbType oraType = OracleDbType.VarChar;
                switch (type)
                {
                    case 6 : //NUMBER
                        action = "DBMS_PIPE.UNPACK_MESSAGE(:item);";
                        oraType = OracleDbType.Number;
                        break;
                    case 9 : //VARCHAR2
                        action = "DBMS_PIPE.UNPACK_MESSAGE(:item);";
                        oraType = OracleDbType.VarChar;
                        break;
                    case 11 : //ROWID
                        action = "DBMS_PIPE.UNPACK_MESSAGE_ROWID(:item);";
                        oraType = OracleDbType.RowId;
                        break;
                    case 12 : //DATE
                        action = "DBMS_PIPE.UNPACK_MESSAGE(:item);";
                        oraType = OracleDbType.Date;
                        break;
                    case 23 : //RAW
                        action = "DBMS_PIPE.UNPACK_MESSAGE_RAW(:item);";
                        oraType = OracleDbType.Raw;
                        break;
                    // An unknown type code stops reading and returns the items read so far. The
                    // unread item stays in the buffer.
                    default :
                       return messages;
                }
                sb.Length = 0;
                sb.Append("BEGIN ").Append(action).Append("END;");
                // Setting CommandType.Text resets any stored-procedure mode the shared command may
                // hold.
                Command.CommandType = CommandType.Text;
                command.CommandText = sb.ToString();
                command.Parameters.Clear();
                OracleParameter param = command.Parameters.AddParameter("item", oraType);
                param.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                OraclePipeMessage message = new OraclePipeMessage(command.Parameters["item"].Value, oraType);
                messages.Add(message);
            }
            return messages;
        }

        /// <summary>
        /// Gets next item type in message. This function
        /// should be called after reciving a message to
        /// determin the type of the first message item.
        /// This function can be called for every message
        /// item to get its type before actually accessing
        /// it.
        /// </summary>
        /// <returns>Value of the Oracle internal data
        /// type for the next message item.</returns>
        private int GetNextItemType()
        {
            string stm = @"BEGIN :return := DBMS_PIPE.NEXT_ITEM_TYPE; END;";
            Command.CommandType = CommandType.Text;
            command.CommandText = stm;
            command.Parameters.Clear();
            command.Parameters.AddParameter("return", OracleDbType.Integer).Direction = ParameterDirection.Output;
            command.ExecuteNonQuery();
            // The unboxing cast requires the provider to return an int for an Integer output
            // parameter. A null value throws here.
            return (int)command.Parameters["return"].Value;
        }

        private OracleCommand Command
        {
            get
            {
                if (command == null)
                {
                    command = new OracleCommand();
                    command.Connection = connection;
                }
                return command;
            }
        }
    }
}
