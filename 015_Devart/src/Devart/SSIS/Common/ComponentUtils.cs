/*
 * Static helpers shared by the SSIS components for keeping pipeline column metadata in step with a
 * data source. One group creates paired output and external metadata columns linked by ID. Another
 * compares their type, length, scale, precision and code page, returning true when they match and
 * otherwise a text list of the new values. The rest look up schema rows by column name, read
 * package variables and custom properties, recover the component stored in the "DesignObject"
 * property, and convert buffer values and SSIS data types to CLR types and DbType values.
 */
using System;
using System.ComponentModel;
using System.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    internal class ComponentUtils
    {
        /// <summary>
        /// Creates a metadata column that mirrors the output column and links the two by ID.
        /// </summary>
        public static void AddExternalMetadataColumn(IDTSExternalMetadataColumnCollection100 ec, IDTSOutputColumn100 col)
        {
            IDTSExternalMetadataColumn100 metadatacol = ec.New();
            metadatacol.Name = col.Name;
            metadatacol.DataType = col.DataType;
            metadatacol.Precision = (int)col.Precision;
            metadatacol.Length = col.Length;
            metadatacol.Scale = (int)col.Scale;
            metadatacol.CodePage = col.CodePage;

            // Stores the new metadata column's ID on the output column, so the two stay paired
            // after this call.
            col.ExternalMetadataColumnID = metadatacol.ID;
        }

        public static void AddOutputColumn(IDTSOutputColumnCollection100 oc, IDTSExternalMetadataColumn100 col)
        {
            IDTSOutputColumn100 virtualcol = oc.New();
            virtualcol.Name = col.Name;
            // Output column type properties are set together through SetDataTypeProperties, taking
            // every value from the metadata column.
            virtualcol.SetDataTypeProperties(col.DataType, col.Length, col.Precision, col.Scale, col.CodePage);
            virtualcol.ExternalMetadataColumnID = col.ID;
        }

        public static bool MatchesSchemaRow(ComponentBase helper, IDTSOutputColumn100 col, DataRow schemarow)
        {
            string name;
            DataType type;
            int length, precision, scale, codepage;
            // ReadColumnDefinition takes scale before precision, so keep the out arguments in that
            // order; name and precision are read but not used in the comparison below.
            helper.ReadColumnDefinition(out name, out type, out length, out scale, out precision, out codepage, schemarow);

            // Matches on data type, length, scale and code page only; for example, two DT_NUMERIC
            // columns that differ only in precision count as a match.
            if (col.DataType == type &&
                col.Length == length &&
                col.Scale == scale &&
                col.CodePage == codepage)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compares an input column with its external metadata column and appends one "new X: value
        /// " fragment per differing property, using the external values. For example, equal types
        /// with lengths 50 and 100 give "new length: 100 " and false. With neglectSizeChanges set,
        /// only the data type is compared, and the same pair returns true.
        /// </summary>
        public static bool GetInputColumnDifferences(IDTSInputColumn100 col, IDTSExternalMetadataColumn100 extCol, out string propertyDIff, bool neglectSizeChanges = false)
        {
            propertyDIff = string.Empty;
            if (col.DataType != extCol.DataType)
            {
                propertyDIff += string.Format("new data type: {0} ", extCol.DataType);
            }
            if (!neglectSizeChanges)
            {
                if (col.Length != extCol.Length)
                {
                    propertyDIff += string.Format("new length: {0} ", extCol.Length);
                }
                if (col.Scale != extCol.Scale)
                {
                    propertyDIff += string.Format("new scale: {0} ", extCol.Scale);
                }
                if (col.Precision != extCol.Precision)
                {
                    propertyDIff += string.Format("new precision: {0} ", extCol.Precision);
                }
                if (col.CodePage != extCol.CodePage)
                {
                    propertyDIff += string.Format("new codepage: {0} ", extCol.CodePage);
                }
            }

            // True means no difference was found, and the out string is then empty.
            return string.IsNullOrEmpty(propertyDIff);
        }

        /// <summary>
        /// Same comparison as GetInputColumnDifferences, applied to an output column and its
        /// metadata column.
        /// </summary>
        public static bool GetOutputColumnDifferences(IDTSOutputColumn100 outputCol, IDTSExternalMetadataColumn100 extCol, out string propertyDIff, bool neglectSizeChanges = false)
        {
            propertyDIff = string.Empty;
            if (outputCol.DataType != extCol.DataType)
            {
                propertyDIff += string.Format("new data type: {0} ", extCol.DataType);
            }
            if (!neglectSizeChanges)
            {
                if (outputCol.Length != extCol.Length)
                {
                    propertyDIff += string.Format("new length: {0} ", extCol.Length);
                }
                if (outputCol.Scale != extCol.Scale)
                {
                    propertyDIff += string.Format("new scale: {0} ", extCol.Scale);
                }
                if (outputCol.Precision != extCol.Precision)
                {
                    propertyDIff += string.Format("new precision: {0} ", extCol.Precision);
                }
                if (outputCol.CodePage != extCol.CodePage)
                {
                    propertyDIff += string.Format("new codepage: {0} ", extCol.CodePage);
                }
            }

            return string.IsNullOrEmpty(propertyDIff);
        }

        /// <summary>
        /// Linear scan of the table's "ColumnName" values using ordinal, case-sensitive string
        /// equality; returns the first matching row index, or -1 if none matches.
        /// </summary>
        public static int FindColumnRowIndex(string name, System.Data.DataTable schema)
        {
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                if ((string)schema.Rows[i]["ColumnName"] == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Same search as FindColumnRowIndex, with the arguments in the other order.
        /// </summary>
        public static int FindColumnRowIndexByTable(System.Data.DataTable dataTable, string name)
        {
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if ((string)dataTable.Rows[i]["ColumnName"] == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Compares a metadata column with separately supplied type values, such as those read from
        /// a schema row. Properties are checked in the order precision, length, scale, code page,
        /// and the fragments appear in that order. The wording here is "new code page", not "new
        /// codepage" as in the other two helpers.
        /// </summary>
        public static bool GetExternalColumnDifferences(IDTSExternalMetadataColumn100 metadatacol, DataType dt, int length, int scale, int precision, int codePage, out string propertyDIff, bool neglectSizeChanges = false)
        {
            propertyDIff = string.Empty;
            if (metadatacol.DataType != dt)
            {
                propertyDIff += string.Format("new data type: {0} ", dt);
            }
            if (!neglectSizeChanges)
            {
                if (metadatacol.Precision != precision)
                {
                    propertyDIff += string.Format("new precision: {0} ", precision);
                }
                if (metadatacol.Length != length)
                {
                    propertyDIff += string.Format("new length: {0} ", length);
                }
                if (metadatacol.Scale != scale)
                {
                    propertyDIff += string.Format("new scale: {0} ", scale);
                }
                if (metadatacol.CodePage != codePage)
                {
                    propertyDIff += string.Format("new code page: {0} ", codePage);
                }
            }
            return (propertyDIff == string.Empty);
        }

        /// <summary>
        /// Returns default(T) for an empty name or for a variable the dispenser does not contain.
        /// Otherwise it converts the variable's value through its string form with T's
        /// TypeConverter; for example, an Int32 variable holding 5 becomes "5", then 5 for T=int.
        /// </summary>
        public static T GetVariableValue<T>(string variable, IDTSVariableDispenser100 variableDispenser)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return default(T);
            }
            else
            {
                T ret = default(T);
                if (variableDispenser.Contains(variable))
                {
                    IDTSVariable100 var = GetVariable(variableDispenser, variable);
                    ret = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(var.Value.ToString());
                }
                return ret;
            }
        }

        /// <summary>
        /// Locks only the named variable, so the returned collection holds one element at index 0;
        /// the lock is released before the variable object is returned.
        /// </summary>
        public static IDTSVariable100 GetVariable(IDTSVariableDispenser100 variableDispenser, string variable)
        {
            IDTSVariables100 vars = null;
            variableDispenser.LockForRead(variable);
            variableDispenser.GetVariables(out vars);
            IDTSVariable100 var = vars[0];
            vars.Unlock();

            return var;
        }

        public static IDTSCustomProperty100 GetCustomProperty(IDTSComponentMetaData100 metaData, string propName)
        {
            // A missing property name makes the indexer throw; that exception is swallowed and
            // null is returned.
            IDTSCustomProperty100 customProperty = null;
            try
            {
                customProperty = metaData.CustomPropertyCollection[propName];
            }
            catch (Exception)
            {
            }
            return customProperty;
        }

        /// <summary>
        /// Reads back the component instance that PipelineComponentBase stores in the
        /// "DesignObject" custom property and returns its Helper. Returns null when the property is
        /// absent, holds another type, or holds null.
        /// </summary>
        public static ComponentBase GetHelper(IDTSComponentMetaData100 metaData)
        {
            ComponentBase ret = null;
            try
            {
                PipelineComponentBase obj = (PipelineComponentBase)metaData.CustomPropertyCollection["DesignObject"].Value;
                if (obj != null)
                    ret = obj.Helper;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Maps only the listed SSIS types; any other, such as DT_STR or DT_BOOL, returns null, so
        /// callers must handle a null Type.
        /// </summary>
        public static Type ToClrType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.DT_BYTES:
                    return typeof(byte[]);
                case DataType.DT_WSTR:
                case DataType.DT_NTEXT:
                    return typeof(string);
                case DataType.DT_I2:
                    return typeof(Int16);
                case DataType.DT_I4:
                    return typeof(Int32);
                case DataType.DT_I8:
                    return typeof(Int64);
                case DataType.DT_R8:
                    return typeof(Double);
                case DataType.DT_R4:
                    return typeof(Single);
                case DataType.DT_DECIMAL:
                case DataType.DT_NUMERIC:
                    return typeof(decimal);
                case DataType.DT_DBTIME:
                    return typeof(TimeSpan);
                case DataType.DT_DBDATE:
                case DataType.DT_DBTIMESTAMP:
                    return typeof(DateTime);
                case DataType.DT_DBTIMESTAMPOFFSET:
                    return typeof(DateTimeOffset);
                default:
                    return null;
            }
        }

        public static object GetColumnValue(PipelineBuffer buf, int col)
        {
            // A NULL cell returns null before the value is read.
            if (buf.IsNull(col))
                return null;

            object ret = buf[col];

            // Blob columns are read whole from offset 0. DT_NTEXT is decoded as UTF-16
            // little-endian and DT_TEXT with the column's own code page; other blob types are
            // returned as raw bytes.
            BlobColumn blob = ret as BlobColumn;
            if (blob != null)
            {
                switch (blob.ColumnInfo.DataType)
                {
                    case DataType.DT_NTEXT:
                        ret = System.Text.Encoding.Unicode.GetString(blob.GetBlobData(0, (int)blob.Length));
                        break;
                    case DataType.DT_TEXT:
                        ret = System.Text.Encoding.GetEncoding(blob.ColumnInfo.CodePage).GetString(blob.GetBlobData(0, (int)blob.Length));
                        break;
                    default:
                        ret = blob.GetBlobData(0, (int)blob.Length);
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Several SSIS types share one DbType, for example DT_CY, DT_DECIMAL and DT_NUMERIC all
        /// give Decimal; any unlisted type falls out of the switch to a NotSupportedException.
        /// </summary>
        public static DbType ToDbType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.DT_I1:
                    return DbType.SByte;
                case DataType.DT_I2:
                    return DbType.Int16;
                case DataType.DT_I4:
                    return DbType.Int32;
                case DataType.DT_I8:
                    return DbType.Int64;
                case DataType.DT_UI1:
                    return DbType.Byte;
                case DataType.DT_UI2:
                    return DbType.UInt16;
                case DataType.DT_UI4:
                    return DbType.UInt32;
                case DataType.DT_UI8:
                    return DbType.UInt64;
                case DataType.DT_R4:
                    return DbType.Single;
                case DataType.DT_R8:
                    return DbType.Double;
                case DataType.DT_CY:
                case DataType.DT_DECIMAL:
                case DataType.DT_NUMERIC:
                    return DbType.Decimal;
                case DataType.DT_BOOL:
                    return DbType.Boolean;
                case DataType.DT_GUID:
                    return DbType.Guid;
                case DataType.DT_BYTES:
                case DataType.DT_IMAGE:
                    return DbType.Binary;
                case DataType.DT_STR:
                case DataType.DT_TEXT:
                    return DbType.AnsiString;
                case DataType.DT_WSTR:
                case DataType.DT_NTEXT:
                    return DbType.String;
                case DataType.DT_DBDATE:
                    return DbType.Date;
                case DataType.DT_DBTIME2:
                case DataType.DT_DBTIME:
                    return DbType.Time;
                case DataType.DT_DATE:
                case DataType.DT_BYREF_FILETIME:
                case DataType.DT_DBTIMESTAMP:
                    return DbType.DateTime;
                case DataType.DT_DBTIMESTAMP2:
                    return DbType.DateTime2;
                case DataType.DT_DBTIMESTAMPOFFSET:
                    return DbType.DateTimeOffset;
            }
            throw new NotSupportedException(string.Format("Unexpected Type '{0}'.", dataType));
        }
    }
}
