using System;
using System.Data;
using Devart.Data.Oracle;

namespace Samples
{
	public class ArrayBindDemo : ScottDemo
	{
		private const string descriptionShort = "This sample project demonstrates array binding: the names of all departments are written by one UPDATE executed for arrays of parameter values.";

		private const string descriptionFull = "This sample project demonstrates array binding. Fill shows the DEPT table in the grid and its numbers and names in two text boxes. Edit the names in the right box and press Execute: one OracleCommand.ExecuteArray call runs the UPDATE for every line. Update writes the grid's own edits back through OracleCommandBuilder.";

		public ArrayBindDemo()
			: base("ArrayBinding", descriptionShort, descriptionFull)
		{
		}

		protected override BaseDemoControl CreateDemoControl(IDbConnection connection)
		{
			return new ArrayBindDemoControl((OracleConnection)connection);
		}
	}
}
