using System;
using System.Drawing;

namespace VelneNo.Syntax
{
	/// <summary>
	/// A request for code completion raised by a typed character or a command: b is the character,
	/// c the kind of trigger (0 for a typed character), Stage what to show. ListHint fills in the
	/// items, their position and whether they show as a tooltip.
	/// </summary>
	internal class CompletionRequest : EventArgs
	{
		public char b;
		public int c;
		public ParseStage Stage;
		public bool Listing;
		public bool IsTooltip;
		public int SelectedIndex;
		public Point StartPosition;
		public Point Position;
		public Point EndPosition;
		public ISyntaxCollection Items;
		public int Delay;
		public bool HasItems;
	}
}
