using System.Windows.Forms;

namespace VelneNo.Editor
{
	/// <summary>
	/// Snapshot of a series list's styles; holds references, not copies.
	/// </summary>
	internal class SeriesListState
	{
		private SeriesList list;
		private ColorStyle[] items;

		public SeriesListState()
			: base()
		{
		}

		public SeriesListState(SeriesList list)
			: this()
		{

			this.list = list;

		}

		/// <summary>
		/// Does nothing without a list, leaving any earlier items in place.
		/// </summary>
		public virtual void Capture()
		{
			if (list == null)
				return;

			this.items = this.ToArray();
		}

		public virtual void Attach(SeriesList list)
		{
			this.list = list;

			// Attaching replaces the target list's contents with the captured items; without
			// captured items the list is left as it is.
			this.Apply(this.items);
		}

		public ColorStyle[] ToArray()
		{
			if (list != null)
			{
				ColorStyle[] result = new ColorStyle[list.Count];
				for (int index = 0; index < list.Count; index++)
				{
					result[index] = list[index];
				}
				return result;
			}
			return items;
		}

		public void Apply(ColorStyle[] items)
		{

			this.items = items;
			if (list != null && items != null)
			{
				list.Clear();
				foreach (ColorStyle style in items)
					list.AddSeries(style);
			}
		}
	}
}
