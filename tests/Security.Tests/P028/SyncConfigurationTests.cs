using System;
using System.Data.Odbc;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Base;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Security.Tests.P028
{
	public class SyncConfigurationTests
	{
		[Fact]
		public void ScopeConfigurationWrittenAsXmlReadsBack()
		{
			var adapter = new SyncProviderAdapterConfiguration { TableName = "\"ORDERS\"", GlobalTableName = "Orders", SelectChangesProcName = "ORDERS_selectchanges", DeleteMetadataProcName = "ORDERS_delmeta", FilterClause = "side.REGION = :region" };
			adapter.Columns.Add(new DbSyncColumnDescription { UnquotedName = "ID", Type = "NUMBER", Size = "10" });
			adapter.Columns.Add(new DbSyncColumnDescription { UnquotedName = "REGION", Type = "VARCHAR2", Size = "20", IsNullable = true });
			adapter.FilterColumns.Add("REGION");
			adapter.FilterParameters.Add(new SyncProviderFilterParameter(new OdbcParameter("region", "EU")));
			var config = new SyncProviderScopeConfiguration { IsTemplate = true, ConfigurationId = Guid.NewGuid() };
			config.AdapterConfigurations.Add(new SyncProviderAdapterConfiguration { TableName = "\"ITEMS\"", GlobalTableName = "Items" });
			config.AdapterConfigurations.Add(adapter);

			string xml = SyncUtils.SerializeObject(config);
			Assert.DoesNotContain("ConfigurationId", xml);
			// An element this version does not know is kept when the configuration is read.
			xml = xml.Replace("</SyncProviderScopeConfiguration>", "<Later a=\"1\" /></SyncProviderScopeConfiguration>");

			SyncProviderScopeConfiguration read = SyncUtils.DeserializeObject<SyncProviderScopeConfiguration>(xml);
			Assert.True(read.IsTemplate);
			Assert.Equal(Guid.Empty, read.ConfigurationId);
			Assert.Equal("Later", Assert.Single(read.UnmappedElements).Name);
			SyncProviderAdapterConfiguration orders = read.AdapterConfigurations["Orders"];
			Assert.Equal("\"ORDERS\"", orders.TableName);
			Assert.Equal("ORDERS_selectchanges", orders.SelectChangesProcName);
			Assert.Equal("ORDERS_delmeta", orders.DeleteMetadataProcName);
			Assert.Equal("side.REGION = :region", orders.FilterClause);
			Assert.Equal(new[] { "ID", "REGION" }, new[] { orders.Columns[0].UnquotedName, orders.Columns[1].UnquotedName });
			Assert.True(orders.Columns[1].IsNullable);
			Assert.Equal("20", orders.Columns[1].Size);
			Assert.Equal("REGION", Assert.Single(orders.FilterColumns));
			Assert.Equal("region", orders.FilterParameters[0].ParameterName);
			Assert.Equal("EU", orders.FilterParameters[0].Value);
		}

		[Fact]
		public void AdapterLookupByGlobalName()
		{
			var adapters = new SyncProviderAdapterConfigurationCollection { new SyncProviderAdapterConfiguration { GlobalTableName = "Items" } };
			Assert.Null(adapters["items"]);
			Assert.Throws<ArgumentException>(() => adapters[""]);
		}

		[Fact]
		public void ScopeParametersKeepTheirValueTypes()
		{
			var table = new SyncProviderAdapterParameters { TableName = "ORDERS" };
			table.FilterParameters.Add(new SyncProviderFilterParameter(new OdbcParameter("minId", 5)));
			var scope = new SyncProviderScopeParameters();
			scope.AdapterParameters.Add(table);

			var read = SyncUtils.DeserializeObject<SyncProviderScopeParameters>(SyncUtils.SerializeObject(scope));
			SyncProviderAdapterParameters t = Assert.Single(read.AdapterParameters);
			Assert.Equal("ORDERS", t.TableName);
			Assert.Equal("minId", t.FilterParameters[0].ParameterName);
			Assert.Equal(5, t.FilterParameters[0].Value);
		}

		[Fact]
		public void SchemaVersionsCompareByMajorThenMinor()
		{
			Assert.True(new DbSyncSchemaInfo(2, 0, null) > new DbSyncSchemaInfo(1, 9, null));
			Assert.True(new DbSyncSchemaInfo(1, 2, null) < new DbSyncSchemaInfo(1, 3, null));
			Assert.True(new DbSyncSchemaInfo(2, 1, "a") == new DbSyncSchemaInfo(2, 1, "b"));
			Assert.Equal("2.1.a", new DbSyncSchemaInfo(2, 1, "a").ToString());
			Assert.Throws<ArgumentNullException>(() => new DbSyncSchemaInfo(2, 1, null).Equals("2.1"));
		}
	}
}
