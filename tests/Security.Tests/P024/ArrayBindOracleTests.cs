using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Samples;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P024
{
  // The array-binding demo as a user drives it against the stand-in Oracle server: Connect, Create
  // (the DEPT/EMP script), Fill, edit the names, Execute (one ExecuteArray for all rows).
  // The sample browser as a user starts a demo: select it, Connect, Create; and the demo's controls.
  internal static class DemoBrowser
  {
    internal static TControl Start<TDemo, TControl>(MainForm main) where TControl : Control
    {
      main.Show();
      ListBox demos = main.Controls.OfType<ListBox>().Single();
      demos.SelectedIndex = demos.Items.Cast<Demo>().ToList().FindIndex(d => d is TDemo);
      main.Controls.OfType<Button>().Single(b => b.Text == "Connect").PerformClick();
      main.Controls.OfType<Button>().Single(b => b.Text == "Create").PerformClick();
      Application.DoEvents();
      return (TControl)main.Controls.OfType<Panel>().Single().Controls[0];
    }

    internal static T Field<T>(object owner, string name)
    {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }
  }

  public class ArrayBindOracleTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ArrayBindOracleTests(OracleServerFixture server) { this.server = server; }

    [Fact]
    public void ExecuteWritesEveryEditedNameInOneArrayCall()
    {
      using (MainForm main = new MainForm(server.ConnectionString()))
      {
        ArrayBindDemoControl demo = DemoBrowser.Start<ArrayBindDemo, ArrayBindDemoControl>(main);
        DemoBrowser.Field<Button>(demo, "btFill").PerformClick();
        TextBox names = DemoBrowser.Field<TextBox>(demo, "tbDname");
        Assert.Equal(4, names.Lines.Count(l => l.Length > 0));
        names.Text = names.Text.ToLowerInvariant();
        DemoBrowser.Field<Button>(demo, "btExecute").PerformClick();
      }
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Assert.Equal("accounting", new OracleCommand("SELECT DNAME FROM DEPT WHERE DEPTNO = 10", connection).ExecuteScalar());
        Assert.Equal(0m, Convert.ToDecimal(new OracleCommand("SELECT COUNT(*) FROM DEPT WHERE DNAME <> LOWER(DNAME)", connection).ExecuteScalar()));
      }
    }
  }
}
