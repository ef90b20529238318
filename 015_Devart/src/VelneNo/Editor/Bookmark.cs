namespace VelneNo.Editor
{
	/// <summary>
	/// A bookmark: its position (row, column, bookmark index as the offset) with a name, a
	/// description and the file it belongs to.
	/// </summary>
	internal class Bookmark : TokenPosition, IStringSettings
	{
		private string title;
		private string subtitle;
		private string footer;

		public Bookmark(int row, int column, int offset, string title, string subtitle, string footer) : base(row, column, offset)
		{
			this.title = title;
			this.subtitle = subtitle;
			this.footer = footer;
		}

		public string Title()
		{
			return this.title;
		}

		public void Title(string value)
		{
			this.title = value;
		}

		public string Subtitle()
		{
			return this.subtitle;
		}

		public void Subtitle(string value)
		{
			this.subtitle = value;
		}

		public string Footer()
		{
			return this.footer;
		}

		public void Footer(string value)
		{
			this.footer = value;
		}
	}
}
