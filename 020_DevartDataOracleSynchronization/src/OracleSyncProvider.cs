/*
 * Oracle synchronization provider on DbSyncProviderBase: it supplies an OracleSyncConnection,
 * names the forgotten-knowledge column, builds the command that reads a scope's row from the scope
 * info table, and opens serializable transactions for applying and enumerating changes.
 * Constructors without a prefix pass an empty string, and those without a schema pass null.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Data;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Oracle.Synchronization
{
    public class OracleSyncProvider : DbSyncProviderBase
    {
        public OracleSyncProvider()
            :base(null, null)
        {}

        public OracleSyncProvider(string scopeName, OracleConnection connection)
            : base(scopeName, connection, string.Empty, null)
        {}

        public OracleSyncProvider(string scopeName, OracleConnection connection, string objectPrefix)
            : base(scopeName, connection, objectPrefix, null)
        {
        }

        public OracleSyncProvider(string scopeName, OracleConnection connection, string objectPrefix, string objectSchema)
            : base(scopeName, connection, objectPrefix, objectSchema)
        {
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new OracleSyncConnection(connection);
        }

        /// <summary>
        /// The column name is set after base initialization so it is in place before
        /// CreateSelectScopeInfoCommand formats it into the query.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            ScopeForgottenKnowledgeColName = "tombstone_cleanup_knowledge";
        }

        protected override IDbCommand CreateSelectScopeInfoCommand()
        {
            OracleCommand command = new OracleCommand();
            command.Connection = (OracleConnection)this.Connection;
            // SelectScopeInfo receives the forgotten-knowledge column as {0} and the full
            // ScopeInfo table name as {1}; sync_scope_name is added without a value, so it must be
            // set before the command runs.
            command.CommandText = string.Format(SelectScopeInfo, ScopeForgottenKnowledgeColName, syncConnection.GetFullName(SyncObjectType.ScopeInfo));
            command.Parameters.Add("sync_scope_name", OracleDbType.VarChar);
            return command;
        }

        /// <summary>
        /// Applying and enumerating changes both run under Serializable isolation on the provider's
        /// connection.
        /// </summary>
        protected override IDbTransaction CreateApplicationTransaction()
        {
            OracleTransaction transaction = (OracleTransaction)Connection.BeginTransaction(IsolationLevel.Serializable);
            return transaction;
        }

        protected override IDbTransaction CreateEnumerationTransaction()
        {
            OracleTransaction transaction = (OracleTransaction)Connection.BeginTransaction(IsolationLevel.Serializable);
            return transaction;
        }
    }
}
