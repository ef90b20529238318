namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Base of the SQL generators that turn a translated command (DbStatement and its
    /// DbExpression2 tree) into SQL text (OracleSqlGenerator): the server version the text is
    /// written for, the identifier quoting, and the alias and column name counters that keep the
    /// names of one statement unique.
    /// </summary>
    internal abstract class IMetadataContext : ResultExpressionVisitor<ISqlNode>
    {
        private readonly ProviderVersionBase serverInfo;
        private readonly Dictionary<string, int> aliasCounters = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> columnNameCounters = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);

        protected IMetadataContext(ProviderVersionBase serverVersion)
        {
            ArgumentValidator.ThrowIfNull(serverVersion, "serverVersion");
            this.serverInfo = serverVersion;
        }

        internal ProviderVersionBase GetServerInfo
        {
            get { return serverInfo; }
        }

        /// <summary>
        /// Last suffix given to each table alias; TableAlias adds the next one to a repeated alias.
        /// </summary>
        internal Dictionary<string, int> AliasCounters
        {
            get { return aliasCounters; }
        }

        /// <summary>
        /// Last suffix given to each column name of a select list (SqlStatement).
        /// </summary>
        internal Dictionary<string, int> ColumnNameCounters
        {
            get { return columnNameCounters; }
        }

        /// <summary>
        /// Longest identifier the server accepts; 0 or less means no limit.
        /// </summary>
        public virtual int MaxIdentifierLength
        {
            get { return 0; }
        }

        internal IdentifierFormatter Quoter
        {
            get { return GetTypeMap(); }
        }

        /// <summary>
        /// Quoted name of a table for FROM and for the DML statements: schema.table, or the table
        /// alone when no schema is set.
        /// </summary>
        internal string GenerateTableName(TableDefinition table)
        {
            string name = Quoter.QuoteIdentifier(table.GetName());
            if (string.IsNullOrEmpty(table.GetSchema()))
                return name;
            return Quoter.QuoteIdentifier(table.GetSchema()) + "." + name;
        }

        protected abstract IdentifierFormatter GetTypeMap();

        protected abstract LiteralFormatter GetFunctionMap();
    }
}
