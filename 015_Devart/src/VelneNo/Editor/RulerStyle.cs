/*
 * Draws and tracks a vertical ruler marker over an editor view. It owns a solid pen and a dotted
 * pen, a pixel position, an interval array and several flags. Setters for position, pens and edge
 * flags call IsAntialiased(bool), which repaints only while the nesting counter is zero. EndPaint
 * raises the counter and Invalidate2 lowers it, repainting once when it returns to zero. Merge
 * uses that pair around a bulk copy. Explicit IDrawingSurface members forward to public members
 * that often have other names. CreateMemento and RestoreMemento save and restore state through
 * RulerStyleMemento.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class RulerStyle : IDrawingSurface
	{
		#region Instance variables
		private Pen _IheaderPen;
		private Pen _IrowPen;
		private bool _IheaderVisible;
		private bool _IrowVisible;
		/// <summary>
		/// This is the nesting depth of EndPaint and Invalidate2 pairs. Repaints are suppressed
		/// while it is above zero.
		/// </summary>
		private int _Iformatting;
		private bool _IcontrolCharsVisible;
		private bool _IcontrolCodesVisible;
		private bool _IlockedMoved;
		private IEditorView _IEditor;
		private int _IdistanceInPixels = EditorDefaults.DefaultRulerPosition;
		private int[] _IchooseInterval = new int[]
		{EditorDefaults.DefaultTabInterval};
		/// <summary>
		/// A value of -1 means no marker is currently drawn at a remembered point.
		/// </summary>
		private int _IscreenPointerX = -1;
		private int _IscreenPointerY = -1;
		#endregion

		public RulerStyle()
		{
			_IheaderPen = new Pen(EditorDefaults.RulerPenColor, 1f);
			_IrowPen = new Pen(EditorDefaults.GuideColor, 1f);
			_IrowPen.DashStyle = DashStyle.Dot;
		}
		public RulerStyle(IEditorView anEditor): this()
		{
			this._IEditor = anEditor;
		}
		#region Destructors
		/// <summary>
		/// The finalizer disposes whichever two pens are current when the object is collected.
		/// </summary>
		~RulerStyle()
		{
			_IheaderPen.Dispose();
			_IrowPen.Dispose();
		}
		#endregion
		protected internal void EndPaint()
		{
			_Iformatting ++;
		}
		/// <summary>
		/// Calls must pair with EndPaint. Only the call that brings the counter back to zero
		/// repaints, and it passes true for ensureVisible.
		/// </summary>
		protected internal void Invalidate2()
		{
			_Iformatting --;
			if(_Iformatting == 0)
			{
				IsAntialiased(true);
			}
		}
		protected internal void IsAntialiased(bool ensureVisible)
		{
			// The editor must be an EditorPanel here, or the cast throws. The extra IsReadOnly
			// call happens only when ensureVisible is true and the editor reports both dirty and
			// locked.
			if(_Iformatting == 0 && _IEditor != null)
			{
				((EditorPanel)_IEditor).Invalidate();
				if(ensureVisible 
					&& _IEditor.get_IsDirty()
					&& _IEditor.get_IsLocked()
					)
				{
					_IEditor.IsReadOnly();
				}
			}
		}
		protected internal void Update()
		{
			IsAntialiased(false);
		}
		/// <summary>
		/// The point is recorded first so that Offset and IsLocked can later erase the marker. In
		/// Right alignment the marker's height comes from the page cell under the point, and the
		/// method stops if there is none. Otherwise it uses the view's LineBounds.
		/// </summary>
		protected internal void ShowMarker(
			int screenX
			, int screenY
			, bool cacheOnly
			)
		{
			_IscreenPointerX = screenX;
			_IscreenPointerY = screenY;
			if(_IEditor != null)
			{
				ChartModel myBox = (ChartModel)_IEditor;
				Rectangle rectangle;
				if(myBox.Pages().Alignment() == AlignMode.Right)
				{
					IPrintLayout item = myBox.Pages().CellAtIndex(screenX, screenY);
					if(item == null)
					{
						return;
					}
					rectangle = item.get_Bounds();
				}
				else
				{
					rectangle = myBox.LineBounds;
				}
				// Invalidating a one-pixel-wide column lets the next paint erase a marker that was
				// drawn directly. Drawing directly avoids a full repaint.
				if(cacheOnly)
				{
					myBox.Invalidate(new Rectangle(
						screenX, rectangle.Top, 1, rectangle.Height));
					return;
				}
				Graphics g = myBox.CreateGraphics();
				try
				{
					g.DrawLine(
						_IheaderPen, 
						screenX, rectangle.Top, 
						screenX, rectangle.Bottom-1);
				}
				finally
				{
					g.Dispose();
				}
			}
		}
		/// <summary>
		/// Returns the first interval boundary strictly greater than screenX. Past the last entry,
		/// it steps by the gap between the last two entries. For example, with {16, 32}: screenX 20
		/// returns 32; screenX 32 gives diff 0 and returns 32 + 1 * 16 = 48; screenX 40 gives diff
		/// 8 and returns 48. With {16} alone, the step is 16. The while loop stops because screenX
		/// is below the last entry in that branch.
		/// </summary>
		protected internal int Width(
			int screenX)
		{
			int length = _IchooseInterval.Length;
			if(length == 0)
			{
				return EditorDefaults.DefaultTabInterval;
			}
			int diff = screenX - _IchooseInterval[length-1];
			int last = 0;
			if(diff >= 0)
			{
				if(length==1)
				{
					last = _IchooseInterval[0];
				}
				else
				{
					last = (_IchooseInterval[length-1] - _IchooseInterval[length-2]);
				}
				return _IchooseInterval[length-1] + ((diff)/ last + 1) * last;
			}
			last = 0;
			while(screenX >= _IchooseInterval[last])
			{
				last ++;
			}
			return _IchooseInterval[last];
		}
		public void Merge(IDrawingSurface anotherMarker)
		{
			// Bracketing the copy collapses the repaints from each setter into one repaint at the
			// end. The finally block restores the counter even if a copy throws.
			this.EndPaint();
			try
			{
				// Widths and colors are copied into the existing pens rather than replacing the
				// pen objects.
				this.LinePen.Width = anotherMarker.Pen.Width;
				this.LinePen.Color = anotherMarker.Pen.Color;
				this.GuidePen.Width = anotherMarker.StrokePen.Width;
				this.GuidePen.Color = anotherMarker.StrokePen.Color;
				this.Position = anotherMarker.Width;
				this.Dashes = anotherMarker.Dashes;
				this.ShowLeftEdge = anotherMarker.IsAntialiased;
				this.ShowRightEdge = anotherMarker.IsVisible;
				this.ShowGuides = anotherMarker.IsItalic;
				this.ShowTicks = anotherMarker.IsUnderlined;
			}
			finally
			{
				this.Invalidate2();
			}
		}

		public bool HitTest(
			int screenX
			, int screenY
			)
		{
			if(_IEditor != null)
			{
				// In Right alignment, a hit requires the point to lie inside a page cell.
				if(_IEditor.Pages().Alignment() == AlignMode.Right)
				{
					IPrintLayout item = _IEditor.Pages().CellAtIndex(screenX, screenY);
					if(item == null || !item.get_Bounds().Contains(screenX, screenY))
					{
						return false;
					}
				}
				Point point = _IEditor.ClampViewCoords(screenX, screenY);
				Point offset = ((ChartModel)_IEditor).ColumnToPoint(
					Position, 
					point.Y, 
					true);
				int middleX = offset.X;
				// The marker's x position comes from ColumnToPoint for Position on the clicked
				// row. The hit range is (x - 4, x + 4], so with x = 100, points 97 through 104 hit
				// and 96 misses.
				return ((screenX > middleX - EditorDefaults.CaretHalfWidth)
					&& (screenX <= middleX + EditorDefaults.CaretHalfWidth));
			}
			return false;
		}
		public void Offset(
			int screenX
			, int screenY
			)
		{
			// The marker is erased at the previous point, if any, before being drawn at the new
			// one.
			if(_IscreenPointerX >= 0)
			{
				this.ShowMarker(_IscreenPointerX, _IscreenPointerY, true);
			}
			this.ShowMarker(screenX, screenY, false);
		}
		public void Clear()
		{
			IsLocked = false;
		}
		void IDrawingSurface.Reset()
		{
			Clear();
		}
		public void PaintItem(
			IGraphicsContext dc
			, Rectangle rect
			)
		{
			// While IsLocked is true, no solid line is painted.
			if(!_IlockedMoved) 
			{
				dc.DrawDashedLine(
					rect.Left
					, 0
					, rect.Left
					, rect.Bottom
					, _IheaderPen.Color
					, (int)_IheaderPen.Width
					, _IheaderPen.DashStyle
					);
			}
		}
		public void PaintBackground(
			IGraphicsContext dc
			, Rectangle rect
			)
		{
			// The dotted path passes only a color, so the guide pen's width is ignored for dotted
			// lines.
			if (_IrowPen.DashStyle == DashStyle.Dot)
			{
				dc.DrawDottedLine(
					rect.Left
					, 0
					, rect.Left
					, rect.Bottom
					, _IrowPen.Color);
				return;
			}
			dc.DrawDashedLine(
				rect.Left
				, 0
				, rect.Left
				, rect.Bottom
				, _IrowPen.Color
				, (int)_IrowPen.Width
				, _IrowPen.DashStyle
				);
		}
		/// <summary>
		/// Apply, Restore, Save, Reset and the Hide methods each return one setting to its default.
		/// The explicit IDrawingSurface members below map to them under other names, such as
		/// IDrawingSurface.Invalidate2 to Apply and IDrawingSurface.BeginPaint to Save.
		/// </summary>
		public virtual void Apply()
		{
			LineColor = EditorDefaults.RulerPenColor;
		}
		void IDrawingSurface.Invalidate2()
		{
			Apply();
		}
		public virtual void Restore()
		{
			GuideColor = EditorDefaults.GuideColor;
		}
		void IDrawingSurface.Clear()
		{
			Restore();
		}
		public virtual void Save()
		{
			Position = EditorDefaults.DefaultRulerPosition;
		}
		void IDrawingSurface.BeginPaint()
		{
			Save();
		}
		public virtual void Reset()
		{
			Dashes = new int[]{EditorDefaults.DefaultTabInterval};
		}
		void IDrawingSurface.EndPaint()
		{
			Reset();
		}
		public virtual void HideLeftEdge()
		{
			ShowLeftEdge = false;
		}
		void IDrawingSurface.Update()
		{
			HideLeftEdge();
		}
		public virtual void HideRightEdge()
		{
			ShowRightEdge = false;
		}
		void IDrawingSurface.Apply()
		{
			HideRightEdge();
		}
		public void HideGuides()
		{
			ShowGuides = false;
		}
		void IDrawingSurface.Restore()
		{
			HideGuides();
		}
		public void FillColor()
		{
			ShowTicks = false;
		}
		void IDrawingSurface.Save()
		{
			FillColor();
		}
		/// <summary>
		/// StrokePen, TextColor, IsAntialiased and IsVisible report whether position, intervals,
		/// line color or guide color differ from the defaults.
		/// </summary>
		public bool StrokePen()
		{
			return (_IdistanceInPixels != EditorDefaults.DefaultRulerPosition);
		}
		public bool TextColor()
		{
			// This is false only for exactly one interval equal to DefaultTabInterval, so {16}
			// gives false and {16, 32} gives true.
			return _IchooseInterval.Length != 1 
				|| _IchooseInterval[0] != EditorDefaults.DefaultTabInterval;
		}
		public bool IsAntialiased()
		{
			return this.LineColor != EditorDefaults.RulerPenColor;
		}
		public bool IsVisible()
		{
			return this.GuideColor != EditorDefaults.GuideColor;
		}
		public int Position
		{
			get
			{
				return this._IdistanceInPixels;
			}
			set
			{
				// An unchanged value skips the repaint. A changed value repaints with
				// ensureVisible true.
				if(_IdistanceInPixels != value)
				{
					_IdistanceInPixels = value;
					IsAntialiased(true);
				}
			}
		}
		int IDrawingSurface.Width
		{
			get { return Position; }
			set { Position = value; }
		}
		public int[] Dashes
		{
			get
			{
				return _IchooseInterval;
			}
			set
			{
				// The setter copies the incoming array, so the caller's later edits do not affect
				// the ruler. The getter, however, returns the internal array itself.
				_IchooseInterval = new int[value.Length];
				Array.Copy(value, _IchooseInterval, value.Length);
				int last = 0;
				foreach(int item in _IchooseInterval)
				{
					// Entries must be positive and strictly increasing, because the first is
					// compared against 0. A violation is logged through ErrorLog, but the array is
					// still kept.
					if(item <= last)
					{
						ErrorLog.Write(new Exception(
							string.Format(
							LocalizedStrings.InvalidColumnMarginsMessage,
							value.ToString())));
					}
					last = item;
				}
			}
		}
		public Pen LinePen
		{
			get
			{
				return _IheaderPen;
			}
			set
			{
				// The pen is replaced, and the view repainted, only for a different pen object.
				// Changing the current pen's properties does neither.
				if(!object.ReferenceEquals(_IheaderPen, value))
				{
					_IheaderPen = value;
					Update();
				}
			}
		}
		Pen IDrawingSurface.Pen
		{
			get { return LinePen; }
			set { LinePen = value; }
		}
		public Pen GuidePen
		{
			get
			{
				return _IrowPen;
			}
			set
			{
				if(!object.ReferenceEquals(_IrowPen, value))
				{
					_IrowPen = value;
					Update();
				}
			}
		}
		Pen IDrawingSurface.StrokePen
		{
			get { return GuidePen; }
			set { GuidePen = value; }
		}
		public bool ShowLeftEdge
		{
			get
			{
				return _IheaderVisible;
			}
			set
			{
				if (_IheaderVisible != value)
				{
					_IheaderVisible = value;
					Update();
				}
			}
		}
		bool IDrawingSurface.IsAntialiased
		{
			get { return ShowLeftEdge; }
			set { ShowLeftEdge = value; }
		}
		public bool ShowRightEdge
		{
			get
			{
				return _IrowVisible;
			}
			set
			{
				if (_IrowVisible != value)
				{
					_IrowVisible = value;
					Update();
				}
			}
		}
		bool IDrawingSurface.IsVisible
		{
			get { return ShowRightEdge; }
			set { ShowRightEdge = value; }
		}
		public Color LineColor
		{
			get
			{
				return _IheaderPen.Color;
			}
			set
			{
				// This changes the existing pen's color in place and does not repaint.
				_IheaderPen.Color = value;
			}
		}
		Color IDrawingSurface.FillColor
		{
			get { return LineColor; }
			set { LineColor = value; }
		}
		public Color GuideColor
		{
			get
			{
				return _IrowPen.Color;
			}
			set
			{
				_IrowPen.Color = value;
			}
		}
		Color IDrawingSurface.TextColor
		{
			get { return GuideColor; }
			set { GuideColor = value; }
		}
		public bool ShowGuides
		{
			get
			{
				return _IcontrolCharsVisible;
			}
			set
			{
				// ShowGuides and ShowTicks only store the flag. Unlike the edge flags, they
				// trigger no repaint.
				_IcontrolCharsVisible = value;
			}
		}
		bool IDrawingSurface.IsItalic
		{
			get { return ShowGuides; }
			set { ShowGuides = value; }
		}
		public bool ShowTicks
		{
			get
			{
				return _IcontrolCodesVisible;
			}
			set
			{
				_IcontrolCodesVisible = value;
			}
		}
		bool IDrawingSurface.IsUnderlined
		{
			get { return ShowTicks; }
			set { ShowTicks = value; }
		}
		public bool IsLocked
		{
			get
			{
				return _IlockedMoved;
			}
			set
			{
				// On a change, any drawn marker is erased and the editor panel is invalidated. The
				// point is then cleared so that Offset will not try to erase it again.
				if (_IlockedMoved != value)
				{
					_IlockedMoved = value;
					if(_IscreenPointerX >= 0)
					{
						this.ShowMarker(
							_IscreenPointerX
							, _IscreenPointerY
							, true);
					}
					if(_IEditor != null)
					{
						((EditorPanel)_IEditor).Invalidate();
					}
					_IscreenPointerX = -1;
					_IscreenPointerY = -1;
				}
			}
		}
		bool IDrawingSurface.IsBold
		{
			get { return IsLocked; }
			set { IsLocked = value; }
		}
		public object CreateMemento()
		{
			// The memento is bound to this ruler, and Capture copies the current values into its
			// fields.
			RulerStyleMemento memento = new RulerStyleMemento(this);
			memento.Capture();
			return memento;
		}
		/// <summary>
		/// The argument must be a RulerStyleMemento, or the cast throws. Apply also binds the
		/// memento to this ruler, so later writes to the memento change the ruler.
		/// </summary>
		public void RestoreMemento(object myData)
		{
			((RulerStyleMemento)myData).Apply(this);
		}
	}
}
