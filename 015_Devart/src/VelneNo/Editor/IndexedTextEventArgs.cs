/*
 * Text event data that also carries an integer index next to the inherited text fields.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace VelneNo.Editor
{
	internal class IndexedTextEventArgs : TextEventArgs
	{
		public int Index;
		public IndexedTextEventArgs(string text, int index)
			: base(text)
		{
			this.Index = index;
		}
	}
}
