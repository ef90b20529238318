using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>
  /// Toolbox entry of a provider's data set: dropping it adds the provider's data set to the
  /// designed container.
  /// </summary>
  [Serializable]
  public abstract class DbDataSetToolboxItem : ToolboxItem
  {
    protected DbDataSetToolboxItem()
    {
    }

    protected DbDataSetToolboxItem(Type type) : base(type)
    {
    }

    protected abstract string GetProviderName();

    protected abstract string GetProductName();

    protected abstract string GetRegistryKey();

    protected abstract DataSet CreateDataSet();

    protected override IComponent[] CreateComponentsCore(IDesignerHost host)
    {
      DataSet dataSet = CreateDataSet();
      if (host != null)
        host.Container.Add(dataSet);
      return new IComponent[] { dataSet };
    }
  }
}
