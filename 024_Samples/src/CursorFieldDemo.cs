using System;
using System.Data;
using Devart.Data.Oracle;

namespace Samples
{
	public class CursorFieldDemo : ScottDemo
	{
		private const string descriptionShort = "This sample project demonstrates a CURSOR column: each department is read with its employees as a nested result set.";

		private const string descriptionFull = "This sample project demonstrates a CURSOR column. The query returns DEPT rows with a CURSOR() column of the department's EMP rows; OracleDataAdapter fills them as a child table DeptEmp related to Dept. Edits to departments are written by OracleCommandBuilder, edits to employees by three EMP commands.";

		public CursorFieldDemo()
			: base("CursorField", descriptionShort, descriptionFull)
		{
		}

		protected override BaseDemoControl CreateDemoControl(IDbConnection connection)
		{
			return new CursorFieldDemoControl((OracleConnection)connection);
		}
	}
}
