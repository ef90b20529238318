using System.Data.Common;
using Devart.Data;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Oracle.Synchronization
{
    /// <summary>
    /// This class provides common methods to provision 
    /// any change tracking infrastructure on a database table instance.
    /// </summary>
    public class OracleSyncTableProvisioning : SyncTableProvisioning
    {
        /// <summary>
        /// Wraps the connection in an OracleSyncConnection so the shared provisioning logic emits
        /// Oracle names and templates.
        /// </summary>
        public OracleSyncTableProvisioning(OracleConnection connection, DbSyncTableDescription tableDescription)
            : base(new OracleSyncConnection(connection), tableDescription)
        {
        }

        /// <summary>
        /// Lets scope provisioning reuse its existing sync connection for every table instead of
        /// wrapping a new one.
        /// </summary>
        internal OracleSyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
            : base(connection, tableDescription)
        {
        }

        /// <summary>
        /// Typed overload that forwards to the DbTransaction version, so callers can pass the
        /// transaction they already hold.
        /// </summary>
        public void Apply(OracleTransaction transaction)
        {
            Apply((DbTransaction)transaction);
        }
    }
}
