using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	/// <summary>
	/// Edits a keyword list, a delimiter list and the matching options (Language) of a lexer
	/// scheme; TextListProxy reads and fills it.
	/// </summary>
	internal class KeywordsDialog : Form
	{
		private ListBox keywords = new ListBox();
		private ListBox delimiters = new ListBox();
		private CheckedListBox options = new CheckedListBox();

		public KeywordsDialog()
		{
			Text = "Keywords";
			ClientSize = new Size(520, 320);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			AddListPanel(keywords, "Keywords", 8);
			AddListPanel(delimiters, "Delimiters", 180);
			Controls.Add(new Label { Text = "Options", Location = new Point(352, 8), AutoSize = true });
			options.SetBounds(352, 28, 160, 238);
			options.CheckOnClick = true;
			foreach (SearchOptions2 flag in Enum.GetValues(typeof(SearchOptions2)))
				if (flag != SearchOptions2.None)
					options.Items.Add(flag);
			Controls.Add(options);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			ok.SetBounds(352, 284, 75, 25);
			cancel.SetBounds(437, 284, 75, 25);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private void AddListPanel(ListBox list, string caption, int left)
		{
			TextBox entry = new TextBox();
			Button add = new Button { Text = "Add" };
			Button remove = new Button { Text = "Remove" };
			Controls.Add(new Label { Text = caption, Location = new Point(left, 8), AutoSize = true });
			list.SetBounds(left, 28, 160, 212);
			entry.SetBounds(left, 246, 160, 20);
			add.SetBounds(left, 284, 75, 25);
			remove.SetBounds(left + 85, 284, 75, 25);
			add.Click += delegate
			{
				string text = entry.Text.Trim();
				if (text.Length > 0 && !list.Items.Contains(text))
					list.Items.Add(text);
				entry.Clear();
			};
			remove.Click += delegate
			{
				if (list.SelectedIndex >= 0)
					list.Items.RemoveAt(list.SelectedIndex);
			};
			Controls.AddRange(new Control[] { list, entry, add, remove });
		}

		public IList KeywordList
		{
			get { return keywords.Items; }
		}

		public IList DelimiterList
		{
			get { return delimiters.Items; }
		}

		public SearchOptions2 Language
		{
			get
			{
				SearchOptions2 value = SearchOptions2.None;
				foreach (SearchOptions2 flag in options.CheckedItems)
					value |= flag;
				return value;
			}
			set
			{
				for (int i = 0; i < options.Items.Count; i++)
					options.SetItemChecked(i, (value & (SearchOptions2)options.Items[i]) != 0);
			}
		}
	}
}
