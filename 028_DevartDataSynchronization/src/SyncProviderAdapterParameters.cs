/*
 * Carries one table's filter parameter values in a form suitable for XML serialization, named by
 * the table.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  [Serializable]
  public class SyncProviderAdapterParameters
  {
    public SyncProviderAdapterParameters()
    {
      // Starting with an empty collection lets callers add parameters without a null check.
      this.FilterParameters = new Collection<SyncProviderFilterParameter>();
    }

    /// <summary>
    /// Each parameter serializes as a repeated FilterParam element with no wrapper element.
    /// </summary>
    [XmlElement("FilterParam")]
    public Collection<SyncProviderFilterParameter> FilterParameters { get; set; }

    [XmlAttribute("name")]
    public string TableName { get; set; }
  }
}
