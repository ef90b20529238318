/*
 * Event data for a loader error: the exception plus the line and position where it occurred, and a
 * settable IsHandled flag that stays false until a handler sets it.
 */
using System;

namespace Devart.Data.Oracle
{
	public class OracleLoaderErrorEventArgs : EventArgs
	{
		private OracleException error;
		private int line;
		private int position;
		private bool isHandled;

		internal OracleLoaderErrorEventArgs(OracleException error, int line, int position)
		{
			this.error = error;
			this.line = line;
			this.position = position;
		}

		public OracleException Error
		{
			get { return error; }
		}

		public int Line
		{
			get { return line; }
		}

		public int Position
		{
			get { return position; }
		}

		public bool IsHandled
		{
			get { return isHandled; }
			set { isHandled = value; }
		}
	}
}
