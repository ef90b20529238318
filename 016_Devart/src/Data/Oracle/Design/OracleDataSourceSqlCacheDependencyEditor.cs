/*
 * Offers a drop-down multi-select of Oracle table names, listed through a new connection built
 * from the edited object's ConnectionString property. The entries shown as checked come from its
 * SqlCacheDependency property, split on semicolons, and the "All Schemas" check box supplies the
 * allSchemas flag.
 */
#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Windows.Forms.Design;
using System.Collections;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Design
{
	public class OracleDataSourceSqlCacheDependencyEditor : DropDownDatabaseObjectMultiselectEditor
	{
		protected override IList GetItems(bool allSchemas, object instance)
		{
			DynamicValueList = true;
			// Both properties are found by name through reflection, so any object with a string
			// ConnectionString works. An object without that property makes GetProperty return
			// null, and the call then throws.
			return OracleNameHelper.GetTableNames(new OracleConnection((string)instance.GetType().GetProperty("ConnectionString").GetValue(instance, null)), allSchemas);
		}

		protected override string[] GetCheckedItems(object instance)
		{
			return OracleNameHelper.SplitBySemicolon((string)instance.GetType().GetProperty("SqlCacheDependency").GetValue(instance, null));
		}

		protected override string CheckText
		{
			get
			{
				return "All Schemas";
			}
		}
	}
}
