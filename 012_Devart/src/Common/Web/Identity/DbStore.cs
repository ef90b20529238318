using System;
using System.Threading.Tasks;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Base of the user and role stores: holds the data source the tables use.
  /// </summary>
  public abstract class DbStore : IDisposable
  {
    protected DbStore(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    public DbDataSource DataSource { get; private set; }

    /// <summary>
    /// The finished task that the synchronous store methods return.
    /// </summary>
    protected static Task Empty()
    {
      return Task.FromResult<object>(null);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected abstract void Dispose(bool disposing);
  }
}
