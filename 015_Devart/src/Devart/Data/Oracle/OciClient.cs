/*
 * Provides Oracle administration and change-notification support: a property descriptor over an x
 * settings object, a class that starts, mounts, opens and shuts down an instance over its own
 * connection, a dependency class that registers a native OCI subscription, and small holders for
 * data sources and source nodes. OracleDatabase normalizes its connection string, connects, and
 * runs ALTER DATABASE statements through ExecuteStatementCore, which reconnects and retries once.
 * OracleDependency.Register allocates and configures a subscription handle and registers it.
 * OnNotification then walks the native change descriptor through ReadNotification,
 * ReadQueryChanges and ReadTableChanges into a ChangeDetailsEventArgs table before calling the
 * changed handlers. The static sharedSetting and notificationsEnabled values are shared by every
 * OracleDependency.
 */
namespace Devart.Data.Oracle {
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Exposes one named value of an x object as a property. Every get, set, reset and serialize
	/// check keys the value by DisplayName, not by Name, so a DisplayNameAttribute in the attribute
	/// array changes which key is read and written.
	/// </summary>
	internal class ComponentPropertyDescriptor : PropertyDescriptor
	{
		private Type componentType;

		private Type propertyType;

		private bool isReadOnly;

		/// <summary>
		/// When true, ResetValue and SetValue call Persist after changing the settings; it stays
		/// false until SetPersisting(true) is called.
		/// </summary>
		private bool persisting;

		/// <summary>
		/// The key used for every lookup in the x object. It is the first DisplayNameAttribute
		/// found in the constructor's array, or else the base DisplayName.
		/// </summary>
		private string displayName;

		/// <summary>
		/// A_0 is the name, A_1 the component type, A_2 the property type, A_3 the read-only flag
		/// and A_4 the attributes; A_4 must not be null because its Length is read below.
		/// </summary>
		public ComponentPropertyDescriptor(string A_0, Type A_1, Type A_2, bool A_3, Attribute[] A_4) : base(A_0, A_4)
		{
			componentType = A_1;
			propertyType = A_2;
			isReadOnly = A_3;
			// This is the fallback kept when the loop below finds no DisplayNameAttribute.
			displayName = base.DisplayName;
			int index = 0;
			while (index < A_4.Length)
			{
				Attribute attribute = A_4[index];
				// The first DisplayNameAttribute wins; the break ends the scan, so any later ones
				// are ignored.
				if (attribute is DisplayNameAttribute)
				{
					displayName = ((DisplayNameAttribute)attribute).DisplayName;
					break;
				}
				else
				{
					index++;
				}
			}
		}

		/// <summary>
		/// Reset is allowed exactly when ShouldSerializeValue would return true; a component that
		/// is not an x gives false.
		/// </summary>
		public override bool CanResetValue(object A_0)
		{
			x settings = A_0 as x;
			return (settings != null) && settings.ShouldSerialize(DisplayName);
		}

		/// <summary>
		/// Returns null both for a non-x component and for a key TryGetValue does not find, so a
		/// caller cannot tell a missing key from a stored null.
		/// </summary>
		public override object GetValue(object A_0)
		{
			x settings = A_0 as x;
			if ((settings != null) && settings.TryGetValue(DisplayName, out object value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Removes the key instead of storing a default value; components that are not an x are
		/// ignored without error.
		/// </summary>
		public override void ResetValue(object A_0)
		{
			x settings = A_0 as x;
			if (settings != null)
			{
				settings.Remove(DisplayName);
				if (IsPersisting())
				{
					Persist(settings);
				}
			}
		}

		public override void SetValue(object A_0, object A_1)
		{
			x settings = A_0 as x;
			if (settings == null)
			{
				return;
			}

			// An empty string assigned to a string property is stored as null, e.g. SetValue(s,
			// "") sets s[DisplayName] = null, so GetValue returns null for both.
			if ((PropertyType == typeof(string)) && string.Empty.Equals(A_1))
			{
				A_1 = null;
			}

			// The indexer write comes before Persist, so Persist sees the new value.
			settings[DisplayName] = A_1;
			if (IsPersisting())
			{
				Persist(settings);
			}
		}

		/// <summary>
		/// Hook run after a change while IsPersisting is true; it does nothing here, and a derived
		/// class can override it to store the settings.
		/// </summary>
		protected virtual void Persist(x A_0)
		{
		}

		public override bool ShouldSerializeValue(object A_0)
		{
			x settings = A_0 as x;
			return (settings != null) && settings.ShouldSerialize(DisplayName);
		}

		public override Type ComponentType
		{
			get
			{
				return componentType;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return propertyType;
			}
		}

		internal bool IsPersisting()
		{
			return persisting;
		}

		internal void SetPersisting(bool A_0)
		{
			persisting = A_0;
		}

		/// <summary>
		/// Overridden so every lookup above uses the key chosen in the constructor rather than the
		/// base value.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				return displayName;
			}
		}
	}
}

namespace Devart.Data.Oracle {
	using System;
	using System.Text;
	using Devart.Common;

	// <summary>
	// Opens, mounts and shuts down an Oracle database through its own connection.
	// </summary>
	internal class OracleDatabase : IDisposable
	{
		/// <summary>
		/// Holds the string built by NormalizeConnectionString, which Reconnect uses each time; it
		/// is cleared on release.
		/// </summary>
		private string connectionString;
		private OracleConnection connection;
		private bool disposed;
		/// <summary>
		/// Cached by ServerVersion on first read; Reconnect does not reset it.
		/// </summary>
		private Version serverVersion;

		// <summary>
		// Initializes a new instance of the OracleDatabase class and connects to the server.
		// </summary>
		// <param name="connectionString">The connection string used to reach the database.</param>
		public OracleDatabase(string connectionString)
		{
			// Normalization runs before Reconnect because the connection is opened with the
			// normalized string; a null, empty or Direct-mode string throws here, before any
			// connection exists.
			this.connectionString = NormalizeConnectionString(connectionString);
			this.Reconnect();
		}

		~OracleDatabase()
		{
			// Passes false, so the finalizer only clears fields and never touches the managed
			// connection.
			this.ReleaseResources(false);
		}

