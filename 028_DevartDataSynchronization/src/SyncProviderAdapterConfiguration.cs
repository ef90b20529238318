using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Settings for one table of a scope or template: its names, columns, filter and the routines
  /// made for it. Serialized as an Adapter element of the scope configuration.
  /// </summary>
  [Serializable]
  public class SyncProviderAdapterConfiguration
  {
    public SyncProviderAdapterConfiguration()
    {
      this.Columns = new Collection<DbSyncColumnDescription>();
      this.FilterColumns = new Collection<string>();
      this.FilterParameters = new Collection<SyncProviderFilterParameter>();
    }

    [XmlAttribute("Name")]
    public string TableName { get; set; }

    [XmlAttribute("GlobalName")]
    public string GlobalTableName { get; set; }

    [XmlElement("Col")]
    public Collection<DbSyncColumnDescription> Columns { get; set; }

    [XmlElement("FilterCol")]
    public Collection<string> FilterColumns { get; set; }

    [XmlElement("FilterClause")]
    public string FilterClause { get; set; }

    [XmlElement("FilterParam")]
    public Collection<SyncProviderFilterParameter> FilterParameters { get; set; }

    [XmlAttribute("SelChngProc")]
    public string SelectChangesProcName { get; set; }

    [XmlAttribute("SelRowProc")]
    public string SelectRowProcName { get; set; }

    [XmlAttribute("InsProc")]
    public string InsertProcName { get; set; }

    [XmlAttribute("UpdProc")]
    public string UpdateProcName { get; set; }

    [XmlAttribute("DelProc")]
    public string DeleteProcName { get; set; }

    [XmlAttribute("InsMetaProc")]
    public string InsertMetadataProcName { get; set; }

    [XmlAttribute("UpdMetaProc")]
    public string UpdateMetadataProcName { get; set; }

    [XmlAttribute("DelMetaProc")]
    public string DeleteMetadataProcName { get; set; }
  }
}
