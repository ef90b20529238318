using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>Asks for another name of an item (a class of a code wizard) that clashes with a file of the project.</summary>
	public class SelectForm : Form
	{
		private readonly Label lbPrompt = new Label();
		private readonly TextBox edName = new TextBox();
		private readonly Button btOK = new Button();
		private readonly Button btCancel = new Button();
		private string originalName;

		public SelectForm(string itemKind, string projectName)
		{
			Text = "Rename " + itemKind;
			lbPrompt.Location = new Point(8, 8);
			lbPrompt.Size = new Size(330, 32);
			lbPrompt.Text = string.Format("Enter a new name of the {0} class for project {1}:", itemKind, projectName);
			edName.Location = new Point(8, 44);
			edName.Width = 330;
			edName.TextChanged += delegate { btOK.Enabled = edName.Text.Trim() != "" && edName.Text != originalName; };
			btOK.Text = "OK";
			btOK.DialogResult = DialogResult.OK;
			btOK.Location = new Point(182, 76);
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(263, 76);
			AcceptButton = btOK;
			CancelButton = btCancel;
			ClientSize = new Size(346, 108);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.AddRange(new Control[] { lbPrompt, edName, btOK, btCancel });
		}

		/// <summary>The clashing name; OK stays disabled while the name equals it.</summary>
		public string OriginalName
		{
			get { return originalName; }
			set { originalName = value; btOK.Enabled = edName.Text != value; }
		}

		public string CurrentName
		{
			get { return edName.Text.Trim(); }
			set { edName.Text = value; }
		}
	}
}