		// <summary>
		// Releases the connection held by this instance.
		// </summary>
		public void Dispose()
		{
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		// <summary>
		// Releases the connection held by this instance.
		// </summary>
		// <param name="disposing">Specifies whether to dispose the managed connection.</param>
		protected void ReleaseResources(bool disposing)
		{
			// Later calls return at once, so Dispose can be called more than once.
			if (this.disposed)
			{
				return;
			}

			// The finally block marks the instance disposed and drops the references even if
			// connection.Dispose throws.
			try
			{
				if (disposing && (this.connection != null))
				{
					this.connection.Dispose();
				}
			}
			finally
			{
				this.connectionString = null;
				this.connection = null;

				this.disposed = true;
			}
		}

		/// <summary>
		/// Copies only the credentials, connect mode, server, home, timeouts and Unicode setting
		/// into a fresh builder, dropping every other key. With pooling off, disposing a connection
		/// in Reconnect does not return its session to a pool, and with Enlist off the connection
		/// stays out of any ambient transaction.
		/// </summary>
		private static string NormalizeConnectionString(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				// Empty strings are rejected with ArgumentNullException, the same as null.
				throw new ArgumentNullException("connectionString");
			}

			OracleConnectionStringBuilder oracleConnectionStringBuilder = new OracleConnectionStringBuilder(connectionString);
			if (oracleConnectionStringBuilder.Direct)
			{
				throw new NotSupportedException("OracleDatabase class is not supported in Direct-mode.");
			}

			OracleConnectionStringBuilder oracleConnectionStringBuilder2 = new OracleConnectionStringBuilder();
			oracleConnectionStringBuilder2.UserId = oracleConnectionStringBuilder.UserId;
			oracleConnectionStringBuilder2.Password = oracleConnectionStringBuilder.Password;
			oracleConnectionStringBuilder2.ConnectMode = oracleConnectionStringBuilder.ConnectMode;
			oracleConnectionStringBuilder2.Server = oracleConnectionStringBuilder.Server;
			oracleConnectionStringBuilder2.Home = oracleConnectionStringBuilder.Home;
			oracleConnectionStringBuilder2.ConnectionTimeout = oracleConnectionStringBuilder.ConnectionTimeout;
			oracleConnectionStringBuilder2.DefaultCommandTimeout = oracleConnectionStringBuilder.DefaultCommandTimeout;
			oracleConnectionStringBuilder2.Unicode = oracleConnectionStringBuilder.Unicode;

			oracleConnectionStringBuilder2.Pooling = false;
			oracleConnectionStringBuilder2.Enlist = false;

			return oracleConnectionStringBuilder2.ToString();
		}

		/// <summary>
		/// Called by the constructor, after each startup attempt and before each retry, so later
		/// statements run on a newly opened connection.
		/// </summary>
		private void Reconnect()
		{
			if (this.connection != null)
			{
				this.connection.Dispose();
			}

			this.connection = CreateConnection(this.connectionString);
		}

		/// <summary>
		/// An exception from Open is caught and newConnection.n() is called; the connection object
		/// is returned in both cases.
		/// </summary>
		private static OracleConnection CreateConnection(string A_0)
		{
			OracleConnection newConnection = new OracleConnection(A_0);
			try
			{
				newConnection.Open();
			}
			catch
			{
				newConnection.n();
			}
			return newConnection;
		}

		// <summary>
		// Starts up the database, then mounts and opens it.
		// </summary>
		public void OpenDatabase()
		{
			// Passes e0.a as the flags, no string argument, and true so that mounting and opening
			// follow.
			this.OpenDatabaseCore(e0.a, null, true);
		}

		// <summary>
		// Starts up the database with the specified flags, then mounts and opens it.
		// </summary>
		public void OpenDatabaseWithFlags(e0 A_0)
		{
			this.OpenDatabaseCore(A_0, null, true);
		}

		/// <summary>
		/// Skips the startup call and only issues ALTER PLUGGABLE DATABASE OPEN with the given mode
		/// and flags.
		/// </summary>
		public void OpenPluggableDatabase(e0 A_0, ez A_1)
		{
			this.OpenPluggable(A_0, A_1);
		}

		/// <summary>
		/// A_0 holds the flags, A_1 is passed unchanged to connection.l().u().b, and A_2 decides
		/// whether MountAndOpen runs afterwards and whether code 1081 on the retry is ignored. The
		/// first failure with code 24543 switches to opening a pluggable database in read write
		/// mode. Any other failure triggers Reconnect and exactly one retry.
		/// </summary>
		public void OpenDatabaseCore(e0 A_0, string A_1, bool A_2)
		{
			try
			{
				// gp.b is called with BeforeEvent and AfterEvent around the call; when the call
				// throws, AfterEvent is not reached and gp.a receives the exception.
				gp.b(MonitorTracePoint.BeforeEvent, this.connection);
				connection.l().u().b(A_0, A_1);
				gp.b(MonitorTracePoint.AfterEvent, this.connection);
			}
			catch (OracleException exception)
			{
				gp.a(exception, this.connection);
				if (exception.ErrorCode == 24543)
				{
					// Returns straight away, so neither Reconnect nor MountAndOpen runs on this
					// path.
					this.OpenPluggable(A_0, ez.a);
					return;
				}
				this.Reconnect();
				try
				{
					gp.b(MonitorTracePoint.BeforeEvent, this.connection);
					connection.l().u().b(A_0, A_1);
					gp.b(MonitorTracePoint.AfterEvent, this.connection);
				}
				catch (OracleException exception2)
				{
					gp.a(exception2, this.connection);
					// Code 1081 can be swallowed only when A_2 is true; with A_2 false every retry
					// error is rethrown.
					if (!A_2 || exception2.ErrorCode != 1081)
					{
						throw;
					}
				}
			}
			// Runs after a successful call or a swallowed 1081, so MountAndOpen uses a new
			// connection.
			this.Reconnect();
			if (A_2)
			{
				this.MountAndOpen();
			}
		}

