using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>
  /// OracleConnectionDesigner on a DesignSurface: its verbs open the connection editor (016's
  /// OracleConnectionHelperService and OracleConnectionEditorForm) and the connect form, which logs on to
  /// the stand-in server; the connection's ConnectionString is edited by OracleConnectionStringEditor.
  /// </summary>
  [Collection("Windows")]
  public class ConnectionDesignerTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ConnectionDesignerTests(OracleServerFixture server)
    {
      this.server = server;
    }

    /// <summary>Stands for the IDE's UI service: edits the dialog's text tab, saves a picture of it, presses OK.</summary>
    sealed class UiService : IUIService
    {
      public string NewConnectionString, Screenshot;
      public DialogResult ShowDialog(Form form)
      {
        form.Show();
        Application.DoEvents();
        TextBox text = FindText(form);
        text.Text = NewConnectionString;
        text.Focus();
        ((TabControl)form.Controls[0]).SelectedIndex = 0;
        Application.DoEvents();
        if (Screenshot != null)
          using (Bitmap picture = new Bitmap(form.Width, form.Height))
          using (Graphics g = Graphics.FromImage(picture))
          {
            for (int i = 0; i < 10; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
            g.CopyFromScreen(form.Location, Point.Empty, form.Size);
            picture.Save(Screenshot);
          }
        foreach (Control control in form.Controls)
          if (control is Button && ((Button)control).DialogResult == DialogResult.OK)
            ((Button)control).PerformClick();
        form.Hide();
        return DialogResult.OK;
      }
      static TextBox FindText(Control parent)
      {
        foreach (Control control in parent.Controls)
        {
          if (control is TextBox && !((TextBox)control).ReadOnly) return (TextBox)control;
          TextBox inner = FindText(control);
          if (inner != null) return inner;
        }
        return null;
      }
      public IWin32Window GetDialogOwnerWindow() { return null; }
      public bool CanShowComponentEditor(object component) { return false; }
      public void SetUIDirty() { }
      public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
      public void ShowError(string message) { throw new InvalidOperationException(message); }
      public void ShowError(Exception ex) { throw ex; }
      public void ShowError(Exception ex, string message) { throw ex; }
      public void ShowMessage(string message) { }
      public void ShowMessage(string message, string caption) { }
      public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
      public bool ShowToolWindow(Guid toolWindow) { return false; }
      public IDictionary Styles { get { return new Hashtable(); } }
    }

    [Fact]
    public void EditorVerbWritesTheEditedConnectionStringAndTellsTheHost()
    {
      UiService ui = new UiService { NewConnectionString = "Direct=True;Server=127.0.0.1;Port=1521;SID=orcl;User Id=scott",
        Screenshot = Environment.GetEnvironmentVariable("P016_SCREENSHOT") };
      ServiceContainer ide = new ServiceContainer();
      ide.AddService(typeof(IUIService), ui);
      using (DesignSurface surface = new DesignSurface(ide, typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = "Server=old;User Id=scott";
        string changed = null;
        ((IComponentChangeService)host).ComponentChanged += (s, e) => changed = e.Member.Name;
        Assert.IsType<OracleConnectionDesigner>(host.GetDesigner(connection));
        DesignerVerbCollection verbs = ((IDesigner)host.GetDesigner(connection)).Verbs;
        // The licence verb is moved to the end of the list.
        Assert.Equal(new[] { DbConnectionDesigner.EditorVerbCaption, DbConnectionDesigner.ConnectVerbCaption, DbConnectionDesigner.DisconnectVerbCaption, DbConnectionDesigner.LicenseVerbCaption },
          verbs.Cast<DesignerVerb>().Select(v => v.Text).ToArray());

        verbs[0].Invoke();

        Assert.Equal(DbConnectionDesigner.EditorVerbCaption, verbs[0].Text);
        Assert.Equal("127.0.0.1", connection.Server);
        Assert.True(connection.Direct);
        Assert.Equal("ConnectionString", changed);
      }
    }

    [Fact]
    public void ConnectVerbLogsOnThroughTheConnectFormAndDisconnectClosesTheConnection()
    {
      DesignerVerbTests.UiService ui = new DesignerVerbTests.UiService
      {
        Edit = form =>
        {
          Assert.IsType<OracleConnectForm>(form);
          form.Controls.Find("edUsername", true)[0].Text = OracleServerFixture.User;
          form.Controls.Find("edPassword", true)[0].Text = OracleServerFixture.Password;
          form.Controls.Find("edServer", true)[0].Text = "127.0.0.1";
          ((NumericUpDown)form.Controls.Find("edPort", true)[0]).Value = server.Port;
          form.Controls.Find("edSid", true)[0].Text = "orcl";
        }
      };
      ServiceContainer ide = new ServiceContainer();
      ide.AddService(typeof(IUIService), ui);
      using (DesignSurface surface = new DesignSurface(ide, typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = "Direct=true;Pooling=false";
        DesignerVerbCollection verbs = ((IDesigner)host.GetDesigner(connection)).Verbs;

        verbs.Cast<DesignerVerb>().Single(v => v.Text == DbConnectionDesigner.ConnectVerbCaption).Invoke();

        Assert.Equal(ConnectionState.Open, connection.State);
        Assert.Equal(server.Port, connection.Port);
        Assert.Equal(OracleServerFixture.User, connection.UserId);
        verbs.Cast<DesignerVerb>().Single(v => v.Text == DbConnectionDesigner.DisconnectVerbCaption).Invoke();
        Assert.Equal(ConnectionState.Closed, connection.State);
      }
    }

    [Fact]
    public void ConnectionStringEditorWritesTheEditedStringIntoTheConnection()
    {
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = "Server=old;User Id=scott";
        UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(connection)["ConnectionString"].GetEditor(typeof(UITypeEditor));
        Assert.IsType<OracleConnectionStringEditor>(editor);
        EditorService service = new EditorService(surface)
        {
          OnDialog = form =>
          {
            form.Show();
            TextBox text = (TextBox)((TabControl)form.Controls[0]).TabPages[1].Controls[0];
            text.Text = server.ConnectionString();
            ((IButtonControl)form.AcceptButton).PerformClick();
            form.Hide();
            return DialogResult.OK;
          }
        };

        string value = (string)editor.EditValue(new PropertyEditorTests.Context { Instance = connection }, service, connection.ConnectionString);

        Assert.Equal(server.Port, connection.Port);
        Assert.Equal(connection.ConnectionString, value);
        Assert.Equal(OracleServerFixture.Password, connection.Password);
      }
    }
  }
}
