/*
 * Holds ColorStyle entries tied to one ChartModel in an ArrayList. New entries are built for that
 * model, and access is typed, with a bounds-checked variant. SaveState and RestoreState move the
 * contents through a SeriesListState snapshot.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using VelneNo.Syntax;
using VelneNo.Common;
using VelneNo.Editor;

namespace VelneNo.Editor
{
	// -----------------------------------------------------------------------------

	[Serializable()]
	internal class SeriesList : ArrayList, ISeriesList
	{
		private ChartModel model;

		public SeriesList(ChartModel model)
			: base()
		{
			this.model = model;
		}

		/// <summary>
		/// Returns null instead of throwing when index is outside 0 to Count - 1.
		/// </summary>
		protected internal ISeries TryGetSeries(int index)
		{
			if (index < 0 || index >= Count)
				return null;
			else
				return this[index];
		}

		/// <summary>
		/// Rebuilds the list from each source entry's name, colors, level and flags as new
		/// ColorStyle objects bound to this list's model; source entries must be ColorStyle.
		/// </summary>
		public void CopyFrom(ISeriesList source)
		{
			Clear();
			foreach (ColorStyle style in (System.Collections.IEnumerable)source)
				this.Add(style.Name, style.Foreground, style.Background, style.Outline, style.Level, style.Flags);
		}

		public ISeries GetSeries(int index)
		{
			return this[index];
		}

		ISeries ISeriesList.a(int index)
		{
			return this.GetSeries(index);
		}

		public new ColorStyle this[int index]
		{
			get
			{
				return (ColorStyle)base[index];
			}
			// Copies the value into the stored entry instead of replacing it, so the same object
			// stays in the list and every holder of it sees the new values.
			set
			{
				((ColorStyle)base[index]).CopyFrom((ISeries)value);
			}
		}

		/// <summary>
		/// Returns the first entry whose Name equals label, or -1.
		/// </summary>
		public int IndexOfLabel(string label)
		{
			for (int index = 0; index < Count; index++)
			{
				if (((ISeries)this[index]).Name == label)
					return index;
			}
			return -1;
		}

		public int AddDefault()
		{
			return this.AddSeries(new ColorStyle(this.model));
		}

		public int Add(string name, Color foreground, Color background, Color outline, int level, MarkFlags flags)
		{
			return this.AddSeries(new ColorStyle(this.model, name, foreground, background, outline, level, flags));
		}

		public int AddSeries(ColorStyle style)
		{
			return base.Add(style);
		}

		public void AddSeriesRange(ColorStyle[] styles)
		{
			base.AddRange(styles);
		}

		/// <summary>
		/// The snapshot captures the list's current styles.
		/// </summary>
		public object SaveState()
		{
			SeriesListState state = new SeriesListState(this);
			state.Capture();
			return state;
		}

		/// <summary>
		/// The argument must be a SeriesListState such as SaveState returns; any other object makes
		/// the cast throw.
		/// </summary>
		public void RestoreState(object state)
		{
			((SeriesListState)state).Attach(this);
		}
	}
}