		/// <summary>
		/// Runs MOUNT and then OPEN. Code 1100 from MOUNT is ignored so OPEN still runs, and code
		/// 1531 from OPEN is ignored. Each statement already gets one reconnect-and-retry inside
		/// ExecuteStatement, so an error seen here comes from the retry.
		/// </summary>
		private void MountAndOpen()
		{
			try
			{
				this.ExecuteStatement("ALTER DATABASE MOUNT");
			}
			catch (OracleException exception)
			{
				if (exception.ErrorCode != 1100)
				{
					throw;
				}
			}
			try
			{
				this.ExecuteStatement("ALTER DATABASE OPEN");
			}
			catch (OracleException exception2)
			{
				if (exception2.ErrorCode != 1531)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Builds the statement in order: base text, mode clause, then flag clauses. For example,
		/// ez.b with the e0.b bit set gives "ALTER PLUGGABLE DATABASE OPEN READ ONLY FORCE". An ez
		/// value other than a, b or c throws before anything is executed.
		/// </summary>
		private void OpenPluggable(e0 A_0, ez A_1)
		{
			StringBuilder sb = new StringBuilder(50);
			sb.Append("ALTER PLUGGABLE DATABASE OPEN");
			switch (A_1)
			{
				case ez.a:
					sb.Append(" READ WRITE");
					break;
				case ez.b:
					sb.Append(" READ ONLY");
					break;
				case ez.c:
					sb.Append(" UPGRADE");
					break;
				default:
					throw new InvalidOperationException();
			}
			// A zero flag value adds nothing. e0.b and e0.c are tested as separate bits, so both
			// clauses can appear, with FORCE first.
			if (A_0 != 0)
			{
				if ((A_0 & e0.b) != 0)
				{
					sb.Append(" FORCE");
				}
				if ((A_0 & e0.c) != 0)
				{
					sb.Append(" RESTRICTED");
				}
			}
			this.ExecuteStatement(sb.ToString());
		}

		// <summary>
		// Shuts down the database in the default mode, closing and dismounting it first.
		// </summary>
		public void ShutdownDatabase()
		{
			this.ShutdownDatabaseCore(OracleShutdownMode.Default, true);
		}

		// <summary>
		// Shuts down the database in the specified mode.
		// </summary>
		public void ShutdownDatabaseWithMode(OracleShutdownMode A_0)
		{
			this.ShutdownDatabaseCore(A_0, true);
		}

		/// <summary>
		/// With A_1 true and a mode other than Final or Abort, the first call is followed by
		/// CloseAndDismount and a recursive call with Final. For example, Default runs the call
		/// with Default, closes and dismounts, then calls itself with Final, which stops after one
		/// call. Code 24543 switches to closing a pluggable database instead, and code 1012 is
		/// swallowed only when A_1 is true.
		/// </summary>
		public void ShutdownDatabaseCore(OracleShutdownMode A_0, bool A_1)
		{
			try
			{
				gp.a(MonitorTracePoint.BeforeEvent, this.connection);
				connection.l().u().b(A_0);
				gp.a(MonitorTracePoint.AfterEvent, this.connection);
			}
			catch (OracleException exception)
			{
				gp.a(exception, this.connection);
				if (exception.ErrorCode == 24543)
				{
					this.ClosePluggable(A_0);
					return;
				}
				if (!A_1 || exception.ErrorCode != 1012)
				{
					throw;
				}
			}
			// Final and Abort end the sequence here, which also ends the recursion after one
			// level.
			if ((!A_1 || (A_0 == OracleShutdownMode.Final)) || (A_0 == OracleShutdownMode.Abort))
			{
				return;
			}
			this.CloseAndDismount();
			this.ShutdownDatabaseCore(OracleShutdownMode.Final, A_1);
		}

		/// <summary>
		/// Uses ExecuteStatementCore with A_1 true, so a failure is not retried after a reconnect.
		/// Codes 1109 and 1507 on CLOSE, and 1507 on DISMOUNT, are ignored.
		/// </summary>
		private void CloseAndDismount()
		{
			try
			{
				this.ExecuteStatementCore("ALTER DATABASE CLOSE NORMAL", true);
			}
			catch (OracleException exception)
			{
				if (exception.ErrorCode != 1109 && exception.ErrorCode != 1507)
				{
					throw;
				}
			}
			try
			{
				this.ExecuteStatementCore("ALTER DATABASE DISMOUNT", true);
			}
			catch (OracleException exception2)
			{
				if (exception2.ErrorCode != 1507)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Only Default and Immediate map to a statement; any other mode throws
		/// InvalidOperationException naming the mode.
		/// </summary>
		private void ClosePluggable(OracleShutdownMode A_0)
		{
			switch (A_0)
			{
				case OracleShutdownMode.Default:
					this.ExecuteStatement("ALTER PLUGGABLE DATABASE CLOSE");
					return;
				case OracleShutdownMode.Immediate:
					this.ExecuteStatement("ALTER PLUGGABLE DATABASE CLOSE IMMEDIATE");
					return;
				default:
					throw new InvalidOperationException(string.Format("OracleShutdownMode '{0}' not allowed for pluggable database.", A_0));
			}
		}

		// <summary>
		// Executes a statement, reconnecting and retrying once if it fails.
		// </summary>
		// <param name="A_0">The statement text.</param>
		public void ExecuteStatement(string A_0)
		{
			this.ExecuteStatementCore(A_0, false);
		}

		/// <summary>
		/// With A_1 false, any exception causes Reconnect, rebinds the same command to the new
		/// connection through oraCommand.a, and runs it once more; a second failure propagates.
		/// With A_1 true the first exception is rethrown. The finally disposes the command on every
		/// path, including after the retry.
		/// </summary>
		private void ExecuteStatementCore(string A_0, bool A_1)
		{
			OracleCommand2 oraCommand = this.connection.v();
			oraCommand.CommandText = A_0;
			try
			{
				oraCommand.ExecuteNonQuery();
				return;
			}
			catch (Exception)
			{
				if (A_1)
				{
					throw;
				}
				else
				{
					this.Reconnect();
					oraCommand.a(this.connection);
					oraCommand.ExecuteNonQuery();
					return;
				}
			}
			finally
			{
				oraCommand.Dispose();
			}
		}

		public string ConnectionInfo
		{
			get
			{
				// Read from the current connection, so after a Reconnect it reflects the newer
				// connection.
				return this.connection.av();
			}
		}

		// <summary>
		// Gets the version of the database server.
		// </summary>
		public Version ServerVersion
		{
			get
			{
				if (this.serverVersion == null)
				{
					// Parsed once with the Version(string) constructor, which needs at least a
					// major and minor part; later reads reuse the cached value.
					this.serverVersion = new Version(this.connection.l().a2());
				}
				return this.serverVersion;
			}
		}

		// <summary>
		// Indicates whether the connected database is a pluggable database.
		// </summary>
		public bool IsPluggableDatabase
		{
			get
			{
				// A server with major version below 12 is reported as not pluggable without
				// running a query.
				if (this.ServerVersion.Major < 12)
					return false;

				OracleCommand2 cmd = this.connection.v();
				// Yields 1 when V$PDBS has a row for the session's container id, and no row
				// otherwise.
				cmd.CommandText = "SELECT 1 FROM V$PDBS WHERE CON_ID = SYS_CONTEXT('USERENV', 'CON_ID')";
				object result = cmd.ExecuteScalar();
				if (result == null && result == DBNull.Value)
					return false;
				// Convert.ToInt32 turns a null scalar into 0, so a query with no row returns
				// false.
				return Convert.ToInt32(result) == 1;
			}
		}
	}
}

namespace Devart.Data.Oracle {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	// <summary>
	// Registers for notification of changes to query results on the Oracle server.
	// </summary>
	internal partial class OracleDependency : IDisposable
	{
		/// <summary>
		/// Numeric codes for the native handle, descriptor and attribute calls below; each call
		/// picks the code it needs by name.
		/// </summary>
		private const uint HandleTypeEnvironment = 1u;
		private const uint HandleTypeStatement = 4u;
		private const uint HandleTypeSubscription = 13u;
		private const uint DescriptorChange = 77u;
		private const uint DescriptorTableChange = 78u;
		private const uint DescriptorRowChange = 79u;
		private const uint DescriptorQueryChange = 80u;
		private const uint AttrSubscriptionCallback = 95u;
		private const uint AttrSubscriptionNamespace = 98u;
		private const uint AttrSubscriptionQosFlags = 225u;
		private const uint AttrSubscriptionTimeout = 227u;
		private const uint AttrSubscriptionQueryQosFlags = 229u;
		private const uint AttrSubscriptionQueryRegId = 230u;
		private const uint AttrGroupingClass = 231u;
		private const uint AttrGroupingValue = 232u;
		private const uint AttrGroupingType = 233u;
		private const uint AttrStatementQueryId = 304u;
		private const uint AttrSubscriptionPort = 390u;
		private const uint AttrNotifyRowIds = 402u;
		private const uint AttrNotifyOperations = 403u;
		private const uint AttrNotificationType = 406u;
		private const uint AttrChangeTableChanges = 408u;
		private const uint AttrTableName = 409u;
		private const uint AttrTableOperation = 410u;
		private const uint AttrTableRowChanges = 411u;
		private const uint AttrRowId = 412u;
		private const uint AttrRowOperation = 413u;
		private const uint AttrRegistrationHandle = 414u;
		private const uint AttrQueryOperation = 422u;
		private const uint AttrQueryTableChanges = 423u;
		private const uint AttrQueryChangeId = 424u;
		private const uint AttrChangeQueries = 425u;

		/// <summary>
		/// A non-zero Handle means a subscription handle is allocated. Register, Unregister and
		/// EnsureNotRegistered all test it, and Unregister resets it to a default HandleRef.
		/// </summary>
		internal HandleRef SubscriptionHandle;

		internal OciNativeApi NativeApi;

		/// <summary>
		/// Static, so one value applies to every instance; when non-zero, Register writes it to the
		/// environment handle as AttrSubscriptionPort.
		/// </summary>
		private static int sharedSetting;

		/// <summary>
		/// Kept in a field so the delegate handed to native code stays reachable for as long as the
		/// subscription exists.
		/// </summary>
		private OciNativeApi.OCISubscriptionNotify notifyCallback;

		internal bool IsExtendedMode;

		internal bool IsAutoDisposable;

		internal bool IncludeRowData;

		internal int Timeout;

		/// <summary>
		/// Written as AttrNotifyOperations only when non-zero.
		/// </summary>
		internal fc ChangeTypes;

		private bool queryBased;

		/// <summary>
		/// The constructor default fd.b adds bit 2 to the query QoS flags in Register.
		/// </summary>
		internal fd Mode;

		/// <summary>
		/// Raised by Unregister with null event args; BindCommand adds the command's handler and
		/// Register adds dls.a.
		/// </summary>
		private EventHandler unregistered;

		/// <summary>
		/// True from a successful OCISubscriptionRegister until Unregister runs or an
		/// auto-disposable subscription receives its notification; Unregister calls
		/// OCISubscriptionUnRegister only while it is set.
		/// </summary>
		private bool registered;

		internal bool HasGrouping;

		internal fe GroupingMode;

		/// <summary>
		/// Sent as AttrGroupingValue only when HasGrouping is set; defaults to 1.
		/// </summary>
		internal int RepeatCount;

		/// <summary>
		/// queryTexts and queryIds grow together in TrackQuery, one entry each per call, so index i
		/// of both describes the same query.
		/// </summary>
		private List<string> queryTexts;

		private List<long> queryIds;

		/// <summary>
		/// Read back after registration only when dls.t() is at least 11000000; otherwise it stays
		/// 0.
		/// </summary>
		private long registrationId;

		private ChangeHandler changed;

		/// <summary>
		/// Dispose locks on it around Unregister.
		/// </summary>
		private object syncRoot;

		private GCHandle callbackHandle;

		/// <summary>
		/// The native pointer written as AttrSubscriptionCallback. Register first points it at
		/// unmanaged memory filled from callbackThunkCode, then replaces it with the function
		/// pointer read from the marshaled holder.
		/// </summary>
		private nint callbackThunk;

		private static byte[] callbackThunkCode = new byte[] { 85, 139, 236, 81, 139, 69, 28, 80, 139, 69, 24, 80, 139, 69, 20, 80, 139, 69, 16, 80, 139, 69, 12, 80, 139, 69, 8, 80, 184, 0, 0, 0, 0, 255, 208, 137, 69, 252, 139, 69, 252, 89, 93, 195 };

		/// <summary>
		/// Static, so it is shared by all instances; it starts true.
		/// </summary>
		private static bool notificationsEnabled = true;

		// <summary>
		// Initializes a new instance of the OracleDependency class.
		// </summary>
		public OracleDependency()
		{
			// Defaults are query based, Mode fd.b and RepeatCount 1, with no timeout, change types
			// or grouping.
			this.queryTexts = new List<string>();
			this.queryIds = new List<long>();
			this.RepeatCount = 1;
			this.queryBased = true;
			this.Mode = fd.b;
			this.syncRoot = new object();
		}

		// <summary>
		// Initializes a new instance of the OracleDependency class associated with a command.
		// </summary>
		// <param name="A_0">The command with which the dependency will be associated.</param>
		public OracleDependency(OracleCommand2 A_0) : this(A_0, false, 50000, false)
		{
		}

		// <summary>
		// Initializes a new instance of the OracleDependency class associated with a command.
		// </summary>
		// <param name="A_0">The command with which the dependency will be associated.</param>
		// <param name="A_1">Specifies whether the subscription is removed after the first notification.</param>
		// <param name="A_2">The subscription timeout.</param>
		// <param name="A_3">Specifies whether the subscription uses reliable delivery.</param>
		public OracleDependency(OracleCommand2 A_0, bool A_1, int A_2, bool A_3) : this()
		{
			// The fields are set before BindCommand, and Register reads them later when it builds
			// the subscription.
			this.IsAutoDisposable = A_1;
			this.Timeout = A_2;
			this.IncludeRowData = A_3;
			this.BindCommand(A_0);
		}

		// <summary>
		// Associates a command with this instance of the OracleDependency.
		// </summary>
		// <param name="A_0">The command with which the dependency will be associated.</param>
		public void BindCommand(OracleCommand2 A_0)
		{
			// A command can carry only one binding, so a non-null bnl throws. The new e9 is stored
			// on the command, and the command's a handler is added to unregistered, so Unregister
			// reaches every bound command.
			if (A_0 == null)
			{
				throw new ArgumentNullException("cmd");
			}
			else if (A_0.bnl != null)
			{
				throw new Exception("Cannot bind more than one OracleDependency to OracleCommand");
			}
			else
			{
				e9 binding = new e9(this);
				this.unregistered += new EventHandler(A_0.a);
				A_0.bnl = binding;
			}
		}

		~OracleDependency()
		{
			// Dispose(false) skips Unregister, so native cleanup happens only through an explicit
			// Dispose call.
			this.Dispose(false);
		}

		// <summary>
		// Unregisters the subscription and frees its handle.
		// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Unregister runs under syncRoot and checks the handle again inside the lock, so a
			// second concurrent Dispose finds a zero handle and does nothing.
			if (disposing && (SubscriptionHandle.Handle != IntPtr.Zero))
			{
				lock (this.syncRoot)
				{
					this.Unregister();
				}
			}
		}

		/// <summary>
		/// The steps run in order: unregister from the server if still registered, free the handle
		/// as type 13, reset the handle and flag, then raise unregistered. The handle check at the
		/// top makes repeated calls do nothing.
		/// </summary>
		private void Unregister()
		{
			if (SubscriptionHandle.Handle != IntPtr.Zero)
			{
				if (this.registered)
				{
					NativeApi.OCISubscriptionUnRegister(dlu.o(), SubscriptionHandle, dls.o(), 0);
				}
				dls.b(NativeApi.OCIHandleFree(SubscriptionHandle, 13));
				this.SubscriptionHandle = new HandleRef();
				this.registered = false;
				if (this.unregistered != null)
				{
					this.unregistered(this, null);
				}
			}
		}

		// <summary>
		// Gets a value indicating whether the subscription is query based.
		// </summary>
		public bool GetQueryBased()
		{
			return this.queryBased;
		}

		// <summary>
		// Sets a value indicating whether the subscription is query based.
		// </summary>
		public void SetQueryBased(bool A_0)
		{
			// Allowed only before Register; once a handle exists the setter throws.
			this.EnsureNotRegistered("QueryBasedNotification");
			this.queryBased = A_0;
		}

		private void EnsureNotRegistered(string A_0)
		{
			if (SubscriptionHandle.Handle != IntPtr.Zero)
			{
				throw new Exception(string.Format("Cannot change property {0} after subscription registration", A_0));
			}
		}

		/// <summary>
		/// Returns at once if a handle already exists, so registration happens only once; a null
		/// context throws. Otherwise it stores the context and allocates a subscription handle. It
		/// then sets the namespace, optional port, row-id, callback, QoS, timeout and operation
		/// attributes, plus query QoS and grouping on servers where dls.t() is at least 11000000.
		/// All of these are set before OCISubscriptionRegister is called, and the registration id
		/// is read back afterwards.
		/// </summary>
		internal void Register(ConnectionContext A_0)
		{
			if (this.SubscriptionHandle.Handle != IntPtr.Zero)
			{
				return;
			}
			else if (A_0 == null)
			{
				throw new Exception("Database Change Notification supported in OCI mode only");
			}
			else
			{
				dlu = A_0;
				this.dls = this.dlu.i();
				this.NativeApi = this.dls.m();

				nint handle;
				this.dls.b(this.NativeApi.OCIHandleAlloc(this.dls.n(), out handle, HandleTypeSubscription, 0u, 0u));
				this.SubscriptionHandle = new HandleRef(this, handle);

				// The value 2 is written with a size of 4 bytes, like the other int attributes
				// here.
				int subscriptionNamespace = 2;
				this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref subscriptionNamespace, 4, AttrSubscriptionNamespace, this.dls.o()));

				if (sharedSetting != 0)
				{
					this.dls.b(this.NativeApi.OCIAttrSet(this.dls.n(), HandleTypeEnvironment, ref sharedSetting, 4, AttrSubscriptionPort, this.dls.o()));
				}

				// Row ids are requested only in extended mode: 1 when IsExtendedMode is set, else
				// 0.
				int rowIds = this.IsExtendedMode ? 1 : 0;
				this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref rowIds, 4, AttrNotifyRowIds, this.dls.o()));

				this.notifyCallback = new OciNativeApi.OCISubscriptionNotify(this.OnNotification);

				this.callbackThunk = Marshal.AllocHGlobal(callbackThunkCode.Length);
				Marshal.Copy(callbackThunkCode, 0, callbackThunk, callbackThunkCode.Length);
				// A 20-byte scratch buffer receives the marshaled NotifyCallbackHolder.
				// StructureToPtr turns its delegate field into a native function pointer, and
				// ReadIntPtr reads that pointer from the start of the buffer. The finally frees
				// the buffer whether or not marshaling succeeds.
				nint holderBuffer = Marshal.AllocHGlobal(20);

				NotifyCallbackHolder holder;
				try
				{
					holder.Callback = this.notifyCallback;

					// The Normal GCHandle keeps the delegate alive independently of this object's
					// reachability.
					this.callbackHandle = GCHandle.Alloc(holder.Callback, GCHandleType.Normal);
					Marshal.StructureToPtr(holder, holderBuffer, false);
					this.callbackThunk = Marshal.ReadIntPtr(holderBuffer);
				}
				finally
				{
					Marshal.FreeHGlobal(holderBuffer);
				}
				this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, callbackThunk, 0, AttrSubscriptionCallback, this.dls.o()));

