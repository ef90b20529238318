// Stand-in for the LINQ runtime's types that 023's DbLinqDataSourceDesigner names: the base of
// generated data contexts, the table type their properties have, and the ASP.NET data source
// control the designer is attached to.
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
