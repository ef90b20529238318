/*
 * Represents an Oracle failure as a DbException that carries the error code, a statement offset, a
 * recoverability flag and an optional error collection. When no collection was assigned, Errors
 * builds a one-item collection from the exception's own code and message. IsRecoverable prefers
 * the first collected error's flag over its own.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.Oracle
{
	[Serializable]
	public class OracleException : DbException, ISerializable
	{
		private int code;
		private int offset;
		private OracleErrorCollection errors;
		private bool isRecoverable;

		internal OracleException(int code, string message) : this(code, message, false)
		{
		}

		internal OracleException(int code, string message, bool isRecoverable) : base(message)
		{
			this.code = code;
			this.isRecoverable = isRecoverable;
		}

		internal OracleException(int code, string message, Exception innerException) : base(message, innerException)
		{
			this.code = code;
		}

		protected OracleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			code = info.GetInt32("code");
			offset = info.GetInt32("offset");
			isRecoverable = info.GetBoolean("is_recoverable");
			errors = (OracleErrorCollection)info.GetValue("errors", typeof(OracleErrorCollection));
		}

		public int ErrorCode
		{
			get { return code; }
		}

		/// <summary>The Oracle error number (942 for ORA-00942).</summary>
		public int Code
		{
			get { return code; }
		}

		public int ErrorOffset
		{
			get { return offset; }
			internal set { offset = value; }
		}

		public OracleErrorCollection Errors
		{
			get
			{
				if (errors == null)
				{
					// Array-bind index -1, Unknown object type and null object names mark an error
					// built from the exception itself; the collection is cached on first read.
					OracleError error = new OracleError(-1, this.ErrorCode, this.Message, ArgumentDirection.Unknown, null, null);
					error.IsRecoverable = isRecoverable;
					errors = new OracleErrorCollection(new OracleError[] {error});
				}
				return errors;
			}
			internal set { errors = value; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", code);
			info.AddValue("offset", offset);
			info.AddValue("is_recoverable", isRecoverable);
			// Writes the field, not the Errors property, so a collection that was never read or
			// assigned is stored as null and rebuilt lazily after deserialization.
			info.AddValue("errors", errors);
		}

		public bool IsRecoverable
		{
			get
			{
				if (errors != null && ((ICollection)errors).Count > 0)
				{
					return errors[0].IsRecoverable;
				}
				return isRecoverable;
			}
			internal set { isRecoverable = value; }
		}
	}
}
