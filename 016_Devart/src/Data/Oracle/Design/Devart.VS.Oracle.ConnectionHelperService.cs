/*
 * Oracle version of the shared connection helper service: it creates Oracle connections,
 * connection string builders and the connection editor form, reports the provider name and GUID,
 * loads connections from the database tools service and clears passwords from connection strings.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Devart.Common.Design;
using Devart.Common;
using System.Data.Common;
using Microsoft.Data.ConnectionUI;

namespace Devart.Data.Oracle.Design
{
	internal class OracleConnectionHelperService : Devart.Common.Design.ConnectionHelperService
	{
		public OracleConnectionHelperService(IServiceProvider sp) : base(sp, null) {}

		public OracleConnectionHelperService(IServiceProvider sp, IIdeProject ideProject) : base(sp, ideProject) {}

		public override DbConnection CreateConnection()
		{
			return new OracleConnection();
		}

		public override ConnectionEditorForm CreateEditorForm(object connection)
		{
			return new OracleConnectionEditorForm(connection);
		}

		public static string ProviderGuidText = "{0BD2B57F-BED8-441D-A0D2-1999C7F41123}";

		public override Guid ProviderGuid
		{
			get
			{
				// Parses the GUID text again on each call.
				return new Guid(ProviderGuidText);
			}
		}

		public override bool SupportsDbTools
		{
			get
			{
				return true;
			}
		}
		
		public override string ProviderName
		{
			get
			{
				return "Devart.Data.Oracle";
			}
		}

		public override string GetConnectionName(DbConnection connection)
		{
			// The as cast yields null for a connection that is not an OracleConnection, so only
			// Oracle connections can be passed.
			return (connection as OracleConnection).Name;
		}

		public override void LoadConnections(ArrayList connectionsList)
		{
			// Fills the list only when it is given, a service provider exists and the database
			// tools service is available; otherwise the list is left as it was.
			if (connectionsList != null && serviceProvider != null
				&& DatabaseTools.IsServiceAvailable(serviceProvider, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
			{
				DatabaseTools.GetConnections(serviceProvider, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid, connectionsList);
			}
		}

		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new OracleConnectionStringBuilder();
		}

		public override string MaskSecrets(string connectionString)
		{
			// Rebuilds the string through the builder with the password, proxy password and OCI
			// session pool password set to empty, so the result may differ in key order or format
			// from the input.
			OracleConnectionStringBuilder strBuilder = new OracleConnectionStringBuilder(connectionString);

			strBuilder.Password = string.Empty;
			strBuilder.ProxyPassword = string.Empty;
			strBuilder.OciSessionPoolPassword = string.Empty;

			return strBuilder.ToString();
		}
	}
}
