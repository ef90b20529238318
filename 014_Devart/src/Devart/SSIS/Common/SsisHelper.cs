/*
 * Static helpers that copy SSIS column definitions between pipeline metadata objects, compare
 * them, read package variables and buffer values, and map pipeline DataType values to CLR and
 * ADO.NET types. AddExternalMetadataColumn and AddOutputColumn copy a definition in either
 * direction and link the pair through ExternalMetadataColumnID. The Get...Differences methods then
 * report how the two sides differ as a space-separated message. GetVariableValue relies on
 * GetVariable to lock, fetch and unlock one variable. The class holds no state, and every method
 * works only on its arguments.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.Common
{
    internal class SsisHelper
    {
        /// <summary>
        /// Creates an external metadata column that copies the output column's name, data type,
        /// precision, length, scale and code page. It then points the output column at the new
        /// column through ExternalMetadataColumnID, so later comparisons can find its pair.
        /// </summary>
        public static void AddExternalMetadataColumn(IDTSExternalMetadataColumnCollection100 input, IDTSOutputColumn100 output)
        {
            IDTSExternalMetadataColumn100 column = input.New();
            column.Name = output.Name;
            column.DataType = output.DataType;
            column.Precision = output.Precision;
            column.Length = output.Length;
            column.Scale = output.Scale;
            column.CodePage = output.CodePage;
            // The link is set last because it reads the ID of the column that New() just created.
            output.ExternalMetadataColumnID = column.ID;
        }

        /// <summary>
        /// Does the reverse of AddExternalMetadataColumn by building an output column from an
        /// external column. The type properties are set in one SetDataTypeProperties call, and the
        /// new column is linked back through ExternalMetadataColumnID.
        /// </summary>
        public static void AddOutputColumn(IDTSOutputColumnCollection100 output, IDTSExternalMetadataColumn100 input)
        {
            IDTSOutputColumn100 column = output.New();
            column.Name = input.Name;
            column.SetDataTypeProperties(input.DataType, input.Length, input.Precision, input.Scale, input.CodePage);
            column.ExternalMetadataColumnID = input.ID;
        }

        /// <summary>
        /// Asks the adapter to describe the column held in a schema row, then returns true only
        /// when data type, length, scale and code page all equal the output column's. The name and
        /// precision it receives are not part of the comparison.
        /// </summary>
        public static bool IsColumnMatchingRow(SsisComponentBase adapter, IDTSOutputColumn100 column, DataRow row)
        {
            string colName = String.Empty;
            DataType colDataType = 0;
            int colLength = 0;
            int colPerecision = 0;
            int colScale = 0;
            int colCodePage = 0;

            // The out arguments are passed with scale before precision, matching the order the
            // adapter's method takes them.
            adapter.FillColumnDefinition(out colName, out colDataType, out colLength, out colScale, out colPerecision, out colCodePage, row);

            if (colDataType == column.DataType &&
                colLength == column.Length && colScale == column.Scale &&
                colCodePage == column.CodePage)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compares an input column with its external metadata column and returns true when they
        /// agree. Each mismatch appends the metadata side's value, so the message describes the new
        /// definition. For example, lengths 50 and 100 with matching types give "new length: 100 "
        /// and false. With ignoreLength set, only the data type is checked.
        /// </summary>
        public static bool GetInputColumnDifferences(IDTSInputColumn100 inputColumn, IDTSExternalMetadataColumn100 metadataColumn, out string error, bool ignoreLength = false)
        {
            error = String.Empty;

            if (inputColumn.DataType != metadataColumn.DataType)
            {
                error += String.Format("new data type: {0} ", metadataColumn.DataType);
            }

            if (!ignoreLength)
            {
                if (inputColumn.Length != metadataColumn.Length)
                {
                    error += String.Format("new length: {0} ", metadataColumn.Length);
                }

                if (inputColumn.Scale != metadataColumn.Scale)
                {
                    error += String.Format("new scale: {0} ", metadataColumn.Scale);
                }

                if (inputColumn.Precision != metadataColumn.Precision)
                {
                    error += String.Format("new precision: {0} ", metadataColumn.Precision);
                }

                if (inputColumn.CodePage != metadataColumn.CodePage)
                {
                    error += String.Format("new codepage: {0} ", metadataColumn.CodePage);
                }
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Applies the same checks as GetInputColumnDifferences to an output column, again
        /// reporting the external column's values in error.
        /// </summary>
        public static bool GetOutputColumnDifferences(IDTSOutputColumn100 column, IDTSExternalMetadataColumn100 metadataColumn, out string error, bool ignoreLength = false)
        {
            error = String.Empty;

            if (column.DataType != metadataColumn.DataType)
            {
                error += String.Format("new data type: {0} ", metadataColumn.DataType);
            }

            if (!ignoreLength)
            {
                if (column.Length != metadataColumn.Length)
                {
                    error += String.Format("new length: {0} ", metadataColumn.Length);
                }

                if (column.Scale != metadataColumn.Scale)
                {
                    error += String.Format("new scale: {0} ", metadataColumn.Scale);
                }

                if (column.Precision != metadataColumn.Precision)
                {
                    error += String.Format("new precision: {0} ", metadataColumn.Precision);
                }

                if (column.CodePage != metadataColumn.CodePage)
                {
                    error += String.Format("new codepage: {0} ", metadataColumn.CodePage);
                }
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Searches the schema table linearly for the first row whose ColumnName equals name, using
        /// case-sensitive ordinal equality, and returns -1 when none matches or the table is empty.
        /// The cast throws if a ColumnName cell is not a string, such as DBNull.
        /// </summary>
        public static int FindColumnRowIndex(string name, DataTable table)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if ((string)table.Rows[i]["ColumnName"] == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Performs the same search as FindColumnRowIndex with the arguments in the other order.
        /// </summary>
        public static int FindColumnRowIndexByName(DataTable table, string name)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if ((string)table.Rows[i]["ColumnName"] == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Compares an existing external column with a definition given as separate values, adding
        /// each supplied new value to error and returning true when nothing differs. Precision is
        /// checked before length, so the message order differs from the other comparers.
        /// ignoreLength again limits the check to the data type.
        /// </summary>
        public static bool GetExternalColumnDifferences(IDTSExternalMetadataColumn100 column, DataType dataType, int length, int scale, int precision, int codepage, out string error, bool ignoreLength = false)
        {
            error = String.Empty;

            if (column.DataType != dataType)
            {
                error += String.Format("new data type: {0} ", dataType);
            }

            if (!ignoreLength)
            {
                if (column.Precision != precision)
                {
                    error += String.Format("new precision: {0} ", precision);
                }

                if (column.Length != length)
                {
                    error += String.Format("new length: {0} ", length);
                }

                if (column.Scale != scale)
                {
                    error += String.Format("new scale: {0} ", scale);
                }

                if (column.CodePage != codepage)
                {
                    error += String.Format("new code page: {0} ", codepage);
                }
            }
            return error == String.Empty;
        }

        /// <summary>
        /// Converts the variable to T by turning its value into a string and parsing that with T's
        /// TypeDescriptor converter. For example, a variable holding 42 becomes "42", then int 42
        /// for T = int. A null or empty name, or a name the dispenser lacks, yields default(T).
        /// Conversion throws if the text cannot be parsed as T.
        /// </summary>
        public static T GetVariableValue<T>(string variableName, IDTSVariableDispenser100 dispenser)
        {
            if (String.IsNullOrEmpty(variableName))
                return default(T);

            T value = default(T);
            if (dispenser.Contains(variableName))
            {
                IDTSVariable100 variable = GetVariable(dispenser, variableName);
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(variable.Value.ToString());
            }
            return value;
        }

        /// <summary>
        /// Locks only the one named variable for reading, so vars[0] is that variable. The lock is
        /// released before the variable is returned.
        /// </summary>
        public static IDTSVariable100 GetVariable(IDTSVariableDispenser100 dispenser, string variableName)
        {
            IDTSVariables100 vars = null;
            dispenser.LockForRead(variableName);
            dispenser.GetVariables(out vars);

            IDTSVariable100 variable = vars[0];
            vars.Unlock();
            return variable;
        }

        /// <summary>
        /// Returns null instead of throwing when the collection lookup fails, for example for a
        /// property name the component does not define.
        /// </summary>
        public static IDTSCustomProperty100 GetCustomProperty(IDTSComponentMetaData100 TaskHost, string property)
        {
            IDTSCustomProperty100 result = null;
            try
            {
                result = TaskHost.CustomPropertyCollection[property];
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the helper of the object stored in the DesignObject custom property. The result
        /// is null when the property is missing, its value is null, or it is not a
        /// PipelineComponentBase, since every exception is swallowed.
        /// </summary>
        public static SsisComponentBase GetDesignObjectHelper(IDTSComponentMetaData100 dataFlowTask)
        {
            SsisComponentBase result = null;
            try
            {
                IDTSCustomProperty100 design = dataFlowTask.CustomPropertyCollection["DesignObject"];
                PipelineComponentBase comp = (PipelineComponentBase)design.Value;
                if (comp != null)
                {
                    result = comp.Helper;
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Maps an SSIS data type to the CLR type used for its values. Unlisted types, such as
        /// DT_STR, DT_BOOL or DT_GUID, return null, so callers must handle a missing mapping.
        /// DT_DBDATE and DT_DBTIMESTAMP both map to DateTime.
        /// </summary>
        public static Type ToClrType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.DT_BYTES: //128
                    return typeof(byte[]);
                case DataType.DT_WSTR: //130
                case DataType.DT_NTEXT: //303
                    return typeof(string);
                case DataType.DT_I2: //2
                    return typeof(Int16);
                case DataType.DT_I4: //3
                    return typeof(Int32);
                case DataType.DT_I8: //20
                    return typeof(Int64);
                case DataType.DT_R8: //5
                    return typeof(double);
                case DataType.DT_R4: //4
                    return typeof(float);
                case DataType.DT_DECIMAL: //14
                case DataType.DT_NUMERIC: //131
                    return typeof(decimal);
                case DataType.DT_DBTIME: //134
                    return typeof(TimeSpan);
                case DataType.DT_DBDATE: //133
                case DataType.DT_DBTIMESTAMP: //135
                    return typeof(DateTime);
                case DataType.DT_DBTIMESTAMPOFFSET: //146
                    return typeof(DateTimeOffset);
                default:
                    return null;
            }
        }

        /// <summary>
        /// bufRow is used as the column index into the current buffer row. A null value returns
        /// null, and non-blob values pass through unchanged.
        /// </summary>
        public static object GetBufferValue(PipelineBuffer buf, int bufRow)
        {
            if (buf.IsNull(bufRow))
            {
                return null;
            }
            else
            {
                object value = buf[bufRow];
                BlobColumn blob = value as BlobColumn;
                if (blob != null)
                {
                    // Blobs are read whole: DT_NTEXT is decoded as UTF-16 and DT_TEXT with the
                    // column's code page. Other blobs, such as DT_IMAGE, come back as byte arrays.
                    if (blob.ColumnInfo.DataType == DataType.DT_NTEXT)
                        value = System.Text.Encoding.Unicode.GetString(blob.GetBlobData(0, (int)blob.Length));
                    else if (blob.ColumnInfo.DataType == DataType.DT_TEXT)
                        value = System.Text.Encoding.GetEncoding(blob.ColumnInfo.CodePage).GetString(blob.GetBlobData(0, (int)blob.Length));
                    else
                        value = blob.GetBlobData(0, (int)blob.Length);
                }
                return value;
            }
        }

        /// <summary>
        /// Maps an SSIS data type to the matching System.Data.DbType. DT_CY joins the decimal types
        /// and DT_BYREF_FILETIME maps to DateTime. Any type not listed throws NotSupportedException
        /// naming it.
        /// </summary>
        public static System.Data.DbType ToDbType(DataType dts_type)
        {
            switch (dts_type)
            {
                case DataType.DT_I1: return System.Data.DbType.SByte;
                case DataType.DT_I2: return System.Data.DbType.Int16;
                case DataType.DT_I4: return System.Data.DbType.Int32;
                case DataType.DT_I8: return System.Data.DbType.Int64;

                case DataType.DT_UI1: return System.Data.DbType.Byte;
                case DataType.DT_UI2: return System.Data.DbType.UInt16;
                case DataType.DT_UI4: return System.Data.DbType.UInt32;
                case DataType.DT_UI8: return System.Data.DbType.UInt64;

                case DataType.DT_R4: return System.Data.DbType.Single;
                case DataType.DT_R8: return System.Data.DbType.Double;

                case DataType.DT_CY:
                case DataType.DT_NUMERIC:
                case DataType.DT_DECIMAL: return System.Data.DbType.Decimal;

                case DataType.DT_BOOL: return System.Data.DbType.Boolean; // 11
                case DataType.DT_GUID: return System.Data.DbType.Guid;

                case DataType.DT_BYTES:
                case DataType.DT_IMAGE: return System.Data.DbType.Binary; // 128, 301

                case DataType.DT_STR:
                case DataType.DT_TEXT: return System.Data.DbType.AnsiString; // 129, 302
                case DataType.DT_WSTR:
                case DataType.DT_NTEXT: return System.Data.DbType.String; // 130, 303

                case DataType.DT_DATE:
                case DataType.DT_DBDATE: return System.Data.DbType.Date; // 7, 133
                case DataType.DT_DBTIME:
                case DataType.DT_DBTIME2: return System.Data.DbType.Time; // 134, 145
                case DataType.DT_DBTIMESTAMP:
                case DataType.DT_BYREF_FILETIME: return System.Data.DbType.DateTime; // 135, 16448
                case DataType.DT_DBTIMESTAMP2: return System.Data.DbType.DateTime2; // 304
                case DataType.DT_DBTIMESTAMPOFFSET: return System.Data.DbType.DateTimeOffset; // 146

                default: throw new NotSupportedException(String.Format("Unexpected Type '{0}'.", dts_type));
            }
        }
    }
}
