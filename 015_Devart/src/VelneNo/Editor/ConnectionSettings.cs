using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>The saved find-highlight colour of FindHighlightSettings, put back with a.</summary>
	internal class ConnectionSettings
	{
		public Color HighlightColor;

		public ConnectionSettings()
		{
		}

		public ConnectionSettings(IFindHost source)
		{
			HighlightColor = source.FindHighlight();
		}

		public void a(IFindHost target)
		{
			target.SetFindHighlight(HighlightColor);
		}
	}
}
