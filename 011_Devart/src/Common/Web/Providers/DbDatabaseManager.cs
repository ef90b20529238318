/*
 * Wraps one lazily created connection and one current command from a provider factory that a
 * derived class supplies, so callers can run parameterized SQL and read schema metadata. Callers
 * first call CreateCommand, then add parameters, then call one of the Execute methods. Each
 * Execute method and each schema lookup opens the shared connection first if it is not already
 * open. Derived classes adapt the parameter placeholder, the parameter name format and how
 * parameter values are applied.
 */
using System;
using System.Data.Common;
using System.Data;

namespace Devart.Common.Web.Providers
{
	#region DbDatabaseManager

	public abstract class DbDatabaseManager : IDisposable
	{
		/// <summary>
		/// Reads providerFactory, which is abstract, before any derived constructor body has run;
		/// the builder parses the string so SchemaName can read its parts.
		/// </summary>
		public DbDatabaseManager(string connectionString)
		{
            this.connectionString = connectionString;
            stringBuilder = providerFactory.CreateConnectionStringBuilder();
            stringBuilder.ConnectionString = connectionString;
		}

        public virtual string SchemaName
        {
            get
            {
                // Yields null when the "Database" entry is not a string; both schema lookups below
                // pass this value as their first restriction.
                return stringBuilder["Database"] as string;
            }
        }

		/// <summary>
		/// Returns null when the connection already takes part in a distributed transaction, so
		/// callers must allow for no local transaction.
		/// </summary>
		public DbTransaction GetTransaction(System.Data.IsolationLevel isolatedLevel)
		{
            OpenConnectionIfNeeded();
			if (!((DbConnectionBase)Connection).InDistributedTransaction)
				return Connection.BeginTransaction(isolatedLevel);
            return null;
		}

        /// <summary>
        /// Replaces the current command, so parameters added earlier are not carried over to the
        /// new one.
        /// </summary>
        public void CreateCommand(string commandText)
        {
            this.command = providerFactory.CreateCommand();
            this.command.Connection = Connection;

            this.command.CommandText = ReplaceParameterPlaceHolders(commandText);
        }

        /// <summary>
        /// Needs CreateCommand to have been called first, because the command field starts out
        /// null.
        /// </summary>
        public void AddCommandParameter(string name, System.Data.DbType dbType, object value)
        {
            command.Parameters.Add(CreateParameter(name, dbType, value));
        }

		public IDataReader ExecuteReader()
		{
            OpenConnectionIfNeeded();
            return command.ExecuteReader();
		}

		public object ExecuteScalar()
		{
            OpenConnectionIfNeeded();
			return command.ExecuteScalar();
		}

		public int ExecuteNonQuery()
		{
            OpenConnectionIfNeeded();
			return command.ExecuteNonQuery();
		}

        /// <summary>
        /// Changes only the text and keeps the parameters already on the command.
        /// </summary>
        public void SetCommnadText(string commandText)
        {
            this.command.CommandText = ReplaceParameterPlaceHolders(commandText);
        }

        public string ReplaceParameterPlaceHolders(string commandText)
        {
            return commandText.Replace(":", GetParameterPlaceHolder());
        }

        public DbParameter CreateParameter(string name, System.Data.DbType dbType, int size, object value)
        {
            DbParameter p = providerFactory.CreateParameter();
            p.ParameterName = FormatParameterName(name);
            p.Size = size;
            ApplyParameterInfo(p, dbType, value);
            return p;
        }

        /// <summary>
        /// Default returns the raw reader value; overrides can convert it based on dbType.
        /// </summary>
        public virtual object ReadField(IDataReader reader, int i, DbType dbType)
        {
            return reader.GetValue(i);
        }

		#region Support classes and data structures

        /// <summary>
        /// Created on first access with the stored connection string, but left closed;
        /// OpenConnectionIfNeeded opens it.
        /// </summary>
        public DbConnection Connection
        {
            get
            {
                if (this.connection == null)
                {
                    this.connection = providerFactory.CreateConnection();
                    this.connection.ConnectionString = connectionString;
                }
                return this.connection;
            }
        }

        public void Dispose()
        {
            if (this.command != null)
                this.command.Dispose();

            if (this.connection != null)
                this.connection.Dispose();
        }

        internal virtual bool CheckTableExist(string tableName)
        {
            OpenConnectionIfNeeded();
            // The restriction array holds the schema and the table name; the table exists when at
            // least one row matches.
            return Connection.GetSchema("Tables", new string[] { SchemaName, tableName }).Rows.Count > 0;
        }

        internal virtual System.Data.DataTable GetColumns(string tableName)
        {
            OpenConnectionIfNeeded();
            return Connection.GetSchema("Columns", new string[] { SchemaName, tableName });
        }

        protected abstract System.Data.Common.DbProviderFactory providerFactory { get; }

        protected DbParameter CreateParameter(string name, DbType dbType, object value)
        {
            DbParameter p = providerFactory.CreateParameter();

            p.ParameterName = FormatParameterName(name);
            ApplyParameterInfo(p, dbType, value);

            return p;
        }

        protected virtual string GetParameterPlaceHolder()
        {
            return ":";
        }

        protected virtual string FormatParameterName(string name)
        {
            return name;
        }

        protected virtual void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            parameter.DbType = dbType;
            parameter.Value = value;
        }

		protected void OpenConnectionIfNeeded()
		{
			if(Connection.State != System.Data.ConnectionState.Open)
				Connection.Open();
		}

        private DbConnection connection = null;
        private DbCommand command = null;
        private string connectionString;
        private int schemaVersionCheck = 0;
        private DbTransaction transaction;
        protected DbConnectionStringBuilder stringBuilder;
		#endregion

	}

	#endregion
}
