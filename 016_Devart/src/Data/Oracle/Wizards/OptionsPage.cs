using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>The package wizard's connection page: the login of the connection the packages are read through.</summary>
  internal class OptionsPage : InteriorPage
  {
    private readonly TextBox edUsername = new TextBox();
    private readonly TextBox edPassword = new TextBox();
    private readonly TextBox edServer = new TextBox();
    private readonly CheckBox cbDirect = new CheckBox();
    private readonly TextBox edSid = new TextBox();
    private readonly NumericUpDown edPort = new NumericUpDown();
    private readonly Button btTest = new Button();
    private OracleConnection connection;

    public OptionsPage(Wizard wizard) : base(wizard)
    {
      lbHeaderTitle.Text = "Setup data connection properties";
      lbHeaderSubtitle.Text = "The data connection specifies how to find and log into the Oracle server that holds the package.";
      edPassword.PasswordChar = '*';
      edPort.Maximum = 65535;
      cbDirect.Text = "&Direct";
      btTest.Text = "&Test Connection";
      btTest.Size = new Size(120, 23);
      btTest.Click += new EventHandler(btTest_Click);
      string[] labels = { "&Username:", "&Password:", "&Server:", "", "S&ID:", "P&ort:" };
      Control[] editors = { edUsername, edPassword, edServer, cbDirect, edSid, edPort, btTest };
      for (int i = 0; i < editors.Length; i++)
      {
        if (i < labels.Length && labels[i] != "")
          pnPage.Controls.Add(new Label { Text = labels[i], Location = new Point(40, 26 + i * 28), Size = new Size(80, 20) });
        editors[i].Location = new Point(124, 24 + i * 28);
        if (i < 6)
          editors[i].Width = 220;
        pnPage.Controls.Add(editors[i]);
      }
    }

    protected override bool OnActivate(bool forward)
    {
      connection = ((PackageWizard)Wizard).GetConnection();
      edUsername.Text = connection.UserId;
      edPassword.Text = connection.Password;
      edServer.Text = connection.Server;
      cbDirect.Checked = connection.Direct;
      edSid.Text = connection.Sid;
      edPort.Value = connection.Port;
      return base.OnActivate(forward);
    }

    /// <summary>The login goes back to the wizard's connection; a changed login drops the package lists read with the old one.</summary>
    protected override bool OnDeactivate(bool forward)
    {
      ApplyLogin();
      PackageWizard wizard = (PackageWizard)Wizard;
      if (wizard.selectedPackage != connection.UserId || wizard.selectedSchema != connection.Server)
      {
        wizard.GetPrimaryItems().Clear();
        wizard.GetSecondaryItems().Clear();
      }
      if (forward && (edUsername.Text == "" || edServer.Text == ""))
      {
        Wizard.ShowErrorMessage("Please enter the user name and the server.");
        return false;
      }
      return base.OnDeactivate(forward);
    }

    private void ApplyLogin()
    {
      if (connection.State != System.Data.ConnectionState.Closed)
        connection.Close();
      connection.UserId = edUsername.Text;
      connection.Password = edPassword.Text;
      connection.Server = edServer.Text;
      connection.Direct = cbDirect.Checked;
      connection.Sid = edSid.Text;
      connection.Port = (int)edPort.Value;
    }

    private void btTest_Click(object sender, EventArgs e)
    {
      try
      {
        ApplyLogin();
        connection.Open();
        MessageBox.Show(this, "Successfully connected!", Wizard.Parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      catch (Exception ex)
      {
        Wizard.ShowErrorMessage(ex.Message);
      }
    }
  }
}
