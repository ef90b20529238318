using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>An object-type value written through an OracleObject parameter and read back with its nested object.</summary>
  public class ObjectValueTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ObjectValueTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AnObjectWithANestedObjectIsWrittenAndReadBack()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TYPE TPOINT AS OBJECT (X NUMBER, Y NUMBER)", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TYPE TLABEL AS OBJECT (TEXT VARCHAR2(20), AT TPOINT, SINCE DATE)", connection).ExecuteNonQuery();
        new OracleCommand("CREATE TABLE LABELS (ID NUMBER PRIMARY KEY, LABEL TLABEL)", connection).ExecuteNonQuery();
        OracleObject label = new OracleObject("TLABEL", connection);
        OracleObject point = new OracleObject("TPOINT", connection);
        point["X"] = 3;
        point["Y"] = -4.5m;
        label["TEXT"] = "gate";
        label["AT"] = point;
        label["SINCE"] = new DateTime(2026, 12, 13);
        OracleCommand insert = new OracleCommand("INSERT INTO LABELS VALUES (1, :label)", connection);
        insert.Parameters.Add("label", OracleDbType.Object).Value = label;
        Assert.Equal(1, insert.ExecuteNonQuery());
        new OracleCommand("INSERT INTO LABELS VALUES (2, TLABEL('post', NULL, NULL))", connection).ExecuteNonQuery();
        using (OracleDataReader reader = new OracleCommand("SELECT LABEL FROM LABELS ORDER BY ID", connection).ExecuteReader())
        {
          Assert.Equal(typeof(OracleObject), reader.GetFieldType(0));
          Assert.True(reader.Read());
          OracleObject read = (OracleObject)reader.GetValue(0);
          OracleObject at = (OracleObject)read["AT"];
          Assert.Equal(new object[] { "gate", new DateTime(2026, 12, 13), 3m, -4.5m }, new[] { read["TEXT"], read["SINCE"], at["X"], at["Y"] });
          Assert.True(reader.Read());
          Assert.Equal(DBNull.Value, ((OracleObject)reader.GetValue(0))["AT"]);
        }
      }
    }
  }
}
