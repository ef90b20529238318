/*
 * Binds session state store parameters for Oracle. Binary parameters take a LOB type that is
 * detected once from the sessionitems column of aspnet_sessions and then cached. Date-time values
 * bind as TimeStamp, and every other type keeps its DbType. Only the first binary parameter opens
 * a separate connection to detect the type; later ones reuse the cached value.
 */
namespace Devart.Data.Oracle.Web.Providers
{
    using System.Data;
    using System.Data.Common;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides a session state store for Oracle.
    /// </summary>
    public class OracleSessionStateStore : DbSessionStateStore
    {
        /// <summary>
        /// Holds zero, the field's default, until ItemsType detects and stores Clob or Blob.
        /// </summary>
        private OracleDbType itemsType;

        ///<summary>
        /// Creates a new instance of the OracleSessionStateStore class.
        ///</summary>
        public OracleSessionStateStore()
            : base("OracleSessionStateStore", "dotConnect for Oracle Session State Store provider", OracleProviderFactory.Instance)
        {
        }

        private OracleDbType ItemsType
        {
            get
            {
                // A zero value means detection has not run yet, so a connection is opened with the
                // base connection string.
                if (itemsType == 0)
                {
                    OracleConnection conn = new OracleConnection();
                    conn.ConnectionString = base.connectionString;
                    conn.Open();
                    try
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.Connection = conn;
                        cmd.CommandText = "select sessionitems from aspnet_sessions";
                        // The query is used only for its schema; no row is read, so an empty table
                        // still gives the column type.
                        OracleDataReader reader = cmd.ExecuteReader();
                        try
                        {
                            // If the first column's provider-specific type is OracleLob, the type
                            // is Clob; any other type gives Blob.
                            if (reader.GetProviderSpecificFieldType(0) == typeof (OracleLob))
                                itemsType = OracleDbType.Clob;
                            else
                                itemsType = OracleDbType.Blob;
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                return itemsType;
            }
        }

        /// <summary>
        /// Sets the <see cref="OracleParameter.OracleDbType"/> of the parameter value.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            OracleParameter orParameter = (OracleParameter) parameter;
            switch (dbType)
            {
            case DbType.Binary:
                // Only Binary parameters trigger the lookup, so sessions without binary values
                // never query the table.
                orParameter.OracleDbType = this.ItemsType;
                break;

            case DbType.DateTime:
                orParameter.OracleDbType = OracleDbType.TimeStamp;
                break;

            default:
                orParameter.DbType = dbType;
                break;
            }
            // The value is assigned even when it is null.
            orParameter.Value = value;
        }
    }
}