				// Bit 16 is set when auto-disposable and bit 1 when row data is included; both
				// give 17 and neither gives 0.
				int qosFlags = (this.IsAutoDisposable ? 16 : 0) | (this.IncludeRowData ? 1 : 0);
				this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref qosFlags, 4, AttrSubscriptionQosFlags, this.dls.o()));

				// A zero timeout leaves the attribute unset.
				if (this.Timeout != 0)
				{
					this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref this.Timeout, 4, AttrSubscriptionTimeout, this.dls.o()));
				}

				if (ChangeTypes != 0)
				{
					int operations = (int)this.ChangeTypes;
					this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref operations, 4, AttrNotifyOperations, this.dls.o()));
				}

				// Query-level flags are set only for query-based subscriptions on servers where
				// dls.t() is 11000000 or more. Flag 1 is always set there, and 2 is added for Mode
				// fd.b, so the default mode gives 3.
				if (this.queryBased && this.dls.t() >= 11000000)
				{
					int queryQosFlags = 1;
					if (this.Mode == fd.b)
					{
						queryQosFlags |= 2;
					}
					this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref queryQosFlags, 4, AttrSubscriptionQueryQosFlags, dls.o()));
					if (this.HasGrouping)
					{
						int groupingClass = 1;
						this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref groupingClass, 4, AttrGroupingClass, this.dls.o()));
						this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref this.RepeatCount, 4, AttrGroupingValue, this.dls.o()));
						int groupingType;
						// GroupingMode fe.a maps to 1 and fe.b to 2; any other value throws
						// InvalidOperationException before registration.
						if (this.GroupingMode == fe.a)
						{
							groupingType = 1;
						}
						else if (this.GroupingMode == fe.b)
						{
							groupingType = 2;
						}
						else
						{
							throw new InvalidOperationException();
						}
						this.dls.b(this.NativeApi.OCIAttrSet(this.SubscriptionHandle, HandleTypeSubscription, ref groupingType, 4, AttrGroupingType, this.dls.o()));
					}
				}

				// register the subscription
				this.dls.b(this.NativeApi.OCISubscriptionRegister(this.dlu.o(), ref handle, 1, this.dls.o(), 0));
				// Set immediately after registering, so Unregister knows to call
				// OCISubscriptionUnRegister.
				this.registered = true;

				// store registration id
				if (this.dls.t() >= 11000000)
				{
					IntPtr outValLong;
					nint outValueSize;
					this.dls.b(this.NativeApi.OCIAttrGet(this.SubscriptionHandle, HandleTypeSubscription,
						out outValLong,
						out outValueSize,
						AttrSubscriptionQueryRegId,
						this.dls.o()));
					// The id arrives in the pointer-sized out parameter and is widened to long.
					this.registrationId = outValLong.ToInt64();
				}
				this.dls.p();
				// After registration dls.p() is called and dls.a joins the unregistered handlers,
				// so Unregister reaches it as well.
				this.unregistered += new EventHandler(this.dls.a);
			}
		}

		/// <summary>
		/// The native callback, where A_4 is the change descriptor and the other arguments are not
		/// read. For an auto-disposable subscription, registered is cleared first, so the final
		/// Dispose frees the handle without calling OCISubscriptionUnRegister. The method returns 0
		/// whether or not the details were read.
		/// </summary>
		private short OnNotification(nint A_0, nint A_1, nint A_2, uint A_3, nint A_4, uint A_5)
		{
			if (this.IsAutoDisposable)
			{
				this.registered = false;
			}
			ChangeDetailsEventArgs args = new ChangeDetailsEventArgs();
			this.ReadNotification(A_4, args);
			if (this.changed != null)
			{
				this.changed(this, args);
			}

			if (this.IsAutoDisposable)
			{
				Dispose();
			}

			return (short)0;
		}

		/// <summary>
		/// Sets ChangeKind from AttrNotificationType, then reads per-query changes for kind h or
		/// per-table changes for kind g; other kinds add no rows. Any exception while reading sets
		/// ChangeKind to i, and the handlers still run with whatever rows were added.
		/// </summary>
		private void ReadNotification(nint A_0, ChangeDetailsEventArgs A_1)
		{
			try
			{
				HandleRef descriptor = new HandleRef(this, A_0);
				nint notificationType, outValueSize;
				dls.b(NativeApi.OCIAttrGet(descriptor, DescriptorChange, out notificationType, out outValueSize, AttrNotificationType, dls.o()));
				NotificationKind kind = (NotificationKind)(int)notificationType;
				A_1.ChangeKind = kind;

				if (kind == NotificationKind.h)
				{
					this.ReadQueryChanges(descriptor, A_1);
				}
				else if (kind == NotificationKind.g)
				{
					nint tableChanges;
					dls.b(NativeApi.OCIAttrGet(descriptor, DescriptorChange, out tableChanges, out outValueSize, AttrChangeTableChanges, dls.o()));
					if (tableChanges != IntPtr.Zero)
					{
						HandleRef tables = new HandleRef(this, tableChanges);
						// Table changes read outside a query carry query id 0.
						this.ReadTableChanges(tables, A_1, 0L);
					}
				}
			}
			catch
			{
				A_1.ChangeKind = NotificationKind.i;
			}
		}

		/// <summary>
		/// For each element of the query collection, it dereferences the element, reads the query
		/// id and table changes, and passes the id to ReadTableChanges so each row is tagged with
		/// it. A zero collection handle adds nothing. A zero element sets ChangeKind to i and stops
		/// the walk, keeping rows added so far.
		/// </summary>
		private void ReadQueryChanges(HandleRef A_0, ChangeDetailsEventArgs A_1)
		{
			nint queryChanges, outValueSize;
			dls.b(NativeApi.OCIAttrGet(A_0, DescriptorChange, out queryChanges, out outValueSize, AttrChangeQueries, dls.o()));
			if (queryChanges == IntPtr.Zero)
			{
				return;
			}

			HandleRef queries = new HandleRef(this, queryChanges);
			int querySize;
			dls.b(NativeApi.OCICollSize(dls.n(), dls.o(), queries, out querySize));
			for (int i = 0; i < querySize; i++)
			{
				bool exists;
				nint queryElement, queryIndex;
				NativeApi.OCICollGetElem(dls.n(), dls.o(), queries, i, out exists, out queryElement, out queryIndex);
				if (queryElement == IntPtr.Zero)
				{
					A_1.ChangeKind = NotificationKind.i;
					return;
				}

				// The collection element points to the descriptor pointer, so it is read once more
				// before use.
				queryElement = Marshal.ReadIntPtr(queryElement);
				HandleRef queryDescriptor = new HandleRef(this, queryElement);
				IntPtr queryIdValue;
				NativeApi.OCIAttrGet(queryDescriptor, DescriptorQueryChange, out queryIdValue, out outValueSize, AttrQueryChangeId, dls.o());
				long queryId = queryIdValue.ToInt64();
				nint queryOperation;
				NativeApi.OCIAttrGet(queryDescriptor, DescriptorQueryChange, out queryOperation, out outValueSize, AttrQueryOperation, dls.o());
				nint tableChanges;
				NativeApi.OCIAttrGet(queryDescriptor, DescriptorQueryChange, out tableChanges, out outValueSize, AttrQueryTableChanges, dls.o());
				this.ReadTableChanges(new HandleRef(this, tableChanges), A_1, queryId);
			}
		}

		/// <summary>
		/// For each table descriptor, it adds a table row through AddChange, then calls
		/// AddOrMergeChange once per row change. A zero collection handle returns without adding
		/// rows. A zero element sets ChangeKind to i and stops reading, keeping the rows already
		/// added.
		/// </summary>
		private void ReadTableChanges(HandleRef A_0, ChangeDetailsEventArgs A_1, long A_2)
		{
			if (A_0.Handle == IntPtr.Zero)
			{
				return;
			}

			int tableCount;
			dls.b(NativeApi.OCICollSize(dls.n(), dls.o(), A_0, out tableCount));
			for (int i = 0; i < tableCount; i++)
			{
				bool exists;
				nint tableElement;
				nint elementIndex;
				dls.b(NativeApi.OCICollGetElem(dls.n(), dls.o(), A_0, i, out exists, out tableElement, out elementIndex));
				if (tableElement == IntPtr.Zero)
				{
					A_1.ChangeKind = NotificationKind.i;
					return;
				}

				tableElement = Marshal.ReadIntPtr(tableElement);
				HandleRef tableDescriptor = new HandleRef(this, tableElement);
				nint tableNamePtr, outValueSize;
				dls.b(NativeApi.OCIAttrGet(tableDescriptor, DescriptorTableChange, out tableNamePtr, out outValueSize, AttrTableName, dls.o()));
				string tableName = null;
				if (tableNamePtr != IntPtr.Zero)
				{
					// PtrToStringAnsi reads a null-terminated ANSI string; a zero pointer leaves
					// the name null.
					tableName = Marshal.PtrToStringAnsi(tableNamePtr);
				}
				nint tableOperationValue;
				dls.b(NativeApi.OCIAttrGet(tableDescriptor, DescriptorTableChange, out tableOperationValue, out outValueSize, AttrTableOperation, dls.o()));
				fc operation = (fc)(int)tableOperationValue;

				A_1.AddChange(tableName, operation);

				nint rowChanges;
				dls.b(NativeApi.OCIAttrGet(tableDescriptor, DescriptorTableChange, out rowChanges, out outValueSize, AttrTableRowChanges, dls.o()));
				HandleRef rows = new HandleRef(this, rowChanges);
				int rowCount;

				// A table without row details has a zero row collection and contributes only its
				// AddChange row.
				if (rowChanges != IntPtr.Zero)
				{
					dls.b(NativeApi.OCICollSize(dls.n(), dls.o(), rows, out rowCount));
				}
				else
				{
					rowCount = 0;
				}

				for (int j = 0; j < rowCount; j++)
				{
					nint rowElement;
					NativeApi.OCICollGetElem(dls.n(), dls.o(), rows, j, out exists, out rowElement, out elementIndex);
					if (rowElement == IntPtr.Zero)
					{
						A_1.ChangeKind = NotificationKind.i;
						return;
					}

					rowElement = Marshal.ReadIntPtr(rowElement);
					HandleRef rowDescriptor = new HandleRef(this, rowElement);
					nint rowIdPtr;
					NativeApi.OCIAttrGet(rowDescriptor, DescriptorRowChange, out rowIdPtr, out outValueSize, AttrRowId, dls.o());
					string rowId = null;
					if (rowIdPtr != IntPtr.Zero)
					{
						rowId = Marshal.PtrToStringAnsi(rowIdPtr);
					}
					nint rowOperationValue;
					dls.b(NativeApi.OCIAttrGet(rowDescriptor, DescriptorRowChange, out rowOperationValue, out outValueSize, AttrRowOperation, dls.o()));
					operation = (fc)(int)rowOperationValue;
					A_1.AddOrMergeChange(tableName, operation, rowId, A_2);
				}
			}
		}

		internal void AttachToStatement(CharValue A_0)
		{
			// Writes this subscription's handle into the statement handle from A_0.o(); Register
			// must run first, or a zero handle is written.
			dls.b(NativeApi.OCIAttrSet(A_0.o(), HandleTypeStatement, this.SubscriptionHandle.Handle, 0, AttrRegistrationHandle, this.dls.o()));
		}

		internal void TrackQuery(CharValue A_0, string A_1)
		{
			this.queryTexts.Add(A_1);
			IntPtr queryIdValue;
			nint outValueSize;
			// The query id is read from the statement handle A_0.n() and widened to long before
			// being stored.
			dls.b(NativeApi.OCIAttrGet(A_0.n(), HandleTypeStatement, out queryIdValue, out outValueSize, AttrStatementQueryId, dls.o()));
			long queryId = queryIdValue.ToInt64();
			this.queryIds.Add(queryId);
		}

		internal void AttachCommand(e9 A_0)
		{
		}

		internal void DetachCommand(e9 A_0)
		{
		}

		public static int GetSharedSetting()
		{
			return sharedSetting;
		}

		/// <summary>
		/// Affects only Register calls made afterwards, for every instance, because the value is
		/// static.
		/// </summary>
		public static void SetSharedSetting(int A_0)
		{
			sharedSetting = A_0;
		}

		// <summary>
		// Adds a handler that is called when a change notification arrives.
		// </summary>
		public void AddChangedHandler(ChangeHandler A_0)
		{
			this.changed += A_0;
		}

		// <summary>
		// Removes a handler that is called when a change notification arrives.
		// </summary>
		public void RemoveChangedHandler(ChangeHandler A_0)
		{
			this.changed -= A_0;
		}

		public static bool AreNotificationsEnabled()
		{
			return notificationsEnabled;
		}

		public static void SetNotificationsEnabled(bool A_0)
		{
			notificationsEnabled = A_0;
		}

		// <summary>
		// Gets the texts of the queries tracked by the OracleDependency object.
		// </summary>
		public List<string> GetQueryTexts()
		{
			// Returns a copy, so a caller's changes do not reach the tracked list.
			return new List<string>(this.queryTexts);
		}

		// <summary>
		// Gets the identifiers of the queries tracked by the OracleDependency object.
		// </summary>
		public List<long> GetQueryIds()
		{
			// Returns a copy, like GetQueryTexts.
			return new List<long>(this.queryIds);
		}

		// <summary>
		// Gets the registration identifier of the subscription.
		// </summary>
		public long GetRegistrationId()
		{
			return this.registrationId;
		}

		// <summary>
		// Holds the notification callback so that it can be marshaled to native code.
		// </summary>
		internal struct NotifyCallbackHolder
		{
			/// <summary>
			/// The only field, so it sits at offset 0 and Register can read the marshaled function
			/// pointer from the start of the buffer.
			/// </summary>
			public OciNativeApi.OCISubscriptionNotify Callback;
		}
	}
}

