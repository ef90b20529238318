/*
 * Holds the errors reported by an Oracle operation. OracleError stores one error's code, message,
 * object details, array-bind index and source position, and OracleErrorCollection wraps a fixed
 * array of them for read-only enumeration and indexing. Each type has a serialization pair:
 * SerializeErrors or SerializeError writes named values, and the protected constructor reads them
 * back by the same names. Line info and recoverability are not constructor arguments; they are set
 * afterwards through SetLineInfo and the internal IsRecoverable setter.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Collections;

namespace Devart.Data.Oracle
{
	[Serializable]
	public class OracleErrorCollection : ICollection, IEnumerable
	{
		/// <summary>
		/// Backing array, stored as passed in and not copied; Count, the indexer, CopyTo and the
		/// enumerator all read it directly.
		/// </summary>
		private OracleError[] errors;

		internal OracleErrorCollection() : this(null)
		{
		}

		internal OracleErrorCollection(OracleError[] errors)
		{
			this.errors = errors;
		}

		protected OracleErrorCollection(SerializationInfo info, StreamingContext context)
		{
			// Reads the array under the key "errors", which must match the key written by
			// SerializeErrors.
			errors = (OracleError[]) info.GetValue("errors", typeof (OracleError[]));
		}

		public IEnumerator GetEnumerator()
		{
			return errors.GetEnumerator();
		}

		public void CopyTo(Array array, int index)
		{
			errors.CopyTo(array, index);
		}

		public int Count
		{
			get { return errors.Length; }
		}

		public OracleError this[int index]
		{
			// Indexes straight into the array, so an index outside 0..Count-1 throws
			// IndexOutOfRangeException.
			get { return errors[index]; }
		}

		bool ICollection.IsSynchronized
		{
			get { return errors.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return errors.SyncRoot; }
		}

		public void SerializeErrors(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("errors", errors);
		}
	}

	[Serializable]
	public class OracleError
	{
		private int arrayBindIndex;
		private int code;
		private string message;
		private int lineNumber;
		private int linePosition;
		private string objectName;
		private string objectOwner;
		/// <summary>
		/// Typed as ArgumentDirection; OracleException sets it to ArgumentDirection.Unknown when it
		/// builds a default error.
		/// </summary>
		private ArgumentDirection objectType;
		private bool isRecoverable;

		internal OracleError(int arrayBindIndex, int code, string message, ArgumentDirection objectType, string objectName, string objectOwner)
		{
			this.objectType = objectType;
			this.objectName = objectName;
			this.arrayBindIndex = arrayBindIndex;
			this.code = code;
			this.message = message;
			this.objectOwner = objectOwner;
		}

		protected OracleError(SerializationInfo info, StreamingContext context)
		{
			message = info.GetString("message");
			code = info.GetInt32("code");
			objectOwner = info.GetString("objectOwner");
			objectName = info.GetString("objectName");
			objectType = (ArgumentDirection) info.GetValue("objectType", typeof (ArgumentDirection));
			lineNumber = info.GetInt32("lineNumber");
			linePosition = info.GetInt32("linePosition");
			// The recoverability flag is stored under "isRecoverableValue", not "isRecoverable";
			// any rename must change SerializeError too.
			isRecoverable = info.GetBoolean("isRecoverableValue");
			arrayBindIndex = info.GetInt32("arrayBindIndex");
		}

		public int ArrayBindIndex
		{
			get { return arrayBindIndex; }
		}

		public int Code
		{
			get { return code; }
		}

		public string Message
		{
			get { return message; }
		}

		public override string ToString()
		{
			return message;
		}

		/// <summary>
		/// Line number and position stay 0 until this is called.
		/// </summary>
		internal void SetLineInfo(int lineNumber, int linePosition)
		{
			this.lineNumber = lineNumber;
			this.linePosition = linePosition;
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		public int LinePosition
		{
			get { return linePosition; }
		}

		public ArgumentDirection ObjectType
		{
			get { return objectType; }
		}

		public string ObjectName
		{
			get { return objectName; }
		}

		public string ObjectOwner
		{
			get { return objectOwner; }
		}

		public bool IsRecoverable
		{
			get { return isRecoverable; }
			internal set { isRecoverable = value; }
		}

		/// <summary>
		/// Writes every field by name; the key set must stay identical to what the protected
		/// constructor reads, or deserialization fails on the missing entry.
		/// </summary>
		public void SerializeError(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("message", message);
			info.AddValue("code", code);
			info.AddValue("objectOwner", objectOwner);
			info.AddValue("objectName", objectName);
			info.AddValue("objectType", objectType);
			info.AddValue("lineNumber", lineNumber);
			info.AddValue("linePosition", linePosition);
			info.AddValue("isRecoverableValue", isRecoverable);
			info.AddValue("arrayBindIndex", arrayBindIndex);
		}
	}
}
