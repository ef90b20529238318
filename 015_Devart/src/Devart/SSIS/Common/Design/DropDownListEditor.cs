/*
 * Shows the choices of a property-grid drop-down in an owner-drawn list box and turns the user's
 * pick into a value. CreateControl must run first because it builds the list box that every other
 * member uses. After that, BindItems fills it, SetValue preselects the current value, and
 * ShowDropDown opens it modally. Rows are drawn from the displayTexts list kept by ListEditorBase,
 * so items and displayTexts must be parallel lists of equal length.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.SSIS.Common.Design
{
	internal class DropDownListEditor : ListEditorBase
	{
		/// <summary>
		/// Created anew by each CreateControl call, so items added by BindItems go into a fresh
		/// list box.
		/// </summary>
		private DropDownListBox listBox;

		public override void BindItems(ArrayList items, ArrayList displayTexts)
		{
			base.BindItems(items, displayTexts);
			// Only the item objects go into the list box; their labels are read from displayTexts
			// by index when each row is drawn.
			for (int i = 0; i < items.Count; i++)
			{
				listBox.Items.Add(items[i]);
			}
		}

		public override object GetValue()
		{
			return listBox.Items[listBox.SelectedIndex];
		}

		public override void SetValue(object value)
		{
			// Starts with nothing selected, so a value with no match leaves the selection at -1.
			listBox.SelectedIndex = -1;
			if (listBox.Items.Count <= 0)
			{
				return;
			}
			for (int i = 0; i < listBox.Items.Count; i++)
			{
				// Selects the first item that ValuesEqual accepts; a null value also matches a
				// null, empty or "(none)" item.
				if (ValuesEqual(value, listBox.Items[i]))
				{
					listBox.SelectedIndex = i;
					break;
				}
			}
		}

		public override bool ShowDropDown(IWindowsFormsEditorService editorService)
		{
			if (listBox.Items.Count == 0)
			{
				return false;
			}
			// Keeps the selection from before opening, so the result below reports only a change.
			int selectedIndex = listBox.SelectedIndex;
			// The base call stores editorService, which OnListBoxMouseDown needs to close the
			// drop-down.
			base.ShowDropDown(editorService);
			// Blocks until the drop-down closes. Escape clears the selection, so that case returns
			// false and nothing is committed.
			editorService.DropDownControl(listBox);
			return listBox.SelectedIndex >= 0 && selectedIndex != listBox.SelectedIndex;
		}

		public override void CreateControl()
		{
			listBox = new DropDownListBox();
			listBox.BorderStyle = BorderStyle.None;
			listBox.DrawMode = DrawMode.OwnerDrawVariable;
			listBox.MeasureItem += OnListBoxMeasureItem;
			listBox.DrawItem += OnListBoxDrawItem;
			listBox.MouseDown += OnListBoxMouseDown;
		}

		private void OnListBoxMouseDown(object sender, MouseEventArgs e)
		{
			// A left click closes the drop-down only while some item is selected.
			if (e.Button == MouseButtons.Left && listBox.SelectedIndex >= 0)
			{
				editorService.CloseDropDown();
			}
		}

		private void OnListBoxMeasureItem(object sender, MeasureItemEventArgs e)
		{
			ContainerControl containerControl = (ContainerControl)listBox.GetContainerControl();
			listBox.Font = containerControl.Font;
			// For example, a font height of 13 gives 15-pixel rows, and 4 items give 15*4 + 15/3 =
			// 65 pixels; the list box shrinks only when that is less than the container's height.
			e.ItemHeight = containerControl.Font.Height + 2;
			int height = e.ItemHeight * listBox.Items.Count + e.ItemHeight / 3;
			if (height < containerControl.Height)
			{
				listBox.Height = height;
			}
		}

		private void OnListBoxDrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			Brush brush = null;
			// Selected rows use the highlight text colour on the background that DrawBackground
			// already painted.
			brush = (((e.State & DrawItemState.Selected) == 0) ? SystemBrushes.WindowText : SystemBrushes.HighlightText);
			StringFormat stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			// Index is -1 when there is no item to draw, which would otherwise fail on
			// displayTexts.
			if (e.Index >= 0)
			{
				e.Graphics.DrawString((string)displayTexts[e.Index], e.Font, brush, e.Bounds, stringFormat);
			}
		}

		private class DropDownListBox : ListBox
		{
			protected override bool ProcessDialogKey(Keys keyData)
			{
				if (keyData == Keys.Escape)
				{
					// Clearing the selection on Escape makes ShowDropDown return false, so the old
					// value is kept.
					base.SelectedIndex = -1;
				}
				return base.ProcessDialogKey(keyData);
			}
		}
	}
}
