using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Small popup that shows the first label of its owner list as a hint (the description beside
	/// a completion item).
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	internal class HintPopup : ToolWindowBase
	{
		public HintPopup(ChartModel editor) : base(editor)
		{
			BackColor = SystemColors.Info;
		}

		protected override Control CreateListBox()
		{
			Label label = new Label();
			label.AutoSize = true;
			label.ForeColor = SystemColors.InfoText;
			label.Padding = new Padding(2);
			return label;
		}

		protected override void LoadItems(ISyntaxCollection items)
		{
			GetDropDownControl().Text = items != null && ((IList)items).Count > 0 ? items.GetLabel(0) : string.Empty;
			base.LoadItems(items);
		}
	}
}
