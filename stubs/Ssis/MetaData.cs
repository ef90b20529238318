// Stand-in for the SSIS data-flow metadata store: the in-memory objects behind the
// Microsoft.SqlServer.Dts.Pipeline.Wrapper interfaces. IDs are unique within the process, and an
// output column's lineage ID is its own ID, as the pipeline assigns them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public abstract class MetaObject : IDTSObject100
    {
        private static int lastId;
        protected MetaObject() { ID = Interlocked.Increment(ref lastId); }
        public int ID { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public virtual string IdentificationString { get { return "\"" + Name + "\" (" + ID + ")"; } }
    }

    public class MetaCollection<T, TImpl> : IDTSCollection100<T> where TImpl : MetaObject, T
    {
        private readonly List<TImpl> items = new List<TImpl>();
        private readonly Func<TImpl> create;
        internal MetaCollection(Func<TImpl> create) { this.create = create; }

        public int Count { get { return items.Count; } }

        public T this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                TImpl item = items.Find(i => i.Name == (string)index);
                if (item == null)
                    throw new ArgumentException(string.Format("The object \"{0}\" was not found in the collection.", index));
                return item;
            }
        }

        public T New() { return NewAt(items.Count); }

        public T NewAt(int index)
        {
            TImpl item = create();
            items.Insert(index, item);
            return item;
        }

        public void RemoveObjectByID(int id)
        {
            if (items.RemoveAll(i => i.ID == id) == 0)
                throw new ArgumentException(string.Format("The object with ID {0} was not found in the collection.", id));
        }

        public void RemoveAll() { items.Clear(); }
        public T FindObjectByID(int id) { return GetObjectByID(id); }

        /// <summary>As the pipeline's collections do, an unknown ID throws a COMException (callers detect stale mappings by it).</summary>
        public T GetObjectByID(int id)
        {
            TImpl item = items.Find(i => i.ID == id);
            if (item == null)
                throw new System.Runtime.InteropServices.COMException(string.Format("The object with ID {0} was not found in the collection.", id), unchecked((int)0xC0010009));
            return item;
        }

        public int GetObjectIndexByID(int id) { return items.FindIndex(i => i.ID == id); }
        internal IEnumerable<TImpl> Items { get { return items; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public sealed class CustomProperty : MetaObject, IDTSCustomProperty100
    {
        public object Value { get; set; }
        public string TypeConverter { get; set; }
        public string UITypeEditor { get; set; }
        public DTSCustomPropertyExpressionType ExpressionType { get; set; }
    }

    public sealed class CustomPropertyCollection : MetaCollection<IDTSCustomProperty100, CustomProperty>, IDTSCustomPropertyCollection100
    {
        internal CustomPropertyCollection() : base(() => new CustomProperty()) { }
    }

    /// <summary>One class serves as output, input, external-metadata and virtual column.</summary>
    public sealed class Column : MetaObject, IDTSOutputColumn100, IDTSInputColumn100, IDTSExternalMetadataColumn100, IDTSVirtualInputColumn100
    {
        private int lineageId;
        internal Column(bool ownLineage) { CustomPropertyCollection = new CustomPropertyCollection(); if (ownLineage) lineageId = ID; }
        public int LineageID { get { return lineageId; } set { lineageId = value; } }
        public DataType DataType { get; set; }
        public int Length { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public int CodePage { get; set; }
        public int ExternalMetadataColumnID { get; set; }
        public DTSUsageType UsageType { get; set; }
        public DTSRowDisposition ErrorRowDisposition { get; set; }
        public DTSRowDisposition TruncationRowDisposition { get; set; }
        public string ErrorOrTruncationOperation { get; set; }
        public string SourceComponent { get; set; }
        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; private set; }

        public void SetDataTypeProperties(DataType type, int length, int precision, int scale, int codePage)
        {
            DataType = type;
            Length = length;
            Precision = precision;
            Scale = scale;
            CodePage = codePage;
        }
    }

    public sealed class OutputColumnCollection : MetaCollection<IDTSOutputColumn100, Column>, IDTSOutputColumnCollection100
    {
        internal OutputColumnCollection() : base(() => new Column(true)) { }
    }

    public sealed class InputColumnCollection : MetaCollection<IDTSInputColumn100, Column>, IDTSInputColumnCollection100
    {
        internal InputColumnCollection() : base(() => new Column(false)) { }
    }

    public sealed class ExternalMetadataColumnCollection : MetaCollection<IDTSExternalMetadataColumn100, Column>, IDTSExternalMetadataColumnCollection100
    {
        internal ExternalMetadataColumnCollection() : base(() => new Column(false)) { }
        public bool IsUsed { get; set; }
    }

    /// <summary>An input or an output of a component.</summary>
    public sealed class Port : MetaObject, IDTSInput100, IDTSOutput100
    {
        internal Port(ComponentMetaData component)
        {
            Component = component;
            InputColumnCollection = new InputColumnCollection();
            OutputColumnCollection = new OutputColumnCollection();
            ExternalMetadataColumnCollection = new ExternalMetadataColumnCollection();
            CustomPropertyCollection = new CustomPropertyCollection();
        }

        public ComponentMetaData Component { get; private set; }
        public IDTSInputColumnCollection100 InputColumnCollection { get; private set; }
        public IDTSOutputColumnCollection100 OutputColumnCollection { get; private set; }
        public IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; private set; }
        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; private set; }
        public int SynchronousInputID { get; set; }
        public int ExclusionGroup { get; set; }
        public bool IsErrorOut { get; set; }
        public DTSRowDisposition ErrorRowDisposition { get; set; }
        public DTSRowDisposition TruncationRowDisposition { get; set; }
        public string ErrorOrTruncationOperation { get; set; }
        public bool HasSideEffects { get; set; }
        public int Buffer { get; internal set; }

        /// <summary>For an input, the upstream output of its path; for an output, the input it feeds.</summary>
        public Port Path { get; internal set; }
        public bool IsAttached { get { return Path != null; } }

        public IDTSVirtualInput100 GetVirtualInput() { return new VirtualInput(this); }

        /// <summary>Columns visible at an output: its own and, for a synchronous output, those of its input.</summary>
        internal IEnumerable<Column> VisibleColumns()
        {
            foreach (Column c in ((OutputColumnCollection)OutputColumnCollection).Items)
                yield return c;
            if (SynchronousInputID != 0)
            {
                Port input = System.Linq.Enumerable.FirstOrDefault(((InputCollection)Component.InputCollection).Items, i => i.ID == SynchronousInputID);
                if (input != null && input.Path != null)
                    foreach (Column c in input.Path.VisibleColumns())
                        yield return c;
            }
        }
    }

    public sealed class InputCollection : MetaCollection<IDTSInput100, Port>, IDTSInputCollection100
    {
        internal InputCollection(ComponentMetaData owner) : base(() => new Port(owner)) { }
    }

    public sealed class OutputCollection : MetaCollection<IDTSOutput100, Port>, IDTSOutputCollection100
    {
        internal OutputCollection(ComponentMetaData owner) : base(() => new Port(owner)) { }
    }

    /// <summary>The columns the upstream component offers to an input.</summary>
    public sealed class VirtualInput : IDTSVirtualInput100, IDTSVirtualInputColumnCollection100
    {
        private readonly Port input;
        private readonly List<Column> columns = new List<Column>();

        internal VirtualInput(Port input)
        {
            this.input = input;
            if (input.Path != null)
                columns.AddRange(input.Path.VisibleColumns());
        }

        public IDTSVirtualInputColumnCollection100 VirtualInputColumnCollection { get { return this; } }
        public int Count { get { return columns.Count; } }

        public IDTSVirtualInputColumn100 this[object index]
        {
            get { return index is int ? columns[(int)index] : columns.Find(c => c.Name == (string)index); }
        }

        public IDTSVirtualInputColumn100 GetVirtualInputColumnByLineageID(int lineageID)
        {
            Column c = columns.Find(x => x.LineageID == lineageID);
            if (c == null)
                throw new ArgumentException(string.Format("The virtual column with lineage ID {0} was not found.", lineageID));
            return new VirtualColumnView(c, input);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Column c in columns)
                yield return new VirtualColumnView(c, input);
        }
    }

    /// <summary>An upstream column seen from an input: usage type tells whether the input uses it.</summary>
    internal sealed class VirtualColumnView : IDTSVirtualInputColumn100
    {
        private readonly Column column;
        private readonly Port input;
        public VirtualColumnView(Column column, Port input) { this.column = column; this.input = input; }
        public int ID { get { return column.ID; } }
        public string Name { get { return column.Name; } }
        public int LineageID { get { return column.LineageID; } }
        public DataType DataType { get { return column.DataType; } }
        public int Length { get { return column.Length; } }
        public int Precision { get { return column.Precision; } }
        public int Scale { get { return column.Scale; } }
        public int CodePage { get { return column.CodePage; } }
        public string SourceComponent { get { return column.SourceComponent; } }

        public DTSUsageType UsageType
        {
            get
            {
                foreach (Column c in ((InputColumnCollection)input.InputColumnCollection).Items)
                    if (c.LineageID == column.LineageID)
                        return c.UsageType;
                return DTSUsageType.UT_IGNORED;
            }
        }
    }

    public sealed class RuntimeConnection : MetaObject, IDTSRuntimeConnection100
    {
        private IDTSConnectionManager100 manager;
        public string ConnectionManagerID { get; set; }

        public IDTSConnectionManager100 ConnectionManager
        {
            get { return manager; }
            set { manager = value; ConnectionManagerID = value == null ? null : value.ID; }
        }
    }

    public sealed class RuntimeConnectionCollection : MetaCollection<IDTSRuntimeConnection100, RuntimeConnection>, IDTSRuntimeConnectionCollection100
    {
        internal RuntimeConnectionCollection() : base(() => new RuntimeConnection()) { }
    }

    public sealed class ComponentMetaData : MetaObject, IDTSComponentMetaData100
    {
        internal ComponentMetaData(PipelineComponent component)
        {
            Component = component;
            ComponentClassID = component.GetType().AssemblyQualifiedName;
            CustomPropertyCollection = new CustomPropertyCollection();
            InputCollection = new InputCollection(this);
            OutputCollection = new OutputCollection(this);
            RuntimeConnectionCollection = new RuntimeConnectionCollection();
            Errors = new List<string>();
            Warnings = new List<string>();
            var attr = (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(component.GetType(), typeof(DtsPipelineComponentAttribute));
            Name = attr != null ? attr.DisplayName : component.GetType().Name;
        }

        public PipelineComponent Component { get; private set; }
        public string ComponentClassID { get; set; }
        public int Version { get; set; }
        public bool UsesDispositions { get; set; }
        public bool ValidateExternalMetadata { get; set; }
        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; private set; }
        public IDTSInputCollection100 InputCollection { get; private set; }
        public IDTSOutputCollection100 OutputCollection { get; private set; }
        public IDTSRuntimeConnectionCollection100 RuntimeConnectionCollection { get; private set; }

        /// <summary>Events the component fired, in order ("subComponent: description").</summary>
        public List<string> Errors { get; private set; }
        public List<string> Warnings { get; private set; }

        public void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext, out bool cancel)
        {
            Errors.Add(subComponent + ": " + description);
            cancel = false;
        }

        public void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext)
        {
            Warnings.Add(subComponent + ": " + description);
        }

        public void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain)
        {
        }

        public CManagedComponentWrapper Instantiate() { return new CManagedComponentWrapper(Component); }
    }
}
