/*
 * Holds three provider types for large objects, references and parameter values. LobStream is an
 * abstract base that keeps the session and builds ToBytes from its abstract Size and Read.
 * OracleRef stores a reference as raw bytes, parsed from or printed as hex text, and on demand
 * builds a connection-bound handle from which it creates an OracleObject, OracleArray or
 * OracleTable. DbValue pairs a parameter value with its OracleDbType, builds a handle for the
 * current connection when asked, and converts the value to a .NET value. Both handle-owning types
 * rebuild the handle when the connection's internal connection changes and release it on Dispose.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

using Devart.Data;
using Devart.Common;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle
{
	#region Connection

	/// <summary>
	/// Subclasses supply every I/O and state member; only the session and ToBytes are implemented
	/// here.
	/// </summary>
	internal abstract class LobStream
	{
		private readonly IConnectionInfo session;

		public abstract void Flush();
		public abstract int Read(int i, byte[] j, int k, int l);
		public abstract int Write(int i, byte[] j, int k, int l);
		public abstract void Assign(LobStream source);
		public abstract long CopyTo(LobStream target, int i, int j, int k);
		public abstract long CopyFrom(LobStream source, int i, int j, int k);
		public abstract void Bind(OracleLob target);
		public abstract void Trim();
		public abstract int Seek(int i, int j);
		public abstract void SetLength(int i);
		public abstract bool SameAs(LobStream other);
		public abstract void Finish();
		public abstract void Rename(string first, string second);
		public abstract void GetNames(out string first, out string second);
		public abstract void Release();
		public abstract string ReadString();
		public abstract bool IsReadable();
		public abstract bool IsWritable();
		public abstract bool IsSeekable();
		public abstract bool IsOpen();
		public abstract bool IsTemporary();
		public abstract bool IsBlob();
		public abstract bool IsClosed();
		public abstract int Position();
		public abstract short Flags();
		public abstract byte Mode();
		public abstract int Size();

		/// <summary>
		/// Reads the whole content with one Read from offset 0 into an array of Size() bytes; empty
		/// content returns a zero-length array without calling Read.
		/// </summary>
		public virtual byte[] ToBytes() {
			int dataLen = Size();
			if (dataLen == 0)
				return new byte[0];

			byte[] data = new byte[dataLen];
			Read(0, data, 0, dataLen);
			return data;
		}

		protected LobStream(IConnectionInfo session) {
			this.session = session;
		}

		public IConnectionInfo Session() {
			return session;
		}
	}

	[TypeConverter(typeof(RefConverter))]
	public class OracleRef : MarshalByRefObject, IDisposable, ICloneable, System.Data.SqlTypes.INullable
	{
		private OracleConnection connection = null;
		private ObjectTypeInfo dataType = null;
		private byte[] bytes = null;
		private object cachedValue = null;
		private RefValue handle = null;

		public OracleRef(string value)
			: this(value, null, null) {
		}

		internal OracleRef(string value, ObjectTypeInfo oracleType)
			: this(value, oracleType, null) {
		}

		internal OracleRef(string value, ObjectTypeInfo oracleType, OracleConnection connection) {
			this.connection = connection;
			this.dataType = oracleType;
			if (value != null) {
				// Two hex characters make one byte, so "0A1F" gives {0x0A, 0x1F}; Length >> 1
				// rounds down, so a final odd character is ignored, and a non-hex pair makes
				// Byte.Parse throw FormatException.
				byte[] bytes = new byte[value.Length >> 1];
				for (int i = 0; i < bytes.Length; ++i) {
					string substr = value.Substring(i * 2, 2);
					bytes[i] = Byte.Parse(substr, System.Globalization.NumberStyles.AllowHexSpecifier);
				}
				this.bytes = bytes;
			}
		}

		/// <summary>
		/// A null block leaves bytes null, so the reference reports IsNull.
		/// </summary>
		internal OracleRef(RefValue block, ObjectTypeInfo oracleType, OracleConnection connection) {
			this.connection = connection;
			this.dataType = oracleType;
			if (block != null)
				this.bytes = block.a();
		}


		public void Dispose() {
			this.ReleaseHandle();
		}

		public void Close() {
			this.Dispose();
		}

		/// <summary>
		/// The first object built is cached; because the cache is tested for null, a null result is
		/// rebuilt on every call.
		/// </summary>
		public object GetValue() {
			if (cachedValue == null) {
				if (bytes == null)
					return null;
				else
					cachedValue = GetObject();
			}
			return cachedValue;
		}

		/// <summary>
		/// Needs a connection, or Handle throws ArgumentNullException, and a non-null dataType when
		/// bytes are present; a kind other than Object, Array or Table throws
		/// InvalidOperationException.
		/// </summary>
		public DbObjectBase GetObject() {
			if (bytes == null)
				return null;
			object o = Handle().a(connection);
			switch (dataType.g()) {
				case OracleDbType.Object:
					return new OracleObject((IObjectAccessor)o, connection, false);
				case OracleDbType.Array:
					return new OracleArray((CollectionValue)o, connection, false);
				case OracleDbType.Table:
					return new OracleTable((CollectionValue)o, connection, false);
				default:
					throw new InvalidOperationException();
			}
		}

		public void Flush() {
		}

		/// <summary>
		/// Flush is empty, so this only swaps the connection; Handle notices the change on its next
		/// call and builds a new handle.
		/// </summary>
		public void Bind(OracleConnection connection) {
			SetConnection(connection);
			this.Flush();
		}

		public void Validate() {
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits, the reverse of the string constructor, so
		/// {0x0A, 0x1F} gives "0A1F" and the text round-trips.
		/// </summary>
		public override string ToString() {
			if (bytes == null)
				return null;
			else {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (int i = 0; i < bytes.Length; ++i)
					sb.Append(String.Format("{0:X2}", bytes[i]));
				return sb.ToString();
			}
		}

		private void ReleaseHandle() {
			if (handle != null) {
				handle.Dispose();
				handle = null;
			}
		}

		/// <summary>
		/// The handle is reused only while handle.b() is the very object returned by
		/// GetInternalConnection (a reference comparison); otherwise the old one is disposed first
		/// and a new one is built from dataType and bytes.
		/// </summary>
		internal RefValue Handle() {
			if (connection == null)
				throw new ArgumentNullException("connection");
			IConnectionInfo stream = connection.GetInternalConnection();
			if (handle == null || (object)handle.b() != (object)stream) {
				ReleaseHandle();
				handle = stream.GetConverter().CreateRawValue(stream, dataType, bytes);
			}
			return handle;
		}

		public OracleConnection Connection() {
			return connection;
		}

		public void SetConnection(OracleConnection value){
			connection = value;
		}

		internal ObjectTypeInfo DataType() {
			return dataType;
		}

		internal void SetDataType(ObjectTypeInfo value) {
			dataType = value;
		}

		public string HexText() {
			return this.ToString();
		}

		/// <summary>
		/// Null means only that no bytes are held; connection and type play no part.
		/// </summary>
		bool System.Data.SqlTypes.INullable.IsNull {
			get { return this.bytes == null; }
		}

		public bool HasCachedValue() {
			return cachedValue != null;
		}

		/// <summary>
		/// Two references match when both byte arrays are null or have equal hex text, and both
		/// type infos are null or agree on c() and d(); connections and cached values are not
		/// compared.
		/// </summary>
		public bool SameValue(OracleRef oracleRef) {
			if (oracleRef == null)
				return false;
			if ((bytes == null && oracleRef.bytes != null) || (bytes != null && oracleRef.bytes == null))
				return false;
			if ((dataType == null && oracleRef.dataType != null) || (dataType != null && oracleRef.dataType == null))
				return false;
			if (dataType != null && (dataType.c() != oracleRef.dataType.c() || dataType.d() != oracleRef.dataType.d()))
				return false;
			string left = ToString();
			string right = oracleRef.ToString();

			return left == right;
		}

		public OracleRef Duplicate() {
			// The byte array is cloned so the copy owns its bytes; type and connection are shared,
			// while the cached value and handle start empty.
			return new OracleRef((string)null, dataType, connection) { bytes = bytes == null ? null : (byte[])bytes.Clone() };
		}

		object ICloneable.Clone() {
			return Duplicate();
		}

		/// <summary>
		/// Shared instance with no bytes, type or connection.
		/// </summary>
		public static readonly OracleRef Null = new OracleRef((string)null);
	}

	#endregion

	#region Parameters

	internal class DbValue : System.Data.SqlTypes.INullable, IDisposable
	{
		private object value = null;
		private object convertedValue = null;
		private OracleDbType oracleType;
		private OracleConnection connection = null;
		private AnyDataValue handle = null;

		/// <summary>
		/// Decoding fills oracleType through the out parameter; the given handle is kept so
		/// GetHandle can reuse it while the connection stays the same.
		/// </summary>
		internal DbValue(AnyDataValue arrayBind, OracleConnection connection) {
			this.connection = connection;
			this.handle = arrayBind;
			value = arrayBind.DecodeValue(connection, out oracleType);
		}

		public DbValue(OracleDbType type, object value) {
			this.value = value;
			oracleType = type;
		}

		public void Dispose() {
			this.ReleaseHandle();
		}

		private void ReleaseHandle() {
			if (handle != null) {
				handle.Dispose();
				handle = null;
			}
		}

		public static DbValue Null() {
			return nullValue;
		}

		bool System.Data.SqlTypes.INullable.IsNull {
			// Both a missing value and DBNull count as null.
			get { return value == null || value == System.DBNull.Value; }
		}

		public OracleDbType OracleType() {
			return oracleType;
		}

		internal AnyDataValue GetHandle() {
			if (connection == null)
				throw new ArgumentNullException("connection");

			IConnectionInfo stream = connection.GetInternalConnection();
			if(handle == null || (object)handle.GetConnection() != (object)stream) {

				object value;
				// An ObjectHandleSource value is turned into a temporary object for
				// CreateParameter; the finally block disposes it even if creation throws, while
				// plain values are passed through and never disposed.
				if (this.value is ObjectHandleSource)
					value = ((ObjectHandleSource)this.value).a(this.connection);
								else
					value = this.value;

				try {
					handle = stream.GetConverter().CreateParameter(stream, oracleType, value, this.connection);
				} finally {
					if(value != this.value)
						((IDisposable)value).Dispose();
				}
			}
			return handle;
		}

		internal OracleConnection Connection() {
			return connection;
		}

		internal void SetConnection(OracleConnection value) {
			// The handle is dropped only when the connection actually changes, so setting the same
			// connection keeps it.
			if(value != connection) {
				ReleaseHandle();
				connection = value;
			}
		}

		public object Value() {
			return value;
		}

		public object ConvertedValue() {
			// A cached DBNull is reported as null.
			if(convertedValue != null)
				if(convertedValue == System.DBNull.Value)
					return null;
				else
					return convertedValue;
			else if (value is DbObjectBase || value is ArrayValue || value is ObjectValue || value is OracleRef || value is TableValue)
				return value;
			else
				convertedValue = ToDotNetValue(Value());
			return convertedValue;
		}

		/// <summary>The .NET value of a provider value: nulls as DBNull, OracleNumber as decimal.</summary>
		private static object ToDotNetValue(object value) {
			// Any INullable that reports IsNull, such as a null OracleNumber, becomes DBNull
			// before the OracleNumber test runs.
			if (value == null || (value is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)value).IsNull))
				return System.DBNull.Value;
			if (value is OracleNumber)
				return ((OracleNumber)value).Value;
			return value;
		}

		/// <summary>
		/// Shared instance returned by every Null() call: a VarChar with no value.
		/// </summary>
		private static DbValue nullValue = new DbValue(OracleDbType.VarChar, null);
	}

	#endregion
}
