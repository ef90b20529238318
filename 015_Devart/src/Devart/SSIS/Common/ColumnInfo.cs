/*
 * Describes one column's mapping across buffer, input and output columns, parameter name and data
 * types; the output and input indexes start at -1 until assigned.
 */
using System;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    public class ColumnInfo
    {
        public int BufferColumnIndex;
        public int OutputColumnIndex = -1;
        public int InputColumnIndex = -1;

        public string ColumnName;
        public string ParameterName;

        public Type RecordType;
        public DataType DtsDataType;

        public bool PrimaryKey;

        public int Ordinal;
        public int Flags;
    }
}
