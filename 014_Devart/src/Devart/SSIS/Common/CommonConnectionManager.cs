/*
 * Base class for SSIS connection managers that keeps connection settings in a connection-string
 * builder supplied by a subclass. Subclasses decide how the string is exposed, how a connection is
 * opened and how secrets are persisted. Package XML is written as an element named by
 * PersisitElement, holding a ConnectionString child plus any security nodes the subclass adds.
 * Loading reverses this: it applies the connection string first and the security nodes after,
 * because assigning the string replaces the builder's whole contents.
 */
using System;
using System.Xml;
using System.Data;
using System.ComponentModel;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
    public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
    {        
        private const string ATTR_CONNECTION_STRING = "ConnectionString";

        /// <summary>
        /// Shared state that every property helper here reads and writes; subclasses must assign it
        /// in their constructor, since all accessors dereference it.
        /// </summary>
        protected DbConnectionStringBuilder connStrBuilder;
        internal abstract SsisComponentBase Helper
        {
            get;
        }

        [RefreshProperties(RefreshProperties.All)]
        public override string ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
            set
            {
                UpdateConnectionString(value);
            }
        }

        protected virtual string PersisitElement
        {
            get 
            {
                return "DbConnectionManager"; 
            }
        }

        /// <summary>
        /// Ignores the transaction argument and asks the subclass for a new connection on each
        /// call; the caller later hands it back to ReleaseConnection.
        /// </summary>
        public override object AcquireConnection(object txn)
        {
            return InitializeConnection();
        }

        public override void ReleaseConnection(object connection)
        {
            // A null argument passes the cast and is skipped, while an object that is not an
            // IDbConnection throws an invalid cast exception.
            IDbConnection conn = (IDbConnection)connection;
            if (conn != null)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                conn = null;
            }
        }

        /// <summary>
        /// When the builder's Persist Security Info flag is true, the full builder text is returned
        /// with secrets included; otherwise the public ConnectionString form, which subclasses may
        /// strip of secrets.
        /// </summary>
        internal string GetPersistableConnectionString()
        {
            if ((bool)connStrBuilder["Persist Security Info"])
                return connStrBuilder.ConnectionString;
            else
                return GetConnectionString();
        }

        protected abstract IDbConnection InitializeConnection();

        public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
        {
            // Rejects XML saved under a different element name, such as the element of another
            // manager type.
            if (root.Name != PersisitElement)
                throw new Exception(SsisComponentBase.FormatMessage("Persisted element is not of type {0}.", PersisitElement));

            XmlNode node = root.SelectSingleNode(ATTR_CONNECTION_STRING);
            // A missing ConnectionString child leaves the current connection string untouched.
            if (node != null)
               ConnectionString = node.InnerText;

            // Runs after the connection string is assigned, so secrets restored here are not wiped
            // by that assignment.
            LoadSecurityInfoFromXml(root);
        }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlElement pkgNode = doc.CreateElement(string.Empty, PersisitElement, string.Empty);

            XmlNode node = doc.CreateNode(XmlNodeType.Element, ATTR_CONNECTION_STRING, string.Empty);
            // Uses the public getter, so anything a subclass strips there stays out of this node
            // and has to be written by SaveSecurityInfoToXml instead.
            node.InnerText = ConnectionString;
            pkgNode.AppendChild(node);
            SaveSecurityInfoToXml(doc, pkgNode);

            doc.AppendChild(pkgNode);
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

        protected void UpdateProperty(string propertyName, object value)
        {
            connStrBuilder[propertyName] = value;
        }

        protected object GetPropertyValue(string propertyName)
        {
            return connStrBuilder[propertyName];
        }

        protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
        {
            // The Sensitive="1" attribute flags the element's text for SSIS package protection
            // handling.
            XmlAttribute secureAttribute = doc.CreateAttribute("Sensitive");
            secureAttribute.Value = "1";
            XmlNode sensitiveNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
            sensitiveNode.Attributes.Append(secureAttribute);
            sensitiveNode.InnerText = text;
            return sensitiveNode;
        }
    }
}
