using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The connection editor's Test Connection against the stand-in server, under xvfb-run.</summary>
  [Collection("Windows")]
  public class ConnectionEditorTests
  {
    [Fact]
    public void TestConnectionLogsOnAndShowsTheServerOrTheError()
    {
      string file = Path.Combine(Path.GetTempPath(), "conn-" + Guid.NewGuid().ToString("N") + ".db");
      using (OracleServer.OracleListener listener = new OracleServer.OracleListener(0, file, "scott/tiger"))
      using (OracleConnectionEditorForm form = new OracleConnectionEditorForm(new ServiceContainer()))
      {
        listener.Start();
        form.Component = new OracleConnection("Direct=true;Server=127.0.0.1;Port=" + listener.Port + ";SID=orcl;User Id=scott;Password=tiger");
        form.Show();
        TabControl tabs = (TabControl)form.Controls[0];
        TextBox info = (TextBox)tabs.TabPages[2].Controls[0];

        Assert.True(form.TestConnection(false));
        Assert.StartsWith("Client:" + Environment.NewLine + "  Direct", info.Text);
        Assert.Contains("Server:", info.Text);

        // An edit on the text tab is taken before the test: a wrong password shows the server's refusal.
        TextBox text = (TextBox)tabs.TabPages[1].Controls[0];
        text.Text = form.ConnectionString.Replace("Password=tiger", "Password=wrong");
        Assert.False(form.TestConnection(false));
        Assert.Contains("ORA-01017", info.Text);
        Assert.True(form.Modified);
      }
      File.Delete(file);
    }
  }
}
