/*
 * Adapts the shared command editor dialog to Oracle: it supplies Oracle text and parameter frames,
 * derives parameters through OracleCommandBuilder, and runs commands through an OracleDataAdapter.
 * The base form calls these overrides, and the casts require every command it passes to be an
 * OracleCommand.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	/// <summary>
	/// Represents an OracleCommand Editor
	/// </summary>
	/// <remarks>
	/// Enables a user to create a OracleCommand and execute it.
	/// </remarks>
	internal class OracleCommandEditorForm : CommandEditorForm
	{
		private IContainer components;

		public OracleCommandEditorForm()
		{
			InitializeComponent();
		}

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

		protected override void CreateFrames()
		{
			// Fills the base form's two frame fields with Oracle editors.
			commandTextFrame = new OracleCommandTextEditor2();
			parametersFrame = new OracleParametersFrame();
		}

		protected override void DeriveParameters(IDbCommand command)
		{
			// Asks OracleCommandBuilder to fill the command's parameter collection.
			OracleCommandBuilder.DeriveParameters((OracleCommand)command);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.ItemSize = new System.Drawing.Size(42, 18);
			this.tabControl.Size = new System.Drawing.Size(489, 299);
			// 
			// btExecute
			// 
			this.btExecute.Location = new System.Drawing.Point(8, 318);
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(416, 318);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(336, 318);
			// 
			// OracleCommandEditorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(504, 350);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btCancel,
																		  this.btOK,
																		  this.btExecute,
																		  this.tabControl});
			this.MinimumSize = new System.Drawing.Size(512, 377);
			this.Name = "OracleCommandEditorForm";
			this.Text = "OracleCommand Editor";
			this.tabControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override IDbDataAdapter CreateDataAdapter()
		{
			// Builds the adapter around the form's local command, the one being edited.
			return new OracleDataAdapter((OracleCommand)localCommand);
		}

		protected override void ExecuteAdapterCommand(IDbDataAdapter adapter, string objectName, object instance)
		{
			// Hands the adapter, object name and instance to ObjBinder, whose FillProperties does
			// the work.
			ObjBinder binder = new ObjBinder(adapter, objectName, instance);
			binder.FillProperties();
		}
	}
}
