/*
 * Welcome page of the Oracle objects wizard: InitializeComponent adds a heading, a description and
 * a continue prompt to the inherited page panel, and the constructor then loads the title image
 * into the inherited picture box.
 */
namespace Devart.Data.Oracle.Wizards
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using Devart.Common.Design.WizardBase;

	/// <summary>
	/// Welcome page for the wizard. 
	/// </summary>
	internal class WelcomePage : Devart.Common.Design.WizardBase.StartEndPage
	{
		/// <summary>
		/// Internal rather than private, so other code in the assembly can reach the heading label.
		/// </summary>
		internal Label WelcomeLabel;
		private Label lbDescription;
		private Label label1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region	Methods

		public WelcomePage(Wizard owner) : base(owner)
		{
			// Required designer support
			InitializeComponent();

			// Neither resources nor pbImage is declared in this class, so both come from
			// StartEndPage; the image is set after InitializeComponent has run.
			this.pbImage.Image = ((Image)(resources.GetObject("OracleObjectWizardTitle")));
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(bDisposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.WelcomeLabel = new System.Windows.Forms.Label();
			this.lbDescription = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pnPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnPage
			// 
			this.pnPage.Controls.Add(this.label1);
			this.pnPage.Controls.Add(this.WelcomeLabel);
			this.pnPage.Controls.Add(this.lbDescription);
			this.pnPage.Controls.SetChildIndex(this.lbDescription, 0);
			this.pnPage.Controls.SetChildIndex(this.WelcomeLabel, 0);
			this.pnPage.Controls.SetChildIndex(this.label1, 0);
			// 
			// WelcomeLabel
			// 
			this.WelcomeLabel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.WelcomeLabel.Location = new System.Drawing.Point(184, 24);
			this.WelcomeLabel.Name = "lbWelcome";
			this.WelcomeLabel.Size = new System.Drawing.Size(288, 65);
			this.WelcomeLabel.TabIndex = 5;
			this.WelcomeLabel.Text = "Welcome to Typed Oracle Objects Wizard";
			// 
			// lbDescription
			// 
			this.lbDescription.Location = new System.Drawing.Point(184, 98);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(288, 32);
			this.lbDescription.TabIndex = 6;
			this.lbDescription.Text = "This wizard will create wrapper class facilitating Oracle object types you specif" +
				"y.";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(188, 288);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(115, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Click Next to continue.";
			// 
			// WelcomePage
			// 
			this.Name = "ObjectsWizWelcomePage";
			this.pnPage.ResumeLayout(false);
			this.pnPage.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
