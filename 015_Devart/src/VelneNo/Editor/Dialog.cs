/*
 * Wraps a SplitterControl label together with a ToolTip that shows a hint text, and exposes both
 * through IIconSource accessors. The hint is active only while the pointer moves over the label
 * and the text is non-empty, and it turns off when the pointer leaves. SetTarget places the label
 * on the host of a RichTextScrollManager and forwards the label's clicks to it. HelpTooltipLabel
 * differs only in its initial image alignment.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;
using VelneNo.Common;

namespace VelneNo.Editor
{
	[
		ToolboxItem(false),
		TypeConverter(typeof(VelneNo.Design.ConstructorDescriptorConverter))
	]
	internal class HelpTooltip : IIconSource
	{
		private IScrollableText _dialogTemplate;
		private ToolTip _toolTip;
		private VelneNo.Common.SplitterControl _label;
		private string _hint = string.Empty;

		public HelpTooltip()
		{
			InitializeComponents();
		}

		~HelpTooltip()
		{
			if (_label != null)
			{
				_toolTip.Dispose();
				_label.Dispose();
			}
		}

		protected void OnHintMouseMove(object sender, MouseEventArgs e)
		{
			// Recomputed on each move, so an empty hint never pops up.
			_toolTip.Active = _hint != string.Empty;
		}

		protected void OnHintMouseLeave(object sender, EventArgs e)
		{
			_toolTip.Active = false;
		}

		protected virtual void InitializeComponents()
		{
			_label = new VelneNo.Common.SplitterControl();
			_label.ImageAlign = VelneNo.Common.TextAlignment.Near;
			_label.MouseMove += new MouseEventHandler(this.OnHintMouseMove);
			_label.MouseLeave += new EventHandler(this.OnHintMouseLeave);

			_toolTip = new ToolTip();
			_toolTip.ShowAlways = true;
			_toolTip.SetToolTip(_label, _hint);
		}

		/// <summary>
		/// Copies the control name, hint text, top margin, image list, visibility and alignment
		/// from a. Despite their names, get_Caption returns the control name and get_Key returns
		/// the hint text, so each value lands in its matching property.
		/// </summary>
		public void CopyFrom(IIconSource a)
		{
			set_Key(a.get_Caption());
			set_Caption(a.get_Key());
			set_Index(a.get_Index());
			set_Icons(a.get_Icons());
			set_IsActive(a.get_IsActive());
			set_Source(a.GetAlignment());
		}

		public bool HasText()
		{
			return _hint != string.Empty;
		}


		#region properties

		public IScrollableText GetTarget()
		{
			return _dialogTemplate;
		}

		/// <summary>
		/// The casts require the target to be a RichTextScrollManager. Each new non-null target
		/// reparents the label, raises it above its siblings and adds a click handler, while a null
		/// target only clears the field.
		/// </summary>
		public void SetTarget(IScrollableText value)
		{
			if (_dialogTemplate != value)
			{
				_dialogTemplate = value;
				if (_dialogTemplate != null)
				{
					_label.Parent = ((RichTextScrollManager)_dialogTemplate).get_Host() as Control;
					_label.BringToFront();
					_label.Click += new EventHandler(((RichTextScrollManager)_dialogTemplate).OnItemEvent);
				}
			}
		}


		public string GetName()
		{
			return GetControl().Name;
		}

		string IIconSource.get_Caption()
		{
			return GetName();
		}

		public void set_Key(string value)
		{
			GetControl().Name = value;
		}

		public int GetTopPadding()
		{
			return _label.TopMargin;
		}

		int IIconSource.get_Index()
		{
			return GetTopPadding();
		}

		public void set_Index(int value)
		{
			_label.TopMargin = value;
		}

		public ImageList GetImageList()
		{
			return _label.Images;
		}

		ImageList IIconSource.get_Icons()
		{
			return GetImageList();
		}

		public void set_Icons(ImageList value)
		{
			_label.Images = value;
		}

		public string GetText()
		{
			return _hint;
		}

		string IIconSource.get_Key()
		{
			return GetText();
		}

		/// <summary>
		/// The ToolTip is re-registered only when the text actually changes.
		/// </summary>
		public void set_Caption(string value)
		{
			if (_hint != value)
			{
				_hint = value;
				_toolTip.SetToolTip(_label, _hint);
			}
		}

		public bool get_IsActive()
		{
			return _label.Visible;
		}

		public void set_IsActive(bool value)
		{
			_label.Visible = value;
		}

		public VelneNo.Common.TextAlignment GetAlignment()
		{
			return _label.ImageAlign;
		}

		public void set_Source(VelneNo.Common.TextAlignment value)
		{
			_label.ImageAlign = value;
		}

		public VelneNo.Common.SplitterControl GetControl()
		{
			return _label;
		}

		#endregion

	}

	[ToolboxItem(false)]
	internal class HelpTooltipLabel : HelpTooltip
	{
		public HelpTooltipLabel()
		{
			GetControl().ImageAlign = VelneNo.Common.TextAlignment.Far;
		}
	}
}
