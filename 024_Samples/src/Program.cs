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
			Application.Run(new MainForm(args.Length > 0 ? args[0] : "Direct=true;Server=127.0.0.1;Port=1521;SID=orcl;User Id=scott;Password=tiger"));
		}
	}
}
