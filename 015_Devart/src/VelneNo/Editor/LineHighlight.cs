/*
 * Keeps the colours and flags for highlighting one editor row, and asks the attached view to
 * repaint whenever one of them changes. The row is either a fixed index set through LineIndex or,
 * while that index is -1, the caret row. Setters go through InvalidateEditor, which does nothing
 * while a BeginUpdate/EndUpdate pair is open, so batched changes cause one repaint when the
 * counter drops back to zero. Nothing is painted or invalidated until a view is supplied.
 */
using VelneNo.Common;
using System.Drawing;

namespace VelneNo.Editor
{
	internal class LineHighlight : IPanelState
	{
		private PrintFlags printOptions;
		private Color background = EditorDefaults.ScrollBarColor;
		private Color foreground = Color.Empty;
		private Color border = EditorDefaults.ControlTextColor;
		private Color tint = EditorDefaults.LineNumberColor;
		/// <summary>
		/// -1 means no fixed row; ShouldHighlightRow then follows the caret instead.
		/// </summary>
		private int lineIndex = -1;
		/// <summary>
		/// Nesting depth of open BeginUpdate calls; repaints are suppressed while it is above zero.
		/// </summary>
		private int updateCount;
		private IEditorView view;
		public LineHighlight()
		{
		}
		public LineHighlight(IEditorView view)
			: this()
		{
			this.view = view;
		}
		/// <summary>
		/// Repaints only the current fixed row; skipped when there is no view or no fixed row, and
		/// the region is disposed after use.
		/// </summary>
		private void InvalidateLine()
		{
			if (view != null && lineIndex >= 0)
			{
				Region region = ((ChartModel)view).LinesRegion(new Rectangle(0, lineIndex, int.MaxValue, lineIndex));
				if (region != null)
				{
					((ChartModel)view).Invalidate(region, false);
					region.Dispose();
				}
			}
		}
		protected internal void BeginUpdate()
		{
			updateCount++;
		}
		/// <summary>
		/// Each BeginUpdate must be matched here; the repaint fires only when the outermost pair
		/// closes.
		/// </summary>
		protected internal void EndUpdate()
		{
			updateCount--;
			if (updateCount == 0)
			{
				InvalidateEditor();
			}
		}
		protected internal void InvalidateEditor()
		{
			if (updateCount == 0 && view != null)
			{
				((EditorPanel)view).Invalidate();
			}
		}
		/// <summary>
		/// A row qualifies when Flag1 is set or a fixed row exists. With displayRow, the line is
		/// converted through DisplayLines().IsInRange and its Y compared, using column 0 for a
		/// fixed row; otherwise the raw line number is compared.
		/// </summary>
		protected internal bool ShouldHighlightRow(int row, bool displayRow)
		{
			if (view != null)
			{
				if ((printOptions & PrintFlags.Flag1) != 0 || lineIndex >= 0)
				{
					bool matches;
					if (displayRow)
					{
						Point line = (lineIndex >= 0) ? new Point(0, lineIndex) : view.CaretPosition();
						Point point = view.DisplayLines().IsInRange(line.X, line.Y);
						matches = point.Y == row;
					}
					else
					{
						matches = ((lineIndex < 0) ? view.CaretPosition().Y : lineIndex) == row;
					}
					if (matches)
					{
						// Flag2 additionally demands that the view has focus.
						return (printOptions & PrintFlags.Flag2) == PrintFlags.None || view.Focused;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Copies the flags and four colours, but not the fixed row; the update bracket turns up to
		/// five changes into one repaint, and finally keeps the counter balanced if a setter
		/// throws.
		/// </summary>
		public void CopyFrom(IPanelState source)
		{
			BeginUpdate();
			try
			{
				PrintOptions = source.PrintOptions;
				Foreground = source.Foreground;
				Background = source.Background;
				Border = source.Border;
				Tint = source.Tint;
			}
			finally
			{
				EndUpdate();
			}
		}
		/// <summary>
		/// Unlike ShouldHighlightRow, a fixed row alone does not count here; Flag1 is required.
		/// </summary>
		public bool IsVisible()
		{
			return view != null && (printOptions & PrintFlags.Flag1) != 0 && ((printOptions & PrintFlags.Flag2) == PrintFlags.None || view.Focused);
		}
		bool IPanelState.IsVisible()
		{
			return IsVisible();
		}
		public bool RequiresFocus()
		{
			// True only when both Flag1 and Flag2 are set.
			return (printOptions & PrintFlags.Flag1) != 0 && (printOptions & PrintFlags.Flag2) != 0;
		}
		bool IPanelState.IsEnabled()
		{
			return RequiresFocus();
		}
		public void SetDepth(int index)
		{
			LineIndex = index;
		}
		public void Hide()
		{
			LineIndex = -1;
		}
		void IPanelState.Activate()
		{
			Hide();
		}
		public virtual void ResetBackground()
		{
			Background = EditorDefaults.ScrollBarColor;
		}
		void IPanelState.Show()
		{
			ResetBackground();
		}
		public virtual void ResetForeground()
		{
			Foreground = Color.Empty;
		}
		void IPanelState.ResetForeground()
		{
			ResetForeground();
		}
		public virtual void ResetBorder()
		{
			Border = EditorDefaults.ControlTextColor;
		}
		void IPanelState.ResetBorder()
		{
			ResetBorder();
		}
		public virtual void ResetAccentColor()
		{
			Tint = EditorDefaults.LineNumberColor;
		}
		void IPanelState.Hide()
		{
			ResetAccentColor();
		}
		public virtual void ResetPrintOptions()
		{
			PrintOptions = PrintFlags.None;
		}
		void IPanelState.ResetPrintOptions()
		{
			ResetPrintOptions();
		}
		/// <summary>
		/// Each Has* check compares against the same default that the field initialiser and the
		/// matching Reset* method use.
		/// </summary>
		public bool HasFillColor()
		{
			return background != EditorDefaults.ScrollBarColor;
		}
		public bool HasTintColor()
		{
			return foreground != Color.Empty;
		}
		public bool HasBorderColor()
		{
			return border != EditorDefaults.ControlTextColor;
		}
		public bool HasAccentColor()
		{
			return tint != EditorDefaults.LineNumberColor;
		}
		protected internal int LineIndex
		{
			get
			{
				return lineIndex;
			}
			// The old row is invalidated before the change and the new row after it, so both get
			// repainted.
			set
			{
				if (lineIndex != value)
				{
					InvalidateLine();
					lineIndex = value;
					InvalidateLine();
				}
			}
		}
		public PrintFlags PrintOptions
		{
			get
			{
				return printOptions;
			}
			set
			{
				if (printOptions != value)
				{
					printOptions = value;
					InvalidateEditor();
				}
			}
		}
		public Color Background
		{
			get
			{
				return background;
			}
			set
			{
				if (background != value)
				{
					background = value;
					InvalidateEditor();
				}
			}
		}
		public Color Foreground
		{
			get
			{
				return foreground;
			}
			set
			{
				if (foreground != value)
				{
					foreground = value;
					InvalidateEditor();
				}
			}
		}
		public Color Border
		{
			get
			{
				return border;
			}
			set
			{
				if (border != value)
				{
					border = value;
					InvalidateEditor();
				}
			}
		}
		public Color Tint
		{
			get
			{
				return tint;
			}
			set
			{
				if (tint != value)
				{
					tint = value;
					InvalidateEditor();
				}
			}
		}
		/// <summary>
		/// Reading creates a new HighlightSnapshot of this object; assigning anything other than a
		/// HighlightSnapshot throws InvalidCastException.
		/// </summary>
		public object Snapshot
		{
			get
			{
				return new HighlightSnapshot(this);
			}
			set
			{
				((HighlightSnapshot)value).a(this);
			}
		}
	}
}
