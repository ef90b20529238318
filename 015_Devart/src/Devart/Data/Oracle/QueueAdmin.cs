using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Globalization;
using System.Text;

namespace Devart.Data.Oracle
{
	#region OracleQueueAdmin

	/// <summary>
	/// 
	/// Allows administration of queues
	/// 
	/// </summary>
	[
	Designer("Devart.Data.Oracle.Design.OracleQueueAdminDesigner, Devart.Data.Oracle.Design"),
	ToolboxItem(true),
	ResourceDescription("QueueAdmin_Description"),
	DesignerSerializer("Devart.Data.Oracle.Design.OracleQueueAdminSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
	DesignTimeVisible(true)
	]
	public class OracleQueueAdmin : Component, ISupportInitialize
	{
		#region Constructors
		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin() 
		{
			_disposed = false;
		}

		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin(
			string queueName)
		{
			QueueName = queueName;
		}

		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin(
			string queueName,
			string queueTableName)
		{
			QueueName = queueName;
			QueueTableName = queueTableName;
		}

		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin(
			string queueName,
			OracleConnection connection)
		{
			QueueName = queueName;
			_connection = connection;
		}

		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin(
			string queueName,
			string queueTableName,
			OracleConnection connection)
		{
			QueueName = queueName;
			QueueTableName = queueTableName;
			_connection = connection;
		}

		/// <summary>
		/// 
		/// Create a new instance of the OracleQueueAdmin class.
		/// 
		/// </summary>
		public OracleQueueAdmin(
			string queueName,
			string queueTableName,
			OracleQueueOptions queueOptions,
			OracleConnection connection
			)
		{
			QueueName = queueName;
			QueueTableName = queueTableName;
			_queueOptions = queueOptions;
			_connection = connection;
		}
		#endregion Constructors

		#region Fields

#pragma warning disable 0169, 0414
		private string _queueName;
		private string _queueTableName;
		/// <summary>
		/// The options start out non-null. The QueueName setter can later set them to null, and the
		/// property getter rebuilds them.
		/// </summary>
		private OracleQueueOptions _queueOptions = new OracleQueueOptions();
		private OracleConnection _connection;

		private bool _implicitInit;
		private bool _disposed = false;
#pragma warning restore 0169, 0414
		
		#endregion Fields

		#region Utils

		private void CheckQueueName()
		{
			// Null and empty names are both rejected. Instance operations call this after
			// CheckConnection, so a missing connection is reported first.
			if (_queueName == null || _queueName == String.Empty)
				throw new Exception("QueueName property has not been initialized.");
		}

		private void CheckQueueTableName()
		{
			if (_queueTableName ==  null || _queueTableName == String.Empty)
				throw new Exception("QueueTableName property must be initialized to create persistent queue.");
		}

		private void CheckConnection()
		{
			if(_connection == null)
				throw new Exception("Connection property has not been initialized.");
			// A connection that exists but is not open is rejected before any command is built.
			if(_connection.State != ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();
		}

		#endregion Utils

		#region Interface

		#region Create Queue

		/// <summary>
		/// 
		/// Create a new Queue Instance
		/// 
		/// </summary>
		public OracleQueue CreateQueue()
		{
			CheckConnection();
			CheckQueueName();
			// Only Normal and ExceptionQueue modes use a queue table. The non-persistent modes are
			// created without one, so the table name is checked only for the first two.
			if (QueueOptions.Mode == OracleQueueType.Normal || QueueOptions.Mode == OracleQueueType.ExceptionQueue)
			{
				CheckQueueTableName();
			}
			return CreateQueue(_queueName, _queueTableName, QueueOptions, _connection);
		}

		/// <summary>
		/// 
		/// Create a new Queue in the associated database
		/// 
		/// </summary>
		static public OracleQueue CreateQueue(
			string queueName,
			bool multipleConsumers,
			string comment,
			OracleConnection connection)
		{
			OracleQueueOptions queueOptions = new OracleQueueOptions();
			if (multipleConsumers == true)
			{
				queueOptions.Mode = OracleQueueType.NonPersistentMultipleConsumers;
			}
			else
			{
				queueOptions.Mode = OracleQueueType.NonPersistentSingleConsumer;
			}
			queueOptions.Label = comment;
			// Non-persistent queues are created without a table, so null is passed for the table
			// name.
			return OracleQueueAdmin.CreateQueueCore(queueName, null, queueOptions, connection);
		}

		/// <summary>
		/// 
		/// Create a new Queue in the associated database
		/// 
		/// </summary>
		static public OracleQueue CreateQueue(
			string queueName,
			string queueTableName,
			OracleConnection connection)
		{
			return OracleQueueAdmin.CreateQueueCore(queueName, queueTableName, new OracleQueueOptions(), connection);
		}

		/// <summary>
		/// 
		/// Create a new Queue in the associated database
		/// 
		/// </summary>
		static public OracleQueue CreateQueue(
			string queueName,
			string queueTableName,
			OracleQueueOptions queueOptions,
			OracleConnection connection
			)
		{
			// A null options argument falls back to defaults, which create a persistent Normal
			// queue. For that reason, a table name is then required.
			if (queueOptions == null)
				return OracleQueueAdmin.CreateQueueCore(queueName, queueTableName, new OracleQueueOptions(), connection);
			else
				return OracleQueueAdmin.CreateQueueCore(queueName, queueTableName, queueOptions, connection);
		}

		// CREATE QUEUE IMPLEMENTATION
		static private OracleQueue CreateQueueCore(
			string queueName,
			string queueTableName,
			OracleQueueOptions queueOptions,
			OracleConnection connection
			)
		{
			//Checks
			if (queueName ==  null || queueName ==  String.Empty)
				throw new ArgumentNullException("name");
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();
			if (queueOptions == null)
				throw new ArgumentNullException("queueOptions");
			
			using (OracleCommand cmd = new OracleCommand())
			{
				cmd.Connection = connection;
				// Create Non-Persistent Queue
				if ((queueOptions.Mode == OracleQueueType.NonPersistentMultipleConsumers) ||
					(queueOptions.Mode == OracleQueueType.NonPersistentSingleConsumer))
				{
					// The server procedure takes a PL/SQL BOOLEAN, which cannot be bound directly.
					// The flag is bound as 0 or 1 and converted with DIUTIL.INT_TO_BOOL. The same
					// pattern is used everywhere a BOOLEAN argument is passed.
					cmd.CommandText = 
							"DECLARE\n" +
							"  multiple_consumers BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:multiple_consumers);\n" +
							"BEGIN\n" +
							"  sys.dbms_aqadm.create_np_queue(\n" +
							"    :queue_name,\n" +
							"    multiple_consumers,\n" +
							"    :comment);\n" +
							"END;";
					cmd.Parameters.Add("queue_name", queueName);
					if (queueOptions.Mode == OracleQueueType.NonPersistentMultipleConsumers)
					{
						cmd.Parameters.Add("multiple_consumers", Convert.ToInt32(true));
					}
					else
					{
						cmd.Parameters.Add("multiple_consumers", Convert.ToInt32(false));
					}
					cmd.Parameters.Add("comment", queueOptions.Label);
				}
				// Create Persistent Queue
				else
				{
					// This check runs again here because the static overloads bypass
					// CheckQueueTableName. Without it, a persistent queue could be requested with
					// no table.
					if (queueTableName ==  null || queueTableName == String.Empty)
						throw new ArgumentNullException("queueTable");

					cmd.CommandText = 
						"BEGIN\n" +
						"  sys.dbms_aqadm.create_queue(\n" +
						"    :queue_name,\n" +
						"    :queue_table,\n" +
						"    :queue_type,\n" +
						"    :max_retries,\n" +
						"    :retry_delay,\n" +
						"    :retention_time,\n" +
						"    FALSE,\n" +
						"    :comment);\n" +
						"END;";

					cmd.Parameters.Add("queue_name", queueName);
					cmd.Parameters.Add("queue_table", queueTableName);
					// The enum's integer value is passed directly as queue_type, so the numeric
					// values of OracleQueueType must match what create_queue expects.
					cmd.Parameters.Add("queue_type", (int)queueOptions.Mode);
					// QueueOptions stores the retry and retention settings in its MinValue,
					// MaxValue and Step members. MinValue is bound to max_retries, MaxValue to
					// retry_delay and Step to retention_time. LoadProperties and AlterQueue use
					// the same mapping, so all three places must change together.
					cmd.Parameters.Add("max_retries", queueOptions.MinValue);
					cmd.Parameters.Add("retry_delay", queueOptions.MaxValue);
					cmd.Parameters.Add("retention_time", queueOptions.Step);
					cmd.Parameters.Add("comment", queueOptions.Label);
				}

				cmd.ExecuteNonQuery();
			}
			
			// The returned OracleQueue holds only the name and connection. No server state is read back
			// after creation.
			return new OracleQueue(queueName, connection);
		}

		#endregion Create Queue

		#region Get Queue properties

		/// <summary>
		/// 
		/// Populates <see cref="OracleQueueAdmin.QueueOptions"/> with Queue attributes retrieved from the associated database
		/// 
		/// </summary>
		public void ReadQueueProperties()
		{
			CheckConnection();
			CheckQueueName();

			String owner;
			String name;
			// Passing true here is meant to give a null owner when the queue name is not
			// qualified. In that case the connection's user (the schema that owns it), in upper case, is used as the
			// owner.
			IdentifierHelper.SplitQualifiedName(this.QueueName, out owner, out name, true);
			if (owner == null)
				owner = _connection.UserId.ToUpper(CultureInfo.InvariantCulture);

			using (OracleCommand cmdQueueProperties = new OracleCommand(
			"SELECT qu.queue_type, qu.max_retries, qu.retry_delay, qu.retention, qu.user_comment, tab.owner, tab.queue_table " +
			"FROM sys.all_queues qu LEFT OUTER JOIN sys.all_queue_tables tab " +
			"ON qu.queue_table = tab.queue_table  " +
				"WHERE qu.owner = :owner AND tab.owner = :owner AND qu.name = :queue_name", _connection))
			{
				cmdQueueProperties.Parameters.Add("owner", owner);
				cmdQueueProperties.Parameters.Add("queue_name", name);

				using (OracleDataReader reader = cmdQueueProperties.ExecuteReader())
				{
					if(reader.Read() == true)
					{
						// The type text is compared in upper case, so the check does not depend on
						// how the server spells its case. Any type other than the two named ones
						// maps to Normal.
						if (reader.GetString(0).ToUpper(CultureInfo.InvariantCulture) == "EXCEPTION_QUEUE")
							QueueOptions.Mode = OracleQueueType.ExceptionQueue;
						else if (reader.GetString(0).ToUpper(CultureInfo.InvariantCulture) == "NON_PERSISTENT_QUEUE")
						{
							// A non-persistent queue's kind is not stored in queue_type. It is
							// told apart by the name of its queue table, which is AQ$_MEM_MC for
							// the multiple-consumer form. Any other table name is taken as single
							// consumer.
							if (reader.GetString(6) == "AQ$_MEM_MC")
							{
								QueueOptions.Mode = OracleQueueType.NonPersistentMultipleConsumers;
							}
							else
							{
								QueueOptions.Mode = OracleQueueType.NonPersistentSingleConsumer;
							}
						}
						else
							QueueOptions.Mode = OracleQueueType.Normal;
						// These reads use the same member mapping as CreateQueueCore: MinValue
						// holds max_retries, MaxValue holds retry_delay and Step holds retention.
						QueueOptions.MinValue = reader.GetDouble(1);
						QueueOptions.MaxValue = reader.GetDouble(2);
						QueueOptions.Step = reader.GetDouble(3);
						QueueOptions.Label = reader.GetValue(4) as string;

						// The table name is stored qualified only when its owner differs from the
						// connection's user, in upper case. This keeps QueueTableName short
						// for queues in that schema. Each part is quoted only if it needs quoting.
						if (_connection.UserId.ToUpper(CultureInfo.InvariantCulture) != reader.GetString(5) )
							_queueTableName = IdentifierHelper.QuoteIfNeeded(reader.GetString(5)) + "." + IdentifierHelper.QuoteIfNeeded(reader.GetString(6));
						else
							_queueTableName = IdentifierHelper.QuoteIfNeeded(reader.GetString(6));
					}
					else
						throw new Exception("Queue " + QueueName + " does not exist.");
				}
			}
		}
		#endregion Get Queue properties

		#region Drop Queue

		/// <summary>
		/// 
		/// Drops the queue that the OracleQueueAdmin is associated with
		/// 
		/// </summary>
		public void DropQueue()
		{
			CheckConnection();
			CheckQueueName();
			DropQueue(_queueName, _connection);
		}

		/// <summary>
		/// 
		/// Drops the specified queue
		/// 
		/// </summary>
		static public void DropQueue(
			string name,
			OracleConnection connection)
		{
			if (name ==  null || name ==  String.Empty)
				throw new ArgumentNullException("name");
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();

			using (OracleCommand cmd = new OracleCommand(
				"BEGIN\n" +
				"   sys.dbms_aqadm.drop_queue(:queue_name);\n" +
				" END;", connection))
			{
				cmd.Parameters.Add("queue_name", name);

				cmd.ExecuteNonQuery();
			}
		}


		#endregion Drop Queue

		#region Alter Queue

		/// <summary>
		/// 
		/// Alters the queue that the OracleQueueAdmin instance is associated with 
		/// setting MaxRetries with the specified value
		/// 
		/// </summary>
		public void SetMaxRetries(int maxRetries)
		{
			// -1 and -1.0 are the "do not change" markers that AlterQueue turns into nulls. Only
			// the first argument is applied.
			AlterQueue(maxRetries, -1.0, -1.0, (string)null);
		}

		/// <summary>
		/// 
		/// Alters the queue that the OracleQueueAdmin instance is associated with 
		/// setting RetryDelay with the specified value.
		/// 
		/// </summary>
		public void SetRetryDelay(double retryDelay)
		{
			AlterQueue(-1, retryDelay, -1.0, (string)null);
		}

		/// <summary>
		/// 
		/// Alters the queue that the OracleQueueAdmin instance is associated with 
		/// setting RetentionTime with the specified value
		/// 
		/// </summary>
		public void SetRetentionTime(double retentionTime)
		{
			AlterQueue(-1, -1.0, retentionTime, (string)null);
		}

		/// <summary>
		/// 
		/// Alters the queue that the OracleQueueAdmin instance is associated with
		/// setting its comment with the specified value
		/// 
		/// </summary>
		public void SetComment(string comment)
		{
			AlterQueue(-1, -1.0, -1.0, comment);
		}

		/// <summary>
		/// 
		/// Alters the queue that the OracleQueueAdmin instance is associated with
		/// setting the options with the specified value
		/// 
		/// </summary>
		public void AlterQueue(
			int maxRetries,
			double retryDelay,
			double retentionTime,
			string comment)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"BEGIN\n" +
				"  sys.dbms_aqadm.alter_queue(\n" +
				"    :queue_name,\n" +
				"    :max_retries,\n" +
				"    :retry_delay,\n" +
				"    :retention_time,\n" +
				"    TRUE,\n" +
				"    :comment);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("queue_name", QueueName);
				// A negative argument means "leave unchanged". It is bound as null so that
				// alter_queue keeps the current server value. For example, SetRetryDelay(30) sends
				// null, 30, null, and only the delay changes.
				if(maxRetries < 0)
					cmd.Parameters.Add("max_retries", null);
				else
					cmd.Parameters.Add("max_retries", maxRetries);
				if(retryDelay < 0)
					cmd.Parameters.Add("retry_delay", null);
				else
					cmd.Parameters.Add("retry_delay", retryDelay);
				if(retentionTime < 0)
					cmd.Parameters.Add("retention_time", null);
				else
					cmd.Parameters.Add("retention_time", retentionTime);
				cmd.Parameters.Add("comment", comment);

				cmd.ExecuteNonQuery();
			}

			// The cached QueueOptions is updated only after the server call succeeds, and only for
			// the values that were actually sent. A negative number or an empty comment leaves the
			// cached value as it was.
			if(maxRetries >= 0)
				QueueOptions.MinValue = (double)maxRetries;
			if(retryDelay >= 0)
				QueueOptions.MaxValue = retryDelay;
			if(retentionTime >= 0)
				QueueOptions.Step = retentionTime;
			// A null or empty comment is still sent to the server, but it does not overwrite the
			// cached Label.
			if(comment != null && comment != "")
				QueueOptions.Label = comment;
		}

		#endregion Alter Queue

		#region Start Stop Queue

		/// <summary>
		/// 
		/// Starts the reception of messages into the queue that the OracleQueueAdmin 
		/// instance is associated with
		/// 
		/// </summary>
		public void EnableEnqueue()
		{
			StartQueue(true, false);
		}

		/// <summary>
		/// 
		/// Starts the propagation of messages out of the queue that the OracleQueueAdmin
		/// instance is associated with
		/// 
		/// </summary>
		public void EnableDequeue()
		{
			StartQueue(false, true);
		}

		/// <summary>
		/// 
		/// Starts message enqueue and message dequeue operations on the queue that the
		/// OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StartQueue()
		{
			StartQueue(true, true);
		}

		/// <summary>
		/// 
		/// Starts queue
		/// 
		/// </summary>
		public void StartQueue(
			bool enqueue,
			bool dequeue)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  enqueue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:enqueue);\n" +
				"  dequeue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:dequeue);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.start_queue(:queue_name, enqueue, dequeue);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("enqueue", Convert.ToInt32(enqueue));
				cmd.Parameters.Add("dequeue", Convert.ToInt32(dequeue));

