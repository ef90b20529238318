using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Design.Dialogs
{
	/// <summary>
	/// The dialog of SchemeEditor: a property grid over a copy of the syntax scheme (delimiters,
	/// quotes, token and line rules). OK hands the edited copy back; Cancel leaves the scheme as
	/// it was.
	/// </summary>
	internal class SchemeDialog : Form
	{
		private SchemeEditor editor;
		private PropertyGrid grid;
		private SyntaxScheme scheme;

		public SchemeDialog(SchemeEditor editor)
		{
			this.editor = editor;
			Text = typeof(SyntaxScheme).Name;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 460);
			grid = new PropertyGrid();
			grid.SetBounds(8, 8, 404, 408);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Button ok = new Button();
			ok.Text = LocalizedStrings.PrintOkText;
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(256, 426, 75, 25);
			ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Button cancel = new Button();
			cancel.Text = LocalizedStrings.PrintCancelText;
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(337, 426, 75, 25);
			cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { grid, ok, cancel });
		}

		/// <summary>Shows a copy of the scheme: every public read/write property is copied.</summary>
		public void LoadScheme(SyntaxScheme value)
		{
			scheme = new SyntaxScheme();
			if (value != null)
			{
				Copy(value, scheme);
			}
			grid.SelectedObject = scheme;
		}

		public SyntaxScheme SaveScheme()
		{
			return scheme;
		}

		private static void Copy(SyntaxScheme from, SyntaxScheme to)
		{
			foreach (PropertyInfo property in typeof(SyntaxScheme).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
				{
					property.SetValue(to, property.GetValue(from, null), null);
				}
			}
		}
	}
}
