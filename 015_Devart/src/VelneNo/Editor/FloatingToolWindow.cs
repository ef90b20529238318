/*
 * Hosts a labelled text box in a small fixed tool window that another ToolWindowBase opens. Its
 * Text, Caption and ToolTip properties read and write the box's bold label, input box and
 * underlined label. Each edit in the input box makes the owner call UpdateFromText. Return,
 * Escape, page and arrow keys pressed here are sent on to the owner's drop-down control, so that
 * list reacts while focus stays in this window. Disposing releases the owner's drop-down, and
 * IsMyChild counts the owner and its drop-down as part of this window; the EditorPanel members
 * pass straight through to the window's own properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
    [DesignTimeVisible(false), ToolboxItem(false)]
    internal class FloatingToolWindow: ToolWindowBase, ITextItem, IEditableItem, EditorPanel
    {
        /// <summary>
        /// The window this one was opened from, possibly null; with no owner, key forwarding,
        /// text-change notification and drop-down release are all skipped.
        /// </summary>
        private ToolWindowBase owner;

        public FloatingToolWindow(ChartModel m0, ToolWindowBase x0):base(m0)
        {
            owner=x0;
			FormBorderStyle=FormBorderStyle.FixedToolWindow;
            Width=300;
            // One text line high plus two pixels, with a starting width of 300.
            Height=Font.Height+2;
            
            // The owner's alignment is copied first, and the flag changes below run in both cases,
            // so these display bits end up the same with or without an owner.
            if (x0!=null)
            {
                Alignment=x0.Alignment;
            }
            Alignment=Alignment & ~(DisplayFlags.Flag1 | DisplayFlags.Flag2 | DisplayFlags.Flag6 | DisplayFlags.Flag9);
            Alignment=Alignment | DisplayFlags.Flag8;

			// Every edit of the input box reaches the owner through OnOwnerTextChanged.
			GetPanel().InputBox.TextChanged+=new EventHandler(this.OnOwnerTextChanged);
        }

        protected override void Dispose(bool boolean0)
        {
            if (owner!=null)
            {
                // The owner's drop-down is released before the base class disposes this window.
                owner.ReleaseDropDown();
            }
            base.Dispose(boolean0);
        }

        protected internal override bool IsMyChild(Control control0)
        {
            // A control counts as part of this window if the base class accepts it, or if it is
            // the owner or the owner's drop-down; the second test is false for null.
            return base.IsMyChild(control0) 
                || (control0!=null && owner!=null
                        && (control0==owner || control0==owner.GetDropDownControl()));
        }

        protected override Control CreateListBox()
        {
            // GetPanel casts the drop-down back to LabeledTextBox, so returning any other control
            // type here would make every panel access throw.
            return new LabeledTextBox();
        }

        protected internal LabeledTextBox GetPanel()
        {
            return (LabeledTextBox)GetDropDownControl();
        }

        protected override void WndProc(ref Message message0)
        {
            int int0=message0.Msg;
            switch(int0)
            {
                // 0x85 is WM_NCPAINT. After the default frame paint, a FixedToolWindow border is
                // painted again when NativeDrawing.a() is nonzero. The area from (2,2) to
                // (Width-2, Height-2) is excluded, so only the two-pixel frame strip is redrawn.
                case 0x85:
						base.WndProc(ref message0);
						if (FormBorderStyle==FormBorderStyle.FixedToolWindow && (int)NativeDrawing.a()!=0)
						{
							IntPtr nc0=WindowHelper.GetWindowDeviceContext(Handle);
							try
							{
								WindowHelper.ExcludeClipArea(nc0, 2, 2, Width-2, Height-2);
								NativeDrawing.a(nc0, new Rectangle(0, 0, Width, Height));
							}
							finally
							{
								// The window DC is released in finally, so it is returned even if
								// drawing throws.
								WindowHelper.ReleaseDeviceContext(Handle, nc0);
							}
						}
                        break;
                default:
                        base.WndProc(ref message0);
                        break;
            }
        }

        protected virtual void OnOwnerTextChanged(object object0, EventArgs eventargs1)
        {
            if (owner!=null)
            {
                owner.UpdateFromText();
            }
        }

        /// <summary>
        /// Empty override: the base handling for this message is suppressed in this window.
        /// </summary>
        protected override void e(ref Message message0)
        {
        }

        protected override bool ProcessKeyPreview(ref Message message0)
        {
            // Hot keys of hosted controls take priority over the forwarding below.
            if (ProcessHotKeysForControls(ref message0))
            {
                return true;
            }

            Keys r0=Keys.None;
            // 0x100 is WM_KEYDOWN and 0x104 is WM_SYSKEYDOWN; the low 16 bits of WParam hold the
            // virtual-key code.
            if (message0.Msg==0x100 || message0.Msg==0x104)
            {
                IntPtr zero0 = message0.WParam;
                r0=(Keys)(zero0.ToInt32() & 0xffff);
                switch(r0)
                {
                    case Keys.Return:
                    case Keys.Escape:
                    case Keys.PageUp:						
                    case Keys.PageDown:							
                    case Keys.Up:						
                    case Keys.Down:							
                        // The unchanged message goes to the owner's drop-down and is consumed
                        // here. Without an owner, or before the drop-down has a handle, the key
                        // falls through to the base handling.
                        if (owner!=null && owner.GetDropDownControl().IsHandleCreated)
                        {
                            WindowHelper.SendWindowMessage(owner.GetDropDownControl().Handle, 
                                message0.Msg, message0.WParam, message0.LParam);
							return true;
                        }
                        break;
                }
            }
            return base.ProcessKeyPreview(ref message0);
        }

        public override bool c()
        {
            // True when the window itself or any of the panel's three parts has focus.
            return Focused || GetPanel().Focused 
                || GetPanel().InputBox.Focused || GetPanel().UnderlinedLabel.Focused;
        }

        /// <summary>
        /// Hides the form's Text, so this reads and writes the bold label rather than the window
        /// caption.
        /// </summary>
        public new string Text
        {
            get
            {
                return GetPanel().BoldLabel.Text;
            }
            set
            {				
                GetPanel().BoldLabel.Text=value;
            }
        }

        public string Caption
        {
            get
            {
                return GetPanel().InputBox.Text;
            }
            set
            {
                GetPanel().InputBox.Text=value;
            }
        }
		
        public string ToolTip
        {
            get
            {
                return GetPanel().UnderlinedLabel.Text;
            }
            set
            {
                GetPanel().UnderlinedLabel.Text=value;
                // The panel's layout is redone because the label's new text can change its size.
                GetPanel().LayoutControls();
            }
        }

        /// <summary>
        /// The explicit EditorPanel members below forward to the control's own members, with no
        /// added logic.
        /// </summary>
        bool EditorPanel.CanFocus
        {
            get { return CanFocus; }
        }

        bool EditorPanel.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        Point EditorPanel.Location
        {
            get { return Location; }
            set { Location = value; }
        }

        int EditorPanel.Left
        {
            get { return Left; }
            set { Left = value; }
        }

        int EditorPanel.Top
        {
            get { return Top; }
            set { Top = value; }
        }

        int EditorPanel.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        int EditorPanel.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        Rectangle EditorPanel.Bounds
        {
            get { return Bounds; }
            set { Bounds = value; }
        }

        Rectangle EditorPanel.ClientRectangle
        {
            get { return ClientRectangle; }
        }

        Control EditorPanel.Parent
        {
            get { return Parent; }
            set { Parent = value; }
        }

        bool EditorPanel.Enabled
        {
            get { return Enabled; }
        }

        bool EditorPanel.IsHandleCreated
        {
            get { return IsHandleCreated; }
        }

        event EventHandler EditorPanel.Click
        {
            add { Click += value; }
            remove { Click -= value; }
        }
    }
}
