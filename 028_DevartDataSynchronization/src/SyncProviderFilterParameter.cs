using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Name and value of one filter parameter, taken from a DbParameter when a scope is provisioned
  /// from a template.
  /// </summary>
  [Serializable]
  public class SyncProviderFilterParameter
  {
    public SyncProviderFilterParameter()
    {
    }

    public SyncProviderFilterParameter(DbParameter parameter)
    {
      if (parameter == null)
      {
        throw new ArgumentNullException("parameter");
      }
      this.ParameterName = parameter.ParameterName;
      this.Value = parameter.Value;
    }

    [XmlAttribute("name")]
    public string ParameterName { get; set; }

    [XmlElement("Value")]
    public object Value { get; set; }
  }
}
