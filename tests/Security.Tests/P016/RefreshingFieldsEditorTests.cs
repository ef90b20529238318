using System.Drawing.Design;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The command builder's refreshing-fields editor over a select on the stand-in server, and the INSERT text the fields give.</summary>
  [Collection("Windows")]
  public class RefreshingFieldsEditorTests
  {
    sealed class Context : ITypeDescriptorContext
    {
      public object Instance { get; set; }
      public IContainer Container { get { return null; } }
      public PropertyDescriptor PropertyDescriptor { get { return null; } }
      public bool OnComponentChanging() { return true; }
      public void OnComponentChanged() { }
      public object GetService(Type serviceType) { return null; }
    }

    [Fact]
    public void EditorOffersTheSelectsColumnsAndTheInsertReturnsTheCheckedOnes()
    {
      string file = Path.Combine(Path.GetTempPath(), "refresh-" + Guid.NewGuid().ToString("N") + ".db");
      using (OracleServer.OracleListener listener = new OracleServer.OracleListener(0, file, "scott/tiger"))
      {
        listener.Start();
        using (OracleConnection connection = new OracleConnection("Direct=true;Server=127.0.0.1;Port=" + listener.Port + ";SID=orcl;User Id=scott;Password=tiger"))
        {
          connection.Open();
          new OracleCommand("CREATE TABLE DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14), LOC VARCHAR2(13) DEFAULT 'HQ')", connection).ExecuteNonQuery();
          OracleCommandBuilder builder = new OracleCommandBuilder(new OracleDataAdapter("SELECT DEPTNO, DNAME, LOC FROM DEPT", connection));
          builder.RefreshingFields = "DNAME";
          EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer());

          service.Pick = "LOC";
          builder.RefreshingFields = (string)((UITypeEditor)TypeDescriptor.GetProperties(builder)["RefreshingFields"].GetEditor(typeof(UITypeEditor))).EditValue(new Context { Instance = builder }, service, builder.RefreshingFields);
          Assert.Equal(new[] { "DEPTNO", "DNAME", "LOC" }, service.Offered);
          Assert.Equal("DNAME;LOC", builder.RefreshingFields);

          OracleCommand insert = (OracleCommand)builder.GetInsertCommand(true);
          Assert.StartsWith("INSERT INTO \"DEPT\" (\"DEPTNO\", \"DNAME\", \"LOC\") VALUES (", insert.CommandText);
          Assert.EndsWith(" RETURNING \"DNAME\", \"LOC\" INTO :r0, :r1", insert.CommandText);
          // Running it waits for the stand-in: it answers RETURNING ... INTO with ORA-00900.
        }
      }
      File.Delete(file);
    }
  }
}
