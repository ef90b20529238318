/*
 * Modal dialog that collects one queue subscriber: agent name and address, rule, transformation, a
 * queue-to-queue flag and a delivery mode. The caller reads the internal controls after ShowDialog
 * returns OK, which the OK button sets as its DialogResult.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class AddQueueSubscriber : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    internal System.Windows.Forms.TextBox TransformationBox;
    internal System.Windows.Forms.TextBox RuleBox;
    internal System.Windows.Forms.TextBox AddressBox;
    internal System.Windows.Forms.TextBox NameBox;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Label label5;
    internal System.Windows.Forms.ComboBox DeliveryModeBox;
    internal System.Windows.Forms.CheckBox QueueToQueueCheckBox;

    public AddQueueSubscriber()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    private void AddQueueSubscriber_Load(object sender, EventArgs e)
    {
      this.DeliveryModeBox.Items.Clear();
      // Enum.GetNames orders the names by their underlying values, and the subscribers editor
      // converts SelectedIndex to a mode by adding 1, so list position must match that mapping.
      foreach (string s in Enum.GetNames(typeof(OracleQueueDeliveryMode)))
        this.DeliveryModeBox.Items.Add(s);
      // Preselecting the first entry keeps SelectedIndex from staying -1, which the caller would
      // turn into mode value 0.
      if (this.DeliveryModeBox.Items.Count > 0)
        this.DeliveryModeBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Owned components are released only when disposing is true; the base Form handles the rest.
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
    	this.TransformationBox = new System.Windows.Forms.TextBox();
    	this.label3 = new System.Windows.Forms.Label();
    	this.RuleBox = new System.Windows.Forms.TextBox();
    	this.label4 = new System.Windows.Forms.Label();
    	this.AddressBox = new System.Windows.Forms.TextBox();
    	this.label2 = new System.Windows.Forms.Label();
    	this.NameBox = new System.Windows.Forms.TextBox();
    	this.label1 = new System.Windows.Forms.Label();
    	this.button1 = new System.Windows.Forms.Button();
    	this.button2 = new System.Windows.Forms.Button();
    	this.DeliveryModeBox = new System.Windows.Forms.ComboBox();
    	this.label5 = new System.Windows.Forms.Label();
    	this.QueueToQueueCheckBox = new System.Windows.Forms.CheckBox();
    	this.SuspendLayout();
    	// 
    	// TransformationBox
    	// 
    	this.TransformationBox.Location = new System.Drawing.Point(12, 148);
    	this.TransformationBox.Name = "tbTransf";
    	this.TransformationBox.Size = new System.Drawing.Size(217, 20);
    	this.TransformationBox.TabIndex = 19;
    	// 
    	// label3
    	// 
    	this.label3.AutoSize = true;
    	this.label3.Location = new System.Drawing.Point(9, 132);
    	this.label3.Name = "label3";
    	this.label3.Size = new System.Drawing.Size(80, 13);
    	this.label3.TabIndex = 18;
    	this.label3.Text = "Transformation:";
    	// 
    	// RuleBox
    	// 
    	this.RuleBox.AcceptsTab = true;
    	this.RuleBox.Location = new System.Drawing.Point(12, 106);
    	this.RuleBox.Name = "tbRule";
    	this.RuleBox.Size = new System.Drawing.Size(217, 20);
    	this.RuleBox.TabIndex = 17;
    	// 
    	// label4
    	// 
    	this.label4.AutoSize = true;
    	this.label4.Location = new System.Drawing.Point(9, 90);
    	this.label4.Name = "label4";
    	this.label4.Size = new System.Drawing.Size(32, 13);
    	this.label4.TabIndex = 16;
    	this.label4.Text = "Rule:";
    	// 
    	// AddressBox
    	// 
    	this.AddressBox.Location = new System.Drawing.Point(12, 64);
    	this.AddressBox.Name = "tbAddress";
    	this.AddressBox.Size = new System.Drawing.Size(217, 20);
    	this.AddressBox.TabIndex = 15;
    	// 
    	// label2
    	// 
    	this.label2.AutoSize = true;
    	this.label2.Location = new System.Drawing.Point(9, 48);
    	this.label2.Name = "label2";
    	this.label2.Size = new System.Drawing.Size(79, 13);
    	this.label2.TabIndex = 14;
    	this.label2.Text = "Agent Address:";
    	// 
    	// NameBox
    	// 
    	this.NameBox.AcceptsTab = true;
    	this.NameBox.Location = new System.Drawing.Point(12, 22);
    	this.NameBox.Name = "tbName";
    	this.NameBox.Size = new System.Drawing.Size(217, 20);
    	this.NameBox.TabIndex = 13;
    	// 
    	// label1
    	// 
    	this.label1.AutoSize = true;
    	this.label1.Location = new System.Drawing.Point(9, 6);
    	this.label1.Name = "label1";
    	this.label1.Size = new System.Drawing.Size(69, 13);
    	this.label1.TabIndex = 12;
    	this.label1.Text = "Agent Name:";
    	// 
    	// button1
    	// 
    	this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
    	this.button1.Location = new System.Drawing.Point(78, 278);
    	this.button1.Name = "button1";
    	this.button1.Size = new System.Drawing.Size(75, 23);
    	this.button1.TabIndex = 22;
    	this.button1.Text = "OK";
    	// 
    	// button2
    	// 
    	this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    	this.button2.Location = new System.Drawing.Point(171, 278);
    	this.button2.Name = "button2";
    	this.button2.Size = new System.Drawing.Size(75, 23);
    	this.button2.TabIndex = 23;
    	this.button2.Text = "Cancel";
    	// 
    	// DeliveryModeBox
    	// 
    	this.DeliveryModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    	this.DeliveryModeBox.Location = new System.Drawing.Point(12, 232);
    	this.DeliveryModeBox.Name = "cbDelivery";
    	this.DeliveryModeBox.Size = new System.Drawing.Size(217, 21);
    	this.DeliveryModeBox.TabIndex = 21;
    	// 
    	// label5
    	// 
    	this.label5.AutoSize = true;
    	this.label5.Location = new System.Drawing.Point(9, 216);
    	this.label5.Name = "label5";
    	this.label5.Size = new System.Drawing.Size(78, 13);
    	this.label5.TabIndex = 23;
    	this.label5.Text = "Delivery Mode:";
    	// 
    	// QueueToQueueCheckBox
    	// 
    	this.QueueToQueueCheckBox.Location = new System.Drawing.Point(12, 190);
    	this.QueueToQueueCheckBox.Name = "cbQueueToQueue";
    	this.QueueToQueueCheckBox.Size = new System.Drawing.Size(109, 17);
    	this.QueueToQueueCheckBox.TabIndex = 20;
    	this.QueueToQueueCheckBox.Text = "Queue To Queue";
    	// 
    	// AddQueueSubscriber
    	// 
    	this.ClientSize = new System.Drawing.Size(258, 313);
    	this.Controls.Add(this.QueueToQueueCheckBox);
    	this.Controls.Add(this.label5);
    	this.Controls.Add(this.DeliveryModeBox);
    	this.Controls.Add(this.button2);
    	this.Controls.Add(this.button1);
    	this.Controls.Add(this.TransformationBox);
    	this.Controls.Add(this.label3);
    	this.Controls.Add(this.RuleBox);
    	this.Controls.Add(this.label4);
    	this.Controls.Add(this.AddressBox);
    	this.Controls.Add(this.label2);
    	this.Controls.Add(this.NameBox);
    	this.Controls.Add(this.label1);
    	this.MinimumSize = new System.Drawing.Size(266, 340);
    	this.Name = "AddQueueSubscriber";
    	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    	this.Text = "Add Subscriber";
    	this.Load += new System.EventHandler(this.AddQueueSubscriber_Load);
    	this.ResumeLayout(false);
    	this.PerformLayout();
    }
    #endregion
  }
}
