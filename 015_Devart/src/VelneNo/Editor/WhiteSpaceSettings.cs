using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// How the editor shows white space: whether it is shown, the symbols drawn for tabs, spaces,
	/// line ends, the end of the text and wrapped rows, and their colour. ChartModel holds one and
	/// SyntaxLinePainter reads it for each row.
	/// </summary>
	internal class WhiteSpaceSettings : ICharSettings
	{
		private IEditorView view;
		private bool enabled;
		private int lockCount;
		private char tabSymbol = '\u00BB';
		private char spaceSymbol = '\u00B7';
		private char eolSymbol = '\u00B6';
		private char eofSymbol = '\u00A4';
		private char wrapSymbol = '\u21B5';
		private Color color = EditorDefaults.GuideColor;

		public WhiteSpaceSettings()
		{
		}

		public WhiteSpaceSettings(IEditorView view)
		{
			this.view = view;
		}

		public void CopyFrom(ICharSettings source)
		{
			Lock();
			try
			{
				enabled = source.IsEnabled();
				tabSymbol = source.TabSymbol();
				spaceSymbol = source.SpaceSymbol();
				eolSymbol = source.EolSymbol();
				eofSymbol = source.EofSymbol();
				wrapSymbol = source.WrapSymbol();
				color = source.Accent();
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Holds repaints back until the matching Unlock.</summary>
		public void Lock()
		{
			lockCount++;
		}

		public void Unlock()
		{
			if (lockCount > 0 && --lockCount == 0)
			{
				Changed();
			}
		}

		public void Activate()
		{
			IsEnabled(true);
		}

		public void Deactivate()
		{
			IsEnabled(false);
		}

		/// <summary>Detaches the settings from the view; later changes repaint nothing.</summary>
		public void Dispose()
		{
			view = null;
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void IsEnabled(bool value)
		{
			if (enabled != value)
			{
				enabled = value;
				Changed();
			}
		}

		/// <summary>Sets the symbol drawn at the end of the text.</summary>
		public void FirstChar(char value)
		{
			eofSymbol = value;
			Changed();
		}

		/// <summary>Sets the symbol drawn at the end of a wrapped row.</summary>
		public void FirstChar2(char value)
		{
			wrapSymbol = value;
			Changed();
		}

		public char SecondChar()
		{
			return tabSymbol;
		}

		public void SecondChar(char value)
		{
			tabSymbol = value;
			Changed();
		}

		public char ThirdChar()
		{
			return spaceSymbol;
		}

		public void ThirdChar(char value)
		{
			spaceSymbol = value;
			Changed();
		}

		public char FourthChar()
		{
			return eolSymbol;
		}

		public void FourthChar(char value)
		{
			eolSymbol = value;
			Changed();
		}

		public string Label()
		{
			return LocalizedStrings.WhiteSpaceInternalName;
		}

		public Color Accent()
		{
			return color;
		}

		public void Accent(Color value)
		{
			if (color != value)
			{
				color = value;
				Changed();
			}
		}

		public char TabSymbol()
		{
			return tabSymbol;
		}

		public char SpaceSymbol()
		{
			return spaceSymbol;
		}

		public char EolSymbol()
		{
			return eolSymbol;
		}

		public char EofSymbol()
		{
			return eofSymbol;
		}

		public char WrapSymbol()
		{
			return wrapSymbol;
		}

		public string EolString()
		{
			return eolSymbol == '\0' ? string.Empty : eolSymbol.ToString();
		}

		public string EofString()
		{
			return eofSymbol == '\0' ? string.Empty : eofSymbol.ToString();
		}

		public string WrapString()
		{
			return wrapSymbol == '\0' ? string.Empty : wrapSymbol.ToString();
		}

		private void Changed()
		{
			if (lockCount == 0 && view != null)
			{
				((EditorPanel)view).Invalidate();
			}
		}
	}
}
