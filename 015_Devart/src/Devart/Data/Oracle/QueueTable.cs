/*
 * Wraps an Oracle Advanced Queuing queue table as a designer component. It holds a normalized
 * table name, an OracleConnection and an OracleQueueTableOptions, and turns calls into PL/SQL
 * blocks that run sys.dbms_aqadm procedures or into queries of sys.all_queue_tables and
 * sys.all_queues. Each instance operation first checks that the connection is set and open and
 * that a name is set. Create and Load are static entry points that return new wrappers, and
 * ReadQueueTableProperties copies a loaded wrapper's options into this one. Assigning a new name
 * outside a BeginInit/EndInit pair discards the options, so designer code can set them in either
 * order.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Text;

namespace Devart.Data.Oracle
{
	[
	DesignTimeVisible(true),
	DesignerSerializer("Devart.Data.Oracle.Design.OracleQueueTableSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
	Designer("Devart.Data.Oracle.Design.OracleQueueTableDesigner, Devart.Data.Oracle.Design"),
	ResourceDescription("QueueTable_Description"),
	ToolboxItem(true)
	]
	public class OracleQueueTable : System.ComponentModel.Component, System.ComponentModel.ISupportInitialize
	{
		#region private members

		private string _queueTableName = null;
		/// <summary>
		/// Stays null until Options is read or assigned; the Options getter creates a default
		/// instance on demand.
		/// </summary>
		private OracleQueueTableOptions _queueOptions = null;
		private OracleConnection _connection = null;
		/// <summary>
		/// True between BeginInit and EndInit; while it is set, renaming the table keeps the
		/// current options.
		/// </summary>
		private bool _initializing = false;
		private bool _isDesignTimeCreatable = false;

		#endregion

		#region constructors

		public OracleQueueTable()
		{
			_isDesignTimeCreatable = false;
		}

		/// <summary>
		/// Goes through the QueueTableName setter, so the name is normalized, e.g. scott.q_tab
		/// becomes SCOTT.Q_TAB.
		/// </summary>
		public OracleQueueTable(string queueTableName)
		{
			this.QueueTableName = queueTableName;
		}

		public OracleQueueTable(string queueTableName, OracleConnection connection)
		{
			this.QueueTableName = queueTableName;
			_connection = connection;
		}

		/// <summary>
		/// The name is set before the options because the setter would otherwise discard options
		/// that were assigned first.
		/// </summary>
		public OracleQueueTable(string queueTableName, OracleQueueTableOptions queueOptions, OracleConnection connection)
		{
			this.QueueTableName = queueTableName;
			_queueOptions = queueOptions;
			_connection = connection;
		}

		#region ISupportInitialize implementation

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
		}

		#endregion
		#endregion

		#region methods

		public void CreateQueueTable()
		{
			CheckConnection();
			CheckTableNameSpecified();
			// Reading Options creates a default instance when none exists, so the _queueOptions
			// passed below is not null.
			if (Options == null)
				throw new ArgumentNullException("options");

			// The wrapper returned by Create is dropped; this instance keeps its own name and
			// options.
			OracleQueueTable.Create(_queueTableName, _queueOptions, _connection);
		}

		public static OracleQueueTable Create(string name, OracleQueueTableOptions options, OracleConnection connection)
		{
			// Checks run in order: name, connection, open state, options, payload type. The first
			// failure throws, and nothing is sent to the server.
			if (name == null || name == String.Empty)
				throw new ArgumentNullException("name");
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != System.Data.ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();
			if (options == null)
				throw new ArgumentNullException("options");
			// The payload type is required. Options.PayloadTypeName never returns null, so only an empty name
			// reaches this throw.
			if (options.PayloadTypeName == null || options.PayloadTypeName == String.Empty)
				throw new InvalidOperationException("Payload type name must be specified.");

			StringBuilder text = new StringBuilder();
			// Boolean options are bound as 0/1 integers and turned into PL/SQL BOOLEAN locals by
			// sys.DIUTIL.INT_TO_BOOL inside the block.
			text.Append("DECLARE\n");
			text.Append("  multiple_consumers BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:multiple_consumers);\n");
			text.Append("  secure             BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:secure);\n");
			text.Append("BEGIN\n");
			// Arguments are positional, so their order must match dbms_aqadm.create_queue_table.
			// The literal TRUE and NULL fill the auto_commit and non_repudiation positions, which
			// are not bound.
			text.Append("  sys.dbms_aqadm.create_queue_table(");
			text.Append("\n    :queue_table,    :queue_payload_type,");
			text.Append("\n    :storage_clause,");
			text.Append("\n    :sort_list,");
			text.Append("\n    multiple_consumers,");
			text.Append("\n    :message_grouping,");
			text.Append("\n    :comment,");
			text.Append("\n    TRUE,");
			text.Append("\n    :primary_instance,");
			text.Append("\n    :secondary_instance,");
			text.Append("\n    :compatible,");
			text.Append("\n    NULL,");
			text.Append("\n    secure);");
			text.Append("\nEND;");

			using (OracleCommand cmd = new OracleCommand(text.ToString(), connection))
			{
				cmd.Parameters.Add("queue_table", (object)name);
				cmd.Parameters.Add("queue_payload_type", (object)options.PayloadTypeName);
				cmd.Parameters.Add("storage_clause", (object)options.StorageClause);
				// SortList and Compatible are formatted by IdentifierHelper before binding; Load
				// does the reverse parsing.
				cmd.Parameters.Add("sort_list", (object)IdentifierHelper.FormatSortOrder(options.SortList));
				cmd.Parameters.Add("multiple_consumers", Convert.ToInt32(options.MultipleConsumers));
				cmd.Parameters.Add("message_grouping", (int)options.MessageGrouping);
				cmd.Parameters.Add("comment", (object)options.Comment);
				cmd.Parameters.Add("primary_instance", options.PrimaryInstance);
				cmd.Parameters.Add("secondary_instance", options.SecondaryInstance);
				cmd.Parameters.Add("compatible", (object)IdentifierHelper.FormatApiVersion(options.Compatible));
				cmd.Parameters.Add("secure", Convert.ToInt32(options.Secure));
				cmd.ExecuteNonQuery();
			}
			// There is no round trip to the server: the new wrapper shares the caller's options
			// object and connection.
			return new OracleQueueTable(name, options, connection);
		}

		public static OracleQueueTable Load(string name, OracleConnection connection)
		{
			if (name == null || name == String.Empty)
				throw new ArgumentNullException("name");
			if (connection == null)
				throw new ArgumentNullException("connection");
			if (connection.State != System.Data.ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();

			string ownerName, queueTableName;
			// Without an owner prefix, the owner defaults to the upper-cased user id, because the
			// catalog view is filtered by owner.
			IdentifierHelper.SplitQualifiedName(name, out ownerName, out queueTableName, true);
			if (ownerName == null)
				ownerName = connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			// Columns are read by ordinal below, so this relies on the column order of
			// sys.all_queue_tables. StorageClause is not among the values read.
			using (OracleCommand cmd = new OracleCommand("SELECT * FROM sys.all_queue_tables WHERE owner = :owner AND queue_table = :queue_table_name", connection))
			{
				cmd.Parameters.Add("owner", (object)ownerName);
				cmd.Parameters.Add("queue_table_name", (object)queueTableName);

				// Stays null when no row matches, and that null is what Load returns for an
				// unknown table.
				OracleQueueTable queueProps = null;

				OracleDataReader reader = cmd.ExecuteReader();
				try
				{
					if (reader.Read())
					{
						queueProps = new OracleQueueTable(name, connection);
						string payload = reader.GetString(3);
						// An empty payload type column is reported as RAW.
						if (payload == null || payload == String.Empty)
							queueProps.Options.PayloadTypeName = "RAW";
						else
						{
							string payloadOwner, payloadName;
							IdentifierHelper.SplitQualifiedName(payload, out payloadOwner, out payloadName, true);
							if (payloadOwner != null && payloadOwner != String.Empty)
								payloadOwner = IdentifierHelper.QuoteIfNeeded(payloadOwner);
							if (payloadName != null && payloadName != String.Empty)
								payloadName = IdentifierHelper.QuoteIfNeeded(payloadName);
							// The owner is kept only when it differs from the upper-cased user id.
							// For example, for user scott an owner SCOTT is dropped, while an
							// owner HR is kept in front of the type name.
							if (payloadOwner != null && payloadOwner != String.Empty &&
								payloadOwner != connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
								queueProps.Options.PayloadTypeName = payloadOwner + "." + payloadName;
							else
								queueProps.Options.PayloadTypeName = payloadName;
						}

						queueProps.Options.SortList = IdentifierHelper.ParseSortOrder(reader.GetString(4));

						// Only the text MULTIPLE, in any case, turns MultipleConsumers on; any
						// other value leaves the default false.
						if (reader.GetString(5).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "MULTIPLE")
							queueProps.Options.MultipleConsumers = true;

						queueProps.Options.MessageGrouping = IdentifierHelper.ParseQueueType(reader.GetString(6));
						queueProps.Options.Compatible = IdentifierHelper.ParseApiVersion(reader.GetString(7));

						queueProps.Options.PrimaryInstance = reader.GetInt32(8);
						queueProps.Options.SecondaryInstance = reader.GetInt32(9);

						// GetValue with "as string" gives null for a database NULL instead of
						// throwing.
						queueProps.Options.Comment = reader.GetValue(11) as string;
						if (reader.GetString(12).ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "YES")
							queueProps.Options.Secure = true;
					}
				}
				finally
				{
					// The reader is closed in finally, so it is released even when a column read
					// throws.
					reader.Close();
				}
				return queueProps;
			}
		}

		/// <summary>
		/// Updates the existing Options object in place rather than replacing it, so references
		/// held elsewhere see the loaded values. Throws when the table is not found.
		/// </summary>
		public void ReadQueueTableProperties()
		{
			CheckConnection();
			CheckTableNameSpecified();

			OracleQueueTable queueProps = Load(_queueTableName, _connection);
			if (queueProps == null)
				throw new Exception("Cannot read queue table properties.");

			this.Options.Comment = queueProps.Options.Comment;
			this.Options.Compatible = queueProps.Options.Compatible;
			this.Options.MultipleConsumers = queueProps.Options.MultipleConsumers;
			this.Options.PayloadTypeName = queueProps.Options.PayloadTypeName;
			this.Options.PrimaryInstance = queueProps.Options.PrimaryInstance;
			this.Options.MessageGrouping = queueProps.Options.MessageGrouping;
			this.Options.SecondaryInstance = queueProps.Options.SecondaryInstance;
			this.Options.Secure = queueProps.Options.Secure;
			this.Options.SortList = queueProps.Options.SortList;
			this.Options.StorageClause = queueProps.Options.StorageClause;
		}

		public void AlterProperties(string comment, int primaryInstance, int secondaryInstance)
		{
			CheckConnection();
			CheckTableNameSpecified();

			// The command is disposed in finally, and local options change only after the call
			// succeeds.
			OracleCommand cmd = new OracleCommand("BEGIN\n  sys.dbms_aqadm.alter_queue_table(:queue_table, :comment, :primary_instance, :secondary_instance);\n    END;", _connection);
			try
			{
				cmd.Parameters.Add("queue_table", (object)_queueTableName);
				cmd.Parameters.Add("comment", (object)comment);
				// A negative instance number means "not given" and is bound as NULL.
				if (primaryInstance < 0)
					cmd.Parameters.Add("primary_instance", (object)null);
				else
					cmd.Parameters.Add("primary_instance", primaryInstance);
				if (secondaryInstance < 0)
					cmd.Parameters.Add("secondary_instance", (object)null);
				else
					cmd.Parameters.Add("secondary_instance",  secondaryInstance);
				cmd.ExecuteNonQuery();
			}
			finally
			{
				cmd.Dispose();
			}
			// Local copies are updated only for values actually given: a non-empty comment and
			// non-negative instance numbers, mirroring the NULL bindings above.
			if (comment != null && comment != "")
				this.Options.Comment = comment;
			if (primaryInstance >= 0)
				this.Options.PrimaryInstance = primaryInstance;
			if (secondaryInstance >= 0)
				this.Options.SecondaryInstance = secondaryInstance;
		}

		public void SetComment(string comment)
		{
			// -1 marks both instance numbers as not given, so only the comment is sent and updated
			// locally.
			AlterProperties(comment, -1, -1);
		}

		public void SetPrimaryInstance(int primaryInstance)
		{
			AlterProperties(null, primaryInstance, -1);
		}

		public void SetSecondaryInstance(int secondaryInstance)
		{
			AlterProperties(null, -1, secondaryInstance);
		}

		public void DropQueueTable()
		{
			DropForced(false);
		}

		/// <summary>
		/// force is bound as 0/1 and turned into a BOOLEAN in the block; DropQueueTable passes
		/// false.
		/// </summary>
		public void DropForced(bool force)
		{
			CheckConnection();
			CheckTableNameSpecified();

			OracleCommand cmd = new OracleCommand("DECLARE\n   force BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:force);\nBEGIN\n  sys.dbms_aqadm.drop_queue_table(:queue_table, force);\n END;", _connection);
			try
			{
				cmd.Parameters.Add("queue_table", (object)_queueTableName);
				cmd.Parameters.Add("force", Convert.ToInt32(force));
				cmd.ExecuteNonQuery();
			}
			finally
			{
				cmd.Dispose();
			}
		}

		/// <summary>
		/// These overloads default to no condition, non-blocking and persistent delivery mode.
		/// </summary>
		public void PurgeQueueTable()
		{
			PurgeQueueTable(null, false, OracleQueueDeliveryMode.Persistent);
		}

		public void PurgeQueueTable(string purgeCondition)
		{
			PurgeQueueTable(purgeCondition, false, OracleQueueDeliveryMode.Persistent);
		}

		public void PurgeQueueTable(string purgeCondition, bool block)
		{
			PurgeQueueTable(purgeCondition, block, OracleQueueDeliveryMode.Persistent);
		}

		public void PurgeQueueTable(string purgeCondition, OracleQueueDeliveryMode deliveryMode)
		{
			PurgeQueueTable(purgeCondition, false, deliveryMode);
		}

		public void PurgeQueueTable(string purgeCondition, bool block, OracleQueueDeliveryMode deliveryMode)
		{
			CheckConnection();
			CheckTableNameSpecified();

			// The version check runs before any SQL is built. NormalizeVersion results are
			// compared as strings against "10.00" and "10.02".
			if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.00") < 0)
				throw new NotSupportedException("PurgeQueueTable is supported since version 10 of Oracle.");

			StringBuilder text = new StringBuilder();
			text.Append("DECLARE\n");
			text.Append("  purge_options sys.dbms_aqadm.aq$_purge_options_t;\n");
			text.Append("BEGIN\n");
			text.Append("  purge_options.block := sys.DIUTIL.INT_TO_BOOL(:block);\n");
			// The delivery_mode assignment and its parameter are added under the same 10.02 check,
			// so the block and its bindings agree.
			if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
				text.Append("  purge_options.delivery_mode := :delivery_mode;\n");
			text.Append("  sys.dbms_aqadm.purge_queue_table(:queue_table, :purge_condition, purge_options);\n");
			text.Append(" END;");

			using (OracleCommand cmd = new OracleCommand(text.ToString(), _connection))
			{
				cmd.Parameters.Add("queue_table", (object)_queueTableName);
				cmd.Parameters.Add("purge_condition", (object)purgeCondition);
				cmd.Parameters.Add("block", Convert.ToInt32(block));
				if (NameUtil.NormalizeVersion(_connection.ServerVersion).CompareTo("10.02") >= 0)
					cmd.Parameters.Add("delivery_mode", (int)deliveryMode);
				cmd.ExecuteNonQuery();
			}
		}

		public void Migrate(OracleQueueCompatible compatible)
		{
			CheckConnection();
			CheckTableNameSpecified();

			OracleCommand cmd = new OracleCommand("BEGIN\n  sys.dbms_aqadm.migrate_queue_table(:queue_table, :compatible);\n END;", _connection);
			try
			{
				cmd.Parameters.Add("queue_table", (object)_queueTableName);
				// The target version is formatted by the same helper Create uses for Compatible.
				cmd.Parameters.Add("compatible", (object)IdentifierHelper.FormatApiVersion(compatible));
				cmd.ExecuteNonQuery();
			}
			finally
			{
				cmd.Dispose();
			}
		}

		public OracleQueue CreateQueue(string name, OracleQueueOptions options)
		{
			CheckConnection();
			CheckTableNameSpecified();

			// Delegates to OracleQueueAdmin with this table's normalized name and connection.
			return OracleQueueAdmin.CreateQueue(name, _queueTableName, options, _connection);
		}

		public string[] GetQueueNames()
		{
			CheckConnection();
			CheckTableNameSpecified();

			string owner, name;
			// Owner and name are split from the stored name, and the owner defaults to the
			// upper-cased user id as in Load.
			IdentifierHelper.SplitQualifiedName(_queueTableName, out owner, out name, true);
			if (owner == null)
				owner = _connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			using (OracleCommand cmd = new OracleCommand("SELECT name FROM sys.all_queues WHERE queue_table = :queue_table AND owner = :owner", _connection))
			{
				cmd.Parameters.Add("owner", (object)owner);
				cmd.Parameters.Add("queue_table", (object)name);

				System.Collections.ArrayList queues = new System.Collections.ArrayList();
				using (OracleDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
						queues.Add(reader.GetString(0));
				}

				string[] res = new string[queues.Count];
				for (int i = 0; i < queues.Count; i++)
				{
					// Names in the user's own schema are returned bare, and others as owner.queue,
					// each part passed through QuoteIfNeeded.
					if (owner == _connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
						res[i] = IdentifierHelper.QuoteIfNeeded((string)queues[i]);
					else
						res[i] = IdentifierHelper.QuoteIfNeeded(owner) + "." + IdentifierHelper.QuoteIfNeeded((string)queues[i]);
				}
				return res;
			}
		}

		private void CheckTableNameSpecified()
		{
			// Null and empty names are rejected alike; the QueueTableName getter maps null to
			// empty.
			if ((_queueTableName == null) || (_queueTableName == string.Empty))
				throw new Exception("QueueTableName property has not been initialized.");
		}

		private void CheckConnection()
		{
			if (_connection == null)
				throw new Exception("Connection property has not been initialized.");
			// A connection that is set but not open throws the same error the static methods use.
			if (_connection.State != System.Data.ConnectionState.Open)
				throw ExceptionFactory.ConnectionNotOpenError();
		}

		#endregion

		#region Property mingement

		/// <summary>
		/// Options are written to designer code only when they differ from a default
		/// OracleQueueTableOptions.
		/// </summary>
		private bool ShouldSerializeOptions()
		{
			return !this.Options.Equals(new OracleQueueTableOptions());
		}

		private void ResetOptions()
		{
			// Used by the designer's reset. A fresh default object makes ShouldSerializeOptions
			// return false.
			this.Options = new OracleQueueTableOptions();
		}
		#endregion

		#region IComponent properties

		private bool ShouldSerializeConnection()
		{
			// Connection is written to designer code when it is set or when _isDesignTimeCreatable
			// is true.
			return _isDesignTimeCreatable || (_connection != null);
		}

		#endregion

		#region Properties

		public string QueueTableName
		{
			get { if (this._queueTableName == null)
					 return string.Empty;
				return _queueTableName; }
			set
			{
				// The raw value is compared with the stored normalized name. Assigning scott.q
				// while SCOTT.Q is stored therefore counts as a change and, outside
				// initialization, drops the options.
				if (_queueTableName != value)
				{
					// Normalize queue table name
					if (value != null && value != string.Empty)
					{
						string owner, name;
						IdentifierHelper.SplitQualifiedName(value, out owner, out name, false);
						// Unquoted parts are upper-cased, and parts that IsQuoted reports as
						// quoted are kept as written.
						if (owner != null && owner != String.Empty && !IdentifierHelper.IsQuoted(owner))
							owner = owner.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
						if (name != null && name != String.Empty && !IdentifierHelper.IsQuoted(name))
							name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
						if (owner != null && owner != String.Empty)
							_queueTableName = owner + "." + name;
						else
							_queueTableName = name;
					}
					else
						_queueTableName = value;
					// Outside BeginInit/EndInit, a new name invalidates the options, and the
					// getter then recreates them as defaults.
					if (!_initializing)
						_queueOptions = null;
				}
			}
		}

		public OracleQueueTableOptions Options
		{
			get
			{
				// Lazily created, so Options never returns null; assigning null makes the next
				// read create a default.
				if (_queueOptions == null)
					_queueOptions = new OracleQueueTableOptions();
				return _queueOptions;
			}
			set { _queueOptions = value; }
		}

		public OracleConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}
		#endregion
	}
}
