/*
 * Edits a flag-enum value through a checked list, with one item per public enum member, sorted by
 * name and with the member named by EmptyOptionLabel first. The dialog keeps the working value in
 * _value and the opening value in _origionalValue. Checking or unchecking an item sets or clears
 * that member's bits through reflection, and then RefreshChecks recomputes every check from the
 * new value. The _lock counter stops OnItemCheck from reacting to checks that RefreshChecks and
 * SetValue set themselves, and FlagCheckedListBox holds back painting during those batches.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

namespace VelneNo.Design.Dialogs
{
	internal class FlagEnumDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		VelneNo.Design.FlagEnumEditor _editor;
		FlagCheckedListBox _listBox;
		object _value;
		/// <summary>
		/// Captured by SetValue; Escape copies it back into _value so the editor returns the value
		/// unchanged.
		/// </summary>
		object _origionalValue;
		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate; OnItemCheck ignores events while it is above
		/// zero.
		/// </summary>
		int _lock;

		/// <summary>
		/// Puts the field named EmptyOptionLabel before all others and orders the rest by name with
		/// Comparer.Default, which compares strings using the current culture.
		/// </summary>
		private class FieldNameComparer : System.Collections.IComparer
		{
			#region IComparer Members

			int System.Collections.IComparer.Compare(object x, object y)
			{
				System.Reflection.FieldInfo xItem = (System.Reflection.FieldInfo)x;
				System.Reflection.FieldInfo yItem = (System.Reflection.FieldInfo)y;
				if (xItem == null || yItem == null)
					return System.Collections.Comparer.Default.Compare(x, y);
				else if (xItem == yItem)
					return 0;
				else if (xItem.Name == VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
					return -1;
				else if (yItem.Name == VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
					return 1;
				else
					return System.Collections.Comparer.Default.Compare(xItem.Name, yItem.Name);
			}

			#endregion

		}

		#region construction
		
		public FlagEnumDialog()
		{
			InitializeComponent();

			_lock = 0;
			TopLevel = false;

			/// Override his size to the windows default font so the CheckedListBox always has that font...
			this.Font = System.Windows.Forms.Control.DefaultFont;
			
			_listBox = new FlagCheckedListBox();
			_listBox.Font = System.Windows.Forms.Control.DefaultFont;
			_listBox.BorderStyle = BorderStyle.None;

			Rectangle r = ClientRectangle;
			_listBox.SetBounds(r.Left,r.Top,r.Width,r.Height);
			_listBox.ItemCheck += new ItemCheckEventHandler(OnItemCheck);
			_listBox.PreviewKeyDown += new PreviewKeyDownEventHandler(OnListBoxPreviewKeyDown);
			_listBox.Visible = true;

			// Starting height of eight rows; SetValue resizes the list once the item count is
			// known.
			ClientSize = new Size(0,_listBox.ItemHeight * 8);

			Controls.Add(_listBox);
		}
		#endregion

		public FlagEnumDialog(VelneNo.Design.FlagEnumEditor p_editor) : this()
		{
			_editor = p_editor;
		}

		#region InitializeComponent
		private void InitializeComponent()
		{ 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgFlagEnumeration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
			this.Text = "DlgFlagEnumeration";
			this.TopMost = true;
		}
		#endregion

		#region protected methods

		protected System.Collections.ArrayList GetEnumFields(System.Type p_type)
		{
			System.Collections.ArrayList fields = new System.Collections.ArrayList();
			// GetFields returns public fields only, and dropping special names removes the enum's
			// instance value__ field, leaving just the named members.
			System.Reflection.FieldInfo[] items = p_type.GetFields();
			foreach(System.Reflection.FieldInfo item in items)
				if (!item.IsSpecialName)
					fields.Add(item);

			fields.Sort(new FieldNameComparer());
			
			return fields;
		}

		/// <summary>
		/// Return closes the drop-down and keeps the edited value, while Escape first restores the
		/// opening value; both report the key as handled.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if(keyData == Keys.Return)
			{
				if (_editor != null)
					_editor.GetEditorService().CloseDropDown();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				_value = _origionalValue;
				
				if (_editor != null)
					_editor.GetEditorService().CloseDropDown();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// ItemCheck fires before the item's state changes, so e.NewValue holds the requested
		/// state. After the flag is applied, RefreshChecks resyncs every item; for example,
		/// checking the empty option clears all bits and unchecks the others.
		/// </summary>
		protected void OnItemCheck(Object sender, ItemCheckEventArgs e) 
		{
			if (_lock != 0)
				return;

			BeginUpdate();
			try {
				string ln = _listBox.Items[e.Index].ToString();
					
				if (e.NewValue == CheckState.Checked)
					CheckFlag(ln);
				else
					UncheckFlag(ln);
		
				RefreshChecks();
			} finally {
				EndUpdate();
			}
		}


		/// <summary>
		/// Escape pressed in the hosted list restores the value present when the editor opened.
		/// </summary>
		private void OnListBoxPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
				_value = _origionalValue;
		}

		protected void BeginUpdate()
		{
			_lock += 1;
		}

		protected void EndUpdate()
		{
			_lock -= 1;			
		}

		protected void CheckAll()
		{
			foreach(string item in _listBox.Items)
				if (item != VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
					CheckFlag(item);
		}
		
		protected void UncheckAll()
		{
			foreach(string item in _listBox.Items)
				if (item != VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
					UncheckFlag(item);
		}

	
		protected void RefreshChecks()
		{
			_listBox.BeginBatchUpdate();
			try {
				for(int i=0; i<_listBox.Items.Count; i++)
				{
					string ln = _listBox.Items[i].ToString();
					_listBox.SetItemChecked(i,IsFlagChecked(ln));
				}
			} finally {
				_listBox.EndBatchUpdate();
			}
		}

		/// <summary>
		/// Reads the enum's static field named k and unboxes it; the cast requires an int-based
		/// enum, and k must name an existing member.
		/// </summary>
		protected int GetFlagValue(string k)
		{
			Type t = GetValue2().GetType();
			return (int)t.GetField(k).GetValue(GetValue2());
		}


		protected void SetEnumValue(int value)
		{
			Type t = GetValue2().GetType();
			_value = System.Enum.ToObject(t,value);
		}


		/// <summary>
		/// Unchecking the empty option sets every other member's bits instead; any other item
		/// clears its own bits, e.g. value 3 with flag 2 gives 3 &amp; ~2 = 1.
		/// </summary>
		protected void UncheckFlag(string item)
		{
			if (item == VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
			{
				CheckAll();
				return;
			}

			SetEnumValue((int)_value & ~GetFlagValue(item));
		}

		/// <summary>
		/// Checking the empty option clears every other member's bits; any other item ORs its bits
		/// in, e.g. 1 | 4 = 5.
		/// </summary>
		protected void CheckFlag(string item)
		{
			if (item == VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
			{
				UncheckAll();
				return;
			}

			SetEnumValue((int)_value | GetFlagValue(item));
		}

		/// <summary>
		/// The empty option counts as checked only on an exact match. Other items need all of their
		/// bits present, so with A=1, B=2, AB=3 a value of 1 checks A but neither B nor AB.
		/// </summary>
		protected bool IsFlagChecked(string item)
		{
			int value = (int)_value;
			if (item == VelneNo.Common.LocalizedStrings.EmptyOptionLabel)
				return (value == GetFlagValue(item));
			else
				return ((value & GetFlagValue(item)) == GetFlagValue(item));
		}

		#endregion

		#region SetValue
		public object GetValue2()
		{
			return _value;
		}

		/// <summary>
		/// value must be a non-null enum. The != test compares references, so a freshly boxed equal
		/// value still rebuilds the list. Items are added under the lock so their initial checks
		/// leave _value alone.
		/// </summary>
		public void SetValue(object value)
		{
			if (_value != value)
			{
				_value = value;
				_origionalValue = value;
				
				_listBox.Items.Clear();

				ArrayList al = GetEnumFields(_value.GetType());

				BeginUpdate();
				try {
					foreach(System.Reflection.FieldInfo fi in al)
						_listBox.Items.Add(fi.Name, IsFlagChecked(fi.Name) ? CheckState.Checked : CheckState.Unchecked);
				} finally {
					EndUpdate();
				}
				
				/// Dynamic resizing of the windows...
				int pageSize = System.Math.Min(_listBox.Items.Count,15);
				_listBox.ClientSize = new Size(Size.Width,_listBox.ItemHeight*pageSize);
				ClientSize = new Size(Size.Width,_listBox.ItemHeight*pageSize);
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		public System.Windows.Forms.CheckedListBox GetCheckList()
		{
			return _listBox;
		}

	}

	#region FlagCheckedListBox
	/// <summary>
	/// Counts nested batches on top of ListBox.BeginUpdate. Painting is skipped while the count is
	/// above zero, and a single Invalidate repaints when the outermost batch ends.
	/// </summary>
	internal class FlagCheckedListBox : System.Windows.Forms.CheckedListBox
	{
		int _lock;

		public FlagCheckedListBox() : base()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		#region public methods
		public void BeginBatchUpdate()
		{
			BeginUpdate ();
			_lock += 1;
		}

		public void EndBatchUpdate()
		{
			EndUpdate ();
			_lock -= 1;

			if (_lock == 0)
				Invalidate();
		}

		#endregion 

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_lock == 0)
				base.OnPaint (e);
		}
	}
	#endregion

}
