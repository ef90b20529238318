using System;
using System.Collections;
using System.Globalization;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Reads column values from a list of buffered values.
    /// </summary>
    internal sealed class ArrayListDataReader : OracleValueConverter
    {
        /// <summary>
        /// Every getter except GetLob reaches its data through GetString or GetBytes, which cast
        /// the selected element to LobBuffer. The list must therefore hold only LobBuffer items;
        /// anything else throws InvalidCastException.
        /// </summary>
        private readonly ArrayList values;
        /// <summary>
        /// Must be non-zero, because offsets are divided by it to pick a list element.
        /// </summary>
        private readonly int itemSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayListDataReader"/> class using specified arguments.
        /// </summary>
        /// <param name="connection">The <see cref="IConnectionInfo"/> object that is a connection in the context of which is creating the current instance of the <see cref="ArrayListDataReader"/> class.</param>
        /// <param name="values">List of the data values.</param>
        /// <param name="size">The size passed to the base converter.</param>
        /// <param name="itemSize">The divisor that maps an offset to an element of the list.</param>
        public ArrayListDataReader(IConnectionInfo connection, ArrayList values, int size, int itemSize)
            : base(connection, size, null)
        {
            this.values = values;
            this.itemSize = itemSize;
        }

        /// <summary>
        /// Returns the value of the specified column as a <see cref="bool"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override bool GetBoolean(byte[] data, int offset, int index)
        {
            // The typed getters below all parse the text from GetString. bool.Parse accepts only
            // "True" or "False" in any letter case, so "1" throws FormatException.
            return bool.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="byte"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override byte GetByte(byte[] data, int offset, int index)
        {
            // Text outside 0 to 255 throws OverflowException.
            return byte.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="char"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override char GetChar(byte[] data, int offset, int index)
        {
            // Only the first character is returned; empty text throws IndexOutOfRangeException.
            return this.GetString(data, offset, index)[0];
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="DateTime"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override DateTime GetDateTime(byte[] data, int offset, int index)
        {
            // No format provider is passed here or in the integer and NumberValue parsers. The
            // current thread culture therefore decides date order and number formats there; the
            // decimal, double and float parsers read text in the invariant culture.
            return DateTime.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override TimeSpan GetTimeSpan(byte[] data, int offset, int index)
        {
            return TimeSpan.Parse(this.GetString(data, offset, index));
        }

        /// <summary>
        /// Returns the value of the specified column as a <see cref="decimal"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override decimal GetDecimal(byte[] data, int offset, int index)
        {
            return decimal.Parse(this.GetString(data, offset, index), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="double"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override double GetDouble(byte[] data, int offset, int index)
        {
            return double.Parse(this.GetString(data, offset, index), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="float"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override float GetFloat(byte[] data, int offset, int index)
        {
            return float.Parse(this.GetString(data, offset, index), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="short"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override short GetInt16(byte[] data, int offset, int index)
        {
            return short.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="int"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override int GetInt32(byte[] data, int offset, int index)
        {
            // Int32 goes through StringUtil.ParseInt rather than int.Parse like the other integer
            // types.
            return Devart.Common.StringUtil.ParseInt(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="long"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override long GetInt64(byte[] data, int offset, int index)
        {
            return long.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="NumberValue"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override NumberValue GetNumber(byte[] data, int offset, int index)
        {
            return NumberValue.Parse(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="string"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override string GetString(byte[] data, int offset, int index)
        {
            // Integer division maps a whole block of offsets to one element. With itemSize 4,
            // offsets 0 to 3 read element 0 and offsets 4 to 7 read element 1. The element is
            // chosen by offset alone, and an offset past the end of the list throws
            // ArgumentOutOfRangeException.
            var listIndex = offset / itemSize;
            return ((LobBuffer)values[listIndex]).GetString(context);
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="Guid"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override Guid GetGuid(byte[] data, int offset, int index)
        {
            // Text that is not in a Guid format throws FormatException.
            return new Guid(this.GetString(data, offset, index));
        }

        /// <summary>
        /// Returns the value of the specified column as a byte array.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override byte[] GetBytes(byte[] data, int offset, int index)
        {
            // Uses the same offset-to-element mapping as GetString.
            var listIndex = offset / itemSize;
            return ((LobBuffer)values[listIndex]).GetBytes();
        }
        /// <summary>
        /// Returns the value of the specified column as an <see cref="object"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override object GetValue(byte[] data, int offset, int index)
        {
            // Data type 8 returns text and every other type returns bytes. GetProviderValue makes
            // the same split, so the two stay in step only while both checks match.
            if (this.GetDataType() == 8)
                return this.GetString(data, offset, index);

            return this.GetBytes(data, offset, index);
        }

        /// <summary>
        /// Returns the LOB stream of the specified column.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="ignoreNull">If indicated to ignore the NULL column value the method will return an empty string in case if the column value is null.</param>
        /// <param name="ignoreErrors">If indicated to ignore the conversion errors the method will return a null string in case there are conversion errors.</param>
        public override LobStream GetLob(byte[] data, int offset, bool ignoreNull, bool ignoreErrors)
        {
            // Unlike the other getters, this does not read the list; the stream comes from the
            // base converter's CreateLob over data and offset.
            return base.CreateLob(data, offset, ignoreNull, ignoreErrors);
        }

        /// <summary>
        /// Returns the value of the specified column as a <see cref="CursorValue"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override CursorValue GetCursorValue(byte[] data, int offset, int index)
        {
            // The cursor value is built from the element's text.
            return new CursorValue(this.GetString(data, offset, index));
        }
        /// <summary>
        /// Returns the value of the specified column as a <see cref="BinaryValue"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override BinaryValue GetBinary(byte[] data, int offset, int index)
        {
            return BinaryValue.FromBytes(this.GetBytes(data, offset, index));
        }

        /// <summary>
        /// Returns the value of the specified column as an <see cref="object"/>.
        /// </summary>
        /// <param name="data">The array of a data bytes.</param>
        /// <param name="offset">The number of column or a key into the array list in which data is contained.</param>
        /// <param name="index">The number of row or a key into the array list in which data is contained.</param>
        public override object GetProviderValue(byte[] data, int offset, int index)
        {
            // Same data type check as GetValue: the text path is wrapped as CursorValue and every
            // other type as BinaryValue.
            if (this.GetDataType() == 8)
                return this.GetCursorValue(data, offset, index);

            return this.GetBinary(data, offset, index);
        }
    }
}
