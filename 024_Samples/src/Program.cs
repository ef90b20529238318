using System;
using System.Windows.Forms;

namespace Samples
{
	internal static class Program
	{
		/// <summary>Starts the sample browser; the first argument is the connection string.</summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args.Length > 0 ? args[0] : "User Id=scott;Password=tiger;Server=127.0.0.1"));
		}
	}
}
