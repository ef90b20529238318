// Stand-in for Microsoft.SqlServer.Dts.Pipeline (the managed component base, pipeline buffers and
// the buffer manager of the SSIS data-flow engine).
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public enum ComponentType { SourceAdapter = 0, DestinationAdapter = 1, Transform = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtsPipelineComponentAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ComponentType ComponentType { get; set; }
        public string UITypeName { get; set; }
        public string IconResource { get; set; }
        public int CurrentVersion { get; set; }
        public Type LocalizationType { get; set; }
    }

    public class PipelineComponentHResultException : Exception
    {
        public PipelineComponentHResultException(int hResult) : base(string.Format("Pipeline component error 0x{0:X8}.", hResult)) { HResult = hResult; }
    }

    public interface IDTSBufferManager100
    {
        int FindColumnByLineageID(int hBufferType, int lineageID);
    }

    /// <summary>A blob cell (DT_TEXT, DT_NTEXT, DT_IMAGE) as a component reads it.</summary>
    public sealed class BlobColumn
    {
        private readonly byte[] data;
        internal BlobColumn(byte[] data, BufferColumn info) { this.data = data; ColumnInfo = info; }
        public BufferColumn ColumnInfo { get; private set; }
        public long Length { get { return data.Length; } }

        public byte[] GetBlobData(int offset, int count)
        {
            byte[] part = new byte[count];
            Array.Copy(data, offset, part, 0, count);
            return part;
        }
    }

    public struct BufferColumn
    {
        public DataType DataType;
        public int CodePage;
        public int LineageID;
    }

    /// <summary>
    /// Rows of one buffer type. A source adds rows to an output buffer; a synchronous component
    /// walks the rows with NextRow and sends each to outputs with DirectRow/DirectErrorRow.
    /// </summary>
    public class PipelineBuffer
    {
        private readonly BufferColumn[] columns;
        private readonly List<object[]> rows;
        private int current = -1;

        internal PipelineBuffer(BufferColumn[] columns, List<object[]> rows, bool endOfRowset)
        {
            this.columns = columns;
            this.rows = rows;
            EndOfRowset = endOfRowset;
            Routes = new List<KeyValuePair<int, int>>();
        }

        internal List<object[]> Rows { get { return rows; } }

        /// <summary>(row index, output ID) pairs, in the order rows were directed.</summary>
        internal List<KeyValuePair<int, int>> Routes { get; private set; }
        internal Dictionary<int, int> ErrorCodes = new Dictionary<int, int>();

        public bool EndOfRowset { get; private set; }
        public int RowCount { get { return rows.Count; } }
        public int CurrentRow
        {
            get
            {
                if (current >= rows.Count)
                    throw new RowIndexOutOfRangeException();
                return current;
            }
            set { current = value; }
        }
        public int ColumnCount { get { return columns.Length; } }

        public bool NextRow()
        {
            if (current + 1 >= rows.Count)
                return false;
            current++;
            return true;
        }

        public void AddRow()
        {
            rows.Add(new object[columns.Length]);
            current = rows.Count - 1;
        }

        public void SetEndOfRowset() { EndOfRowset = true; }

        private object[] Row
        {
            get
            {
                if (current < 0 || current >= rows.Count)
                    throw new InvalidOperationException("No current row in the buffer.");
                return rows[current];
            }
        }

        public object this[int columnIndex]
        {
            get
            {
                object value = Row[columnIndex];
                BufferColumn info = columns[columnIndex];
                if (value == null)
                    return null;
                switch (info.DataType)
                {
                    case DataType.DT_NTEXT:
                        return new BlobColumn(value as byte[] ?? Encoding.Unicode.GetBytes(value.ToString()), info);
                    case DataType.DT_TEXT:
                        return new BlobColumn(value as byte[] ?? Encoding.GetEncoding(info.CodePage).GetBytes(value.ToString()), info);
                    case DataType.DT_IMAGE:
                        return new BlobColumn((byte[])value, info);
                }
                return value;
            }
            set { Row[columnIndex] = value is DBNull ? null : value; }
        }

        public bool IsNull(int columnIndex) { return Row[columnIndex] == null; }
        public void SetNull(int columnIndex) { Row[columnIndex] = null; }

        public void DirectRow(int outputID) { Routes.Add(new KeyValuePair<int, int>(current, outputID)); }

        public void DirectErrorRow(int outputID, int errorCode, int errorColumn)
        {
            ErrorCodes[current] = errorCode;
            DirectRow(outputID);
        }
    }

    public class RowIndexOutOfRangeException : Exception
    {
    }

    public abstract class PipelineComponent
    {
        /// <summary>The type managed code reads a buffer column as; blob types set isLong.</summary>
        public static DataType ConvertBufferDataTypeToFitManaged(DataType dataType, ref bool isLong)
        {
            switch (dataType)
            {
                case DataType.DT_DECIMAL:
                case DataType.DT_CY:
                    return DataType.DT_NUMERIC;
                case DataType.DT_DATE:
                case DataType.DT_DBDATE:
                case DataType.DT_FILETIME:
                case DataType.DT_DBTIMESTAMP2:
                    return DataType.DT_DBTIMESTAMP;
                case DataType.DT_DBTIME2:
                    return DataType.DT_DBTIME;
                case DataType.DT_TEXT:
                case DataType.DT_NTEXT:
                case DataType.DT_IMAGE:
                    isLong = true;
                    break;
            }
            return dataType;
        }

        /// <summary>The CLR type of a buffer column of the given (managed-fit) type.</summary>
        public static Type BufferTypeToDataRecordType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.DT_BOOL: return typeof(bool);
                case DataType.DT_I1: return typeof(sbyte);
                case DataType.DT_I2: return typeof(short);
                case DataType.DT_I4: return typeof(int);
                case DataType.DT_I8: return typeof(long);
                case DataType.DT_UI1: return typeof(byte);
                case DataType.DT_UI2: return typeof(ushort);
                case DataType.DT_UI4: return typeof(uint);
                case DataType.DT_UI8: return typeof(ulong);
                case DataType.DT_R4: return typeof(float);
                case DataType.DT_R8: return typeof(double);
                case DataType.DT_NUMERIC: return typeof(decimal);
                case DataType.DT_GUID: return typeof(Guid);
                case DataType.DT_STR:
                case DataType.DT_WSTR: return typeof(string);
                case DataType.DT_BYTES: return typeof(byte[]);
                case DataType.DT_DBTIMESTAMP: return typeof(DateTime);
                case DataType.DT_DBTIME: return typeof(TimeSpan);
                case DataType.DT_DBTIMESTAMPOFFSET: return typeof(DateTimeOffset);
                default: return typeof(object);
            }
        }

        public IDTSComponentMetaData100 ComponentMetaData { get; set; }
        public IDTSBufferManager100 BufferManager { get; set; }
        public IDTSVariableDispenser100 VariableDispenser { get; set; }

        public virtual void ProvideComponentProperties() { }
        public virtual void Initialize() { }
        public virtual void PerformUpgrade(int pipelineVersion) { }
        public virtual void AcquireConnections(object transaction) { }
        public virtual void ReleaseConnections() { }
        public virtual void PreExecute() { }
        public virtual void PostExecute() { }
        public virtual void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers) { }
        public virtual void ProcessInput(int inputID, PipelineBuffer buffer) { }

        /// <summary>Refuses metadata whose input columns no longer exist upstream.</summary>
        public virtual DTSValidationStatus Validate()
        {
            foreach (IDTSInput100 input in ComponentMetaData.InputCollection)
            {
                IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
                foreach (IDTSInputColumn100 column in input.InputColumnCollection)
                {
                    bool found = false;
                    foreach (IDTSVirtualInputColumn100 vc in virtualInput.VirtualInputColumnCollection)
                        found |= vc.LineageID == column.LineageID;
                    if (!found)
                        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                }
            }
            return DTSValidationStatus.VS_ISVALID;
        }

        /// <summary>Drops input columns whose upstream columns are gone.</summary>
        public virtual void ReinitializeMetaData()
        {
            foreach (IDTSInput100 input in ComponentMetaData.InputCollection)
            {
                IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
                var stale = new List<int>();
                foreach (IDTSInputColumn100 column in input.InputColumnCollection)
                {
                    bool found = false;
                    foreach (IDTSVirtualInputColumn100 vc in virtualInput.VirtualInputColumnCollection)
                        found |= vc.LineageID == column.LineageID;
                    if (!found)
                        stale.Add(column.ID);
                }
                stale.ForEach(input.InputColumnCollection.RemoveObjectByID);
            }
        }

        public virtual IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            IDTSInputCollection100 inputs = ComponentMetaData.InputCollection;
            int index = inputs.GetObjectIndexByID(inputID);
            return inputs.NewAt(insertPlacement == DTSInsertPlacement.IP_AFTER ? index + 1 : index);
        }

        public virtual IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            IDTSOutputCollection100 outputs = ComponentMetaData.OutputCollection;
            int index = outputs.GetObjectIndexByID(outputID);
            return outputs.NewAt(insertPlacement == DTSInsertPlacement.IP_AFTER ? index + 1 : index);
        }

        public virtual void DeleteInput(int inputID) { ComponentMetaData.InputCollection.RemoveObjectByID(inputID); }
        public virtual void DeleteOutput(int outputID) { ComponentMetaData.OutputCollection.RemoveObjectByID(outputID); }

        public virtual IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
        {
            IDTSOutputColumn100 column = ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.NewAt(outputColumnIndex);
            column.Name = name;
            column.Description = description;
            return column;
        }

        public virtual void DeleteOutputColumn(int outputID, int outputColumnID)
        {
            ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.RemoveObjectByID(outputColumnID);
        }

        public virtual IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue)
        {
            IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection[propertyName];
            property.Value = propertyValue;
            return property;
        }

        public virtual IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue)
        {
            IDTSCustomProperty100 property = ComponentMetaData.OutputCollection.GetObjectByID(outputID)
                .OutputColumnCollection.GetObjectByID(outputColumnID).CustomPropertyCollection[propertyName];
            property.Value = propertyValue;
            return property;
        }

        public virtual IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue)
        {
            IDTSCustomProperty100 property = ComponentMetaData.InputCollection.GetObjectByID(inputID)
                .InputColumnCollection.GetObjectByID(inputColumnID).CustomPropertyCollection[propertyName];
            property.Value = propertyValue;
            return property;
        }

        public virtual void SetOutputColumnDataTypeProperties(int outputID, int outputColumnID, DataType dataType, int length, int precision, int scale, int codePage)
        {
            ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.GetObjectByID(outputColumnID)
                .SetDataTypeProperties(dataType, length, precision, scale, codePage);
        }

        /// <summary>Adds, updates or (with UT_IGNORED) removes the input column for an upstream lineage ID.</summary>
        public virtual IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
        {
            IDTSInput100 input = ComponentMetaData.InputCollection.GetObjectByID(inputID);
            IDTSInputColumn100 column = null;
            foreach (IDTSInputColumn100 c in input.InputColumnCollection)
                if (c.LineageID == lineageID)
                    column = c;
            if (usageType == DTSUsageType.UT_IGNORED)
            {
                if (column != null)
                    input.InputColumnCollection.RemoveObjectByID(column.ID);
                return null;
            }
            if (column == null)
            {
                IDTSVirtualInputColumn100 vc = virtualInput.VirtualInputColumnCollection.GetVirtualInputColumnByLineageID(lineageID);
                Column created = (Column)input.InputColumnCollection.New();
                created.Name = vc.Name;
                created.LineageID = lineageID;
                created.SetDataTypeProperties(vc.DataType, vc.Length, vc.Precision, vc.Scale, vc.CodePage);
                column = created;
            }
            column.UsageType = usageType;
            return column;
        }

        protected void RemoveAllInputsOutputsAndCustomProperties()
        {
            ComponentMetaData.InputCollection.RemoveAll();
            ComponentMetaData.OutputCollection.RemoveAll();
            ComponentMetaData.CustomPropertyCollection.RemoveAll();
        }
    }
}
