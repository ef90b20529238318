/*
 * Oracle deprovisioning that supplies an OracleSyncConnection and tells the base which adapter
 * objects are procedures and which are functions.
 */
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;

namespace Devart.Data.Oracle.Synchronization
{
    public class OracleSyncScopeDeprovisioning : SyncScopeDeprovisioning
    {
        public OracleSyncScopeDeprovisioning(OracleConnection connection)
            : base(connection)
        { }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new OracleSyncConnection(connection);
        }

        protected override string[] GetAdapterProcedures(SyncProviderAdapterConfiguration adapterConfiguration)
        {
            return new string[] { adapterConfiguration.InsertProcName, adapterConfiguration.UpdateProcName, adapterConfiguration.DeleteProcName,
                adapterConfiguration.InsertMetadataProcName, adapterConfiguration.UpdateMetadataProcName, adapterConfiguration.DeleteMetadataProcName };
        }

        /// <summary>
        /// Selecting changes and selecting a row are listed as functions, apart from the six
        /// insert, update and delete procedures.
        /// </summary>
        protected override string[] GetAdapterFunctions(SyncProviderAdapterConfiguration adapterConfiguration)
        {
            return new string[] { adapterConfiguration.SelectChangesProcName, adapterConfiguration.SelectRowProcName };
        }
    }
}
