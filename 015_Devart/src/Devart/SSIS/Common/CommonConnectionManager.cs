/*
 * Base SSIS connection manager that keeps its settings in a DbConnectionStringBuilder, which a
 * subclass creates, and exposes them through the ConnectionString property. Subclasses open
 * connections in InitializeConnection and use the virtual hooks to decide how the string is read
 * and written and how secrets are persisted. SaveToXML writes the connection string and then any
 * security nodes under one element named by PersisitElement. LoadFromXML requires that same
 * element name, sets the connection string first and reads the security nodes after it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    private const string ConnectionStringElement = "ConnectionString";

    /// <summary>
    /// The subclass constructor must set this. The property helpers and GetSecureConnectionString
    /// all dereference it.
    /// </summary>
    protected DbConnectionStringBuilder connStrBuilder;

    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    internal abstract ComponentBase Helper { get; }

    protected virtual string PersisitElement
    {
      get { return "DbConnectionManager"; }
    }

    /// <summary>
    /// The transaction argument is not used. The returned object comes straight from
    /// InitializeConnection.
    /// </summary>
    public override object AcquireConnection(object  txn)
    {
      return InitializeConnection();
    }

    /// <summary>
    /// Closes the connection if it is still open and ignores a null argument. An object that is not
    /// an IDbConnection makes the cast throw.
    /// </summary>
    public override void ReleaseConnection(object  connection)
    {
      IDbConnection dataConnection = (IDbConnection)connection;
      if (dataConnection != null)
      {
        if (dataConnection.State != ConnectionState.Closed)
          dataConnection.Close();
        dataConnection = null;
      }
    }

    /// <summary>
    /// Returns the full builder string, secrets included, only when the builder's Persist Security
    /// Info value is true. Otherwise it falls back to GetConnectionString, which a subclass may
    /// override to strip secrets.
    /// </summary>
    internal string GetSecureConnectionString()
    {
      if ((bool)connStrBuilder["Persist Security Info"] == true)
        return connStrBuilder.ConnectionString;
      return GetConnectionString();
    }

    protected abstract IDbConnection InitializeConnection();

    public void LoadFromXML(XmlElement  root, IDTSInfoEvents  infoEvents)
    {
      // XML saved under a different element name is rejected instead of being read.
      if (root.Name != PersisitElement)
        throw new Exception(ComponentBase.FormatMessage("Persisted element is not of type {0}.", PersisitElement));
      XmlNode connStringNode = root.SelectSingleNode(ConnectionStringElement);
      if (connStringNode != null)
        ConnectionString = connStringNode.InnerText;

      // Security nodes are read after the string is assigned, because assigning the string can
      // replace values that were loaded earlier.
      LoadSecurityInfoFromXml(root);
    }

    public void SaveToXML(XmlDocument doc, IDTSInfoEvents  infoEvents)
    {
      XmlElement root = doc.CreateElement(string.Empty, PersisitElement, string.Empty);
      XmlNode node = doc.CreateNode(XmlNodeType.Element, ConnectionStringElement, string.Empty);
      node.InnerText = ConnectionString;
      root.AppendChild(node);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    protected virtual void UpdateConnectionString(string value)
    {
    }

    protected virtual string GetConnectionString()
    {
      return string.Empty;
    }

    protected virtual void AddSecurityInfoToConnStrBuilder()
    {
    }

    protected virtual void LoadSecurityInfoFromXml(XmlElement root)
    {
    }

    protected virtual void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
    }

    /// <summary>
    /// Writes straight into the builder, so ConnectionString reflects the change at once.
    /// </summary>
    protected void UpdateProperty(string propertyName, object value)
    {
      connStrBuilder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return connStrBuilder[propertyName];
    }

    /// <summary>
    /// The Sensitive="1" attribute marks the element's text for SSIS sensitive-data handling when
    /// the package is saved.
    /// </summary>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      XmlAttribute sensitiveAttr = doc.CreateAttribute("Sensitive");
      sensitiveAttr.Value = "1";
      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(sensitiveAttr);
      node.InnerText = text;

      return node;
    }
  }
}