namespace Devart.Data.Oracle {
	using System;
	using System.Collections;
	using System.Data;

	// <summary>
	// Represents the arguments of a change notification.
	// </summary>
	internal class ChangeDetailsEventArgs : EventArgs
	{

		/// <summary>
		/// Columns by position are 0 Name, 1 Info holding the fc operation, 2 RowId and 3 QueryId;
		/// AddOrMergeChange reads and writes them by these indexes.
		/// </summary>
		internal DataTable Details;

		/// <summary>
		/// Built from nameList on the first GetNames call and cached, so names added after that
		/// call are not returned.
		/// </summary>
		private string[] names;

		/// <summary>
		/// One entry per AddChange call, in arrival order, including duplicates and nulls.
		/// </summary>
		private ArrayList nameList;

		internal NotificationKind ChangeKind;

		internal ChangeDetailsEventArgs()
		{
			this.nameList = new ArrayList();
			this.EnsureDetailsTable();
		}

		/// <summary>
		/// Creates the table once; later calls from AddChange and AddOrMergeChange find it already
		/// present.
		/// </summary>
		private void EnsureDetailsTable()
		{
			if (this.Details == null)
			{
				this.Details = new DataTable("Details");
				this.Details.Columns.Add("Name", typeof(string));
				this.Details.Columns.Add("Info", typeof(int));
				this.Details.Columns.Add("RowId", typeof(string));
				this.Details.Columns.Add("QueryId", typeof(long));
			}
		}

