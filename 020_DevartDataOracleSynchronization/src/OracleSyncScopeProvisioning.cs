/*
 * Oracle scope provisioning: the shorter constructors chain to the full one, filling in a null
 * scope description or SyncScopeProvisioningType.Default, and each table is handed to
 * OracleSyncTableProvisioning.
 */
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;

namespace Devart.Data.Oracle.Synchronization
{
    public class OracleSyncScopeProvisioning : SyncScopeProvisioning
    {
        public OracleSyncScopeProvisioning(OracleConnection connection)
            : this(connection, null, SyncScopeProvisioningType.Default) 
        { }

        public OracleSyncScopeProvisioning(OracleConnection connection, DbSyncScopeDescription scopeDescription)
            : this(connection, scopeDescription, SyncScopeProvisioningType.Default) 
        { }

        public OracleSyncScopeProvisioning(OracleConnection connection, SyncScopeProvisioningType provisioningType)
            : this(connection, null, provisioningType) 
        { }

        public OracleSyncScopeProvisioning(OracleConnection connection, DbSyncScopeDescription scopeDescription,
            SyncScopeProvisioningType provisioningType)
            : base(connection, scopeDescription, provisioningType)
        { }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new OracleSyncConnection(connection);
        }

        /// <summary>
        /// The connection argument goes unused; each table provisioning gets this object's existing
        /// syncConnection through the internal constructor instead of a new wrapper.
        /// </summary>
        protected override SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription tableDescription)
        {
            return new OracleSyncTableProvisioning(syncConnection, tableDescription);
        }
    }
}
