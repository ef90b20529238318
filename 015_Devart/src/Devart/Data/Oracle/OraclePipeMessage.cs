using System;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents a message in PIPE, can be sent or read from PIPE. The values are written to
    /// the local message buffer as messages that are later concatenated to form a PIPE
    /// that is sent to another PIPE.
    /// </summary>
    /// <remarks>
    /// <para id="usage">Supports the following value types: <b>VarChar</b>, <b>Number</b>,
    /// <b>Date</b>, <b>Raw</b> and <b>RowId</b>.</para>
    /// </remarks>
    public class OraclePipeMessage
	{
		private readonly OracleDbType dataType;
        private readonly object messageValue; 

        /// <summary>
        /// Initializes a new instance of the <see cref="OraclePipeMessage"/> class.
        /// </summary>
        /// <param name="value">The value of the message, must be convertible to the specified type.</param>
        /// <param name="type">One of the OracleDbType values.</param>
        public OraclePipeMessage(object value, OracleDbType type)
        {
            // The stored value is normalised to the CLR type that the pipe binds for each database
            // type.
            if (value != null)
            {
                switch(type)
                {
                    case OracleDbType.Number :
                        messageValue = Convert.ToDecimal(value);
                        break;
                    case OracleDbType.Date :
                        if (value is OracleDate)
                        {
                            messageValue = (OracleDate)value;
                            break;
                        }
                        messageValue = Convert.ToDateTime(value);
                        break;
                    case OracleDbType.Raw:
                        // A DBNull raw value is stored as null so that Value and ToString treat it
                        // the same as an omitted value.
                        if (value is DBNull)
                        {
                            messageValue = null;
                            break;
                        }
                        if (value is BinaryValue)
                        {
                            messageValue = (BinaryValue)value;
                            break;
                        }
                        // Any raw value other than DBNull, BinaryValue or byte[] throws
                        // InvalidCastException.
                        messageValue = (byte[])value;
                        break;
                    case OracleDbType.RowId:
                        if (value is OracleString)
                        {
                            messageValue = ((OracleString)value).Value;
                            break;
                        }
                        messageValue = Convert.ToString(value);
                        break;
                    case OracleDbType.Object:
					case OracleDbType.Ref:
                        throw new ArgumentException("Type must be one of (VARCHAR2, NUMBER, DATE, RAW, ROWID)");
                    default :
                        // VarChar is checked in default so that every other type, such as NChar,
                        // throws, even though WriteMessage could pack NChar.
                        if (type == OracleDbType.VarChar)
                        {
                            messageValue = Convert.ToString(value);
                            break;
                        }
                        throw new ArgumentException("Type must be one of (VARCHAR2, NUMBER, DATE, RAW, ROWID)");
                }
            }
            else
            {
                // A null value is accepted only for the five pipe types. The value then stays
                // null.
                switch(type)
                {
					case OracleDbType.Date:
                    case OracleDbType.Number :
					case OracleDbType.Raw:
					case OracleDbType.RowId:
					case OracleDbType.VarChar:
						break;
                    default :
                        throw new ArgumentException("Type must be one of (VARCHAR2, NUMBER, DATE, RAW, ROWID)");
                }
            }
            dataType = type;
        }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <value>The message type can be one of the following values.
        /// <list type="Table">
        ///    <listheader>
        ///        <term>Value</term>
        ///        <description>Description</description>
        ///    </listheader>
        ///    <item>
        ///        <term><see cref="OracleDbType.VarChar"/> </term>
        ///        <description>A variable-length character string.</description>
        ///    </item>
        ///    <item>
        ///        <term><see cref="OracleDbType.Number"/></term>
        ///        <description>A numeric value.</description>
        ///    </item>
        ///    <item>
        ///        <term><see cref="OracleDbType.Date" /></term>
        ///        <description>A DATE value.</description>
        ///    </item>
        ///    <item>
        ///        <term><see cref="OracleDbType.Raw"/></term>
        ///        <description>A variable-length raw binary data value.</description>
        ///    </item>
        ///    <item>
        ///        <term><see cref="OracleDbType.RowId"/></term>
        /// 		<description>A hexadecimal string representing the address of a row in its table.</description>
        /// 	</item>
        /// </list>
        /// <para id="note">Other Oracle datatypes are not supported by this class.</para>
        /// </value>
        public OracleDbType DataType
        {
            get { return dataType; }
        }

        /// <summary>
        /// Gets the message value.
        /// </summary>
        public object Value
        {
            get { return messageValue; }
        }

        /// <summary>
        /// Converts the message to a string.
        /// </summary>
        /// <returns>The converted message.</returns>
        public override string ToString()
        {
            if (messageValue == null)
                return string.Empty;
            return messageValue.ToString();
        }
    }
}