		/// <summary>
		/// Adds a table-level row whose RowId and QueryId stay DBNull, which marks it as a row
		/// AddOrMergeChange may fill.
		/// </summary>
		internal void AddChange(string A_0, fc A_1)
		{
			this.nameList.Add(A_0);
			this.EnsureDetailsTable();
			DataRow dataRow = this.Details.NewRow();
			dataRow[0] = A_0;
			dataRow[1] = A_1;
			this.Details.Rows.Add(dataRow);
		}

		/// <summary>
		/// Fills the last row in place when its RowId is DBNull, its Name equals A_0, its Info
		/// equals A_1, and its QueryId is DBNull or equal to A_3; otherwise it appends a row. For
		/// example, after AddChange("T", op), the change (T, op, "R1", 5) fills that row, and a
		/// second (T, op, "R2", 5) finds RowId set and appends.
		/// </summary>
		internal void AddOrMergeChange(string A_0, fc A_1, string A_2, long A_3)
		{
			this.EnsureDetailsTable();
			DataRowCollection rows = this.Details.Rows;
			if (rows.Count > 0)
			{
				DataRow dataRow = rows[rows.Count - 1];
				if ((dataRow[2] == DBNull.Value) && ((string)dataRow[0] == A_0) && ((int)dataRow[1] == (int)A_1))
				{
					if (dataRow[3] == DBNull.Value || (long)dataRow[3] == A_3)
					{
						dataRow[2] = A_2;
						dataRow[3] = A_3;
						return;
					}
				}
			}
			DataRow dataRow2 = this.Details.NewRow();
			dataRow2[0] = A_0;
			dataRow2[1] = A_1;
			dataRow2[2] = A_2;
			dataRow2[3] = A_3;
			this.Details.Rows.Add(dataRow2);
		}

