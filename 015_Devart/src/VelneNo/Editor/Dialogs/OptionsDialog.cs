using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs
{
	/// <summary>
	/// The print settings dialog of EditorPrintService: the file printed and one check box per
	/// print option. Options() are the options checked, Settings() the ones that may be chosen.
	/// </summary>
	internal class OptionsDialog : Form, IModalDialog
	{
		// The options in the order the print document reads them (ScrollFlags.Flag1 ... Flag9).
		private static readonly ScrollFlags[] flags = new ScrollFlags[]
		{
			ScrollFlags.Flag1, ScrollFlags.Flag2, ScrollFlags.Flag3, ScrollFlags.Flag4, ScrollFlags.Flag5,
			ScrollFlags.Flag6, ScrollFlags.Flag7, ScrollFlags.Flag8, ScrollFlags.Flag9
		};

		private Label fileLabel;
		private TextBox fileName;
		private CheckedListBox options;
		private ScrollFlags selected;
		private ScrollFlags available = ScrollFlags.Flag1 | ScrollFlags.Flag2 | ScrollFlags.Flag3 | ScrollFlags.Flag4 | ScrollFlags.Flag5 | ScrollFlags.Flag6 | ScrollFlags.Flag7 | ScrollFlags.Flag8 | ScrollFlags.Flag9;

		public OptionsDialog()
		{
			Text = LocalizedStrings.PrintSettingsTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 290);
			fileLabel = new Label();
			fileLabel.Text = LocalizedStrings.FileToPrintLabel;
			fileLabel.SetBounds(8, 8, 300, 16);
			fileName = new TextBox();
			fileName.ReadOnly = true;
			fileName.SetBounds(8, 26, 304, 20);
			Label optionsLabel = new Label();
			optionsLabel.Text = LocalizedStrings.PrintOptionsLabel;
			optionsLabel.SetBounds(8, 54, 300, 16);
			options = new CheckedListBox();
			options.CheckOnClick = true;
			options.SetBounds(8, 72, 304, 170);
			options.Items.AddRange(new object[]
			{
				LocalizedStrings.PrintLineNumbersCheck, LocalizedStrings.PrintPageNumbersCheck, LocalizedStrings.PrintWordWrapCheck,
				LocalizedStrings.PrintSelectionCheck, LocalizedStrings.PrintColorCheck, LocalizedStrings.PrintSyntaxCheck,
				LocalizedStrings.PrintHeaderCheck, LocalizedStrings.PrintFooterCheck, LocalizedStrings.PrintProgressCheck
			});
			Button ok = new Button();
			ok.Text = LocalizedStrings.PrintOkText;
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(152, 254, 75, 25);
			Button cancel = new Button();
			cancel.Text = LocalizedStrings.PrintCancelText;
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(237, 254, 75, 25);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { fileLabel, fileName, optionsLabel, options, ok, cancel });
		}

		DialogResult IModalDialog.ShowDialog()
		{
			Load();
			DialogResult result = ShowDialog();
			if (result == DialogResult.OK)
			{
				Validate();
			}
			return result;
		}

		/// <summary>Takes the checked boxes as the chosen options.</summary>
		public new void Validate()
		{
			selected = ScrollFlags.None;
			for (int i = 0; i < flags.Length; i++)
			{
				if (options.GetItemChecked(i))
				{
					selected |= flags[i];
				}
			}
		}

		/// <summary>Checks the chosen options; options that may not be chosen are cleared.</summary>
		public void Load()
		{
			for (int i = 0; i < flags.Length; i++)
			{
				bool allowed = (available & flags[i]) != 0;
				options.SetItemCheckState(i, allowed ? ((selected & flags[i]) != 0 ? CheckState.Checked : CheckState.Unchecked) : CheckState.Indeterminate);
			}
		}

		public ScrollFlags Options()
		{
			return selected;
		}

		public void Options(ScrollFlags value)
		{
			selected = value;
		}

		public ScrollFlags Settings()
		{
			return available;
		}

		public void Settings(ScrollFlags value)
		{
			available = value;
		}

		public string Caption()
		{
			return fileName.Text;
		}

		public void Caption(string value)
		{
			fileName.Text = value;
		}
	}
}
