// Stand-in for the LINQ runtime's types that 023's designers name: the base of generated data
// contexts, the table type their properties have, the ASP.NET data source control and the
// monitor component the designers are attached to; the provider base that holds 009's build
// hook (DataProvider.Designer).
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace Devart.Data.Linq
{
	/// <summary>Base of a model's data context; the designer offers its subclasses as context types.</summary>
	public abstract class DataContext
	{
	}

	/// <summary>A table of entities of a data context; the designer reports context properties of this type as tables.</summary>
	public sealed class Table<TEntity> where TEntity : class
	{
	}
}

namespace Devart.Data.Linq.Web
{
	/// <summary>The ASP.NET data source over a data context, designed by DbLinqDataSourceDesigner.</summary>
	[Designer("Devart.Data.Linq.Design.DbLinqDataSourceDesigner, Devart.Data.Linq.Design")]
	public class DbLinqDataSource : LinqDataSource
	{
	}
}

namespace Devart.Data.Linq.Monitoring
{
	/// <summary>The component that sends the runtime's SQL to the dbMonitor tool while IsActive; designed by LinqMonitorDesigner.</summary>
	[Designer("Devart.Data.Linq.Design.LinqMonitorDesigner, Devart.Data.Linq.Design")]
	public class LinqMonitor : Component
	{
		private bool isActive;

		[DefaultValue(false)]
		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		/// <summary>Whether this edition may start the dbMonitor application (read by the designer through reflection).</summary>
		internal bool DbMonitorAppAvailable { get; set; } = true;
	}
}

namespace Devart.Data.Linq.Provider
{
	/// <summary>The runtime's provider base; it holds the IDE's designer hook, set once by the package.</summary>
	public abstract class DataProvider
	{
		public static object Designer { get; set; }
	}
}
