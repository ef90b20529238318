using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Which .NET type a NUMBER of a kind (integer, with scale, floating) and a precision range is
  /// read as.
  /// </summary>
  public class OracleNumberMapping
  {
    public OracleNumberMapping()
    {
    }

    public OracleNumberMapping(OracleNumberType numberType, int precision, Type valueType)
      : this(numberType, precision, precision, valueType)
    {
    }

    public OracleNumberMapping(OracleNumberType numberType, int fromPrecision, int toPrecision, Type valueType)
    {
      NumberType = numberType;
      FromPrecision = fromPrecision;
      ToPrecision = toPrecision;
      ValueType = valueType;
    }

    public OracleNumberType NumberType { get; set; }
    public int FromPrecision { get; set; }
    public int ToPrecision { get; set; }
    [System.ComponentModel.Editor("Devart.Data.Oracle.Design.OracleNumberMappingValueTypeEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public Type ValueType { get; set; }

    public override string ToString()
    {
      return "(" + NumberType + "," + FromPrecision + "," + ToPrecision + "," + (ValueType != null ? ValueType.FullName : "") + ")";
    }
  }

  /// <summary>The number mappings of a connection, tried in order.</summary>
  public class OracleNumberMappingCollection : Collection<OracleNumberMapping>
  {
    /// <summary>Raised after a mapping is added, replaced or removed, or the collection cleared.</summary>
    public event EventHandler CollectionChanged;

    protected override void InsertItem(int index, OracleNumberMapping item)
    {
      base.InsertItem(index, item);
      OnCollectionChanged();
    }

    protected override void SetItem(int index, OracleNumberMapping item)
    {
      base.SetItem(index, item);
      OnCollectionChanged();
    }

    protected override void RemoveItem(int index)
    {
      base.RemoveItem(index);
      OnCollectionChanged();
    }

    protected override void ClearItems()
    {
      base.ClearItems();
      OnCollectionChanged();
    }

    private void OnCollectionChanged()
    {
      EventHandler handler = CollectionChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    public void Add(OracleNumberType numberType, int precision, Type valueType)
    {
      Add(new OracleNumberMapping(numberType, precision, valueType));
    }

    public void Add(OracleNumberType numberType, int fromPrecision, int toPrecision, Type valueType)
    {
      Add(new OracleNumberMapping(numberType, fromPrecision, toPrecision, valueType));
    }

    public void AddRange(IEnumerable<OracleNumberMapping> mappings)
    {
      foreach (OracleNumberMapping mapping in mappings)
        Add(mapping);
    }
  }
}