		// <summary>
		// Gets the details of the changes that caused the notification.
		// </summary>
		public DataTable DetailsTable
		{
			get
			{
				return this.Details;
			}
		}

		// <summary>
		// Gets the names of the changed tables.
		// </summary>
		public string[] GetNames()
		{
			if (this.names == null)
			{
				// ToArray(typeof(string)) yields a typed string array, and null table names stay
				// as null entries.
				this.names = (string[])this.nameList.ToArray(typeof(string));
			}
			return this.names;
		}

		// <summary>
		// Gets the kind of the notification.
		// </summary>
		public NotificationKind GetChangeKind()
		{
			return this.ChangeKind;
		}
	}
}

namespace Devart.Data.Oracle {
	using System;

	/// <summary>
	/// Exception type for dependency errors; each of the three constructors forwards its arguments
	/// to the base.
	/// </summary>
	internal class OracleDependencyException : Devart.Common.af
	{
		internal OracleDependencyException()
		{
		}

		internal OracleDependencyException(string A_0) : base(A_0)
		{
		}

		internal OracleDependencyException(string A_0, Exception A_1) : base(A_0, A_1)
		{
		}
	}
}

namespace Devart.Data.Oracle {
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Lists data sources as a DataTable built from the entries TnsNamesReader.ReadDataSources
	/// returns.
	/// </summary>
	internal sealed class OracleDataSourceEnumerator : DbDataSourceEnumerator
	{
		/// <summary>
		/// Created on the first GetInstance call and returned by every later call.
		/// </summary>
		private static OracleDataSourceEnumerator instance;

