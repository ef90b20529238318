/*
 * SSIS connection manager for Oracle that stores its settings in an OracleConnectionStringBuilder
 * and exposes single keys as designer properties. Property setters write into that shared builder
 * through the base helpers. ConnectionString reads back a copy with the password removed, so the
 * password leaves the object only in two ways: through the Sensitive XML node written by
 * SaveSecurityInfoToXml, or inside the connection made by InitializeConnection. On load, the
 * password node is applied after the string. The reverse order would lose the password, because
 * UpdateConnectionString replaces the whole builder content.
 */
namespace Devart.SSIS.Oracle
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Windows.Forms;
  using System.Xml;
  using Devart.Common;
  using Devart.Data.Oracle;
  using Devart.SSIS.Common;
  using Devart.SSIS.Common.Attributes;
  using Microsoft.SqlServer.Dts.Runtime;
  using Microsoft.SqlServer.Dts.Runtime.Design;

  [EditorBrowsable(EditorBrowsableState.Never)]
  [DtsConnection(
    ConnectionType = "DevartOracle",
    DisplayName = "Devart Oracle Connection Manager",
    Description = "Devart Connection manager for Oracle connections",
    IconResource = OracleConnectionManager.IconResourceName,
    UITypeName = "Devart.SSIS.Oracle.Design.OracleConnectionManagerUI,Devart.SSIS.Oracle.150, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=null",
    LocalizationType = typeof(OracleConnectionManager),
    ConnectionContact = "Devart")]
  public class OracleConnectionManager : CommonConnectionManager
  {
    private const string PasswordKey = "Password";

    internal const string IconResourceName = "Devart.SSIS.Oracle.Images.oracleconnmgr.ico";

    // Constructor
    public OracleConnectionManager()
      : base()
    {
      // Every base member uses this builder, so it has to exist before any property or
      // ConnectionString access.
      connStrBuilder = new OracleConnectionStringBuilder();
    }

    #region Properties
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_UserId")]
    [Category("Security")]
    public string User
    {
      get { return (string)GetPropertyValue("User Id"); }
      set { UpdateProperty("User Id", value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_Password")]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string Password
    {
      // Write-only, so the designer never shows the stored password.
      set { UpdateProperty(PasswordKey, value); }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_Server")]
    [Category("Source")]
    public string Server
    {
      get { return (string)GetPropertyValue("Server"); }
      set { UpdateProperty("Server", value); }
    }

    [Category("Source")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("DbConnectionString_Port")]
    public int Port
    {
      get { return (int)GetPropertyValue("Port"); }
      set { UpdateProperty("Port", value); }
    }

    [Category("Source")]
    [ResDescription("DbConnectionString_Sid")]
    [RefreshProperties(RefreshProperties.All)]
    public string Sid
    {
      get { return (string)GetPropertyValue("Sid"); }
      set { UpdateProperty("Sid", value); }
    }

    [DisplayName("Persist Security Info")]
    [Category("Security")]
    [ResDescription("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    public bool PersistSecurityInfo
    {
      get { return (bool)GetPropertyValue("Persist Security Info"); }
      set { UpdateProperty("Persist Security Info", value); }
    }

    [ResDescription("DbConnectionString_Direct")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public bool Direct
    {
      get { return (bool)GetPropertyValue("Direct"); }
      set { UpdateProperty("Direct", value); }
    }
    #endregion

    #region Override
    internal override ComponentBase Helper
    {
      get { return ConnectionManagerOptions.ConnectionHelper; }
    }

    protected override string PersisitElement
    {
      get { return "OracleConnectionManager"; }
    }

    /// <summary>
    /// A typed view of the shared builder. The cast is valid because the constructor always assigns
    /// an OracleConnectionStringBuilder.
    /// </summary>
    private OracleConnectionStringBuilder SpecConnStrBuilder
    {
      get { return (OracleConnectionStringBuilder)connStrBuilder; }
    }

    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // Only the server is checked here. Other missing settings surface when a connection is
      // attempted.
      if (string.IsNullOrEmpty(Server))
      {
        infoEvents.FireError(0, "OracleConnectionManager", "No Server specified.", string.Empty, 0);
        return DTSExecResult.Failure;
      }
      return DTSExecResult.Success;
    }

    protected override IDbConnection InitializeConnection()
    {
      // Uses the builder's full string, including the password that ConnectionString hides. Each
      // call returns a new connection that has not been opened.
      return new OracleConnection(connStrBuilder.ConnectionString);
    }
    protected override void UpdateConnectionString(string value)
    {
      // Replaces every key, including a password set earlier. Because a string read from
      // ConnectionString has no password, assigning it back clears the password.
      connStrBuilder.ConnectionString = value;
    }

    protected override string GetConnectionString()
    {
      // Works on a copy so that removing the password leaves the stored builder intact. For
      // example, Server=db;User Id=u;Password=x becomes Server=db;User Id=u.
      OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connStrBuilder.ConnectionString);
      builder.Remove(PasswordKey);

      return builder.ConnectionString;
    }

    protected override void LoadSecurityInfoFromXml(XmlElement root)
    {
      XmlNode passwordNode = root.SelectSingleNode(PasswordKey);
      // A missing Password node leaves the builder's current password unchanged.
      if (passwordNode != null)
        Password = passwordNode.InnerText;
    }

    protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
    {
      XmlNode passwordNode = null;
      // An empty or missing password writes no node, so the saved XML then holds no secret.
      if (!String.IsNullOrEmpty(SpecConnStrBuilder.Password))
      {
        passwordNode = CreateSecurityXmlNode(doc, PasswordKey, SpecConnStrBuilder.Password);
        root.AppendChild(passwordNode);
      }
    }
    #endregion
  }
}
