namespace Devart.Data.Oracle.Web.Providers
{
    using System.Data.Common;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides a personalization provider for Oracle.
    /// </summary>
    public class OraclePersonalizationProvider : DbPersonalizationProvider
    {
        /// <summary>
        /// Creates an instance of the OracleConnection class.
        /// </summary>
        protected override DbConnection CreateConnection()
        {
            // The base class is expected to set the connection string on the new connection.
            return new OracleConnection();
        }

        /// <summary>
        /// Sets the <see cref="OracleParameter.OracleDbType"/> of the parameter value.
        /// </summary>
        protected override void SetBlobType(DbParameter parameter)
        {
            ((OracleParameter)parameter).OracleDbType = OracleDbType.Blob;
        }

        /// <summary>
        /// Gets a new instance of the OracleUsersProvider class.
        /// </summary>
        public override DbUsersProvider CreateUsersProvider()
        {
            // The users provider shares this provider's application name.
            return new OracleUsersProvider(this, OracleProviderFactory.Instance, ApplicationName);
        }
    }
}
