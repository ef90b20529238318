// Stand-in for Microsoft.SqlServer.Dts.Pipeline.Wrapper (the data-flow metadata object model):
// components, inputs, outputs, columns, custom properties and runtime connections, all in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    public enum DTSValidationStatus { VS_ISVALID = 0, VS_ISBROKEN = 1, VS_NEEDSNEWMETADATA = 2, VS_ISCORRUPT = 3 }
    public enum DTSRowDisposition { RD_NotUsed = 0, RD_IgnoreFailure = 1, RD_RedirectRow = 2, RD_FailComponent = 3 }
    public enum DTSUsageType { UT_READONLY = 0, UT_READWRITE = 1, UT_IGNORED = 2 }
    public enum DTSInsertPlacement { IP_BEFORE = 0, IP_AFTER = 1 }
    public enum DTSCustomPropertyExpressionType { CPET_NONE = 0, CPET_NOTIFY = 1 }

    public interface IDTSObject100
    {
        int ID { get; }
        string Name { get; set; }
        string Description { get; set; }
        string IdentificationString { get; }
    }

    public interface IDTSCustomProperty100 : IDTSObject100
    {
        object Value { get; set; }
        string TypeConverter { get; set; }
        string UITypeEditor { get; set; }
        DTSCustomPropertyExpressionType ExpressionType { get; set; }
    }

    public interface IDTSDataTyped100
    {
        DataType DataType { get; }
        int Length { get; }
        int Precision { get; }
        int Scale { get; }
        int CodePage { get; }
    }

    public interface IDTSExternalMetadataColumn100 : IDTSObject100
    {
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
        DataType DataType { get; set; }
        int Length { get; set; }
        int Precision { get; set; }
        int Scale { get; set; }
        int CodePage { get; set; }
    }

    public interface IDTSOutputColumn100 : IDTSObject100, IDTSDataTyped100
    {
        int LineageID { get; }
        int ExternalMetadataColumnID { get; set; }
        DTSRowDisposition ErrorRowDisposition { get; set; }
        DTSRowDisposition TruncationRowDisposition { get; set; }
        string ErrorOrTruncationOperation { get; set; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
        void SetDataTypeProperties(DataType type, int length, int precision, int scale, int codePage);
    }

    public interface IDTSInputColumn100 : IDTSObject100, IDTSDataTyped100
    {
        int LineageID { get; set; }
        int ExternalMetadataColumnID { get; set; }
        DTSUsageType UsageType { get; set; }
        DTSRowDisposition ErrorRowDisposition { get; set; }
        DTSRowDisposition TruncationRowDisposition { get; set; }
        string ErrorOrTruncationOperation { get; set; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
    }

    public interface IDTSVirtualInputColumn100 : IDTSDataTyped100
    {
        int ID { get; }
        string Name { get; }
        int LineageID { get; }
        DTSUsageType UsageType { get; }
        string SourceComponent { get; }
    }

    public interface IDTSCollection100<T> : IEnumerable
    {
        int Count { get; }
        T this[object index] { get; }
        T New();
        T NewAt(int index);
        void RemoveObjectByID(int id);
        void RemoveAll();
        T FindObjectByID(int id);
        T GetObjectByID(int id);
        int GetObjectIndexByID(int id);
    }

    public interface IDTSCustomPropertyCollection100 : IDTSCollection100<IDTSCustomProperty100> { }
    public interface IDTSExternalMetadataColumnCollection100 : IDTSCollection100<IDTSExternalMetadataColumn100> { bool IsUsed { get; set; } }
    public interface IDTSOutputColumnCollection100 : IDTSCollection100<IDTSOutputColumn100> { }
    public interface IDTSInputColumnCollection100 : IDTSCollection100<IDTSInputColumn100> { }
    public interface IDTSInputCollection100 : IDTSCollection100<IDTSInput100> { }
    public interface IDTSOutputCollection100 : IDTSCollection100<IDTSOutput100> { }
    public interface IDTSRuntimeConnectionCollection100 : IDTSCollection100<IDTSRuntimeConnection100> { }

    public interface IDTSVirtualInputColumnCollection100 : IEnumerable
    {
        int Count { get; }
        IDTSVirtualInputColumn100 this[object index] { get; }
        IDTSVirtualInputColumn100 GetVirtualInputColumnByLineageID(int lineageID);
    }

    public interface IDTSVirtualInput100
    {
        IDTSVirtualInputColumnCollection100 VirtualInputColumnCollection { get; }
    }

    public interface IDTSInput100 : IDTSObject100
    {
        IDTSInputColumnCollection100 InputColumnCollection { get; }
        IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
        DTSRowDisposition ErrorRowDisposition { get; set; }
        DTSRowDisposition TruncationRowDisposition { get; set; }
        string ErrorOrTruncationOperation { get; set; }
        bool HasSideEffects { get; set; }
        bool IsAttached { get; }
        int Buffer { get; }
        IDTSVirtualInput100 GetVirtualInput();
    }

    public interface IDTSOutput100 : IDTSObject100
    {
        IDTSOutputColumnCollection100 OutputColumnCollection { get; }
        IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
        int SynchronousInputID { get; set; }
        int ExclusionGroup { get; set; }
        bool IsErrorOut { get; set; }
        DTSRowDisposition ErrorRowDisposition { get; set; }
        DTSRowDisposition TruncationRowDisposition { get; set; }
        string ErrorOrTruncationOperation { get; set; }
        bool HasSideEffects { get; set; }
        bool IsAttached { get; }
        int Buffer { get; }
    }

    public interface IDTSRuntimeConnection100 : IDTSObject100
    {
        string ConnectionManagerID { get; set; }
        IDTSConnectionManager100 ConnectionManager { get; set; }
    }

    public interface IDTSComponentMetaData100 : IDTSObject100
    {
        string ComponentClassID { get; set; }
        string IdentificationString { get; }
        int Version { get; set; }
        bool UsesDispositions { get; set; }
        bool ValidateExternalMetadata { get; set; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
        IDTSInputCollection100 InputCollection { get; }
        IDTSOutputCollection100 OutputCollection { get; }
        IDTSRuntimeConnectionCollection100 RuntimeConnectionCollection { get; }
        void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext, out bool cancel);
        void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext);
        void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain);
        CManagedComponentWrapper Instantiate();
    }

    /// <summary>Design-time calls on a component, as the designer makes them through its wrapper.</summary>
    public interface IDTSDesigntimeComponent100
    {
        void ProvideComponentProperties();
        DTSValidationStatus Validate();
        void ReinitializeMetaData();
        void AcquireConnections(object transaction);
        void ReleaseConnections();
        IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue);
        IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue);
        IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue);
        IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType);
        IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description);
        void DeleteOutputColumn(int outputID, int outputColumnID);
        void SetOutputColumnDataTypeProperties(int outputID, int outputColumnID, DataType dataType, int length, int precision, int scale, int codePage);
    }

    /// <summary>Forwards each design-time call to the managed component behind the metadata.</summary>
    public class CManagedComponentWrapper : IDTSDesigntimeComponent100
    {
        private readonly PipelineComponent component;
        internal CManagedComponentWrapper(PipelineComponent component) { this.component = component; }
        public void ProvideComponentProperties() { component.ProvideComponentProperties(); }
        public DTSValidationStatus Validate() { return component.Validate(); }
        public void ReinitializeMetaData() { component.ReinitializeMetaData(); }
        public void AcquireConnections(object transaction) { component.AcquireConnections(transaction); }
        public void ReleaseConnections() { component.ReleaseConnections(); }
        public IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue) { return component.SetComponentProperty(propertyName, propertyValue); }
        public IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue) { return component.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue); }
        public IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue) { return component.SetInputColumnProperty(inputID, inputColumnID, propertyName, propertyValue); }
        public IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType) { return component.SetUsageType(inputID, virtualInput, lineageID, usageType); }
        public IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description) { return component.InsertOutputColumnAt(outputID, outputColumnIndex, name, description); }
        public void DeleteOutputColumn(int outputID, int outputColumnID) { component.DeleteOutputColumn(outputID, outputColumnID); }
        public void SetOutputColumnDataTypeProperties(int outputID, int outputColumnID, DataType dataType, int length, int precision, int scale, int codePage) { component.SetOutputColumnDataTypeProperties(outputID, outputColumnID, dataType, length, precision, scale, codePage); }
    }
}
