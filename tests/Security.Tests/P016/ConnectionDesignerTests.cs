using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>
  /// The connection designer's editor verb on a DesignSurface, with 016's OracleConnectionHelperService
  /// and OracleConnectionEditorForm. 016's OracleConnectionDesigner waits for the package wizard
  /// (Devart.Data.Oracle.Design.2.cs), so the design library's DbConnectionDesigner stands in for it.
  /// </summary>
  [Collection("Windows")]
  public class ConnectionDesignerTests
  {
    sealed class Designer : DbConnectionDesigner
    {
      protected override ConnectionHelperService ConnectionHelperService { get { return new Devart.Data.Oracle.Design.OracleConnectionHelperService(this); } }
      protected override Form CreateConnectForm() { throw new NotSupportedException(); }
      protected override void OnLicenseInformation(object sender, EventArgs e) { }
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
      TypeDescriptor.AddAttributes(typeof(OracleConnection), new DesignerAttribute(typeof(Designer)));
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
        DesignerVerbCollection verbs = ((IDesigner)host.GetDesigner(connection)).Verbs;

        verbs[0].Invoke();

        Assert.Equal(DbConnectionDesigner.EditorVerbCaption, verbs[0].Text);
        Assert.Equal("127.0.0.1", connection.Server);
        Assert.True(connection.Direct);
        Assert.Equal("ConnectionString", changed);
      }
    }
  }
}
