/*
 * Query designer that adds no behavior of its own beyond what DbQueryDesigner provides.
 */
using System.Resources;
using Microsoft.VisualStudio.Data;
using Devart.Common.AnalysisServices;
using System.Windows.Forms;

namespace Devart.Data.Oracle.AnalysisServices
{
	internal class OracleQueryDesigner: DbQueryDesigner
	{
		/// <summary>
		/// Passes the fixed string "Devart.Data.Oracle" as the base constructor's only argument.
		/// </summary>
		public OracleQueryDesigner(): base("Devart.Data.Oracle")
		{
		}

	}
}
