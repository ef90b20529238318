using System.Collections.Generic;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleLoader loads rows into a table of the stand-in server in batches.</summary>
  public class LoaderLoadTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public LoaderLoadTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void LoadsRowsInBatchesSizedByTheBufferAndReportsProgress()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE LOADED (ID NUMBER(10), NAME VARCHAR2(20))", connection).ExecuteNonQuery();
        OracleLoader loader = new OracleLoader(null, connection, OracleLoaderOptions.KeepConstraints);
        loader.SetTableName("LOADED");
        loader.Columns.Add("ID", OracleDbType.Number);
        loader.Columns.Add("NAME", OracleDbType.VarChar, 20);
        // One row takes 22 (NUMBER) + 4000 (VARCHAR2 without a length) bytes: 2 rows a batch.
        loader.BufferSize = 8100;
        loader.SetNotifyAfter(2);
        List<int> progress = new List<int>();
        loader.AddNotifyHandler((sender, e) => progress.Add(e.Count));
        loader.Open();
        for (int i = 1; i <= 5; i++)
        {
          loader.SetParameterValue("ID", i);
          loader.SetParameterValue(1, "row " + i);
          loader.NextRow();
        }
        loader.EndLoad();
        Assert.Equal(2, loader.BatchSize);
        Assert.Equal(new[] { 2, 2 }, progress);
        using (OracleDataReader reader = new OracleCommand("SELECT ID, NAME FROM LOADED ORDER BY ID", connection).ExecuteReader())
        {
          for (int i = 1; i <= 5; i++)
          {
            Assert.True(reader.Read());
            Assert.Equal(i, System.Convert.ToInt32(reader.GetValue(0)));
            Assert.Equal("row " + i, reader.GetString(1));
          }
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void LoadsWhileKeepingBothKindsOfForeignKeys()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE LOADED_KEPT (ID NUMBER(10))", connection).ExecuteNonQuery();
        // With both foreign-key options only the primary-key part of the constraint toggling is left.
        OracleLoader loader = new OracleLoader(null, connection, OracleLoaderOptions.KeepForeignKeys | OracleLoaderOptions.KeepSelfReferencingForeignKeys);
        loader.SetTableName("LOADED_KEPT");
        loader.Columns.Add("ID", OracleDbType.Number);
        loader.Open();
        loader.SetParameterValue("ID", 7);
        loader.NextRow();
        loader.EndLoad();
        Assert.Equal(7, System.Convert.ToInt32(new OracleCommand("SELECT ID FROM LOADED_KEPT", connection).ExecuteScalar()));
      }
    }
  }
}
