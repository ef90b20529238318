/*
 * Supplies the design-time toolbox entry for OracleDataSet. It gives the shared
 * DbDataSetToolboxItem base its provider name, product name, registry key path and a factory for
 * new data sets.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using System.Drawing;
using Devart.Common;

namespace Devart.Data.Oracle
{
  [ToolboxItemFilter("Devart.Data.Oracle.OracleDataSet", ToolboxItemFilterType.Allow)]
  [ToolboxItem(typeof(OracleDataSetToolboxItem))]
  [Serializable]
  public class OracleDataSetToolboxItem : DbDataSetToolboxItem
  {
    public OracleDataSetToolboxItem() : base(typeof (OracleDataSet))
    {
    }

    /// <summary>
    /// Serialization constructor: the item's state comes back through Deserialize from the stored
    /// info.
    /// </summary>
    private OracleDataSetToolboxItem(SerializationInfo info, StreamingContext context)
    {
      Deserialize(info, context);
    }

    /// <summary>
    /// Only the display name and bitmap come from the arguments; the base receives typeof(DataSet)
    /// whatever type is passed.
    /// </summary>
    public OracleDataSetToolboxItem(Type type, Bitmap image) : base(typeof(DataSet))
    {
      DisplayName = "OracleDataSet";
      Bitmap = image;
    }

    protected override string GetProviderName()
    {
      return "Oracle";
    }

    protected override string GetProductName()
    {
      return "dotConnect for Oracle";
    }

    protected override string GetRegistryKey()
    {
      return "Software\\Devart\\dotConnect\\Oracle";
    }

    protected override DataSet CreateDataSet()
    {
      return new OracleDataSet();
    }

  }


}
