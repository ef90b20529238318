/*
 * Event data that wraps one arbitrary object value in a public field.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace VelneNo.Editor
{
	internal class ObjectEventArgs : EventArgs
	{
		public object Value;

		public ObjectEventArgs(object value)
			: base()
		{
			this.Value = value;
		}
	}
}
