/*
 * Static entry points that wrap an OracleConnection in a new OracleSyncConnection and hand it to
 * SyncDescriptionBuilder to describe a scope or a table. Overloads that take no object prefix or
 * schema pass empty strings for them.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Oracle.Synchronization
{
    public class OracleSyncDescriptionBuilder
    {
        /// <summary>
        /// Every call builds its own OracleSyncConnection around the given connection, so nothing
        /// is shared between calls.
        /// </summary>
        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, OracleConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new OracleSyncConnection(connection), string.Empty, string.Empty, scopeName);
        }

        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, OracleConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new OracleSyncConnection(connection), objectPrefix, String.Empty, scopeName);
        }

        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, string objectSchema, OracleConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new OracleSyncConnection(connection), objectPrefix, objectSchema, scopeName);
        }

        public static DbSyncTableDescription GetDescriptionForTable(string tableName, OracleConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new OracleSyncConnection(connection), tableName);
        }

        /// <summary>
        /// Same as the single-argument table overload, but passes the columnNames collection
        /// through as well.
        /// </summary>
        public static DbSyncTableDescription GetDescriptionForTable(string tableName, Collection<string> columnNames, OracleConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new OracleSyncConnection(connection), tableName, columnNames);
        }
    }
}
