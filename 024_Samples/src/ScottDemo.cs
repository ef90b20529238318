using System;
using System.IO;

namespace Samples
{
	/// <summary>
	/// A demo over the SCOTT-style DEPT and EMP tables: its CreateSql makes and fills them
	/// (Scott.sql, shipped in the program), its DropSql removes them.
	/// </summary>
	public abstract class ScottDemo : Demo
	{
		protected ScottDemo(string name, string shortDescription, string fullDescription)
			: base(name, shortDescription, fullDescription)
		{
		}

		public override string CreateSql
		{
			get
			{
				using (Stream stream = typeof(ScottDemo).Assembly.GetManifestResourceStream("Samples.Scott.sql"))
				using (StreamReader reader = new StreamReader(stream))
					return reader.ReadToEnd();
			}
		}

		public override string DropSql
		{
			get
			{
				// EMP refers to DEPT, so it goes first.
				return "DROP TABLE EMP;\r\n\r\nDROP TABLE DEPT;";
			}
		}
	}
}
