using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.VisualStudio.Data;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// Completes partial identifiers: the parts given are the trailing ones, and a missing owner is
  /// the connection's schema (the upper-cased user, or SYS when connected as SYSDBA).
  /// </summary>
  internal class OracleDataObjectIdentifierResolver : DataObjectIdentifierResolver
  {
    private static Dictionary<string, string[]> identifierParts;
    private readonly DataConnection connection;

    public OracleDataObjectIdentifierResolver(DataConnection connection)
    {
      this.connection = connection;
    }

    public override object[] ExpandIdentifier(string typeName, object[] partialIdentifier)
    {
      string[] parts = GetIdentifierParts(typeName);
      if (parts == null)
        throw new NotSupportedException();
      object[] identifier = new object[parts.Length];
      if (partialIdentifier != null)
      {
        if (partialIdentifier.Length > identifier.Length)
          throw new ArgumentException("partialIdentifier");
        Array.Copy(partialIdentifier, 0, identifier, identifier.Length - partialIdentifier.Length, partialIdentifier.Length);
      }
      if (parts.Length > 1 && parts[0] == "Owner" && (identifier[0] == null || identifier[0] is DBNull) && connection != null)
      {
        OracleConnectionStringBuilder b = new OracleConnectionStringBuilder(connection.DisplayConnectionString);
        identifier[0] = b.ConnectMode == OracleConnectMode.SysDba ? "SYS" : b.UserId.ToUpper();
      }
      return identifier;
    }

    /// <summary>The number of identifier parts of the type, -1 for a type the provider lacks.</summary>
    public static int GetIdentifierLength(string typeName)
    {
      string[] parts = GetIdentifierParts(typeName);
      return parts == null ? -1 : parts.Length;
    }

    private static string[] GetIdentifierParts(string typeName)
    {
      lock (typeof(OracleDataObjectIdentifierResolver))
      {
        if (identifierParts == null)
          identifierParts = ReadIdentifierParts();
      }
      string[] parts;
      return identifierParts.TryGetValue(typeName, out parts) ? parts : null;
    }

    private static Dictionary<string, string[]> ReadIdentifierParts()
    {
      Dictionary<string, string[]> result = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
      XmlDocument document = new XmlDocument();
      using (Stream stream = new OracleDataObjectSupport().GetSupportStream())
        document.Load(stream);
      XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
      ns.AddNamespace("d", document.DocumentElement.NamespaceURI);
      foreach (XmlElement type in document.SelectNodes("//d:Type", ns))
      {
        List<string> parts = new List<string>();
        foreach (XmlElement part in type.SelectNodes("d:Identifier/d:Part", ns))
          parts.Add(part.GetAttribute("name"));
        result[type.GetAttribute("name")] = parts.ToArray();
      }
      return result;
    }
  }
}
