/*
 * Modal editor that lists a queue's subscribers and lets the user add or remove them directly on
 * the OracleQueueAdmin it was given. Load and each successful add or remove call Reload, which
 * refills the list from GetSubscribers. Adding goes through the AddQueueSubscriber dialog. Server
 * errors are shown in a message box, and the form stays open.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  internal class QueueSubscribersEditor : System.Windows.Forms.Form
  {
    private OracleQueueAdmin qa;
    private System.Windows.Forms.ListBox lbAgents;
    private System.Windows.Forms.Button btAdd;
    private System.Windows.Forms.Button btRemove;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public QueueSubscribersEditor(OracleQueueAdmin aq)
    {
      this.qa = aq;
      // The connection is opened before the controls exist, so an open failure throws from the
      // constructor and the form is never built.
      if (qa.Connection != null && qa.Connection.State != ConnectionState.Open)
        qa.Connection.Open();

      InitializeComponent();
    }

    private void Reload()
    {
      try
      {
        this.lbAgents.Items.Clear();
        foreach (OracleQueueAgent agent in qa.GetSubscribers())
          lbAgents.Items.Add(agent);
        // Selecting index 0 raises SelectedIndexChanged, which enables Remove; with no
        // subscribers, Remove is disabled explicitly.
        if (lbAgents.Items.Count > 0)
          lbAgents.SelectedIndex = 0;
        else
          this.btRemove.Enabled = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void AQAgentEditor_Load(object sender, EventArgs e)
    {
      this.Reload();
    }

    private void btAdd_Click(object sender, EventArgs e)
    {
      try
      {
        AddQueueSubscriber asb = new AddQueueSubscriber();
        asb.ShowInTaskbar = false;
        IUIService iUIService = (IUIService)this.GetService(typeof(IUIService));
        if (iUIService != null)
          UnsafeNativeMethods.SetParent(asb.Handle, iUIService.GetDialogOwnerWindow().Handle);

        if (asb.ShowDialog() == DialogResult.OK)
        {
          // The delivery mode is SelectedIndex + 1, matching the dialog's list built from
          // Enum.GetNames, so index 0 becomes mode value 1.
          qa.AddSubscriber(new OracleQueueAgent(asb.NameBox.Text, asb.AddressBox.Text), asb.RuleBox.Text, 
            asb.TransformationBox.Text, asb.QueueToQueueCheckBox.Checked, (OracleQueueDeliveryMode)(asb.DeliveryModeBox.SelectedIndex + 1));
          // The list is rebuilt from the server rather than updated locally, so it shows exactly
          // what GetSubscribers returns after the add.
          this.Reload();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void lbAgents_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Remove is enabled only while an item is selected.
      if (lbAgents.SelectedIndex > -1)
        this.btRemove.Enabled = true;
      else
        this.btRemove.Enabled = false;
    }

    private void btRemove_Click(object sender, EventArgs e)
    {
      try
      {
        // The null check covers clicks with nothing selected; the item can be cast back because
        // the list holds the OracleQueueAgent objects themselves.
        if (lbAgents.SelectedItem != null)
        {
          OracleQueueAgent agent = (OracleQueueAgent)lbAgents.SelectedItem;
          qa.RemoveSubscriber(agent);
          this.Reload();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
    	this.lbAgents = new System.Windows.Forms.ListBox();
    	this.btAdd = new System.Windows.Forms.Button();
    	this.btRemove = new System.Windows.Forms.Button();
    	this.SuspendLayout();
    	// 
    	// lbAgents
    	// 
    	this.lbAgents.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
    			| System.Windows.Forms.AnchorStyles.Left) 
    			| System.Windows.Forms.AnchorStyles.Right;
    	this.lbAgents.Location = new System.Drawing.Point(12, 12);
    	this.lbAgents.Name = "lbAgents";
    	this.lbAgents.Size = new System.Drawing.Size(251, 277);
    	this.lbAgents.TabIndex = 0;
    	this.lbAgents.SelectedIndexChanged += new System.EventHandler(this.lbAgents_SelectedIndexChanged);
    	// 
    	// btAdd
    	// 
    	this.btAdd.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
    	this.btAdd.Location = new System.Drawing.Point(269, 12);
    	this.btAdd.Name = "btAdd";
    	this.btAdd.Size = new System.Drawing.Size(75, 23);
    	this.btAdd.TabIndex = 1;
    	this.btAdd.Text = "Add";
    	this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
    	// 
    	// btRemove
    	// 
    	this.btRemove.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
    	this.btRemove.Enabled = false;
    	this.btRemove.Location = new System.Drawing.Point(269, 41);
    	this.btRemove.Name = "btRemove";
    	this.btRemove.Size = new System.Drawing.Size(75, 23);
    	this.btRemove.TabIndex = 3;
    	this.btRemove.Text = "Remove";
    	this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
    	// 
    	// QueueSubscribersEditor
    	// 
    	this.ClientSize = new System.Drawing.Size(356, 301);
    	this.Controls.Add(this.btRemove);
    	this.Controls.Add(this.btAdd);
    	this.Controls.Add(this.lbAgents);
    	this.MinimumSize = new System.Drawing.Size(364, 328);
    	this.Name = "QueueSubscribersEditor";
    	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    	this.Text = "Subscribers Editor";
    	this.Load += new System.EventHandler(this.AQAgentEditor_Load);
    	this.ResumeLayout(false);
    }
    #endregion
  }
}
