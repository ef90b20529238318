namespace Devart.Data.Oracle.Wizards
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Hosts the object wrapper wizard pages; only the icon, caption and size are set here,
	/// everything else comes from the base wizard form.
	/// </summary>
	public class ObjectsWizardForm : Devart.Common.Design.WizardBase.WizardForm
	{
		#region Private Members

		private Container components = null;
		#endregion
		#region Public Members

		public ObjectsWizardForm() 
		{
			InitializeComponent();
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Disposes the designer container only on explicit disposal, then lets the base form
		/// release its own controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectsWizardForm));
			this.SuspendLayout();
			// 
			// ObjectsWizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 359);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ObjectsWizardForm";
			this.Text = "dotConnect for Oracle Objects Wizard";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
