/*
 * Stores ASP.NET web events in Oracle. The Details command parameter gets a LOB type that is
 * detected once from the details column of aspnet_webevent_events and then cached, and the details
 * length is not capped by this provider. Detection opens its own connection with the base
 * connection string the first time InitializeParams runs.
 */
namespace Devart.Data.Oracle.Web.Providers
{
    using System.Data.Common;
    using System.Web.Management;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Stores events in a Oracle database.
    /// </summary>
    public class OracleWebEventProvider : DbWebEventProvider
    {
        /// <summary>
        /// Holds zero, the field's default, until DetailsType detects and stores Clob or Blob.
        /// </summary>
        private OracleDbType detailsType;

        /// <summary>
        /// Creates an instance of the <see cref="OracleConnection"/> class.
        /// </summary>
        protected override DbConnection CreateConnection()
        {
            return new OracleConnection();
        }

        private OracleDbType DetailsType
        {
            get
            {
                // A zero value means no detection has run yet, so each call repeats the query
                // until the field is set.
                if (detailsType == 0)
                {
                    OracleConnection conn = new OracleConnection();
                    conn.ConnectionString = base.connectionString;
                    conn.Open();
                    try
                    {
                        OracleCommand cmd = new OracleCommand();
                        cmd.Connection = conn;
                        cmd.CommandText = "select details from aspnet_webevent_events";
                        // Only the column's schema is inspected; no row is read, so an empty table
                        // still gives the type.
                        OracleDataReader reader = cmd.ExecuteReader();
                        try
                        {
                            // An OracleLob provider-specific type selects Clob; any other column
                            // type selects Blob.
                            if (reader.GetProviderSpecificFieldType(0) == typeof(OracleLob))
                                detailsType = OracleDbType.Clob;
                            else
                                detailsType = OracleDbType.Blob;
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
                return detailsType;
            }
        }

        /// <summary>
        /// Sets the Oracle data type of the event details command parameter.
        /// </summary>
        protected override void InitializeParams(DbCommand command)
        {
            ((OracleParameter) command.Parameters["Details"]).OracleDbType = this.DetailsType;
        }

        /// <summary>
        /// Gets the maximum length of the stored event details.
        /// </summary>
        protected override int MaxDetailsLength
        {
            get
            {
                // Returning int.MaxValue sets the largest limit an int can express for stored
                // details.
                return int.MaxValue;
            }
        }
    }
}