		// <summary>Returns information about the reachable Oracle data sources.</summary>
		public override DataTable GetDataSources()
		{
			// Passes an empty server name straight through to the reader.
			return this.BuildDataSourceTable("");
		}

		// <summary>Returns information about the Oracle data sources found for the specified server.</summary>
		// <param name="A_0">The name of the server to look up.</param>
		public DataTable BuildDataSourceTable(string A_0)
		{
			// Builds five string columns and one row per DataSourceInfo, in the reader's order; an
			// empty result gives an empty table that still has the columns.
			DataTable dataTable = new DataTable("datasource");
			DataColumn dataColumn = new DataColumn("InstanceName", typeof(string));
			DataColumn dataColumn2 = new DataColumn("ServerName", typeof(string));
			DataColumn dataColumn3 = new DataColumn("ServiceName", typeof(string));
			DataColumn dataColumn4 = new DataColumn("Protocol", typeof(string));
			DataColumn dataColumn5 = new DataColumn("Port", typeof(string));
			dataTable.Columns.Add(dataColumn);
			dataTable.Columns.Add(dataColumn2);
			dataTable.Columns.Add(dataColumn3);
			dataTable.Columns.Add(dataColumn4);
			dataTable.Columns.Add(dataColumn5);
			foreach (DataSourceInfo current in TnsNamesReader.ReadDataSources(A_0))
			{
				DataRow dataRow = dataTable.NewRow();
				dataRow["InstanceName"] = current.InstanceName;
				dataRow["ServerName"] = current.ServerName;
				dataRow["ServiceName"] = current.ServiceName;
				dataRow["Protocol"] = current.Protocol;
				dataRow["Port"] = current.Port;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}

		// <summary>Gets the shared enumerator instance.</summary>
		public static OracleDataSourceEnumerator GetInstance()
		{
			if (instance == null)
			{
				instance = new OracleDataSourceEnumerator();
			}
			return instance;
		}
	}
}

namespace Devart.Data.Oracle {
	// <summary>
	// Describes a data source found by the enumerator.
	// </summary>
	internal class DataSourceInfo
	{
		public string InstanceName;

		public string ServerName;

		public string ServiceName;

		public string Protocol;

		public string Port;

		/// <summary>
		/// Every field starts as an empty string, so a row built from an untouched instance holds
		/// empty strings rather than DBNull.
		/// </summary>
		public DataSourceInfo()
		{
			this.InstanceName = string.Empty;
			this.ServerName = string.Empty;
			this.ServiceName = string.Empty;
			this.Protocol = string.Empty;
			this.Port = string.Empty;
		}
	}
}

namespace Devart.Data.Oracle {
	/// <summary>
	/// Holds a static switch, false until set, and message texts for marking classes, methods and
	/// properties.
	/// </summary>
	internal class OdpCompatibility
	{

		internal static bool UseOdpCompatibility;

		internal const string ClassCompatibilityMessage = "This class is designed for compatibility with ODP.NET only.";

		internal const string MethodCompatibilityMessage = "This method is designed for compatibility with ODP.NET only.";

		internal const string PropertyCompatibilityMessage = "This property is designed for compatibility with ODP.NET only.";
	}
}

namespace Devart.Data.Oracle {
	using System.Collections;

	/// <summary>
	/// ArrayList with initial capacity A_1 and a PreserveOrder flag A_0 that is fixed in the
	/// constructor.
	/// </summary>
	internal class FlaggedArrayList : ArrayList
	{
		private bool preserveOrder;

		public FlaggedArrayList(bool A_0, int A_1) : base(A_1)
		{
			preserveOrder = A_0;
		}

		public bool PreserveOrder
		{
			get
			{
				return preserveOrder;
			}
		}
	}
}

namespace Devart.Data.Oracle {
	using System.Collections.Generic;
	using Devart.Common;

	internal class SourceNode
	{
		public ObjectName dataSource;

		public int nestingLevel;

		public List<OptionGroup> optionGroups;

		public Dictionary<string, List<OptionGroup>> optionGroupsByName;

		public Dictionary<string, int> positions;

		public OptionGroup currentGroup;

		private string marker;

		/// <summary>
		/// If the caption contains the three characters quote, at-sign, quote, the text after them
		/// minus the last character becomes the marker, and the caption is cut to the text between
		/// its first character and the separator. For example, "A"@"B" has the separator at index
		/// 2, giving marker B and caption A. Without a separator, or with a null caption, the
		/// marker is empty and the caption is left unchanged.
		/// </summary>
		public SourceNode(ObjectName A_0)
		{
			dataSource = A_0;
			string caption = A_0.c();
			if (caption != null)
			{
				int separator = caption.IndexOf("\"@\"");
				if (separator >= 0)
				{
					this.marker = caption.Substring(separator + 3, caption.Length - separator - 4);
					A_0.c(caption.Substring(1, separator - 1));
				}
				else
				{
					this.marker = "";
				}
			}
			else
			{
				this.marker = "";
			}
			optionGroups = new List<OptionGroup>();
			optionGroupsByName = new Dictionary<string, List<OptionGroup>>();
			this.positions = new Dictionary<string, int>();
		}

		/// <summary>
		/// Title, caption and footer are read and written on the wrapped ObjectName through b, c
		/// and d; only the marker is stored on this node.
		/// </summary>
		public string GetTitle()
		{
			return dataSource.b();
		}

		public void SetTitle(string A_0)
		{
			dataSource.b(A_0);
		}

		public string GetCaption()
		{
			return dataSource.c();
		}

		public void SetCaption(string A_0)
		{
			dataSource.c(A_0);
		}

		public string GetMarker()
		{
			return this.marker;
		}

		public void SetMarker(string A_0)
		{
			this.marker = A_0;
		}

		public string GetFooter()
		{
			return dataSource.d();
		}

		public void SetFooter(string A_0)
		{
			dataSource.d(A_0);
		}

	}
}

namespace Devart.Data.Oracle {
	using System.Collections.Generic;

	/// <summary>
	/// A list of string values with a required flag; Values starts empty and isRequired starts
	/// false.
	/// </summary>
	internal class OptionGroup
	{
		public bool isRequired;

		public List<string> Values;

		public OptionGroup()
		{
			this.Values = new List<string>();
		}
	}
}

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Bundles a name, a dq provider and a SourceNode exactly as given, with no checks.
	/// </summary>
	internal class SourceEntry
	{
		public string name;

		public Devart.Common.dq provider;

		public SourceNode sourceInfo;

		public SourceEntry(string A_0, Devart.Common.dq A_1, SourceNode A_2)
		{
			this.name = A_0;
			this.provider = A_1;
			this.sourceInfo = A_2;
		}
	}
}
