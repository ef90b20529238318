/*
 * Groups the per-table filter parameter values of one scope for XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  [Serializable]
  public class SyncProviderScopeParameters
  {
    public SyncProviderScopeParameters()
    {
      this.AdapterParameters = new SyncProviderAdapterParametersCollection();
    }

    /// <summary>
    /// Each entry becomes a repeated AdapterParams element with no wrapper element.
    /// </summary>
    [XmlElement("AdapterParams")]
    public SyncProviderAdapterParametersCollection AdapterParameters { get; set; }
  }
}
