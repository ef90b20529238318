/*
 * Event data with text, an optional tooltip, and an IsHandled flag that handlers can set.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace VelneNo.Editor
{
	internal class TextEventArgs : EventArgs
	{
		public string Text;
		public string Tooltip;
		public bool IsHandled;

		public TextEventArgs(string text)
			: base()
		{
			this.Text = text;
		}
	}
}
