/*
 * Tracks open popups and clears their Locked state when the mouse acts outside them. Register adds
 * a PopupRegistration and installs a global mouse hook for the first one; Unregister removes the
 * hook once no popups remain, and application exit removes it too. The hook passes each message to
 * ProcessMouseMessage, which filters out small moves before calling CloseOutsideClicks.
 * OwnerWindow subclasses a popup's form and MDI parent so the frame stays drawn active while a
 * popup is visible.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class DropDownTracker
	{
		private const int WmMouseMove = 0x0200;

		static private bool			MouseHookIsActive = false;
		static private IntPtr		MouseHookHandle = IntPtr.Zero;
		/// <summary>
		/// Held in a static field so the delegate stays reachable while native code holds the hook.
		/// </summary>
		static private VelneNo.Common.HelpHookProc MouseHookProcedure;
		static private Point _prevpos;

		static private ArrayList _DialogList = new ArrayList();

		static DropDownTracker()
		{
			_prevpos = System.Windows.Forms.Control.MousePosition;
		}

		/// <summary>
		/// Only items with Flag4 can be dismissed, and none can while any tracked ToolWindowBase
		/// popup is visible and editing.
		/// </summary>
		static internal bool CanDismiss(IEditableItem dlg)
		{
			if ((dlg.get_Alignment() & DisplayFlags.Flag4) == 0)
				return false;

			foreach(PopupRegistration item in _DialogList)
			{
				ToolWindowBase ctrl = item.GetPopup() as ToolWindowBase;
				if (ctrl != null)
				{
					if (ctrl.Visible && ctrl.IsEditing())
						return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Walks the registrations from newest to oldest and skips any popup whose form contains
		/// ctrl or that is ctrl or its parent. A click outside Bounds clears Locked. A move does so
		/// only for Flag3 items that have a parent, and only when the point lies outside both the
		/// popup and the parent's area. The direct cast requires every registered item to be a
		/// ToolWindowBase.
		/// </summary>
		static internal void CloseOutsideClicks(Control ctrl, Point point, bool moving)
		{
			for(int i=_DialogList.Count-1; i>=0; --i)
			{
				PopupRegistration item = (PopupRegistration)_DialogList[i];
				ToolWindowBase itemControl = (ToolWindowBase)item.GetPopup();
				IEditableItem dlg = item.GetPopup();

				if (dlg != null && itemControl.Created && itemControl.Visible)
				{
					Control itemForm = itemControl.FindForm();
					if (itemForm != null && !itemForm.Contains(ctrl) && itemForm != ctrl && itemControl != ctrl && !(itemControl.IsMyChild(ctrl)) )
					{
						if (moving && dlg.get_Parent() != null && (dlg.get_Alignment() & DisplayFlags.Flag3) != 0)
						{
							Control myContainer = dlg.get_Parent();
							Rectangle ctlRect = new Rectangle(0,0,myContainer.Width,myContainer.Height);
							Rectangle rect = itemControl.Bounds;

							if (!rect.Contains(point) && !ctlRect.Contains(myContainer.PointToClient(point)))
								dlg.set_Locked(false);
						} 
						else if (!moving)
						{
							if (!itemControl.Bounds.Contains(point))
								dlg.set_Locked(false);			
						}
					}
				}
			}
		}

		internal static void InstallHook()
		{
			MouseHookProcedure = new VelneNo.Common.HelpHookProc(MouseHookFunc);
			MouseHookHandle = VelneNo.Common.WindowHelper.InstallJournalHook(MouseHookProcedure);

			System.Windows.Forms.Application.ApplicationExit += new EventHandler(OnApplicationExit);
		}

		internal static void UninstallHook()
		{
			if (MouseHookHandle != IntPtr.Zero)
			{
				System.Windows.Forms.Application.ApplicationExit -= new EventHandler(OnApplicationExit);
				VelneNo.Common.WindowHelper.RemoveHook(MouseHookHandle);
				MouseHookHandle = IntPtr.Zero;
				MouseHookProcedure = null;
			}
		}

		internal static void OnApplicationExit(object sender, EventArgs e)
		{
			UninstallHook();
		}


		/// <summary>
		/// Only nCode 0 is processed, and the flag is reset in finally so an exception cannot leave
		/// later messages ignored. Every path ends by passing the message to the next hook.
		/// </summary>
		static IntPtr MouseHookFunc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode == 0)
			{	// cancel re-enterancy or a 0 lParam... (very rare)
				if (!MouseHookIsActive && lParam != IntPtr.Zero)
				{	
					Point point;
					IntPtr nlParam = VelneNo.Common.WindowHelper.GetHitTestPoint(lParam, out point);
					try {
						MouseHookIsActive = true;

						ProcessMouseMessage(wParam.ToInt32(),nlParam);
					} finally {
						MouseHookIsActive = false;
					}
				}
				else
				{
					return VelneNo.Common.WindowHelper.CallNextHook(MouseHookHandle, nCode, wParam, lParam);				
				}
			}
			return VelneNo.Common.WindowHelper.CallNextHook(MouseHookHandle, nCode, wParam, lParam);
		}

		/// <summary>
		/// A move counts only past 5 pixels on either axis, e.g. (100,100) to (104,106) counts
		/// because Y differs by 6.
		/// </summary>
		internal static bool HasMovedBeyondThreshold(Point point)
		{	
			return (Math.Abs(point.X - _prevpos.X) > 5 || Math.Abs(point.Y - _prevpos.Y) > 5);
		}

		/// <summary>
		/// Messages accepted by IsMouseMessage always pass; plain moves pass only beyond the
		/// threshold, and their position becomes the new reference point.
		/// </summary>
		static internal void ProcessMouseMessage(int message, IntPtr thisWindow)
		{
			Point point = System.Windows.Forms.Control.MousePosition;

			if (VelneNo.Common.WindowHelper.IsMouseMessage(message) || (message == WmMouseMove && HasMovedBeyondThreshold(point)))
			{
				if (message == WmMouseMove)
					_prevpos = point;
				
				CloseOutsideClicks(Control.FromHandle(thisWindow), point, message == WmMouseMove);
			}
		}


		/// <summary>
		/// Removes the last matching registration and detaches it from its owner windows; the hook
		/// goes once the list is empty.
		/// </summary>
		static internal void Unregister(IEditableItem c)
		{
			for(int i=_DialogList.Count-1; i>=0; --i)
			{
				PopupRegistration it = (PopupRegistration)_DialogList[i];
				if (it.GetPopup() == c)
				{
					it.Unregister();
					_DialogList.RemoveAt(i);
					break;
				}
			}

			if (_DialogList.Count == 0)
				UninstallHook();
		}

		internal static void Register(IEditableItem c)
		{
			// Throws unless the item has a parent control.
			_DialogList.Add(new PopupRegistration(c, c.get_Parent().FindForm()));
			if (MouseHookHandle == IntPtr.Zero)
				InstallHook();
		}

		static internal int GetTrackedCount()
		{
			return _DialogList.Count;
		}
	}

	internal class OwnerWindow : System.Windows.Forms.NativeWindow
	{
		ArrayList EventList;

		public OwnerWindow(IntPtr hwnd)
		{
			EventList = new ArrayList();

			base.AssignHandle(hwnd);
		}

		~OwnerWindow()
		{
			EventList.Clear();
		}

		#region WndProc
		/// <summary>
		/// WM_NCACTIVATE with wParam 0 asks the window to draw its frame as inactive. While any
		/// registered popup is visible, the message is answered with 1 and not passed on.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{

			const int WM_NCACTIVATE = 0x0086;

			int msg = m.Msg;
			IntPtr wParam = m.WParam;

			if (msg == WM_NCACTIVATE && wParam == IntPtr.Zero)
			{	
				foreach(IEditableItem c in EventList)
				{
					if (c.get_Visible())
					{
						m.Result = new IntPtr(1);
						return;
					}
				}
			}

			base.WndProc(ref m);
		}
		#endregion

		public void AddPopup(IEditableItem aDlg)
		{
			EventList.Add(aDlg);
		}

		public void RemovePopup(IEditableItem aDlg)
		{
			EventList.Remove(aDlg);
		}
	}

	internal class PopupRegistration
	{
		OwnerWindow _mForm;
		OwnerWindow _mMdiForm;
		IEditableItem c;
		Control _fc;

		#region GetOwnerWindow
		/// <summary>
		/// Reuses an OwnerWindow already attached to the handle, so several popups on one form
		/// share a single list.
		/// </summary>
		private OwnerWindow GetOwnerWindow(IntPtr hwnd)
		{
			System.Windows.Forms.NativeWindow nw = System.Windows.Forms.NativeWindow.FromHandle(hwnd);
			if (nw is OwnerWindow)
				return (OwnerWindow)nw;
			else
				return new OwnerWindow(hwnd);
		}
		#endregion

		#region constructor
		public PopupRegistration(IEditableItem c, Control fc)
		{
			this.c = c;
			this._fc = fc;

			// Attaches only to handles that already exist; for an MDI child, the MDI parent is
			// attached as well.
			if (fc != null && fc.IsHandleCreated)
			{
				_mForm = GetOwnerWindow(fc.Handle);
				_mForm.AddPopup(c);
			}
				
			if (fc is System.Windows.Forms.Form && ((System.Windows.Forms.Form)fc).IsMdiChild)
			{
				System.Windows.Forms.Form mdi = ((System.Windows.Forms.Form)fc).MdiParent;
				if (mdi != null && mdi.IsHandleCreated)
				{
					_mMdiForm = GetOwnerWindow(mdi.Handle);
					_mMdiForm.AddPopup(c);
				}
			}
		}
		#endregion

		#region Unregister
		public void Unregister()
		{
			if (_mForm != null)
				_mForm.RemovePopup(c);
			_mForm = null;

			if (_mMdiForm != null)
				_mMdiForm.RemovePopup(c);
			_mMdiForm = null;
		}
		#endregion

		public IEditableItem GetPopup()
		{
			return c;
		}
	}
}
