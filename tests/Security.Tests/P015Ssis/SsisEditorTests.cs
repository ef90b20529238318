using System;
using System.Linq;
using System.Windows.Forms;
using Devart.SSIS.Oracle;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;
using Xunit;

namespace Security.Tests.P015Ssis
{
  /// <summary>015's SSIS editor dialogs, opened by their UITypeName as the designer does (run under xvfb-run).</summary>
  public class SsisEditorTests
  {
    private static T Find<T>(Control parent, string name) where T : Control
    {
      return (T)parent.Controls.Find(name, true).Single();
    }

    [Fact]
    public void ConnectionManagerEditorTakesServerAndUserOnOk()
    {
      OracleConnectionManager manager = new OracleConnectionManager();
      manager.ConnectionString = "Server=old;User Id=scott;Password=tiger;Direct=true;SID=orcl";
      manager.PersistSecurityInfo = false;
      Package package = new Package();
      ConnectionManager wrapper = package.Connections.Add("Oracle", manager);

      string shownServer = null;
      EventHandler idle = null;
      idle = delegate
      {
        Form editor = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (editor == null)
          return;
        Application.Idle -= idle;
        shownServer = Find<ComboBox>(editor, "cbDataSource").Text;
        Find<ComboBox>(editor, "cbDataSource").Text = "127.0.0.1";
        Find<TextBox>(editor, "tbUserName").Text = "hr";
        Find<Button>(editor, "btOk").PerformClick();
      };
      Application.Idle += idle;
      try
      {
        // The host opens the editor by the manager's UITypeName alone, as the package designer does.
        Assert.True(DesignerHost.EditConnection(package, wrapper, new System.ComponentModel.Design.ServiceContainer()));
      }
      finally
      {
        Application.Idle -= idle;
      }
      Assert.Equal("old", shownServer);
      Assert.Equal("127.0.0.1", manager.Server);
      Assert.Equal("hr", manager.User);
      Assert.DoesNotContain("tiger", manager.ConnectionString);
    }
  }
}
