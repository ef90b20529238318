// Stands for Visual Studio's DDEX object enumeration (Microsoft.VisualStudio.Data and .AdoDotNet):
// the enumerator handlers that the provider's object support XML names, and the rows they return.
using System;
using System.Data;
using System.Globalization;
using System.Xml;

namespace Microsoft.VisualStudio.Data
{
  /// <summary>Rows of data objects, read one at a time.</summary>
  public abstract class DataReader : IDisposable
  {
    public abstract bool Read();
    public abstract int ItemCount { get; }
    public abstract string GetName(int index);
    public abstract object GetItem(int index);
    public abstract object GetItem(string name);
    public virtual void Close() { }
    public void Dispose() { Close(); }
  }

  /// <summary>The handler of a type's Enumerate action, sited on the connection it lists.</summary>
  public abstract class DataObjectEnumerator
  {
    public DataConnection Connection { get; set; }

    public abstract DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters);
  }

  public partial class DataConnection
  {
    /// <summary>
    /// Lists the objects of one type as Server Explorer does: the type's Enumerate action in the
    /// provider's object support XML names the handler class and its parameters.
    /// </summary>
    public DataReader EnumerateObjects(DataObjectSupport objectSupport, string typeName, object[] restrictions)
    {
      XmlDocument document = new XmlDocument();
      using (System.IO.Stream stream = objectSupport.GetSupportStream())
        document.Load(stream);
      // The support XML has a default namespace; the root type (typeName "") is its RootType element.
      string type = string.IsNullOrEmpty(typeName) ? "*[local-name()='RootType']"
        : string.Format(CultureInfo.InvariantCulture, "*[local-name()='Type'][@name='{0}']", typeName);
      XmlElement action = (XmlElement)document.SelectSingleNode("//" + type + "/*[local-name()='Actions']/*[local-name()='Action'][@name='Enumerate']");
      if (action == null)
        throw new NotSupportedException("The object support has no type '" + typeName + "'.");
      XmlNodeList parameterNodes = action.SelectNodes("*[local-name()='Parameter']");
      object[] parameters = new object[parameterNodes.Count];
      for (int i = 0; i < parameters.Length; i++)
        parameters[i] = ((XmlElement)parameterNodes[i]).GetAttribute("value");
      Type handlerType = objectSupport.Assembly.GetType(action.GetAttribute("handler"), true);
      DataObjectEnumerator enumerator = (DataObjectEnumerator)Activator.CreateInstance(handlerType, true);
      enumerator.Connection = this;
      return enumerator.EnumerateObjects(typeName, null, restrictions, null, parameters);
    }
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>The rows of a DataTable.</summary>
  public class AdoDotNetDataTableReader : DataReader
  {
    private readonly DataTable table;
    private int position = -1;

    public AdoDotNetDataTableReader(DataTable table)
    {
      this.table = table;
    }

    public override bool Read()
    {
      return ++position < table.Rows.Count;
    }

    public override int ItemCount { get { return table.Columns.Count; } }

    public override string GetName(int index) { return table.Columns[index].ColumnName; }

    public override object GetItem(int index) { return table.Rows[position][index]; }

    public override object GetItem(string name) { return table.Rows[position][name]; }
  }
}