				cmd.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// 
		/// Stops the reception of messages into the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopEnqueue()
		{
			// The overloads without a wait argument pass true for wait.
			StopQueue(true, false, true);
		}
		
		/// <summary>
		/// 
		/// Stops the reception of messages into the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopEnqueue(bool wait)
		{
			StopQueue(true, false, wait);
		}

		/// <summary>
		/// 
		/// Stops the propagation of messages out of the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopDequeue()
		{
			StopQueue(false, true, true);
		}

		/// <summary>
		/// 
		/// Stops the propagation of messages out of the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopDequeue(bool wait)
		{
			StopQueue(false, true, wait);
		}

		/// <summary>
		/// 
		/// Stops the reception and propagation of messages into and out of the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopQueue()
		{
			StopQueue(true, true, true);
		}

		/// <summary>
		/// 
		/// Stops the reception and propagation of messages into and out of the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopQueue(bool wait)
		{
			StopQueue(true, true, wait);
		}

		/// <summary>
		/// 
		/// Stops the reception and propagation of messages into and out of the
		/// queue that the OracleQueueAdmin instance is associated with
		/// 
		/// </summary>
		public void StopQueue(
			bool enqueue,
			bool dequeue,
			bool wait)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  enqueue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:enqueue);\n" +
				"  dequeue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:dequeue);\n" +
				"  wait    BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:wait);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.stop_queue(:queue_name, enqueue, dequeue, wait);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("enqueue", Convert.ToInt32(enqueue));
				cmd.Parameters.Add("dequeue", Convert.ToInt32(dequeue));
				cmd.Parameters.Add("wait", Convert.ToInt32(wait));

				cmd.ExecuteNonQuery();
			}
		}		
		#endregion Start Stop Queue

		#region Queue Subscribers

		/// <summary>
		/// 
		/// Gets a list of all subscribers to the queue 
		/// that the OracleQueueAdmin object is associated with.
		/// 
		/// </summary>
		/// <remarks>
		/// Each consuming application that wants to dequeue or listen for 
		/// messages on a queue must be registered as a subscriber. Only 
		/// subscribers can listen for messages on the queue where described
		/// 
		/// </remarks>
		public AgentList GetSubscribers()
		{
			CheckConnection();
			CheckQueueName();

			StringBuilder builder = new StringBuilder();
			builder.Append(
				"DECLARE\n" +
				"  subscribers sys.dbms_aqadm.aq$_subscriber_list_t;\n" +
				"  i binary_integer;\n" +
				"BEGIN\n" + 
				"  subscribers := sys.dbms_aqadm.queue_subscribers(:queue_name);\n" +
				"  :count := subscribers.count;\n" +
				"  FOR i IN 1 .. :count LOOP\n" +
				"    :names(i)     := subscribers(i - 1).name;\n" +
				"    :addresses(i) := subscribers(i - 1).address;\n" +
				"  END LOOP;\n" +
				"END;");

			using (OracleCommand cmd = new OracleCommand(builder.ToString(), _connection))
			{
				cmd.Parameters.Add("queue_name", QueueName);

				OracleParameter param = new OracleParameter("count", OracleDbType.Integer);
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);

				param = new OracleParameter("names", OracleDbType.VarChar);
				param.Direction = ParameterDirection.Output;
				// Each name slot holds up to 30 characters and each address slot up to 1024. Both
				// arrays hold 100 entries, so a queue with more subscribers than that cannot be
				// returned in one call.
				param.Size = 30; // Buf for agent.name.
				param.ArrayLength = 100;
				cmd.Parameters.Add(param);

				param = new OracleParameter("addresses", OracleDbType.VarChar);
				param.Direction = ParameterDirection.Output;
				param.Size = 1024; // Buf for agent.address.
				param.ArrayLength = 100;
				cmd.Parameters.Add(param);

				cmd.ExecuteNonQuery();
				// Only the first count entries of the output arrays are read. A count of 0 gives
				// an empty list.
				int count = (int)cmd.Parameters["count"].Value;
				AgentList subscribers = new AgentList();
				for (int i = 0; i < count; ++i)
				{
					subscribers.Add(new OracleQueueAgent(((string[])cmd.Parameters["names"].Value)[i],
						((string[])cmd.Parameters["addresses"].Value)[i]));
				}
				return subscribers;
			}
		}

		/// <summary>
		/// 
		/// Add a subscriber to the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void AddSubscriber(OracleQueueAgent subscriber)
		{
			// The shorter overloads default to no rule, no transformation, no queue-to-queue
			// propagation, and persistent delivery.
			AddSubscriber(subscriber, null, null, false, OracleQueueDeliveryMode.Persistent);
		}

		/// <summary>
		/// 
		/// Add a subscriber to the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void AddSubscriber(OracleQueueAgent subscriber, string rule)
		{
			AddSubscriber(subscriber, rule, null, false, OracleQueueDeliveryMode.Persistent);
		}

		/// <summary>
		/// 
		/// Add a subscriber to the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void AddSubscriber(OracleQueueAgent subscriber,
			string rule, string transform)
		{
			AddSubscriber(subscriber, rule, transform, false, OracleQueueDeliveryMode.Persistent);
		}

		/// <summary>
		/// 
		/// Add new subscriber to a queue
		/// 
		/// </summary>
		public void AddSubscriber(OracleQueueAgent subscriber,
			string rule, string transform, bool queueToQueue)
		{
			AddSubscriber(subscriber, rule, transform, queueToQueue, OracleQueueDeliveryMode.Persistent);
		}

		/// <summary>
		/// 
		/// Add a subscriber to the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void AddSubscriber(OracleQueueAgent subscriber,
			string rule, string transform, bool queueToQueue, OracleQueueDeliveryMode deliveryMode)
		{
			CheckConnection();
			CheckQueueName();

			StringBuilder builder = new StringBuilder();
			builder.Append(
				"DECLARE\n" +
				"  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);");
			// The server version is compared as a string, for example "11.02" is greater than or
			// equal to "10.02". This only works while both parts are two-digit and zero-padded. On
			// older servers, the queue_to_queue and delivery_mode arguments are left out of both
			// the text and the parameters.
			if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
				builder.Append(
					"  queue_to_queue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:queue_to_queue);\n" +
					"BEGIN\n" +
					"  sys.dbms_aqadm.add_subscriber(\n" +
					"    :queue_name,\n" +
					"    subscriber,\n" +
					"    :rule,\n" +
					"    :transformation,\n" +
					"    queue_to_queue,\n" +
					"    :delivery_mode);\n" +
					"END;");
			else
				builder.Append(
					"BEGIN\n" +
					"  sys.dbms_aqadm.add_subscriber(:queue_name, subscriber, :rule, :transformation);\n" +
					"END;");

			using (OracleCommand cmd = new OracleCommand(builder.ToString(), _connection))
			{
				cmd.Parameters.Add("queue_name", QueueName);
				cmd.Parameters.Add("subscriber_name", subscriber.Name);
				cmd.Parameters.Add("subscriber_address", subscriber.Address);
				cmd.Parameters.Add("rule", rule);
				cmd.Parameters.Add("transformation", transform);
				// The parameters must match the text chosen above. Binding queue_to_queue or
				// delivery_mode against the older command text would leave unmatched binds.
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
				{
					cmd.Parameters.Add("queue_to_queue", Convert.ToInt32(queueToQueue));
					// The enum's integer value is passed as delivery_mode, so OracleQueueDeliveryMode values
					// must match the server's constants.
					cmd.Parameters.Add("delivery_mode", (int)deliveryMode);
				}

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Add a subscriber to the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void AddSubscriber(string subscriberName, string subscriberAddress)
		{
			// The name and address are wrapped in a OracleQueueAgent, and all other settings use the
			// defaults of the single-agent overload.
			AddSubscriber(new OracleQueueAgent(subscriberName, subscriberAddress));
		}

		/// <summary>
		/// 
		/// Remove a subscriber from the queue that
		/// the OracleQueueAdmin object is associated with
		/// 
		/// </summary>
		public void RemoveSubscriber(OracleQueueAgent subscriber)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.remove_subscriber(:queue_name, subscriber);\n" +
				"END;", _connection))
			{
				// The stored name is bound as it is, already upper-cased unless it was quoted, and
				// is never the empty string that the getter can return.
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("subscriber_name", subscriber.Name);
				cmd.Parameters.Add("subscriber_address", subscriber.Address);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Associates a different rule and transformation with the specified
		/// subscriber in the queue that the OracleQueueAdmin object is
		/// associated with
		/// 
		/// </summary>
		public void AlterSubscriber(string name, string address,
			string rule, string transform)
		{
			AlterSubscriber(new OracleQueueAgent(name, address), rule, transform);
		}

		/// <summary>
		/// 
		/// Associates a different rule and transformation with the specified
		/// subscriber in the queue that the OracleQueueAdmin object is
		/// associated with
		/// 
		/// </summary>
		public void AlterSubscriber(OracleQueueAgent subscriber,
			string rule, string transform)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.alter_subscriber(\n" +
				"    :queue_name,\n" +
				"    subscriber,\n" +
				"    :rule,\n" +
				"    :transformation);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("subscriber_name", subscriber.Name);
				cmd.Parameters.Add("subscriber_address", subscriber.Address);
				cmd.Parameters.Add("rule", rule);
				cmd.Parameters.Add("transformation", transform);

				cmd.ExecuteNonQuery();
			}
		}

		#endregion Queue Subscribers

		#region Grant Revoke

		/// <summary>
		/// 
		/// Grants queue privilege
		/// </summary>
		public void GrantQueuePrivilege(
			OracleQueuePrivilege privilege,
			string grantee)
		{
			// The default is no grant option.
			GrantQueuePrivilege(privilege, grantee, false);
		}

		/// <summary>
		/// 
		/// Grants queue privilege with grant option
		/// </summary>
		public void GrantQueuePrivilege(
			OracleQueuePrivilege privilege,
			string grantee,
			bool grantOption)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  grant_option BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:grant_option);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.grant_queue_privilege(:privilege, :queue_name, :grantee, grant_option);\n" +
				"END;", _connection))
			{
				// The OracleQueuePrivilege value is turned into the privilege name that the server
				// procedure expects.
				cmd.Parameters.Add("privilege", IdentifierHelper.FormatQueueOperation(privilege));
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("grantee", grantee);
				cmd.Parameters.Add("grant_option", Convert.ToInt32(grantOption));

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Revokes queue privilege
		/// </summary>
		public void RevokeQueuePrivilege(
			OracleQueuePrivilege privilege,
			string grantee)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand(
				"BEGIN\n" +
				"  sys.dbms_aqadm.revoke_queue_privilege(:privilege, :queue_name, :grantee);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("privilege", IdentifierHelper.FormatQueueOperation(privilege));
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("grantee", grantee);

				cmd.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// 
		/// Grants system privilege
		/// </summary>
		public void GrantSystemPrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee)
		{
			GrantSystemPrivilege(privilege, grantee, false);
		}

		/// <summary>
		/// 
		/// Grants system privilege with admin option
		/// </summary>
		public void GrantSystemPrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee,
			bool adminOption)
		{
			// System privileges are not tied to this queue, so only the connection is checked and
			// the queue name may be empty.
			CheckConnection();
			// The static helper repeats the null and open-state checks on the connection passed
			// in.
			GrantPrivilege(privilege, grantee, adminOption, _connection);
		}

		/// <summary>
		/// 
		/// Revokes system privilege
		/// </summary>
		public void RevokeSystemPrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee)
		{
			CheckConnection();
			RevokePrivilege(privilege, grantee, _connection);
		}

		/// <summary>
		/// 
		/// Grants system privilege without admin option
		/// </summary>
		static public void GrantPrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee,
			OracleConnection connection)
		{
			// The default is no admin option.
			GrantPrivilege(privilege, grantee, false, connection);
		}
		
		/// <summary>
		/// 
		/// Grants system privilege with admin option
		/// </summary>
		static public void GrantPrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee,
			bool adminOption,
			OracleConnection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();

			
			using (OracleCommand cmd = new OracleCommand(
				"DECLARE\n" +
				"  admin_option BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:admin_option);\n" +
				"BEGIN\n" +
				"  sys.dbms_aqadm.grant_system_privilege(:privilege, :grantee, admin_option);\n" +
				"END;", connection))
			{
				// A combined EnqueueAnyQueue and DequeueAnyQueue request is sent as two separate
				// grant calls, because one call takes one privilege name. Both calls reuse the
				// same command, and only the privilege value changes between them. If the first
				// call throws, the second privilege is never granted.
				if (privilege == (OracleQueueSystemPrivilege.Enqueue | OracleQueueSystemPrivilege.Dequeue))
				{
					cmd.Parameters.Add("privilege", IdentifierHelper.FormatPrivilege(OracleQueueSystemPrivilege.Enqueue));
					cmd.Parameters.Add("grantee", grantee);
					cmd.Parameters.Add("admin_option", Convert.ToInt32(adminOption));
					cmd.ExecuteNonQuery();

					// The grantee and admin_option parameters from the first call stay bound, so
					// only the privilege name needs replacing before the second execution.
					cmd.Parameters["privilege"].Value = IdentifierHelper.FormatPrivilege(OracleQueueSystemPrivilege.Dequeue);
					cmd.ExecuteNonQuery();
				}
				else
				{
					cmd.Parameters.Add("privilege", IdentifierHelper.FormatPrivilege(privilege));
					cmd.Parameters.Add("grantee", grantee);
					cmd.Parameters.Add("admin_option", Convert.ToInt32(adminOption));
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// 
		/// Revokes system privilege
		/// </summary>
		static public void RevokePrivilege(
			OracleQueueSystemPrivilege privilege,
			string grantee,
			OracleConnection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();


			using (OracleCommand cmd = new OracleCommand(
				"BEGIN\n" +
				"  sys.dbms_aqadm.revoke_system_privilege(:privilege, :grantee);\n" +
				"END;", connection))
			{
				// This mirrors the grant path. The combined flag value is revoked as two calls,
				// enqueue first and then dequeue, on one command with only the privilege value
				// changed. Any other combination of flags is passed as a whole to FormatPrivilege.
				if (privilege == (OracleQueueSystemPrivilege.Enqueue | OracleQueueSystemPrivilege.Dequeue))
				{
					cmd.Parameters.Add("privilege", IdentifierHelper.FormatPrivilege(OracleQueueSystemPrivilege.Enqueue));
					cmd.Parameters.Add("grantee", grantee);
					cmd.ExecuteNonQuery();

					cmd.Parameters["privilege"].Value = IdentifierHelper.FormatPrivilege(OracleQueueSystemPrivilege.Dequeue);
					cmd.ExecuteNonQuery();
				}
				else
				{
					cmd.Parameters.Add("privilege", IdentifierHelper.FormatPrivilege(privilege));
					cmd.Parameters.Add("grantee", grantee);
					cmd.ExecuteNonQuery();
				}
			}
		}
		#endregion Grant Revoke

		#region Propagation of messages
		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation()
		{
			// Null values and the -1 and MinValue markers let the server apply its defaults for
			// the destination, start time, duration, next time and latency.
			SchedulePropagation(null, DateTime.MinValue, -1.0, null, -1.0, null);
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(string destination)
		{
			SchedulePropagation(destination, DateTime.MinValue, -1.0, null, -1.0, null);
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(
			string destination,
			DateTime startTime)
		{
			SchedulePropagation(destination, startTime, -1.0, null, -1.0, null);
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(
			string destination,
			DateTime startTime,
			double duration)
		{
			SchedulePropagation(destination, startTime, duration, null, -1.0, null);
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(
			string destination,
			DateTime startTime,
			double duration,
			string nextTime)
		{
			SchedulePropagation(destination, startTime, duration, nextTime, -1.0, null);
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(
			string destination,
			DateTime startTime,
			double duration,
			string nextTime,
			double latency)
		{
			// Unlike the shorter overloads, which end up passing null, this one passes an empty
			// string as destinationQueue.
			SchedulePropagation(destination, startTime, duration, nextTime, latency, "");
		}

		/// <summary>
		/// 
		/// Schedules message propagation for the queue that the OracleQueueAdmin 
		/// instance is associated with 
		/// 
		/// </summary>
		public void SchedulePropagation(
			string destination,
			DateTime startTime,
			double duration,
			string nextTime,
			double latency,
			string destinationQueue)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand())
			{
				cmd.Connection = _connection;

				// On servers before 10.02, destination_queue is omitted from both the command text
				// and the binds. On those servers, the destinationQueue argument has no effect.
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.schedule_propagation(\n" +
						"    :queue_name,\n" +
						"    :destination,\n" +
						"    :start_time,\n" +
						"    :duration,\n" +
						"    :next_time,\n" +
						"    :latency,\n" +
						"    :destination_queue);\n" +
						"END;";
				else
					cmd.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.schedule_propagation(\n" +
						"    :queue_name,\n" +
						"    :destination,\n" +
						"    :start_time,\n" +
						"    :duration,\n" +
						"    :next_time,\n" +
						"    :latency);\n" +
						"END;";
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("destination", destination);
				// DateTime.MinValue is the "not given" marker for start time. It is bound as
				// DBNull so that the server default applies. A negative duration or latency is
				// treated the same way.
				if (startTime == DateTime.MinValue)
					cmd.Parameters.Add("start_time", DBNull.Value);
				else
					cmd.Parameters.Add("start_time", startTime);
				if (duration < 0)
					cmd.Parameters.Add("duration", DBNull.Value);
				else
					cmd.Parameters.Add("duration", duration);
				cmd.Parameters.Add("next_time", nextTime);
				if (latency < 0)
					cmd.Parameters.Add("latency", DBNull.Value);
				else
					cmd.Parameters.Add("latency", latency);
				// This must test the same version condition as the command text, so that the binds
				// match the placeholders.
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.Parameters.Add("destination_queue", destinationQueue);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary> 
		/// 
		/// Unschedules the propagation of messages from the queue that the
		/// OracleQueueAdmin instance is associated with 
		/// 
		/// </summary>
		public void UnschedulePropagation()
		{
			UnschedulePropagation(null, null);
		}

		/// <summary>
		/// 
		/// Unschedules the propagation of messages from the queue that the
		/// OracleQueueAdmin instance is associated with 
		/// 
		/// </summary>
		public void UnschedulePropagation(string destination)
		{
			UnschedulePropagation(destination, null);
		}

		/// <summary>
		/// 
		/// Unschedules the propagation of messages from the queue that the
		/// OracleQueueAdmin instance is associated with 
		/// 
		/// </summary>
		public void UnschedulePropagation(
			string destination,
			string destinationQueue)
		{
			CheckConnection();
			CheckQueueName();

			// The command text is chosen after the command is created because it depends on the
			// server version read from the connection string.
			using (OracleCommand cmd = new OracleCommand())
			{
				cmd.Connection = _connection;

				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.unschedule_propagation(:queue_name, :destination, :destination_queue);\n" +
						"END;";
				else
					cmd.CommandText = 
						"BEGIN\n" +
						"  sys.dbms_aqadm.unschedule_propagation(:queue_name, :destination);\n" +
						"END;";
				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("destination", destination);
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.Parameters.Add("destination_queue", destinationQueue);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Alter propagation schedule for the given queue agent/destination pair.
		/// 
		/// </summary>
		/// <remarks>
		/// 
		/// Propagate subsequent messages with the specified latency.
		/// Restart the propagation schedule if it is already unscheduled.
		/// 
		/// </remarks>
		public void AlterPropagationSchedule(
			string destination,
			double duration,
			string nextTime,
			double latency)
		{
			AlterPropagationSchedule(destination, duration, nextTime, latency, null);
		}

		/// <summary>
		/// 
		/// Alter propagation schedule for the given queue agent/destination pair.
		/// 
		/// </summary>
		/// <remarks>
		/// 
		/// Propagate subsequent messages with the specified latency.
		/// Restart the propagation schedule if it is already unscheduled.
		/// 
		/// </remarks>
		public void AlterPropagationSchedule(
			string destination,
			double duration,
			string nextTime,
			double latency,
			string destinationQueue)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand alterSchedule = new OracleCommand())
			{
				alterSchedule.Connection = _connection;
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					alterSchedule.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.alter_propagation_schedule(\n" +
						"    :queue_name,\n" +
						"    :destination,\n" +
						"    :duration,\n" +
						"    :next_time,\n" +
						"    :latency,\n" +
						"    :destination_queue);\n" +
						"END;";
				else
					alterSchedule.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.alter_propagation_schedule(\n" +
						"    :queue_name,\n" +
						"    :destination,\n" +
						"    :duration,\n" +
						"    :next_time,\n" +
						"    :latency);\n" +
						"END;";

				alterSchedule.Parameters.Add("queue_name", _queueName);
				alterSchedule.Parameters.Add("destination", destination);
				// A negative duration or latency is sent as DBNull instead of a number, using the
				// same marker rule as SchedulePropagation.
				if (duration < 0)
					alterSchedule.Parameters.Add("duration", DBNull.Value);
				else
					alterSchedule.Parameters.Add("duration", duration);
				alterSchedule.Parameters.Add("next_time", nextTime);
				if (latency < 0)
					alterSchedule.Parameters.Add("latency", DBNull.Value);
				else
					alterSchedule.Parameters.Add("latency", latency);
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					alterSchedule.Parameters.Add("destination_queue", destinationQueue);

				alterSchedule.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Enables the propagation schedule that the OracleQueueAdmin instance is
		/// associated with
		/// 
		/// </summary>
		public void EnablePropagationSchedule()
		{
			EnablePropagationSchedule(null, null);
		}

		/// <summary>
		/// 
		/// Enables the propagation schedule that the OracleQueueAdmin instance is
		/// associated with
		/// 
		/// </summary>
		public void EnablePropagationSchedule(string destination)
		{
			EnablePropagationSchedule(destination, null);
		}

		/// <summary>
		/// 
		/// Enables the propagation schedule that the OracleQueueAdmin instance is
		/// associated with
		/// 
		/// </summary>
		public void EnablePropagationSchedule(
			string destination,
			string destinationQueue)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand())
			{
				cmd.Connection = _connection;

				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.CommandText = 
						"BEGIN\n" +
						"  sys.dbms_aqadm.enable_propagation_schedule(:queue_name, :destination, :destination_queue);\n" +
						"END;";
				else
					cmd.CommandText = 
						"BEGIN\n" +
						"  sys.dbms_aqadm.enable_propagation_schedule(:queue_name, :destination);\n" +
						"END;";

				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("destination", destination);
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.Parameters.Add("destination_queue", destinationQueue);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Disables the propagation schedule that the OracleQueueAdmin instance
		/// is associated with
		/// 
		/// </summary>
		public void DisablePropagationSchedule()
		{
			DisablePropagationSchedule(null, null);
		}

		/// <summary>
		/// 
		/// Disables the propagation schedule that the OracleQueueAdmin instance
		/// is associated with
		/// 
		/// </summary>
		public void DisablePropagationSchedule(string destination)
		{
			DisablePropagationSchedule(destination, null);
		}

		/// <summary>
		/// 
		/// Disables the propagation schedule that the OracleQueueAdmin instance
		/// is associated with
		/// 
		/// </summary>
		public void DisablePropagationSchedule(string destination, string destinationQueue)
		{
			CheckConnection();
			CheckQueueName();

			using (OracleCommand cmd = new OracleCommand())
			{
				cmd.Connection = _connection;

				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.disable_propagation_schedule(:queue_name, :destination, :destination_queue);\n" +
						"END;";
				else
					cmd.CommandText =
						"BEGIN\n" +
						"  sys.dbms_aqadm.disable_propagation_schedule(:queue_name, :destination);\n" +
						"END;";

				cmd.Parameters.Add("queue_name", _queueName);
				cmd.Parameters.Add("destination", destination);
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.Parameters.Add("destination_queue", destinationQueue);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// 
		/// Verifies that the types of the queue that the OracleQueueAdmin instance
		/// is associated with and the specified queue match
		/// 
		/// </summary>
		public bool VerifyQueueTypes(string destQueueName)
		{
			return VerifyQueueTypes(destQueueName, null);
		}

		/// <summary>
		/// 
		/// Verifies that the types of the queue that the OracleQueueAdmin instance
		/// is associated with and the specified queue match
		/// 
		/// </summary>
		public bool VerifyQueueTypes(string destQueueName, string destination)
		{
			CheckConnection();
			CheckQueueName();

			// A null destination is bound as given.
			using (OracleCommand cmd = new OracleCommand(
				"BEGIN\n" +
				"  sys.dbms_aqadm.verify_queue_types(:src_queue_name, :dest_queue_name, :destination, :rc);\n" +
				"END;", _connection))
			{
				cmd.Parameters.Add("src_queue_name", _queueName);
				cmd.Parameters.Add("dest_queue_name", destQueueName);
				cmd.Parameters.Add("destination", destination);

				OracleParameter param = new OracleParameter("rc", OracleDbType.Integer);
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);

				cmd.ExecuteNonQuery();

				// The integer rc output is turned into a bool, so any non-zero value reads as
				// true.
				return Convert.ToBoolean(cmd.Parameters["rc"].Value);
			}
		}
		#endregion Propagation of messages

		#endregion Interface

		#region ISupportInitialize

		/// <summary>
		/// 
		/// Begins the initialization of a OracleQueueAdmin instance that is used on a form or used by another component.
		/// 
		/// </summary>
		public void BeginInit()
		{
			// This flag stays set between BeginInit and EndInit. It prevents the QueueName setter
			// from discarding options that the designer assigned earlier.
			_implicitInit = true;
		}

		/// <summary> 
		/// 
		/// Finishes the initialization of a OracleQueueAdmin instance that is used on a form or used by another component.
		/// 
		/// </summary>
		public void EndInit()
		{
			_implicitInit = false;
		}

		#endregion 		

		#region Properties
		
		/// <summary>
		/// 
		/// Gets or sets a queue name
		/// 
		/// </summary>
		/// <remarks>
		/// 
		/// <b>QueueName</b> is the name of a queue a OracleQueueAdmin instance is
		/// associated with. See <see cref="OracleQueueAdmin"/>
		/// for details.
		/// 
		/// </remarks>
		public string QueueName
		{
			get 
			{ 
				// The getter returns an empty string instead of null, so callers can compare it
				// without a null check.
				if(_queueName == null)
					return string.Empty;
				
				return _queueName;
			}
			set 
			{ 
				// Only a changed value is processed. Assigning the same name again does not reset
				// the options.
				if(_queueName != value)
				{
					// Null and empty values are stored as given, and the getter reports both as an
					// empty string.
					if (value != null && value != string.Empty)
					{
						string schemaName;
						string unschemedName;
						IdentifierHelper.SplitQualifiedName(value, out schemaName, out unschemedName, false);
						// Parts that are not quoted are stored in upper case with the invariant
						// culture. Quoted parts are kept as written. For example, hr.my_q becomes
						// HR.MY_Q, while "Mixed" keeps its case.
						if (schemaName != null && schemaName != string.Empty && !IdentifierHelper.IsQuoted(schemaName))
							schemaName = schemaName.ToUpper(CultureInfo.InvariantCulture);
						if(unschemedName != null && unschemedName != string.Empty && !IdentifierHelper.IsQuoted(unschemedName))
							unschemedName = unschemedName.ToUpper(CultureInfo.InvariantCulture);
						if (schemaName != null && schemaName != string.Empty)
							_queueName = schemaName + "." + unschemedName;
						else
							_queueName = unschemedName;
					}
					else
						_queueName = value;

					// Changing the name outside designer initialization drops the cached options,
					// because they described the old queue. The getter then creates fresh
					// defaults. During BeginInit/EndInit, options set by the designer are kept
					// whatever order the properties are assigned in.
					if (_implicitInit == false)
						_queueOptions = null;
				}
			}
		}

		/// <summary>
		/// 
		/// Gets or sets a queue table name
		/// 
		/// </summary>
		public string QueueTableName
		{
			get 
			{ 
				if(_queueTableName == null)
					return string.Empty;
				
				return _queueTableName;
			}

			set 
			{
				if(_queueTableName != value)
				{
					if (value != null && value != string.Empty)
					{
						string schemaName;
						string unschemedName;
						IdentifierHelper.SplitQualifiedName(value, out schemaName, out unschemedName, false);
						if (schemaName != null && schemaName != string.Empty && !IdentifierHelper.IsQuoted(schemaName))
							schemaName = schemaName.ToUpper(CultureInfo.InvariantCulture);
						if(unschemedName != null && unschemedName != string.Empty && !IdentifierHelper.IsQuoted(unschemedName))
							unschemedName = unschemedName.ToUpper(CultureInfo.InvariantCulture);
						if (schemaName != null && schemaName != string.Empty)
							_queueTableName = schemaName + "." + unschemedName;
						else
							_queueTableName = unschemedName;
					}
					else
						_queueTableName = value;
				}
			}
		}

		/// <summary>
		/// 
		/// Gets or sets a <b>QueueOptions</b> that is
		/// used to create a queue
		/// 
		/// </summary>
		/// <remarks>
		/// 
		/// <b>QueueOptions</b> is a set of Queue properties a
		/// OracleQueueAdmin instance is associated with.
		/// See <see cref="OracleQueueAdmin"/> for details.
		/// 
		/// </remarks>
		public OracleQueueOptions QueueOptions
		{
			get 
			{ 
				// The options are created lazily, because the QueueName setter may clear them to
				// null.
				if (_queueOptions == null)
				{
					_queueOptions = new OracleQueueOptions();
				}
				return _queueOptions;
			}
			set { _queueOptions = value; }
		}
		
		/// <summary>
		/// 
		/// Gets or sets a connection to an Oracle data source
		/// </summary>
		/// <remarks>
		/// 
		/// <b>Connection</b> is a connection to an Oracle data source a
		/// OracleQueueAdmin instance is associated with.
		/// See <see cref="OracleQueueAdmin"/> for details.
		/// 
		/// </remarks>
		public OracleConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}
		#endregion Properties
	}
	#endregion OracleQueueAdmin
}
