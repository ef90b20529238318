/*
 * Declares the public Oracle provider enums for connect modes, parameter types, server types and
 * Advanced Queuing settings. It also declares internal kinds, flags, constants, delegates and
 * interfaces for object, collection and AnyData values. None of it holds logic, and since callers
 * store these as integers, a member's number is its meaning.
 */
namespace Devart.Data.Oracle
{
	/// <summary>
	/// Apart from Default, each value is a single power of two, e.g. SysAsm 32768 = 2^15 and SysRac
	/// 1048576 = 2^20.
	/// </summary>
	public enum OracleConnectMode
	{
		Default = 0,
		SysDba = 2,
		SysOper = 4,
		SysAsm = 32768,
		SysBackup = 131072,
		SysDg = 262144,
		SysKm = 524288,
		SysRac = 1048576,
	}
	/// <summary>
	/// Numbering starts at 1, so the default value 0 names no type; Array through Xml (1 to 29) run
	/// alphabetically, while AnyData, Byte, Int16 and Int64 (30 to 33) come after them out of that
	/// order.
	/// </summary>
	public enum OracleDbType
	{
		Array = 1,
		BFile = 2,
		Blob = 3,
		Boolean = 4,
		Char = 5,
		Clob = 6,
		Cursor = 7,
		Date = 8,
		Double = 9,
		Float = 10,
		Integer = 11,
		IntervalDS = 12,
		IntervalYM = 13,
		Long = 14,
		LongRaw = 15,
		NChar = 16,
		NClob = 17,
		NVarChar = 18,
		Number = 19,
		Object = 20,
		Ref = 21,
		Raw = 22,
		RowId = 23,
		Table = 24,
		TimeStamp = 25,
		TimeStampLTZ = 26,
		TimeStampTZ = 27,
		VarChar = 28,
		Xml = 29,
		AnyData = 30,
		Byte = 31,
		Int16 = 32,
		Int64 = 33,
	}
	public delegate void OracleInfoMessageEventHandler(object sender, OracleInfoMessageEventArgs e);
	public enum OracleNumberType
	{
		Integer = 0,
		Number = 1,
		Float = 2,
	}
	public enum OracleServerType
	{
		Undefined = 0,
		Oracle = 1,
		TimesTen = 2,
		OracleLite = 3,
		Oracle8I = 4,
		HeatWave = 5,
	}
	internal enum OracleShutdownMode
	{
		Default = 0,
		Transactional = 1,
		TransactionalLocal = 2,
		Immediate = 3,
		Abort = 4,
		Final = 5,
	}
	internal enum SshAuthenticationType
	{
		PublicKey = 0,
		Password = 1,
		KeyboardInteractive = 2,
	}
	internal enum LogLevelOptions
	{
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
	}
	internal enum CharsetInfo
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
	}
	/// <summary>
	/// All is Persistent | Buffered, that is 3.
	/// </summary>
	[System.Flags]
	public enum OracleQueueDeliveryMode
	{
		Persistent = 1,
		Buffered = 2,
		All = 3,
	}
	/// <summary>
	/// Normal and ExceptionQueue are DBMS_AQADM's queue_type values (NORMAL_QUEUE 0, EXCEPTION_QUEUE 1);
	/// the non-persistent kinds are made by create_np_queue instead.
	/// </summary>
	public enum OracleQueueType
	{
		Normal = 0,
		ExceptionQueue = 1,
		NonPersistentSingleConsumer = 2,
		NonPersistentMultipleConsumers = 3,
	}
	/// <summary>
	/// None is 0, so a zero value means no grouping, and Transactional is the only bit.
	/// </summary>
	[System.Flags]
	public enum OracleQueueMessageGrouping
	{
		None = 0,
		Transactional = 1,
	}
	/// <summary>
	/// The queue table's sort_list; EnqueueTime, the server's own default order, is the default.
	/// </summary>
	public enum OracleQueueSortOrder
	{
		EnqueueTime = 0,
		Priority = 1,
		PriorityEnqueueTime = 2,
		EnqueueTimePriority = 3,
	}
	public enum OracleQueueCompatible
	{
		None = 0,
		Oracle80 = 1,
		Oracle81 = 2,
		Oracle100 = 3,
	}
	internal enum ObjectMode
	{
		Mode0 = 0,
		Mode1 = 1,
		Mode2 = 2,
		Mode3 = 3,
		Mode4 = 4,
	}
	internal delegate void SslOptionsChangedHandler(string name, object value);
	internal interface IObjectInstance
	{
		ObjectTypeInfo GetObjectType();
		bool IsReadOnly();
		void SetNull(bool value);
	}
	/// <summary>Attribute access of an object value, as OracleObject (OracleObject.cs) calls it.</summary>
	internal interface IObjectAccessor : IObjectInstance
	{
		object ReadAttribute(ColumnInfo3 attribute);
		void WriteAttribute(ColumnInfo3 attribute, object value);
		object ReadAttributeValue(ColumnInfo3 attribute);
		void RemoveAttribute(ColumnInfo3 attribute);
	}
	internal enum RowDescriptor
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
	}
	/// <summary>
	/// Values 0 to 10 are contiguous, then the list jumps to 16, so 11 to 15 name nothing.
	/// </summary>
	internal enum BindKind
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
		Kind16 = 16,
	}
	/// <summary>
	/// Combines IObjectInstance's type, read-only and null handling with non-generic list access;
	/// GetElement adds an indexed read that returns object.
	/// </summary>
	internal interface CollectionValue : IObjectInstance, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		object GetElement(int index);
	}
	/// <summary>
	/// The numbering has holes: 15, 69, 100 to 156, 184 to 188, 190 and 191 have no member, so a
	/// code taken from outside can be a value this enum cannot name.
	/// </summary>
	internal enum ResultSetInfo
	{
		Code0 = 0,
		Code1 = 1,
		Code2 = 2,
		Code3 = 3,
		Code4 = 4,
		Code5 = 5,
		Code6 = 6,
		Code7 = 7,
		Code8 = 8,
		Code9 = 9,
		Code10 = 10,
		Code11 = 11,
		Code12 = 12,
		Code13 = 13,
		Code14 = 14,
		Code16 = 16,
		Code17 = 17,
		Code18 = 18,
		Code19 = 19,
		Code20 = 20,
		Code21 = 21,
		Code22 = 22,
		Code23 = 23,
		Code24 = 24,
		Code25 = 25,
		Code26 = 26,
		Code27 = 27,
		Code28 = 28,
		Code29 = 29,
		Code30 = 30,
		Code31 = 31,
		Code32 = 32,
		Code33 = 33,
		Code34 = 34,
		Code35 = 35,
		Code36 = 36,
		Code37 = 37,
		Code38 = 38,
		Code39 = 39,
		Code40 = 40,
		Code41 = 41,
		Code42 = 42,
		Code43 = 43,
		Code44 = 44,
		Code45 = 45,
		Code46 = 46,
		Code47 = 47,
		Code48 = 48,
		Code49 = 49,
		Code50 = 50,
		Code51 = 51,
		Code52 = 52,
		Code53 = 53,
		Code54 = 54,
		Code55 = 55,
		Code56 = 56,
		Code57 = 57,
		Code58 = 58,
		Code59 = 59,
		Code60 = 60,
		Code61 = 61,
		Code62 = 62,
		Code63 = 63,
		Code64 = 64,
		Code65 = 65,
		Code66 = 66,
		Code67 = 67,
		Code68 = 68,
		Code70 = 70,
		Code71 = 71,
		Code72 = 72,
		Code73 = 73,
		Code74 = 74,
		Code75 = 75,
		Code76 = 76,
		Code77 = 77,
		Code78 = 78,
		Code79 = 79,
		Code80 = 80,
		Code81 = 81,
		Code82 = 82,
		Code83 = 83,
		Code84 = 84,
		Code85 = 85,
		Code86 = 86,
		Code87 = 87,
		Code88 = 88,
		Code89 = 89,
		Code90 = 90,
		Code91 = 91,
		Code92 = 92,
		Code93 = 93,
		Code94 = 94,
		Code95 = 95,
		Code96 = 96,
		Code97 = 97,
		Code98 = 98,
		Code99 = 99,
		Code157 = 157,
		Code158 = 158,
		Code159 = 159,
		Code160 = 160,
		Code161 = 161,
		Code162 = 162,
		Code163 = 163,
		Code164 = 164,
		Code165 = 165,
		Code166 = 166,
		Code167 = 167,
		Code168 = 168,
		Code169 = 169,
		Code170 = 170,
		Code171 = 171,
		Code172 = 172,
		Code173 = 173,
		Code174 = 174,
		Code175 = 175,
		Code176 = 176,
		Code177 = 177,
		Code178 = 178,
		Code179 = 179,
		Code180 = 180,
		Code181 = 181,
		Code182 = 182,
		Code183 = 183,
		Code189 = 189,
		Code192 = 192,
	}
	/// <summary>
	/// Each member is one bit; bits 4 and 512 are unused, and Mode1048576 is 2^20, far above the
	/// rest.
	/// </summary>
	[System.Flags]
	internal enum BindModes
	{
		None = 0,
		Mode1 = 1,
		Mode2 = 2,
		Mode8 = 8,
		Mode16 = 16,
		Mode32 = 32,
		Mode64 = 64,
		Mode128 = 128,
		Mode256 = 256,
		Mode1024 = 1024,
		Mode1048576 = 1048576,
	}
	/// <summary>
	/// As const fields, these values are copied into calling code at compile time, so changing one
	/// requires its callers to be rebuilt.
	/// </summary>
	internal static class ReservedCodes
	{
		public const int Code7 = 7;
		public const int Code8 = 8;
		public const int Code9 = 9;
		public const int Code10 = 10;
		public const int Code11 = 11;
		public const int Code12 = 12;
	}
	public delegate void AlertReceivedEventHandler(object sender, AlertReceivedEventArgs e);
	public delegate void WaitEventHandler(object sender, WaitEventArgs e);
	public delegate void AlertErrorEventHandler(object sender, AlertErrorEventArgs e);
	/// <summary>
	/// DecodeValue returns the value as object and reports its Oracle type through the out
	/// parameter; being IDisposable, an instance should be disposed by whoever holds it.
	/// </summary>
	internal interface AnyDataValue : System.IDisposable
	{
		object DecodeValue(OracleConnection connection, out OracleDbType dbType);
		IConnectionInfo GetConnection();
	}
	/// <summary>
	/// Write and Read move a ConnectedCollectionValue in opposite directions, and only Read takes a
	/// connection.
	/// </summary>
	internal interface IObjectMapper
	{
		void Write(ConnectedCollectionValue value);
		ConnectedCollectionValue Read(OracleConnection connection);
	}
	internal delegate void SshOptionsChangedHandler(string name, object value);
	[System.Flags]
	internal enum RowFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
	}
	internal enum ColumnDataType
	{
		Type0 = 0,
		Type1 = 1,
		Type2 = 2,
		Type3 = 3,
	}
	/// <summary>
	/// Each constant's string equals its own name, so these keys match as literal text.
	/// </summary>
	internal static class ScalarTypeNames
	{
		internal const string TypeName = "TypeName";
		internal const string TypeSchemaName = "TypeSchemaName";
		internal const string IdentityType = "IdentityType";
	}
	internal delegate void ChangeEventHandler(object sender, ValueChangedEventArgs e);
	internal delegate void StateEventHandler(object sender, StateChangedEventArgs e);
	internal delegate void CallbackHandler(CallbackValue value);
	/// <summary>
	/// Persistent (1) and Buffered (2) carry the same numbers as the matching
	/// OracleQueueDeliveryMode members.
	/// </summary>
	internal enum CommandState
	{
		State0 = 0,
		Persistent = 1,
		Buffered = 2,
		State3 = 3,
		State4 = 4,
		State5 = 5,
	}
}
