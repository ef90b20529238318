/*
 * Supplies the Oracle parts of a data source: a new OracleConnection for every CreateConnection
 * call, with no connection string set here, and name quoting done by OracleUtils.QuoteIfNeed.
 */
using System.Data.Common;
using Devart.Common.Web.Identity;

namespace Devart.Data.Oracle.Web.Identity {
  public class OracleDataSource : DbDataSource {
    public OracleDataSource() : base() {
    }

    public OracleDataSource(string nameOrConnectionString, string schemaName) : base(nameOrConnectionString, schemaName) {
    }

    public override DbConnection CreateConnection() 
    {
      return new OracleConnection();
    }

    protected override string QuoteIfNeed(string name) {
      return OracleUtils.QuoteIfNeed(name);
    }
  }
}
