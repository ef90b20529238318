namespace Devart.Data.Oracle.Web.Providers
{
    using System.Data.Common;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides a <see cref="SiteMapProvider"/> for dotConnect for Oracle.
    /// </summary>
    public class OracleSiteMapProvider : DbSiteMapProvider
    {
        /// <summary>
        /// Creates an instance of the <see cref="OracleConnection"/> class.
        /// </summary>
        protected override DbConnection CreateConnection()
        {
            // The base class is expected to supply the connection string.
            return new OracleConnection();
        }
    }
}
