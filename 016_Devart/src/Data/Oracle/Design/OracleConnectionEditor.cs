/*
 * Supplies the Oracle connection helper to the generic connection editor, building a new helper on
 * each property read from the editor's service provider and current project.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data.SqlTypes;
using Devart.Data.Design;
using System.Resources;
using VSLangProj;
using Devart.Common.Design;
using EnvDTE;

namespace Devart.Data.Oracle.Design
{
	public class OracleConnectionEditor : DbConnectionEditor
	{
		#region Private methods
		public override ConnectionHelperService ConnectionHelperService 
		{  get { return new OracleConnectionHelperService(base.serviceProvider, this.Project); }
		}
		#endregion
	}

}
