using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class PendingDrag
	{
		public ZoomLevel Model;
		public TokenKind Mode;
		public int Index;
		public ToolFlags Info;
		public object Data;
		public Point Location;

		/// <summary>
		/// Mode always starts as TokenKind.Update; Index, Info and Location stay at defaults until set.
		/// </summary>
		public PendingDrag(ZoomLevel model, object data)
		{
			this.Model = model;
			this.Data = data;
			Mode = TokenKind.Update;
		}
	}
}
