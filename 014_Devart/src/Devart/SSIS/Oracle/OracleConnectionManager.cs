/*
 * Oracle connection manager for SSIS built on the shared base class. It fills the base's builder
 * with an OracleConnectionStringBuilder and maps designer properties such as User, Server, Port,
 * Sid and Direct onto builder keywords. The password is kept apart from the visible connection
 * string: the ConnectionString getter drops it, package XML stores it in its own node flagged as
 * sensitive, and loading restores it after the rest of the string. Connections opened at run time
 * use the builder's full text, password included. Validation fails only when no server is given.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Attributes;
using Devart.Data.Oracle;
using System.Data;

namespace Devart.SSIS.Oracle
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DtsConnection(ConnectionType = "DevartOracle", DisplayName = "Devart Oracle Connection Manager", Description = "Devart Connection manager for Oracle connections", IconResource = "Devart.SSIS.Oracle.Images.oracleconnmgr.ico", UITypeName = "Devart.SSIS.Oracle.Design.OracleConnectionManagerUI,Devart.SSIS.Oracle, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701", LocalizationType = typeof(OracleConnectionManager), ConnectionContact = "Devart")]
	public class OracleConnectionManager : CommonConnectionManager
	{
        private const string sPassword = "Password";
        internal const string IconResourcePath = "Devart.SSIS.Oracle.Images.oracleconnmgr.ico";

        public OracleConnectionManager()
		{
			// Creates the builder before any property accessor runs, since each accessor reads or
			// writes this instance.
			connStrBuilder = new OracleConnectionStringBuilder();
		}
		#region Properties

        [ResDescription("DbConnectionString_UserId")]
		[RefreshProperties(RefreshProperties.All)]
        [Category("Security")]
		public string User
		{
			get
			{
				// Property names are passed through as connection-string keywords, so User maps to
				// the User Id key.
				return (string)GetPropertyValue("User Id");
			}
			set
			{
				UpdateProperty("User Id", value);
			}
		}

        [RefreshProperties(RefreshProperties.All)]
        [ResDescription("DbConnectionString_Password")]
        [PasswordPropertyText(true)]
        [Category("Security")]
        public string Password
        {
            // Write-only; when saving, the password is read back only through the typed builder.
            set
            {
                UpdateProperty(sPassword, value);
            }
        }

        [Category("Source")]
        [ResDescription("DbConnectionString_Server")]
		[RefreshProperties(RefreshProperties.All)]
        public string Server
        {
            get
            {
                return (string)GetPropertyValue("Server");
            }
            set
            {
                UpdateProperty("Server", value);
            }
        }

		[ResDescription("DbConnectionString_Port")]
        [Category("Source")]
		[RefreshProperties(RefreshProperties.All)]
		public int Port
		{
			get
			{
				// The stored value is unboxed to int, so the builder must hold an int for this
				// key.
				return (int)GetPropertyValue("Port");
			}
			set
			{
				UpdateProperty("Port", value);
			}
		}

		[ResDescription("DbConnectionString_Sid")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Source")]
		public string Sid
		{
			get
			{
				return (string)GetPropertyValue("Sid");
			}
			set
			{
				UpdateProperty("Sid", value);
			}
		}

		[ResDescription("DbConnectionString_PersistSecurityInfo")]
        [DisplayName("Persist Security Info")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Security")]
		public bool PersistSecurityInfo
		{
			get
			{
				return (bool)GetPropertyValue("Persist Security Info");
			}
			set
			{
				UpdateProperty("Persist Security Info", value);
			}
		}

		[ResDescription("DbConnectionString_Direct")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Initialization")]
		public bool Direct
		{
			get
			{
				return (bool)GetPropertyValue("Direct");
			}
			set
			{
				UpdateProperty("Direct", value);
			}
		}

		#endregion

        internal override Devart.SSIS.Common.SsisComponentBase Helper
        {
            get
            {
                return OracleHelpers.Instance;
            }
        }

        protected override string PersisitElement
        {
            get
            {
                return "OracleConnectionManager";
            }
        }

		#region Helpers

        private OracleConnectionStringBuilder SpecConnStrBuilder
        {
            get 
            { 
                // Typed view of the base builder, valid because the constructor assigns an
                // OracleConnectionStringBuilder.
                return (OracleConnectionStringBuilder)connStrBuilder;
            }
        }

		#endregion

		#region Overrides

		public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
		{
			// Only the server is checked; an empty user, port or Sid still passes.
			if (string.IsNullOrEmpty(this.Server))
			{
				infoEvents.FireError(0, "OracleConnectionManager", "No Server specified.", string.Empty, 0);
				return DTSExecResult.Failure;
			}
			return DTSExecResult.Success;
		}

		protected override IDbConnection InitializeConnection()
		{
			// Uses the builder's full text, so the password is included here even though the
			// ConnectionString property hides it.
			return new OracleImplConnection(connStrBuilder.ConnectionString);
		}

		protected override void UpdateConnectionString(string value)
		{
			// Replaces every keyword in the builder, the password included; for example, assigning
			// "Server=db;User Id=u" clears a password set earlier.
			connStrBuilder.ConnectionString = value; 
		}

		protected override string GetConnectionString()
		{
			// Works on a copy so removing the password leaves the stored builder intact; for
			// example, "User Id=u;Password=p;Server=db" comes back without its Password entry.
			OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connStrBuilder.ConnectionString);
            builder.Remove(sPassword);
			return builder.ConnectionString;
		}

        protected override void LoadSecurityInfoFromXml(XmlElement root)
        {
            // Goes through the Password property, which writes the Password keyword into the
            // builder.
            XmlNode passwordNode = root.SelectSingleNode(sPassword);
            if (passwordNode != null)
                Password = passwordNode.InnerText;
        }

        protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
        {
            XmlNode passwordNode = null;
            // An empty or unset password writes no node, so on loading, the builder's password
            // stays as the connection string set it.
            if (!string.IsNullOrEmpty(SpecConnStrBuilder.Password))
            {
                passwordNode = CreateSecurityXmlNode(doc, sPassword, SpecConnStrBuilder.Password);
                root.AppendChild(passwordNode);
            }
        }        

#endregion
    }
}
