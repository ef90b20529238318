using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Borderless popup window of the editor (completion list, hint, inline edit panel): it holds
	/// one inner control, shows beside a host control without taking the focus, and closes when a
	/// click lands outside it (DropDownTracker).
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	internal abstract class ToolWindowBase : Form, IEditableItem, EditorPanel
	{
		private const int WmMouseActivate = 0x21;
		private const int MaNoActivate = 3;

		private ChartModel editor;
		private Control host;
		private Control inner;
		private ISyntaxCollection owner;
		private ImageList icons;
		private DisplayFlags alignment = DisplayFlags.Flag3 | DisplayFlags.Flag4;
		private Point anchor;
		private Point offset;
		private bool locked;
		private int updateCount;
		private VelneNo.Syntax.NodeExpandingEventHandler relay;
		private NodeEventHandler2 lookup;
		private EditorEventHandler closed;
		/// <summary>
		/// Set while the popup is being placed and shown, so list changes made meanwhile are not
		/// taken as user input.
		/// </summary>
		protected bool suppressBinding;

		protected ToolWindowBase(ChartModel editor)
		{
			this.editor = editor;
			host = editor;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			KeyPreview = true;
			GotFocus += new EventHandler(ReturnFocus);
		}

		/// <summary>
		/// Windows Forms on Mono focuses a form as it shows, or its first control: unless Flag8
		/// lets the popup keep the focus, it goes straight back to the host, as PlaceAt does.
		/// </summary>
		private void ReturnFocus(object sender, EventArgs e)
		{
			if (host != null && host.CanFocus && (Alignment & DisplayFlags.Flag8) == 0)
				host.Focus();
		}

		public ChartModel Editor
		{
			get { return editor; }
		}

		public new ISyntaxCollection Owner
		{
			get { return owner; }
			set
			{
				if (owner == value)
					return;
				if (owner != null)
				{
					if (relay != null) owner.UnsubscribeAdded(relay);
					if (lookup != null) owner.UnsubscribeRemoved(lookup);
				}
				owner = value;
				if (owner != null)
				{
					if (relay != null) owner.SubscribeAdded(relay);
					if (lookup != null) owner.SubscribeRemoved(lookup);
				}
				LoadItems(value);
			}
		}

		public ImageList Icons
		{
			get { return icons; }
			set { icons = value; }
		}

		public DisplayFlags Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}

		/// <summary>
		/// Closes the popup; true accepts the current item, false cancels. Listeners added with
		/// AddEditorEvent learn which.
		/// </summary>
		public bool Selected
		{
			set
			{
				int index = GetCurrentIndex();
				((IEditableItem)this).set_Locked(false);
				if (closed != null)
					closed(this, new AlertMessageHandler(value, index));
			}
		}

		/// <summary>
		/// The inner control, built by CreateListBox on first use and docked to fill the window.
		/// </summary>
		protected internal Control GetDropDownControl()
		{
			if (inner == null)
			{
				inner = CreateListBox();
				inner.GotFocus += new EventHandler(ReturnFocus);
				inner.Dock = DockStyle.Fill;
				Controls.Add(inner);
			}
			return inner;
		}

		protected abstract Control CreateListBox();

		/// <summary>
		/// True for the window itself and every control inside it.
		/// </summary>
		protected internal virtual bool IsMyChild(Control control)
		{
			return control != null && (control == this || Contains(control));
		}

		/// <summary>
		/// Whether the popup or one of its controls has the focus.
		/// </summary>
		public virtual bool c()
		{
			return ContainsFocus;
		}

		/// <summary>
		/// Called when a window that depends on this one goes away; closes this popup without
		/// accepting.
		/// </summary>
		protected internal virtual void ReleaseDropDown()
		{
			if (Visible)
				Selected = false;
		}

		/// <summary>
		/// Re-reads the owner list, as after the typed text changed; false without an owner.
		/// </summary>
		protected internal virtual bool UpdateFromText()
		{
			if (owner == null)
				return false;
			LoadItems(owner);
			return true;
		}

		protected virtual void LoadItems(ISyntaxCollection items)
		{
			if (updateCount == 0)
				ResizeToContent();
		}

		/// <summary>
		/// Replaces the owner list, as when going back to the enclosing list, and re-applies the text.
		/// </summary>
		protected void ApplyText(ISyntaxCollection items)
		{
			Owner = items;
			UpdateFromText();
		}

		public virtual void ClearItems()
		{
			GetDropDownControl().Text = string.Empty;
		}

		public virtual void RefreshItems()
		{
			GetDropDownControl().Refresh();
		}

		protected virtual int GetCurrentIndex()
		{
			return owner != null ? owner.Capacity() : -1;
		}

		protected virtual void ResizeToContent()
		{
			ClientSize = GetDropDownControl().PreferredSize;
		}

		/// <summary>
		/// Keeps a window of the current size inside the working area of the screen that holds
		/// the point.
		/// </summary>
		public void AdjustLocation(ref Point location)
		{
			Rectangle area = Screen.GetWorkingArea(location);
			if (location.X + Width > area.Right)
				location.X = area.Right - Width;
			if (location.Y + Height > area.Bottom)
				location.Y = area.Bottom - Height;
			location.X = Math.Max(location.X, area.Left);
			location.Y = Math.Max(location.Y, area.Top);
		}

		/// <summary>
		/// Moves the window to the screen point and shows it without activating it.
		/// </summary>
		public void PlaceAt(Point location)
		{
			Location = location;
			if (!Visible)
			{
				Form form = host != null ? host.FindForm() : null;
				if (form != null && form != this)
					Owner2 = form;
				Show();
				if (host != null && host.CanFocus && (Alignment & DisplayFlags.Flag8) == 0)
					host.Focus();
			}
		}

		private Form Owner2
		{
			set { base.Owner = value; }
		}

		protected void ShowPopupAt(Point location)
		{
			ResizeToContent();
			AdjustLocation(ref location);
			PlaceAt(location);
			((IEditableItem)this).set_Locked(true);
		}

		protected virtual void ShowAt(Point location)
		{
			ShowPopupAt(location);
		}

		protected virtual void HidePopups()
		{
			Visible = false;
		}

		/// <summary>
		/// Messages the popup answers itself: a click does not activate it, so the editor keeps
		/// the caret.
		/// </summary>
		protected virtual void e(ref Message m)
		{
			m.Result = (IntPtr)MaNoActivate;
		}

		protected void ProcessMessage(ref Message m)
		{
			if (m.Msg == WmMouseActivate)
				e(ref m);
			else
				base.WndProc(ref m);
		}

		protected override void WndProc(ref Message m)
		{
			ProcessMessage(ref m);
		}

		/// <summary>
		/// Escape cancels and Enter accepts the popup; true when the key was used.
		/// </summary>
		protected bool ProcessHotKeysForControls(ref Message m)
		{
			if (m.Msg != 0x100 && m.Msg != 0x104)
				return false;
			Keys key = (Keys)(m.WParam.ToInt32() & 0xFFFF);
			if (key == Keys.Escape || key == Keys.Return)
			{
				Selected = key == Keys.Return;
				return true;
			}
			return false;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected override void Dispose(bool disposing)
		{
			if (locked)
				DropDownTracker.Unregister(this);
			locked = false;
			base.Dispose(disposing);
		}

		// IEditableItem ----------------------

		public void BeginEdit()
		{
			updateCount++;
		}

		public void EndEdit()
		{
			if (updateCount > 0)
				updateCount--;
			if (updateCount == 0)
			{
				LoadItems(owner);
				Invalidate(true);
			}
		}

		public bool IsEditing()
		{
			return updateCount > 0;
		}

		void IEditableItem.SetSize(int width, int height)
		{
			ClientSize = new Size(width, height);
		}

		void IEditableItem.MoveTo(Point position)
		{
			ShowAt(position);
		}

		void IEditableItem.set_Selected(bool value)
		{
			Selected = value;
		}

		void IEditableItem.set_Locked(bool value)
		{
			if (locked == value)
				return;
			locked = value;
			if (value)
				DropDownTracker.Register(this);
			else
			{
				DropDownTracker.Unregister(this);
				HidePopups();
			}
		}

		void IEditableItem.Select()
		{
			Selected = true;
		}

		void IEditableItem.Deselect()
		{
			Selected = false;
		}

		void IEditableItem.Delete()
		{
			Dispose();
		}

		ISyntaxCollection IEditableItem.get_Owner() { return Owner; }
		void IEditableItem.set_Owner(ISyntaxCollection value) { Owner = value; }
		bool IEditableItem.get_Visible() { return Visible; }
		void IEditableItem.set_Visible(bool value) { Visible = value; }
		bool IEditableItem.get_Enabled() { return Enabled; }
		void IEditableItem.set_Enabled(bool value) { Enabled = value; }
		ImageList IEditableItem.get_Icons() { return icons; }
		void IEditableItem.set_Icons(ImageList value) { icons = value; }
		DisplayFlags IEditableItem.get_Alignment() { return alignment; }
		void IEditableItem.set_Alignment(DisplayFlags value) { alignment = value; }

		/// <summary>
		/// The control the popup belongs to (the editor unless set), not the Form parent, which
		/// stays null for a top-level window.
		/// </summary>
		Control IEditableItem.get_Parent() { return host; }
		void IEditableItem.set_Parent(Control value) { host = value; }
		Point IEditableItem.get_Location() { return Location; }
		void IEditableItem.set_Location(Point value) { Location = value; }
		Point IEditableItem.get_Anchor() { return anchor; }
		void IEditableItem.set_Anchor(Point value) { anchor = value; }
		Point IEditableItem.get_Offset() { return offset; }
		void IEditableItem.set_Offset(Point value) { offset = value; }

		void IEditableItem.AddEventRelay(VelneNo.Syntax.NodeExpandingEventHandler handler)
		{
			relay += handler;
			if (owner != null) owner.SubscribeAdded(handler);
		}

		void IEditableItem.RemoveEventRelay(VelneNo.Syntax.NodeExpandingEventHandler handler)
		{
			relay -= handler;
			if (owner != null) owner.UnsubscribeAdded(handler);
		}

		void IEditableItem.AddTextLookup(NodeEventHandler2 handler)
		{
			lookup += handler;
			if (owner != null) owner.SubscribeRemoved(handler);
		}

		void IEditableItem.RemoveTextLookup(NodeEventHandler2 handler)
		{
			lookup -= handler;
			if (owner != null) owner.UnsubscribeRemoved(handler);
		}

		void IEditableItem.AddEditorEvent(EditorEventHandler handler)
		{
			closed += handler;
		}

		void IEditableItem.RemoveEditorEvent(EditorEventHandler handler)
		{
			closed -= handler;
		}
	}
}
