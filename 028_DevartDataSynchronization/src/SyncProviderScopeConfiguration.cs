/*
 * Describes a scope's per-table adapter configurations and a template flag, serialized to and from
 * XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  public class SyncProviderScopeConfiguration
  {
    public SyncProviderScopeConfiguration()
    {
      this.AdapterConfigurations = new SyncProviderAdapterConfigurationCollection();
    }

    /// <summary>
    /// Excluded from the XML, so deserialization never fills it and it must be assigned separately.
    /// </summary>
    [XmlIgnore]
    internal Guid ConfigurationId { get; set; }

    [XmlElement("Adapter")]
    public SyncProviderAdapterConfigurationCollection AdapterConfigurations { get; set; }

    [XmlAttribute("IsTemplate")]
    public bool IsTemplate { get; set; }

    /// <summary>
    /// Catches XML elements that match no other member, so unknown content survives a read and is
    /// written back out.
    /// </summary>
    [XmlAnyElement]
    public XmlElement[] UnmappedElements { get; set; }
  }
}
