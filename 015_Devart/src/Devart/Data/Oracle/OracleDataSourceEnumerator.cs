namespace Devart.Data.Oracle {
	using System.Data;
	using System.Data.Common;

	internal sealed class OracleDataSourceEnumerator : DbDataSourceEnumerator
	{
		private static OracleDataSourceEnumerator instance;

		// <summary>Returns information about the reachable Oracle data sources.</summary>
		public override DataTable GetDataSources()
		{
			// An empty server name is passed through. The columns are created even when no source
			// is found, so callers always get the same schema.
			return this.BuildDataSourceTable("");
		}

		// <summary>Returns information about the Oracle data sources found for the specified server.</summary>
		// <param name="A_0">The name of the server to look up.</param>
		public DataTable BuildDataSourceTable(string A_0)
		{
			DataTable dataTable = new DataTable("datasource");
			DataColumn dataColumn = new DataColumn("InstanceName", typeof(string));
			DataColumn dataColumn2 = new DataColumn("ServerName", typeof(string));
			DataColumn dataColumn3 = new DataColumn("ServiceName", typeof(string));
			DataColumn dataColumn4 = new DataColumn("Protocol", typeof(string));
			DataColumn dataColumn5 = new DataColumn("Port", typeof(string));
			dataTable.Columns.Add(dataColumn);
			dataTable.Columns.Add(dataColumn2);
			dataTable.Columns.Add(dataColumn3);
			dataTable.Columns.Add(dataColumn4);
			dataTable.Columns.Add(dataColumn5);
			foreach (DataSourceInfo current in TnsNamesReader.ReadDataSources(A_0))
			{
				DataRow dataRow = dataTable.NewRow();
				dataRow["InstanceName"] = current.InstanceName;
				dataRow["ServerName"] = current.ServerName;
				dataRow["ServiceName"] = current.ServiceName;
				dataRow["Protocol"] = current.Protocol;
				dataRow["Port"] = current.Port;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}

		// <summary>Gets the shared enumerator instance.</summary>
		public static OracleDataSourceEnumerator GetInstance()
		{
			// The instance is created lazily with no locking, so concurrent first calls may create
			// more than one instance.
			if (instance == null)
			{
				instance = new OracleDataSourceEnumerator();
			}
			return instance;
		}
	}
}

namespace Devart.Data.Oracle {
	// <summary>
	// Describes a data source found by the enumerator.
	// </summary>
	internal class DataSourceInfo
	{
		public string InstanceName;

		public string ServerName;

		public string ServiceName;

		public string Protocol;

		public string Port;

		/// <summary>
		/// Every field starts as an empty string, never null, so rows built from an instance have
		/// no null cells.
		/// </summary>
		public DataSourceInfo()
		{
			this.InstanceName = string.Empty;
			this.ServerName = string.Empty;
			this.ServiceName = string.Empty;
			this.Protocol = string.Empty;
			this.Port = string.Empty;
		}
	}
}

namespace Devart.Data.Oracle {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;

	// <summary>The data sources named in tnsnames.ora (in TNS_ADMIN, else in ORACLE_HOME/network/admin).</summary>
	internal static class TnsNamesReader
	{
		// <summary>Each "alias = (DESCRIPTION = ...)" entry whose HOST is the server given, or all entries for an empty name.</summary>
		internal static List<DataSourceInfo> ReadDataSources(string server)
		{
			List<DataSourceInfo> sources = new List<DataSourceInfo>();
			string home = Environment.GetEnvironmentVariable("ORACLE_HOME");
			string dir = Environment.GetEnvironmentVariable("TNS_ADMIN");
			if (string.IsNullOrEmpty(dir) && !string.IsNullOrEmpty(home))
				dir = Path.Combine(Path.Combine(home, "network"), "admin");
			if (string.IsNullOrEmpty(dir) || !File.Exists(Path.Combine(dir, "tnsnames.ora")))
				return sources;
			string text = Regex.Replace(File.ReadAllText(Path.Combine(dir, "tnsnames.ora")), "#[^\n]*", "");
			// An entry starts at the beginning of a line; its indented or parenthesised body runs to the next one.
			foreach (Match entry in Regex.Matches(text, @"^([^\s=()]+)\s*=\s*(\([\s\S]*?)(?=^[^\s=()]+\s*=|\z)", RegexOptions.Multiline))
			{
				DataSourceInfo info = new DataSourceInfo();
				string body = entry.Groups[2].Value;
				info.InstanceName = entry.Groups[1].Value;
				info.ServerName = Value(body, "HOST");
				info.ServiceName = Value(body, "SERVICE_NAME");
				if (info.ServiceName.Length == 0)
					info.ServiceName = Value(body, "SID");
				info.Protocol = Value(body, "PROTOCOL");
				info.Port = Value(body, "PORT");
				if (string.IsNullOrEmpty(server) || string.Equals(info.ServerName, server, StringComparison.OrdinalIgnoreCase))
					sources.Add(info);
			}
			return sources;
		}

		private static string Value(string body, string key)
		{
			Match match = Regex.Match(body, @"\(\s*" + key + @"\s*=\s*([^)\s]+)", RegexOptions.IgnoreCase);
			return match.Success ? match.Groups[1].Value : string.Empty;
		}
	}
}
