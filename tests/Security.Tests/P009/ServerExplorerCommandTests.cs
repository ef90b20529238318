using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Security.Tests.P015;
using Security.Tests.P016;
using Xunit;

namespace Security.Tests.P009
{
  [Collection("Windows")]
  public class ServerExplorerCommandTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ServerExplorerCommandTests(OracleServerFixture server) { this.server = server; }

    // Server Explorer's commands on an Oracle connection: the view support's bindings give the
    // provider's handler; Execute on a package procedure listed by the enumerator asks for its
    // parameters in the parameters form, runs it and reports it; New Query is offered on the connection.
    [Fact]
    public void ExecuteRunsAPackageProcedureWithTheParametersOfItsForm()
    {
      OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      support.Initialize(new OracleConnection());
      DataConnection connection = new DataConnection(support, server.ConnectionString());
      support.Open(false);
      OracleConnection oracle = (OracleConnection)support.ProviderObject;
      new OracleCommand("CREATE TABLE SE_EMP (EMPNO NUMBER(4), SAL NUMBER(7,2), DEPTNO NUMBER(2))", oracle).ExecuteNonQuery();
      new OracleCommand("INSERT INTO SE_EMP VALUES (1, 1000, 10)", oracle).ExecuteNonQuery();
      new OracleCommand("CREATE PACKAGE SE_PKG AS PROCEDURE RAISE_SAL(P_DEPTNO IN NUMBER, P_PCT IN NUMBER); END SE_PKG;", oracle).ExecuteNonQuery();
      new OracleCommand(@"CREATE PACKAGE BODY SE_PKG AS PROCEDURE RAISE_SAL(P_DEPTNO IN NUMBER, P_PCT IN NUMBER) IS
  BEGIN UPDATE SE_EMP SET SAL = SAL + SAL * P_PCT / 100 WHERE DEPTNO = P_DEPTNO; END; END SE_PKG;", oracle).ExecuteNonQuery();

      ServiceContainer services = new ServiceContainer();
      services.AddService(typeof(IUIService), new DesignerVerbTests.UiService());
      DataViewHierarchyAccessor accessor = new DataViewHierarchyAccessor(connection, services);
      int node = 0;
      using (DataReader procedures = connection.EnumerateObjects(new OracleDataObjectSupport(), "PackageProcedures", new object[] { "SCOTT", "SE_PKG" }))
        while (procedures.Read())
          node = accessor.AddNode("PackageProcedures", new Dictionary<string, object> { { "Name", procedures.GetItem("Name") }, { "Package", procedures.GetItem("Package") } });
      Assert.Equal("RAISE_SAL", accessor.GetNodeName(node));

      OleCommand execute = new OleCommand(new System.Guid("501822E1-B5AF-11d0-B4DC-00A0C91506EF"), 0x3062);
      DataViewCommandHandler handler = new OracleDataViewSupport().CreateCommandHandler("PackageProcedure", execute, accessor);
      Assert.True(handler.GetCommandStatus(new[] { node }, execute, OleCommandTextType.None, new OleCommandStatus()).Enabled);
      string[] parameters = null;
      string reported = null;
      DesignerVerbTests.OnModal(form =>
      {
        ParametersFrame frame = (ParametersFrame)form.Controls[0];
        ListBox names = (ListBox)typeof(ParametersFrame).GetField("lvParamName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frame);
        TextBox value = (TextBox)typeof(ParametersFrame).GetField("edValue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frame);
        parameters = new[] { (string)names.Items[0], (string)names.Items[1] };
        names.SelectedIndex = 0;
        value.Text = "10";
        names.SelectedIndex = 1;
        value.Text = "50";
        DesignerVerbTests.OnModal(box => { reported = box.Text; box.Close(); });
        ((Button)form.AcceptButton).PerformClick();
      });
      handler.ExecuteCommand(node, execute, OleCommandExecutionOption.DoDefault, null);
      Assert.Equal(new[] { "P_DEPTNO", "P_PCT" }, parameters);
      Assert.Equal("Successfully executed.", reported);
      Assert.Equal(1500m, new OracleCommand("SELECT SAL FROM SE_EMP", oracle).ExecuteScalar());

      OleCommand newQuery = new OleCommand(execute.GroupGuid, 0x3528);
      handler = new OracleDataViewSupport().CreateCommandHandler(null, newQuery, accessor);
      Assert.True(handler.GetCommandStatus(new int[0], newQuery, OleCommandTextType.None, new OleCommandStatus()).Enabled);
      Assert.Null(new OracleDataViewSupport().CreateCommandHandler(null, execute, accessor));
      support.Close();
    }

    // Execute whose parameters form is cancelled gives the connection back: a Server Explorer
    // refresh on another thread enumerates on it afterwards instead of waiting for ever.
    [Fact]
    public void CancelledExecuteLeavesTheConnectionToOtherThreads()
    {
      OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      support.Initialize(new OracleConnection());
      DataConnection connection = new DataConnection(support, server.ConnectionString());
      support.Open(false);
      new OracleCommand("CREATE PACKAGE SE_CANCEL_PKG AS PROCEDURE TOUCH(P_NO IN NUMBER); END SE_CANCEL_PKG;", (OracleConnection)support.ProviderObject).ExecuteNonQuery();
      ServiceContainer services = new ServiceContainer();
      services.AddService(typeof(IUIService), new DesignerVerbTests.UiService());
      DataViewHierarchyAccessor accessor = new DataViewHierarchyAccessor(connection, services);
      int node = accessor.AddNode("PackageProcedures", new Dictionary<string, object> { { "Name", "TOUCH" }, { "Package", "SE_CANCEL_PKG" } });
      OleCommand execute = new OleCommand(new System.Guid("501822E1-B5AF-11d0-B4DC-00A0C91506EF"), 0x3062);
      DataViewCommandHandler handler = new OracleDataViewSupport().CreateCommandHandler("PackageProcedure", execute, accessor);
      DesignerVerbTests.OnModal(form => form.CancelButton.PerformClick());
      handler.ExecuteCommand(node, execute, OleCommandExecutionOption.DoDefault, null);

      Thread refresh = new Thread(() => connection.EnumerateObjects(new OracleDataObjectSupport(), "", null).Close()) { IsBackground = true };
      refresh.Start();
      Assert.True(refresh.Join(TimeSpan.FromSeconds(30)));
      support.Close();
    }
  }
}
