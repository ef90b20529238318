using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.Oracle;

namespace CrmDemo {
  /// <summary>
  /// Asks for the login of the connection it is given and opens it. A failed open leaves the
  /// dialog up with the server's message and raises ConnectionError with it.
  /// </summary>
  public class ConnectForm : Form {
    public delegate void ConnectionErrorHandler(string message);

    public event ConnectionErrorHandler ConnectionError;

    private readonly OracleConnection connection;
    private Label lbUser;
    private Label lbPassword;
    private Label lbServer;
    private Label lbPort;
    private Label lbSid;
    internal TextBox edUser;
    internal TextBox edPassword;
    internal TextBox edServer;
    internal TextBox edPort;
    internal TextBox edSid;
    internal Label lbError;
    internal Button btConnect;
    private Button btCancel;

    public ConnectForm(OracleConnection connection) {
      this.connection = connection;
      InitializeComponent();
      OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connection.ConnectionString);
      edUser.Text = builder.UserId;
      edPassword.Text = builder.Password;
      edServer.Text = builder.Server;
      edPort.Text = builder.Port.ToString();
      edSid.Text = builder.Sid;
    }

    private static Label NewLabel(string text, int top) {
      Label label = new Label();
      label.AutoSize = true;
      label.Location = new Point(12, top + 3);
      label.Text = text;
      return label;
    }

    private static TextBox NewBox(int top, int tabIndex) {
      TextBox box = new TextBox();
      box.Location = new Point(90, top);
      box.Size = new Size(200, 20);
      box.TabIndex = tabIndex;
      return box;
    }

    private void InitializeComponent() {
      this.SuspendLayout();
      this.lbUser = NewLabel("User:", 12);
      this.edUser = NewBox(12, 0);
      this.edUser.Name = "edUser";
      this.lbPassword = NewLabel("Password:", 38);
      this.edPassword = NewBox(38, 1);
      this.edPassword.Name = "edPassword";
      this.edPassword.UseSystemPasswordChar = true;
      this.lbServer = NewLabel("Server:", 64);
      this.edServer = NewBox(64, 2);
      this.edServer.Name = "edServer";
      this.lbPort = NewLabel("Port:", 90);
      this.edPort = NewBox(90, 3);
      this.edPort.Name = "edPort";
      this.lbSid = NewLabel("SID:", 116);
      this.edSid = NewBox(116, 4);
      this.edSid.Name = "edSid";
      this.lbError = new Label();
      this.lbError.ForeColor = Color.Red;
      this.lbError.Location = new Point(12, 144);
      this.lbError.Name = "lbError";
      this.lbError.Size = new Size(278, 30);
      this.btConnect = new Button();
      this.btConnect.Location = new Point(134, 180);
      this.btConnect.Name = "btConnect";
      this.btConnect.Size = new Size(75, 23);
      this.btConnect.TabIndex = 5;
      this.btConnect.Text = "Connect";
      this.btConnect.Click += new EventHandler(this.btConnect_Click);
      this.btCancel = new Button();
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(215, 180);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 6;
      this.btCancel.Text = "Cancel";
      this.AcceptButton = this.btConnect;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(302, 215);
      this.Controls.AddRange(new Control[] { lbUser, edUser, lbPassword, edPassword, lbServer, edServer,
        lbPort, edPort, lbSid, edSid, lbError, btConnect, btCancel });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConnectForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Connect";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>The typed login replaces the connection's and the connection is opened (direct mode).</summary>
    internal void btConnect_Click(object sender, EventArgs e) {
      OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connection.ConnectionString);
      builder.UserId = edUser.Text;
      builder.Password = edPassword.Text;
      builder.Server = edServer.Text;
      int port;
      if (int.TryParse(edPort.Text, out port))
        builder.Port = port;
      builder.Sid = edSid.Text;
      builder.Direct = true;
      try {
        if (connection.State != System.Data.ConnectionState.Closed)
          connection.Close();
        connection.ConnectionString = builder.ConnectionString;
        Cursor = Cursors.WaitCursor;
        connection.Open();
        DialogResult = DialogResult.OK;
        Close();
      }
      catch (Exception ex) {
        lbError.Text = ex.Message;
        if (ConnectionError != null)
          ConnectionError(ex.Message);
      }
      finally {
        Cursor = Cursors.Default;
      }
    }
  }
}
