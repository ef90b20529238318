// Stand-in for Microsoft.SqlServer.Dts.Runtime (SSIS managed runtime): connection managers, the
// package's connections and variables, DtsConvert. Objects live in memory only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    public enum DTSExecResult { Success = 0, Failure = 1, Completion = 2, Canceled = 3 }

    public interface IDTSInfoEvents
    {
        void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext);
        void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext);
    }

    public interface IDTSComponentPersist
    {
        void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents);
        void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents);
    }

    public abstract class DtsObject
    {
    }

    /// <summary>Base of a custom connection manager: the host keeps one per ConnectionManager.</summary>
    public abstract class ConnectionManagerBase
    {
        public virtual string ConnectionString { get; set; }
        public virtual object AcquireConnection(object txn) { return null; }
        public virtual void ReleaseConnection(object connection) { }
        public virtual DTSExecResult Validate(IDTSInfoEvents infoEvents) { return DTSExecResult.Success; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtsConnectionAttribute : Attribute
    {
        public string ConnectionType { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string IconResource { get; set; }
        public string UITypeName { get; set; }
        public Type LocalizationType { get; set; }
        public string ConnectionContact { get; set; }
    }

    /// <summary>A package's connection manager: wraps the custom manager named by CreationName.</summary>
    public sealed class ConnectionManager : DtsObject, IDTSConnectionManager100
    {
        public ConnectionManager(string name, ConnectionManagerBase inner)
        {
            Name = name;
            InnerObject = inner;
            ID = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            var attr = (DtsConnectionAttribute)Attribute.GetCustomAttribute(inner.GetType(), typeof(DtsConnectionAttribute));
            CreationName = attr != null ? attr.ConnectionType : inner.GetType().Name;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string ID { get; private set; }
        public DtsProperties Properties { get { return new DtsProperties(InnerObject.GetType()); } }
        public string CreationName { get; private set; }
        public object InnerObject { get; private set; }
        ConnectionManagerBase Inner { get { return (ConnectionManagerBase)InnerObject; } }
        public string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public object AcquireConnection(object txn) { return Inner.AcquireConnection(txn); }
        public void ReleaseConnection(object connection) { Inner.ReleaseConnection(connection); }
        public DTSExecResult Validate(IDTSInfoEvents infoEvents) { return Inner.Validate(infoEvents); }
    }

    /// <summary>The properties of a connection manager: those of the custom manager it wraps.</summary>
    public sealed class DtsProperties
    {
        private readonly Type type;
        internal DtsProperties(Type type) { this.type = type; }

        public DtsProperty this[object index]
        {
            get
            {
                var info = type.GetProperty((string)index);
                if (info == null)
                    throw new ArgumentException("Property not found: " + index);
                return new DtsProperty(info);
            }
        }
    }

    public sealed class DtsProperty
    {
        private readonly System.Reflection.PropertyInfo info;
        internal DtsProperty(System.Reflection.PropertyInfo info) { this.info = info; }
        public string Name { get { return info.Name; } }
        public object GetValue(object o) { return info.GetValue(((ConnectionManager)o).InnerObject, null); }
        public void SetValue(object o, object value) { info.SetValue(((ConnectionManager)o).InnerObject, value, null); }
    }

    public sealed class Connections : IEnumerable
    {
        private readonly List<ConnectionManager> items = new List<ConnectionManager>();

        public ConnectionManager Add(string name, ConnectionManagerBase inner)
        {
            var cm = new ConnectionManager(name, inner);
            items.Add(cm);
            return cm;
        }

        public int Count { get { return items.Count; } }

        public ConnectionManager this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                foreach (ConnectionManager cm in items)
                    if (cm.Name == (string)index || cm.ID == (string)index)
                        return cm;
                throw new ArgumentException("Connection not found: " + index);
            }
        }

        public bool Contains(object index)
        {
            foreach (ConnectionManager cm in items)
                if (cm.Name == index as string || cm.ID == index as string)
                    return true;
            return false;
        }

        public ConnectionEnumerator GetEnumerator() { return new ConnectionEnumerator(items.GetEnumerator()); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public sealed class ConnectionEnumerator : IEnumerator
    {
        private List<ConnectionManager>.Enumerator inner;
        internal ConnectionEnumerator(List<ConnectionManager>.Enumerator inner) { this.inner = inner; }
        public ConnectionManager Current { get { return inner.Current; } }
        object IEnumerator.Current { get { return inner.Current; } }
        public bool MoveNext() { return inner.MoveNext(); }
        public void Reset() { throw new NotSupportedException(); }
    }

    public sealed class Variable : DtsObject, IDTSVariable100
    {
        public Variable(string nameSpace, string name, object value)
        {
            Namespace = nameSpace;
            Name = name;
            Value = value;
        }

        public string Namespace { get; private set; }
        public string Name { get; private set; }
        public string QualifiedName { get { return Namespace + "::" + Name; } }
        public bool SystemVariable { get { return Namespace == "System"; } }
        public object Value { get; set; }
        public string Description { get; set; }
        public TypeCode DataType { get { return Convert.GetTypeCode(Value); } }
        int IDTSVariable100.DataType { get { return Array.IndexOf(DtsConvert.VarTypes, DataType); } }
    }

    /// <summary>A package's variables; also the dispenser the pipeline hands to components.</summary>
    public sealed class Variables : IEnumerable, IDTSVariableDispenser100
    {
        private readonly List<Variable> items = new List<Variable>();
        private readonly List<Variable> locked = new List<Variable>();

        public Variable Add(string name, bool readOnly, string nameSpace, object value)
        {
            var v = new Variable(nameSpace, name, value);
            items.Add(v);
            return v;
        }

        private Variable Find(string name)
        {
            foreach (Variable v in items)
                if (v.Name == name || v.QualifiedName == name)
                    return v;
            return null;
        }

        public bool Contains(object index) { return Find(index as string) != null; }
        bool IDTSVariableDispenser100.Contains(string variable) { return Find(variable) != null; }

        public Variable this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                Variable v = Find((string)index);
                if (v == null)
                    throw new ArgumentException("Variable not found: " + index);
                return v;
            }
        }

        public int Count { get { return items.Count; } }

        public VariableEnumerator GetEnumerator() { return new VariableEnumerator(items.GetEnumerator()); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

        void IDTSVariableDispenser100.LockForRead(string variable) { locked.Add(this[variable]); }

        void IDTSVariableDispenser100.GetVariables(out IDTSVariables100 variables)
        {
            variables = new LockedVariables(locked.ToArray(), locked);
        }

        private sealed class LockedVariables : IDTSVariables100
        {
            private readonly Variable[] vars;
            private readonly List<Variable> owner;
            public LockedVariables(Variable[] vars, List<Variable> owner) { this.vars = vars; this.owner = owner; }
            public IDTSVariable100 this[object index] { get { return index is int ? vars[(int)index] : Array.Find(vars, v => v.Name == (string)index || v.QualifiedName == (string)index); } }
            public int Count { get { return vars.Length; } }
            public void Unlock() { foreach (var v in vars) owner.Remove(v); }
        }
    }

    public sealed class VariableEnumerator : IEnumerator
    {
        private List<Variable>.Enumerator inner;
        internal VariableEnumerator(List<Variable>.Enumerator inner) { this.inner = inner; }
        public Variable Current { get { return inner.Current; } }
        object IEnumerator.Current { get { return inner.Current; } }
        public bool MoveNext() { return inner.MoveNext(); }
        public void Reset() { throw new NotSupportedException(); }
    }

    public sealed class Package : DtsObject, System.ComponentModel.IComponent
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        public void Dispose() { if (Disposed != null) Disposed(this, EventArgs.Empty); }

        public Package()
        {
            Variables = new Variables();
            Connections = new Connections();
        }

        public Variables Variables { get; private set; }
        public Connections Connections { get; private set; }
    }

    public static class DtsConvert
    {
        public static ConnectionManager GetWrapper(IDTSConnectionManager100 connectionManager)
        {
            return (ConnectionManager)connectionManager;
        }

        public static IDTSConnectionManager100 GetExtendedInterface(ConnectionManager connectionManager)
        {
            return connectionManager;
        }

        public static TypeCode TypeCodeFromVarType(ushort varType)
        {
            return varType < VarTypes.Length ? VarTypes[varType] : TypeCode.Object;
        }

        // COM VARTYPE n -> TypeCode (VT_BSTR = 8, VT_BOOL = 11, VT_DECIMAL = 14, ...).
        internal static readonly TypeCode[] VarTypes =
        {
            TypeCode.Empty, TypeCode.DBNull, TypeCode.Int16, TypeCode.Int32, TypeCode.Single, TypeCode.Double, TypeCode.Decimal,
            TypeCode.DateTime, TypeCode.String, TypeCode.Object, TypeCode.Object, TypeCode.Boolean, TypeCode.Object, TypeCode.Object,
            TypeCode.Decimal, TypeCode.Object, TypeCode.SByte, TypeCode.Byte, TypeCode.UInt16, TypeCode.UInt32, TypeCode.Int64, TypeCode.UInt64
        };
    }
}
