using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Turns the scope configuration and parameter classes into the XML text stored in the scope
  /// tables, and back.
  /// </summary>
  internal static class SyncUtils
  {
    public static string SerializeObject<T>(T value)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
      namespaces.Add(string.Empty, string.Empty);
      StringBuilder text = new StringBuilder();
      using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
      {
        serializer.Serialize(writer, value, namespaces);
      }
      return text.ToString();
    }

    public static T DeserializeObject<T>(string text)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      using (StringReader reader = new StringReader(text))
      {
        return (T)serializer.Deserialize(reader);
      }
    }
  }
}
