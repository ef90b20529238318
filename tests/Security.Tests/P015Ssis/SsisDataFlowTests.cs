using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Devart.SSIS.Oracle;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Security.Tests.P015;
using Xunit;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Security.Tests.P015Ssis
{
  /// <summary>The SSIS jobs run through the stand-in data flow against the stand-in Oracle server.</summary>
  public class SsisDataFlowTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public SsisDataFlowTests(OracleServerFixture server)
    {
      this.server = server;
    }

    private void Execute(params string[] statements)
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        foreach (string sql in statements)
          new OracleCommand(sql, connection).ExecuteNonQuery();
      }
    }

    private List<object[]> Query(string sql)
    {
      List<object[]> rows = new List<object[]>();
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        using (OracleDataReader reader = new OracleCommand(sql, connection).ExecuteReader())
          while (reader.Read())
          {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
          }
      }
      return rows;
    }

    /// <summary>A source on the flow reading sql, with its output columns read from the server as the designer does.</summary>
    private ComponentMetaData AddSource(DataFlow flow, string sql)
    {
      ComponentMetaData source = (ComponentMetaData)flow.Add(new OracleSource());
      OracleConnectionManager manager = new OracleConnectionManager();
      manager.ConnectionString = server.ConnectionString();
      source.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(flow.Package.Connections.Add("Oracle" + flow.GetHashCode(), manager));
      CManagedComponentWrapper design = source.Instantiate();
      design.SetComponentProperty("SelectStatement", sql);
      design.AcquireConnections(null);
      try
      {
        design.ReinitializeMetaData();
      }
      finally
      {
        design.ReleaseConnections();
      }
      return source;
    }

    [Fact]
    public void SourceRowsReachTheOutputWithTheirTypes()
    {
      Execute("CREATE TABLE SSIS_SRC (ID NUMBER(5), NAME VARCHAR2(20))",
        "INSERT INTO SSIS_SRC VALUES (1, 'one')", "INSERT INTO SSIS_SRC VALUES (2, 'two')");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ID, NAME FROM SSIS_SRC ORDER BY ID");
      IDTSOutput100 output = source.OutputCollection[0];
      Assert.Equal(new[] { "ID", "NAME" }, output.OutputColumnCollection.Cast<IDTSOutputColumn100>().Select(c => c.Name));
      Assert.Equal(DataType.DT_WSTR, output.OutputColumnCollection[1].DataType);
      Assert.Equal(20, output.OutputColumnCollection[1].Length);

      flow.Execute();

      List<Dictionary<string, object>> rows = flow.RowsAt(output);
      Assert.Equal(2, rows.Count);
      Assert.Equal("two", rows[1]["NAME"]);
      Assert.Equal(2, Convert.ToInt32(rows[1]["ID"]));
    }

    [Fact]
    public void SourceSqlTakesEachKnownVariableInAnyCulture()
    {
      Execute("CREATE TABLE SSIS_PAY (ENAME VARCHAR2(10), PAY NUMBER(7,2), NOTE VARCHAR2(20))",
        "INSERT INTO SSIS_PAY VALUES ('WARD', 1.25, 'x')", "INSERT INTO SSIS_PAY VALUES ('KING', 1.75, 'x')");
      DataFlow flow = new DataFlow();
      flow.Package.Variables.Add("Limit", false, "User", 1.5m);
      CultureInfo culture = Thread.CurrentThread.CurrentCulture;
      // A culture that writes 1.5 as "1,5".
      Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        // '<@User::Note>' names no variable and is left as it is; the token after it is still replaced.
        ComponentMetaData source = AddSource(flow, "SELECT ENAME FROM SSIS_PAY WHERE NOTE <> '<@User::Note>' AND PAY > <@User::Limit>");
        flow.Execute();
        Assert.Equal("KING", Assert.Single(flow.RowsAt(source.OutputCollection[0]))["ENAME"]);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    /// <summary>A destination on the flow writing into table, each input column mapped to the table's column of its name.</summary>
    private ComponentMetaData AddDestination(DataFlow flow, ComponentMetaData source, string table, OracleDestination component = null)
    {
      ComponentMetaData destination = (ComponentMetaData)flow.Add(component ?? new OracleDestination());
      IDTSInput100 input = destination.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      destination.RuntimeConnectionCollection[0].ConnectionManager = source.RuntimeConnectionCollection[0].ConnectionManager;
      CManagedComponentWrapper design = destination.Instantiate();
      design.SetComponentProperty("TableName", table);
      design.AcquireConnections(null);
      try
      {
        design.ReinitializeMetaData();
      }
      finally
      {
        design.ReleaseConnections();
      }
      IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
      foreach (IDTSVirtualInputColumn100 column in virtualInput.VirtualInputColumnCollection)
      {
        IDTSInputColumn100 inputColumn = design.SetUsageType(input.ID, virtualInput, column.LineageID, DTSUsageType.UT_READONLY);
        inputColumn.ExternalMetadataColumnID = input.ExternalMetadataColumnCollection.Cast<IDTSExternalMetadataColumn100>().Single(c => c.Name == column.Name).ID;
      }
      return destination;
    }

    [Fact]
    public void DestinationWritesRowsByEachOperationAndRedirectsBadOnes()
    {
      Execute("CREATE TABLE SSIS_IN (ID NUMBER(5), NAME VARCHAR2(20))", "CREATE TABLE SSIS_DST (ID NUMBER(5) PRIMARY KEY, NAME VARCHAR2(20))",
        "INSERT INTO SSIS_IN VALUES (1, 'one')", "INSERT INTO SSIS_IN VALUES (2, 'two')");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ID, NAME FROM SSIS_IN");
      ComponentMetaData destination = AddDestination(flow, source, "SSIS_DST");
      CManagedComponentWrapper design = destination.Instantiate();
      Func<string> contents = () => string.Join(",", Query("SELECT ID, NAME FROM SSIS_DST ORDER BY ID").Select(r => Convert.ToInt32(r[0]) + "=" + r[1]));

      flow.Execute();
      Assert.Equal("1=one,2=two", contents());

      Execute("DELETE FROM SSIS_IN", "INSERT INTO SSIS_IN VALUES (3, 'three')");
      design.SetComponentProperty("Operation", DestinationOperation.Insert);
      flow.Execute();
      Assert.Equal("1=one,2=two,3=three", contents());

      Execute("UPDATE SSIS_IN SET NAME = 'THREE'");
      design.SetComponentProperty("Operation", DestinationOperation.Update);
      flow.Execute();
      Assert.Equal("1=one,2=two,3=THREE", contents());

      Execute("UPDATE SSIS_IN SET ID = 1");
      design.SetComponentProperty("Operation", DestinationOperation.Delete);
      flow.Execute();
      Assert.Equal("2=two,3=THREE", contents());

      // A row the table refuses (a second ID 2) goes to the error output with the server's code.
      Execute("UPDATE SSIS_IN SET ID = 2");
      design.SetComponentProperty("Operation", DestinationOperation.Insert);
      destination.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
      flow.Execute();
      Dictionary<string, object> bad = Assert.Single(flow.RowsAt(destination.OutputCollection[0]));
      Assert.Equal(1, bad["ErrorCode"]);
      Assert.Equal("2=two,3=THREE", contents());

      // A bulk insert whose loader refuses a row when it is added: the buffer is then inserted row by
      // row, and the rows the loader held before the refused one go in once.
      Execute("CREATE TABLE SSIS_LOAD (ID NUMBER(5), NAME VARCHAR2(20) NOT NULL)", "DELETE FROM SSIS_IN",
        "INSERT INTO SSIS_IN VALUES (1, 'one')", "INSERT INTO SSIS_IN VALUES (2, NULL)", "INSERT INTO SSIS_IN VALUES (3, 'three')");
      flow = new DataFlow();
      source = AddSource(flow, "SELECT ID, NAME FROM SSIS_IN ORDER BY ID");
      destination = AddDestination(flow, source, "SSIS_LOAD", new CheckingDestination());
      destination.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
      flow.Execute();
      Assert.Equal(2, Convert.ToInt32(Assert.Single(flow.RowsAt(destination.OutputCollection[0]))["ID"]));
      Assert.Equal("1=one,3=three", string.Join(",", Query("SELECT ID, NAME FROM SSIS_LOAD ORDER BY ID").Select(r => Convert.ToInt32(r[0]) + "=" + r[1])));
    }

    /// <summary>A destination whose loader holds the rows until EndLoad and refuses, when it is added, a row with no NAME.</summary>
    private class CheckingDestination : OracleDestination
    {
      protected override Devart.Common.Loader initializeLoader()
      {
        return new CheckingLoader((OracleConnection)connection, Table);
      }
    }

    private class CheckingLoader : Devart.Common.Loader
    {
      private readonly OracleConnection connection;
      private readonly string table;
      private readonly Dictionary<string, object> current = new Dictionary<string, object>();
      private readonly List<object[]> rows = new List<object[]>();

      public CheckingLoader(OracleConnection connection, string table)
      {
        this.connection = connection;
        this.table = table;
      }

      public override void BeginLoad() { rows.Clear(); }

      public override void SetValue(string columnName, object value) { current[columnName] = value; }

      public override void Add()
      {
        if (current["NAME"] == null)
          throw new ArgumentException("NAME takes a value.");
        rows.Add(new[] { current["ID"], current["NAME"] });
      }

      public override void EndLoad()
      {
        foreach (object[] row in rows)
        {
          OracleCommand insert = new OracleCommand("INSERT INTO " + table + " (ID, NAME) VALUES (:id, :name)", connection);
          insert.Parameters.Add("id", row[0]);
          insert.Parameters.Add("name", row[1]);
          insert.ExecuteNonQuery();
        }
        rows.Clear();
      }
    }

    [Fact]
    public void LookupGivesMatchedRowsTheLookedUpColumnAndSendsTheRestToNoMatch()
    {
      Execute("CREATE TABLE SSIS_DEPT (DEPTNO NUMBER(2), DNAME VARCHAR2(14))", "CREATE TABLE SSIS_EMP (ENAME VARCHAR2(10), DEPTNO NUMBER(2))",
        "INSERT INTO SSIS_DEPT VALUES (10, 'ACCOUNTING')", "INSERT INTO SSIS_DEPT VALUES (20, 'RESEARCH')",
        "INSERT INTO SSIS_EMP VALUES ('KING', 10)", "INSERT INTO SSIS_EMP VALUES ('SMITH', 20)", "INSERT INTO SSIS_EMP VALUES ('NOBODY', 99)",
        "INSERT INTO SSIS_EMP VALUES ('CLARK', 10)");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ENAME, DEPTNO FROM SSIS_EMP ORDER BY ENAME");
      ComponentMetaData lookup = (ComponentMetaData)flow.Add(new OracleLookup());
      IDTSInput100 input = lookup.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      lookup.RuntimeConnectionCollection[0].ConnectionManager = source.RuntimeConnectionCollection[0].ConnectionManager;
      CManagedComponentWrapper design = lookup.Instantiate();
      design.SetComponentProperty("Lookup Object", "SSIS_DEPT");
      IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
      IDTSVirtualInputColumn100 deptno = virtualInput.VirtualInputColumnCollection.Cast<IDTSVirtualInputColumn100>().Single(c => c.Name == "DEPTNO");
      IDTSInputColumn100 key = design.SetUsageType(input.ID, virtualInput, deptno.LineageID, DTSUsageType.UT_READONLY);
      design.SetInputColumnProperty(input.ID, key.ID, "ReferenceColumn", "DEPTNO");
      IDTSOutput100 match = lookup.OutputCollection[0];
      design.AcquireConnections(null);
      try
      {
        IDTSOutputColumn100 dname = design.InsertOutputColumnAt(match.ID, 0, "DNAME", "");
        design.SetOutputColumnProperty(match.ID, dname.ID, "SourceColumn", "DNAME");
        Assert.Equal(DataType.DT_WSTR, dname.DataType);
      }
      finally
      {
        design.ReleaseConnections();
      }

      flow.Execute();

      Assert.Equal(new[] { "CLARK=ACCOUNTING", "KING=ACCOUNTING", "SMITH=RESEARCH" }, flow.RowsAt(match).Select(r => r["ENAME"] + "=" + r["DNAME"]));
      Assert.Equal("NOBODY", Assert.Single(flow.RowsAt(lookup.OutputCollection[1]))["ENAME"]);

      // A key of the date-with-time type (DT_DATE) is looked up with its time, fractions of a second too.
      Execute("CREATE TABLE SSIS_SHIFT (STARTS TIMESTAMP, CREW VARCHAR2(10))", "CREATE TABLE SSIS_CALL (STARTS TIMESTAMP)",
        "INSERT INTO SSIS_SHIFT VALUES ('2024-01-02 10:20:30.5', 'NIGHT')", "INSERT INTO SSIS_CALL VALUES ('2024-01-02 10:20:30.5')");
      flow = new DataFlow();
      source = AddSource(flow, "SELECT STARTS FROM SSIS_CALL");
      source.OutputCollection[0].OutputColumnCollection[0].SetDataTypeProperties(DataType.DT_DATE, 0, 0, 0, 0);
      lookup = (ComponentMetaData)flow.Add(new OracleLookup());
      input = lookup.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      lookup.RuntimeConnectionCollection[0].ConnectionManager = source.RuntimeConnectionCollection[0].ConnectionManager;
      design = lookup.Instantiate();
      design.SetComponentProperty("Lookup Object", "SSIS_SHIFT");
      virtualInput = input.GetVirtualInput();
      key = design.SetUsageType(input.ID, virtualInput, virtualInput.VirtualInputColumnCollection[0].LineageID, DTSUsageType.UT_READONLY);
      design.SetInputColumnProperty(input.ID, key.ID, "ReferenceColumn", "STARTS");
      match = lookup.OutputCollection[0];
      design.AcquireConnections(null);
      try
      {
        design.SetOutputColumnProperty(match.ID, design.InsertOutputColumnAt(match.ID, 0, "CREW", "").ID, "SourceColumn", "CREW");
      }
      finally
      {
        design.ReleaseConnections();
      }

      flow.Execute();

      Assert.Equal("NIGHT", Assert.Single(flow.RowsAt(match))["CREW"]);
    }

    [Fact]
    public void LookupRedirectsEveryRowWhenItsQueryFails()
    {
      Execute("CREATE TABLE SSIS_REGION (DEPTNO NUMBER(2), REGION VARCHAR2(10))", "CREATE TABLE SSIS_CLERK (ENAME VARCHAR2(10), DEPTNO NUMBER(2))",
        "INSERT INTO SSIS_CLERK VALUES ('ADAMS', 20)", "INSERT INTO SSIS_CLERK VALUES ('JAMES', 30)", "INSERT INTO SSIS_CLERK VALUES ('MILLER', 10)");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ENAME, DEPTNO FROM SSIS_CLERK ORDER BY ENAME");
      ComponentMetaData lookup = (ComponentMetaData)flow.Add(new OracleLookup());
      IDTSInput100 input = lookup.InputCollection[0];
      flow.Connect(source.OutputCollection[0], input);
      lookup.RuntimeConnectionCollection[0].ConnectionManager = source.RuntimeConnectionCollection[0].ConnectionManager;
      CManagedComponentWrapper design = lookup.Instantiate();
      design.SetComponentProperty("Lookup Object", "SSIS_REGION");
      IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
      IDTSVirtualInputColumn100 deptno = virtualInput.VirtualInputColumnCollection.Cast<IDTSVirtualInputColumn100>().Single(c => c.Name == "DEPTNO");
      IDTSInputColumn100 key = design.SetUsageType(input.ID, virtualInput, deptno.LineageID, DTSUsageType.UT_READONLY);
      design.SetInputColumnProperty(input.ID, key.ID, "ReferenceColumn", "DEPTNO");
      IDTSOutput100 match = lookup.OutputCollection[0];
      design.AcquireConnections(null);
      try
      {
        IDTSOutputColumn100 region = design.InsertOutputColumnAt(match.ID, 0, "REGION", "");
        design.SetOutputColumnProperty(match.ID, region.ID, "SourceColumn", "REGION");
      }
      finally
      {
        design.ReleaseConnections();
      }
      // The lookup table is gone when the flow runs, so the lookup query fails; with the rows set
      // to be redirected, each of them reaches the error output.
      Execute("DROP TABLE SSIS_REGION");
      input.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;

      flow.Execute();

      Assert.Equal(new[] { "ADAMS", "JAMES", "MILLER" }, flow.RowsAt(lookup.OutputCollection[2]).Select(r => r["ENAME"]));
      Assert.Empty(flow.RowsAt(match));
    }

    [Fact]
    public void LookupEditorTakesAKeyPairAndALookedUpColumnOnOk()
    {
      Execute("CREATE TABLE SSIS_LOC (DEPTNO NUMBER(2), LOC VARCHAR2(13))", "CREATE TABLE SSIS_STAFF (ENAME VARCHAR2(10), DEPTNO NUMBER(2))");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ENAME, DEPTNO FROM SSIS_STAFF");
      ComponentMetaData lookup = (ComponentMetaData)flow.Add(new OracleLookup());
      flow.Connect(source.OutputCollection[0], lookup.InputCollection[0]);
      lookup.RuntimeConnectionCollection[0].ConnectionManager = source.RuntimeConnectionCollection[0].ConnectionManager;
      lookup.RuntimeConnectionCollection[0].ConnectionManagerID = flow.Package.Connections.Cast<ConnectionManager>().Single().ID;
      lookup.CustomPropertyCollection["Lookup Object"].Value = "SSIS_LOC";

      EventHandler idle = null;
      idle = delegate
      {
        System.Windows.Forms.Form editor = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (editor == null)
          return;
        System.Windows.Forms.Application.Idle -= idle;
        System.Windows.Forms.CheckedListBox columns = (System.Windows.Forms.CheckedListBox)editor.Controls.Find("clbLookup", true).Single();
        columns.SetItemChecked(columns.Items.Cast<object>().Select(o => o.ToString()).ToList().IndexOf("LOC"), true);
        ((System.Windows.Forms.DataGridView)editor.Controls.Find("dgViewConstraint", true).Single()).Rows.Add("DEPTNO", "DEPTNO");
        ((System.Windows.Forms.Button)editor.Controls.Find("btOk", true).Single()).PerformClick();
      };
      System.Windows.Forms.Application.Idle += idle;
      try
      {
        Assert.True(DesignerHost.EditComponent(flow, lookup, new System.ComponentModel.Design.ServiceContainer()));
      }
      finally
      {
        System.Windows.Forms.Application.Idle -= idle;
      }
      IDTSInputColumn100 key = Assert.Single(lookup.InputCollection[0].InputColumnCollection.Cast<IDTSInputColumn100>());
      Assert.Equal("DEPTNO", key.CustomPropertyCollection["ReferenceColumn"].Value);
      IDTSOutputColumn100 loc = Assert.Single(lookup.OutputCollection[0].OutputColumnCollection.Cast<IDTSOutputColumn100>());
      Assert.Equal("LOC", loc.CustomPropertyCollection["SourceColumn"].Value);
      Assert.Equal(13, loc.Length);
    }

    [Fact]
    public void SourceEditorWritesTheNewSqlAndRereadsTheColumnsOnOk()
    {
      Execute("CREATE TABLE SSIS_BONUS (ENAME VARCHAR2(10), COMM NUMBER(7,2))", "INSERT INTO SSIS_BONUS VALUES ('ALLEN', 300)");
      DataFlow flow = new DataFlow();
      ComponentMetaData source = AddSource(flow, "SELECT ENAME FROM SSIS_BONUS");
      source.RuntimeConnectionCollection[0].ConnectionManagerID = flow.Package.Connections.Cast<ConnectionManager>().Single().ID;

      string shown = null;
      string[] previewed = null;
      EventHandler idle = null;
      idle = delegate
      {
        System.Windows.Forms.Form editor = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (editor == null)
          return;
        System.Windows.Forms.Application.Idle -= idle;
        System.Windows.Forms.Control sql = editor.Controls.Find("syntaxtEditQueryEditor", true).Single();
        shown = sql.Text;
        sql.Text = "SELECT ENAME, COMM FROM SSIS_BONUS";
        // The query's preview shows its rows in a dialog of its own.
        EventHandler previewIdle = null;
        previewIdle = delegate
        {
          System.Windows.Forms.Form preview = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && f.Text == "Preview Query Results");
          if (preview == null)
            return;
          System.Windows.Forms.Application.Idle -= previewIdle;
          System.Windows.Forms.DataGridView grid = preview.Controls.OfType<System.Windows.Forms.DataGridView>().Single();
          previewed = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
          preview.Close();
        };
        System.Windows.Forms.Application.Idle += previewIdle;
        ((System.Windows.Forms.ToolStrip)editor.Controls.Find("toolStripSqlEditor", true).Single()).Items["toolStripButtonExecuteQuery"].PerformClick();
        ((System.Windows.Forms.Button)editor.Controls.Find("btOk", true).Single()).PerformClick();
      };
      System.Windows.Forms.Application.Idle += idle;
      try
      {
        Assert.True(DesignerHost.EditComponent(flow, source, new System.ComponentModel.Design.ServiceContainer()));
      }
      finally
      {
        System.Windows.Forms.Application.Idle -= idle;
      }
      Assert.Equal("SELECT ENAME FROM SSIS_BONUS", shown);
      Assert.Equal(new[] { "ALLEN=300" }, previewed);
      Assert.Equal("SELECT ENAME, COMM FROM SSIS_BONUS", source.CustomPropertyCollection["SelectStatement"].Value);
      IDTSOutputColumn100 comm = source.OutputCollection[0].OutputColumnCollection[1];
      Assert.Equal("COMM", comm.Name);
      Assert.Equal(DataType.DT_NUMERIC, comm.DataType);
      Assert.Equal(2, comm.Scale);
    }
  }
}
