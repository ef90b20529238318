/*
 * Stores a RulerStyle's settings as plain values, with pen colors kept as text through ColorCodec.
 * Each property reads from and writes to the bound ruler when one is attached, and uses its own
 * field otherwise. Capture copies the ruler's live values into the fields. Apply binds a ruler and
 * pushes the fields into it through the same properties.
 */
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class RulerStyleMemento
	{
		#region Instance variables
		private RulerStyle	_IdataControl;
		private bool	_IshowGuides;
		private bool	_IshowTicks;
		private int[]	_Iinterval;
		private bool	_IshowRightEdge;
		/// <summary>
		/// Unbound defaults use the ruler's default position and the Name text of the default pen
		/// colors.
		/// </summary>
		private int		_Iposition		= EditorDefaults.DefaultRulerPosition;
		private string	_IlineColor		= EditorDefaults.RulerPenColor.Name;
		private float	_Iwidth			= 1f;
		private bool	_IshowLeftEdge	= true;
		private string	_IguideColor	= EditorDefaults.GuideColor.Name;
		#endregion

		public RulerStyleMemento()
		{
		}
		
		public RulerStyleMemento(
			RulerStyle marker)
			: this()
		{
			_IdataControl = marker;
		}
		#region Instance methods
		public virtual void Capture()
		{
			if(_IdataControl == null)
			{
				return;
			}
			_Iposition = Position;
			_IlineColor = LineColorName;
			_Iwidth = LineWidth;
			_IshowLeftEdge = ShowLeftEdge;
			_IshowGuides = ShowGuides;
			_IshowTicks = ShowTicks;
			// This stores the ruler's own interval array rather than a copy. Because the Dashes
			// setter copies, later assignments to the ruler leave the stored array unchanged.
			_Iinterval = TabStops;
			_IguideColor = GuideColorName;
			_IshowRightEdge = ShowRightEdge;
		}
		public virtual void Apply(
			RulerStyle aStyle)
		{
			// Binding comes first so that each property write below reaches the ruler. Setting
			// Position first can trigger a repaint before the remaining values are set.
			this._IdataControl = aStyle;
			Position = _Iposition;
			LineColorName = _IlineColor;
			LineWidth = _Iwidth;
			ShowLeftEdge = _IshowLeftEdge;
			ShowGuides = _IshowGuides;
			ShowTicks = _IshowTicks;
			TabStops = _Iinterval;
			GuideColorName = _IguideColor;
			ShowRightEdge = _IshowRightEdge;
		}
		#endregion
		#region Instance properties
		public bool ShowGuides
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IshowGuides;
				}
				else
				{
					return _IdataControl.ShowGuides;
				}
			}
			set
			{
				_IshowGuides = value;
				if(_IdataControl != null)
				{
					_IdataControl.ShowGuides = value;
				}
			}
		}
		public bool ShowTicks
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IshowTicks;
				}
				else
				{
					return _IdataControl.ShowTicks;
				}
			}
			set
			{
				_IshowTicks = value;
				if(_IdataControl != null)
				{
					_IdataControl.ShowTicks = value;
				}
			}
		}
		public string GuideColorName
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IguideColor;
				}
				else
				{
					// The guide color is converted to text on each read. On write, the setter
					// parses the text and sets the existing pen's color in place.
					return ColorCodec.ToText(_IdataControl.GuidePen.Color);
				}
			}
			set
			{
				_IguideColor = value;
				if(_IdataControl != null)
				{
					_IdataControl.GuidePen.Color = ColorCodec.FromText(value);
				}
			}
		}
		public bool ShowRightEdge
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IshowRightEdge;
				}
				else
				{
					return _IdataControl.ShowRightEdge;
				}
			}
			set
			{
				_IshowRightEdge = value;
				if(_IdataControl != null)
				{
					_IdataControl.ShowRightEdge = value;
				}
			}
		}
		public int[] TabStops
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _Iinterval;
				}
				else
				{
					// This returns the ruler's internal array. Assigning through the setter copies
					// the values into a new array inside the ruler.
					return _IdataControl.Dashes;
				}
			}
			set
			{
				_Iinterval = value;
				if(_IdataControl != null)
				{
					_IdataControl.Dashes = value;
				}
			}
		}
		public int Position
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _Iposition;
				}
				else
				{
					return _IdataControl.Position;
				}
			}
			set
			{
				_Iposition = value;
				if(_IdataControl != null)
				{
					_IdataControl.Position = value;
				}
			}
		}
		public string LineColorName
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IlineColor;
				}
				else
				{
					return ColorCodec.ToText(_IdataControl.LinePen.Color);
				}
			}
			set
			{
				_IlineColor = value;
				if(_IdataControl != null)
				{
					_IdataControl.LinePen.Color = ColorCodec.FromText(value);
				}
			}
		}
		public float LineWidth
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _Iwidth;
				}
				else
				{
					// The width is written straight onto the ruler's current pen, which causes no
					// repaint.
					return _IdataControl.LinePen.Width;
				}
			}
			set
			{
				_Iwidth = value;
				if(_IdataControl != null)
				{
					_IdataControl.LinePen.Width = value;
				}
			}
		}
		public bool ShowLeftEdge
		{ 
			get
			{
				if (_IdataControl == null)
				{
					return _IshowLeftEdge;
				}
				else
				{
					return _IdataControl.ShowLeftEdge;
				}
			}
			set
			{
				_IshowLeftEdge = value;
				if(_IdataControl != null)
				{
					_IdataControl.ShowLeftEdge = value;
				}
			}
		}
		#endregion
	}
}
