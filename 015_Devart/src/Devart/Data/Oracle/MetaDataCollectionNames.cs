/*
 * String constants naming metadata collections (metadata, restrictions and reserved words) and
 * schema object kinds such as tables, columns, procedures, keys, triggers and queues. Each
 * constant's value is identical to its identifier, so callers can pass a collection name as a
 * compile-time constant instead of a literal. The class holds no state and cannot be instantiated
 * from outside; it only groups the names.
 */
using System;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Every member is a const string, so uses are inlined at compile time and the class is never
	/// loaded for them.
	/// </summary>
	internal class MetaDataCollectionNames
    {
        // Metadata collections
		public const string MetaDataCollections = "MetaDataCollections";
		public const string Restrictions = "Restrictions";
		public const string ReservedWords = "ReservedWords";

		// Schema tables
        public const string Users = "Users";
		public const string Tables = "Tables";
        public const string SSISTables = "SSISTables";
		public const string Views = "Views";
		public const string Columns = "Columns";
		public const string Indexes = "Indexes";
		public const string IndexColumns = "IndexColumns";
		public const string Functions = "Functions";
		public const string Procedures = "Procedures";
		public const string Arguments = "Arguments";
		public const string Synonyms = "Synonyms";
        public const string Sequences = "Sequences";
		public const string Packages = "Packages";
		public const string PackageBodies = "PackageBodies";
        public const string PrimaryKeys = "PrimaryKeys";
        public const string PrimaryKeyColumns = "PrimaryKeyColumns";
        public const string ForeignKeys = "ForeignKeys";
        public const string ForeignKeyColumns = "ForeignKeyColumns";
        public const String Triggers = "Triggers";
		public const string Clusters = "Clusters";
        public const string QueuePublishers = "QueuePublishers";
        public const string Queues = "Queues";
        public const string QueueTables = "QueueTables";
        public const string QueueSubscribers = "QueueSubscribers";
        /// <summary>
        /// Declared internal, unlike the public constants above; since the class itself is
        /// internal, all of them are reachable only inside this assembly.
        /// </summary>
        internal const string FullForeignKeyColumns = "FullForeignKeyColumns";

        /// <summary>
        /// Private constructor blocks `new`, as the class is not declared static.
        /// </summary>
        private MetaDataCollectionNames()
        {
        }
    }
}
