using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Devart.Data.Oracle.Entity
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (Resources.resourceMan == null)
				{
					Resources.resourceMan = new ResourceManager("Devart.Data.Oracle.Entity.EdmWizard.Resources", typeof(Resources).Assembly);
				}
				return Resources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}

		internal static string SqlForeignKeys2008
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlForeignKeys2008", Resources.resourceCulture);
			}
		}

		internal static string SqlForeignKeys2010
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlForeignKeys2010", Resources.resourceCulture);
			}
		}

		internal static string SqlGrants
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlGrants", Resources.resourceCulture);
			}
		}

		internal static string SqlProcedureDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlProcedureDetails", Resources.resourceCulture);
			}
		}

		internal static string SqlProcedureDetails42
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlProcedureDetails42", Resources.resourceCulture);
			}
		}

		internal static string SqlProcedureList
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlProcedureList", Resources.resourceCulture);
			}
		}

		internal static string SqlSystemPrivileges
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlSystemPrivileges", Resources.resourceCulture);
			}
		}

		internal static string SqlTableDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlTableDetails", Resources.resourceCulture);
			}
		}

		internal static string SqlTableList
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlTableList", Resources.resourceCulture);
			}
		}

		internal static string SqlTableValuedFunctionColumns
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlTableValuedFunctionColumns", Resources.resourceCulture);
			}
		}

		internal static string SqlViewDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlViewDetails", Resources.resourceCulture);
			}
		}

		internal static string SqlViewList
		{
			get
			{
				return Resources.ResourceManager.GetString("SqlViewList", Resources.resourceCulture);
			}
		}

		internal static string TTSqlGrants
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlGrants", Resources.resourceCulture);
			}
		}

		internal static string TTSqlProcedureDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlProcedureDetails", Resources.resourceCulture);
			}
		}

		internal static string TTSqlProcedureDetails42
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlProcedureDetails42", Resources.resourceCulture);
			}
		}

		internal static string TTSqlProcedureList
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlProcedureList", Resources.resourceCulture);
			}
		}

		internal static string TTSqlSystemPrivileges
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlSystemPrivileges", Resources.resourceCulture);
			}
		}

		internal static string TTSqlTableDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlTableDetails", Resources.resourceCulture);
			}
		}

		internal static string TTSqlTableList
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlTableList", Resources.resourceCulture);
			}
		}

		internal static string TTSqlViewDetails
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlViewDetails", Resources.resourceCulture);
			}
		}

		internal static string TTSqlViewList
		{
			get
			{
				return Resources.ResourceManager.GetString("TTSqlViewList", Resources.resourceCulture);
			}
		}

		internal Resources()
		{
		}

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;
	}
}
