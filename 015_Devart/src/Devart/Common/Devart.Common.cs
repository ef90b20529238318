/*
 * Declares the shared vocabulary of the common layer: public monitor event kinds with a matching
 * bit mask, internal kind, state and flag enums for statements, scripts, transports and tracing,
 * event-handler delegates, and the monitor scope interface. Nothing here holds state or runs
 * logic, but the numbers matter, because a member's value is what gets stored and compared.
 */
namespace Devart.Common
{
	/// <summary>
	/// Values run from 0 to 15 with no gaps, and each has a MonitorEventMask bit at 1 &lt;&lt;
	/// value, so Execute (3) maps to mask bit 8.
	/// </summary>
	public enum DbMonitorEventType
	{
		OpenConnection = 0,
		Disconnect = 1,
		Prepare = 2,
		Execute = 3,
		BeginTransaction = 4,
		Commit = 5,
		Rollback = 6,
		Error = 7,
		Custom = 8,
		CreatePoolManager = 9,
		CreatePoolGroup = 10,
		ConnectPooled = 11,
		ConnectNonPooled = 12,
		ActivateInPool = 13,
		ReturnToPool = 14,
		CreateObject = 15,
	}
	internal enum MonitorTracePoint
	{
		BeforeEvent = 0,
		AfterEvent = 1,
	}
	internal enum SegmentKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Kind8 = 8,
		Kind9 = 9,
		Kind10 = 10,
	}
	internal delegate void IndexChangedHandler(object sender, int index);
	internal delegate void ComponentHandler(System.ComponentModel.IComponent component);
	internal delegate void StatementEventHandler(object sender, StatementEventArgs e);
	internal delegate void ExecuteErrorEventHandler(object sender, ExecuteErrorEventArgs e);
	internal enum ExecuteResultKind
	{
		Result0 = 0,
		Result1 = 1,
		Result2 = 2,
	}
	internal enum ScriptState
	{
		State0 = 0,
		State1 = 1,
		State2 = 2,
		State3 = 3,
	}
	internal enum TransportStatus
	{
		Status0 = 0,
		Status1 = 1,
	}
	internal delegate void SessionLogger(string name, string value, string[] names, string[] values);
	internal delegate void ComponentChangedHandler(System.ComponentModel.IComponent component);
	internal enum ErrorAction
	{
		Action0 = 0,
		Action1 = 1,
	}
	internal enum ErrorKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
	}
	internal enum MonitorLevel
	{
		Level0 = 0,
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
	}
	public delegate void DbMonitorActionEventHandler(object sender, DbMonitorActionEventArgs e);
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.Browsable(false)]
	internal interface IMonitorScope : System.IDisposable
	{
		IMonitorScope Begin();
		IMonitorScope Begin(bool value);
		/// <summary>
		/// Receives the proposed ErrorAction together with the sender, kind and exception, and
		/// returns the action to apply, which can differ from the one passed in.
		/// </summary>
		ErrorAction OnError(object sender, ErrorKind kind, ErrorAction action, System.Exception exception);
	}
	internal enum StatementKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Kind8 = 8,
		Kind9 = 9,
		Kind10 = 10,
		Kind11 = 11,
		Kind12 = 12,
		Kind13 = 13,
		Kind14 = 14,
	}
	[System.Flags]
	internal enum ExecuteFlags
	{
		/// <summary>
		/// All is Flag1 | Flag2 (1 | 2 = 3); declaring it first does not change any value.
		/// </summary>
		All = 3,
		Flag1 = 1,
		Flag2 = 2,
	}
	internal delegate void StartingHandler(object sender, StartingEventArgs e);
	internal delegate void FinishedHandler(object sender, FinishedEventArgs e);
	/// <summary>
	/// Numbering starts at 1, so the default value 0 names no operation.
	/// </summary>
	internal enum TransactionOperation
	{
		Operation1 = 1,
		Operation2 = 2,
		Operation3 = 3,
		Operation4 = 4,
		Operation5 = 5,
		Operation6 = 6,
	}
	internal delegate void ValueChangedHandler(string name, object value);
	/// <summary>
	/// The status parameter is passed by ref, so the factory reports its outcome by overwriting the
	/// caller's variable.
	/// </summary>
	internal delegate void TransportFactory(string name, string host, int port, string user, string password, string options, ref TransportStatus status);
	[System.Flags]
	internal enum ScriptOptions
	{
		Option1 = 1,
		Option2 = 2,
		Option4 = 4,
		Option8 = 8,
		Option16 = 16,
		Option32 = 32,
		Option64 = 64,
		Option128 = 128,
		Option256 = 256,
		Option512 = 512,
		Option1024 = 1024,
		Option2048 = 2048,
		Option4096 = 4096,
		Option8192 = 8192,
		Option16384 = 16384,
	}
	[System.Flags]
	internal enum TraceFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32 = 32,
		/// <summary>
		/// All is the OR of the six flags, 1+2+4+8+16+32 = 63.
		/// </summary>
		All = 63,
	}
	internal delegate object ValueResolver(string name);
	internal delegate bool CharPredicate(string text, char value);
	/// <summary>
	/// Bit n matches DbMonitorEventType value n, e.g. ReturnToPool (14) is 16384 = 2^14, and All is
	/// 65535 = 2^16 − 1, the sixteen bits for values 0 to 15.
	/// </summary>
	[System.Flags]
	internal enum MonitorEventMask
	{
		None = 0,
		OpenConnection = 1,
		Disconnect = 2,
		Prepare = 4,
		Execute = 8,
		BeginTransaction = 16,
		Commit = 32,
		Rollback = 64,
		Error = 128,
		Custom = 256,
		CreatePoolManager = 512,
		CreatePoolGroup = 1024,
		ConnectPooled = 2048,
		ConnectNonPooled = 4096,
		ActivateInPool = 8192,
		ReturnToPool = 16384,
		CreateObject = 32768,
		All = 65535,
	}
	internal enum ItemKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Kind8 = 8,
		Kind9 = 9,
		Kind10 = 10,
	}
	internal delegate void ItemEventHandler(object sender, ItemEventArgs e);
	internal enum WorkState
	{
		State0 = 0,
		State1 = 1,
		State2 = 2,
		State3 = 3,
	}
}
