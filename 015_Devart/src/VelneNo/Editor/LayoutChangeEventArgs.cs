using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Tells the editor which lines a layout change (word wrap, folding) touched and whether the
	/// layout changed.
	/// </summary>
	internal class LayoutChangeEventArgs : EventArgs
	{
		public PaintFlags Flags;
		public int First;
		public int Last;
		public bool Changed;

		public LayoutChangeEventArgs(PaintFlags flags, int first, int last, bool changed)
		{
			Flags = flags;
			First = first;
			Last = last;
			Changed = changed;
		}
	}
}
