namespace Devart.Data.Oracle.Web.Providers
{
    using System;
    using System.Configuration.Provider;
    using System.Data;
    using System.Data.Common;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides database tools for Membership and Personalization data. 
    /// </summary>
    /// <remarks>
    /// Unlike underlying provider, does not depend on System.Web.
    /// Represents a single connection to the database for nonstatic thread-safe data
    /// manipulation, like insert, update and delete. Use its methods to create comands
    /// that executes simple commands as well as stored procedures.  
    /// Allows the creation of tables which are required for membership and personalization providers. 
    /// </remarks>
    public class OracleDatabaseManager : DbDatabaseManager
    {
        /// <summary>
        /// Creates a new instance of the OracleDatabaseManager class.
        /// </summary>
        /// <param name="connectionString">A connection string that is used to connect to the database.</param>
        /// <exception cref="ConfigurationErrorsException">An ASP.NET application is not in a full-trust.</exception>
        public OracleDatabaseManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Gets the OracleProviderFactory instance.
        /// </summary>
        protected override DbProviderFactory providerFactory
        {
            get { return OracleProviderFactory.Instance; }
        }

        /// <summary>
        /// Reads the value from the data reader.
        /// </summary>
        /// <param name="reader">The IDataReader used to read the value.</param>
        /// <param name="i">The index of the column to read.</param>
        /// <param name="dbType">A <see cref="DbType"/> value which determines DBMS data type of the column being read.</param>
        /// <returns>The value of the specified column in the result set.</returns>
        public override object ReadField(IDataReader reader, int i, DbType dbType)
        {
            // Only these types need special handling. Every other type is returned as the reader
            // gives it.
            switch (dbType)
            {
            case DbType.Guid:
                // Guid values are stored as RAW bytes, so the column is read as a byte array and
                // turned back into a Guid. A DBNull column gives null here, and the Guid
                // constructor then throws.
                byte[] guidBytes = reader.GetValue(i) as byte[];
                return new Guid(guidBytes);

            case DbType.Int32:
                return reader.GetInt32(i);

            case DbType.Int64:
                return reader.GetInt64(i);

            default:
                return reader.GetValue(i);
            }
        }

        /// <summary>
        /// Gets the schema name.
        /// </summary>
        public override string SchemaName
        {
            // Oracle keeps unquoted identifiers in upper case, so the user id is upper-cased to
            // match the schema name in the data dictionary. This throws if the connection string
            // has no "User Id".
            get { return ((string)stringBuilder["User Id"]).ToUpper(); }
        }

        /// <summary>
        /// Sets the <see cref="OracleParameter.OracleDbType"/> of the parameter value.
        /// </summary>
        /// <param name="parameter">DbParameter to which information should be applied.</param>
        /// <param name="dbType">A <see cref="DbType"/> value which will be applied to the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <remarks>
        /// This method can be overrided in the descendants of the class
        /// to apply specific parameters of data provider.
        /// </remarks>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            // The cast assumes the parameter came from the Oracle provider factory. A parameter
            // from any other factory makes it throw.
            OracleParameter orParameter = (OracleParameter) parameter;
            switch (dbType)
            {
            case DbType.DateTime:
                // DateTime is bound as TIMESTAMP rather than through the generic DbType mapping.
                orParameter.OracleDbType = OracleDbType.TimeStamp;
                break;

            case DbType.Binary:
                orParameter.OracleDbType = OracleDbType.Blob;
                break;

            case DbType.Guid:
                // Guids are bound as RAW, which matches the byte array form that ReadField turns
                // back into a Guid.
                orParameter.OracleDbType = OracleDbType.Raw;
                break;

            default:
                orParameter.DbType = dbType;
                break;
            }
            // A null value leaves the parameter's Value untouched. This keeps the Guid cast from
            // throwing on null.
            if (value != null)
            {
                switch (dbType)
                {
                case DbType.Guid:
                    // ToByteArray gives 16 bytes in Guid byte order, the same order the
                    // Guid(byte[]) constructor in ReadField expects.
                    orParameter.Value = ((Guid)value).ToByteArray();
                    break;

                default:
                    orParameter.Value = value;
                    break;
                }
            }
        }

        internal override DataTable GetColumns(string tableName)
        {
            // The table name is upper-cased to match how Oracle stores unquoted identifiers in the
            // dictionary.
            return base.GetColumns(tableName.ToUpper());
        }

        internal override bool CheckTableExist(string tableName)
        {
            return base.CheckTableExist(tableName.ToUpper());
        }
    }

    /// <summary>
    /// Provides persons-to-role mapping for the role provider.
    /// </summary>
    public class OracleExtendedRoleProvider : DbExtendedRoleProvider
    {
        /// <summary>
        /// Creates a new, uninitialized instance of <see cref="OracleExtendedRoleProvider" />.
        /// </summary>
        public OracleExtendedRoleProvider() : this(null) {}

        /// <summary>
        /// Creates a new, uninitialized instance of <see cref="OracleExtendedRoleProvider" />.
        /// </summary>
        /// <param name="previousProvider">The previous role provider.</param>
        public OracleExtendedRoleProvider(DbExtendedRoleProvider previousProvider)
            : base(
                "OracleExtendedRoleProvider", "dotConnect for Oracle Extended Role provider", previousProvider)
        {
        }

        /// <summary>
        /// Creates a new instance of the OracleDatabaseManager class.
        /// </summary>
        protected override DbDatabaseManager CreateDatabaseManager()
        {
            // Each call builds a new manager from the provider's connection string.
            return new OracleDatabaseManager(connectionString);
        }

        /// <summary>
        /// Creates a role table that is required for this provider.
        /// </summary>
        /// <param name="manager">An <see cref="DbDatabaseManager"/> instance for communication with DBMS.</param>
        protected override void CreateRoleTable(DbDatabaseManager manager)
        {
            // Oracle has no identity columns here, so RoleId is filled by the sequence and trigger
            // created below. The three statements must run in this order, because the trigger
            // refers to both the table and the sequence.
            manager.CreateCommand(
                "CREATE TABLE webpages_Roles( RoleId  NUMBER(10) PRIMARY KEY,  RoleName VARCHAR(254) NOT NULL UNIQUE )");
            manager.ExecuteNonQuery();
            manager.CreateCommand("CREATE SEQUENCE seq_roles");
            manager.ExecuteNonQuery();
            // Before each insert, the trigger overwrites RoleId with the sequence's next value, so
            // any RoleId given in the INSERT is ignored.
            manager.CreateCommand(
                "CREATE OR REPLACE TRIGGER roles_bir BEFORE INSERT ON webpages_Roles FOR EACH ROW BEGIN SELECT seq_roles.NEXTVAL INTO :new.RoleId  FROM   dual; END;");
            manager.ExecuteNonQuery();
        }

        /// <summary>
        /// Gets an SQL query that creates a userInRole table.
        /// </summary>
        protected override string UsersInRoleTableSql
        {
            get
            {
                // {1} is the user table and {0} is its key column. The referenced column must be a
                // unique or primary key that works with NUMBER(10).
                return
                    string.Format(
                        "CREATE TABLE webpages_UsersInRoles( RoleId  NUMBER(10) NOT NULL REFERENCES webpages_Roles (RoleId),  UserId  NUMBER(10) NOT NULL REFERENCES {1} ({0}))",
                        UserIdColumn, UserTableName);
            }
        }
    }

    /// <summary>
    /// Provides a membership provider for dotConnect for Oracle.
    /// </summary>
    public class OracleMembershipProvider : DbMembershipProvider
    {
        /// <summary>
        /// Creates and initializes a new instance of the OracleMembershipProvider class.
        /// </summary>
        public OracleMembershipProvider()
            : base("OracleMembershipProvider", "dotConnect for Oracle membership provider", OracleProviderFactory.Instance)
        {
        }

        /// <summary>
        /// Gets a new instance of the OracleUsersProvider class.
        /// </summary>
        /// <returns>An OracleUsersProvider.</returns>
        public override DbUsersProvider GetUsersProvider()
        {
            // The users provider shares this provider's application name.
            return new OracleUsersProvider(this, OracleProviderFactory.Instance, ApplicationName);
        }

        /// <summary>
        /// Reads the value from the data reader.
        /// </summary>
        protected override object ReadField(IDataReader reader, int i, DbType dbType)
        {
            switch (dbType)
            {
            case DbType.Guid:
                // A RAW value is read back as a Guid. A null column makes the constructor throw.
                byte[] guidBytes = reader.GetValue(i) as byte[];
                return new Guid(guidBytes);

            default:
                return reader.GetValue(i);
            }
        }

        /// <summary>
        /// Applies additional parameters to the parameter instance.
        /// </summary>
        /// <param name="parameter">The parameter to set.</param>
        /// <param name="dbType">Data type of the <paramref name="parameter"/>.</param>
        /// <param name="value">Parameter value.</param>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            OracleParameter orParameter = (OracleParameter) parameter;
            switch (dbType)
            {
            case DbType.DateTime:
                orParameter.OracleDbType = OracleDbType.TimeStamp;
                break;
            case DbType.Binary:
                orParameter.OracleDbType = OracleDbType.Blob;
                break;
            case DbType.Guid:
                orParameter.OracleDbType = OracleDbType.Raw;
                break;
            default:
                orParameter.DbType = dbType;
                break;
            }

            // The value is assigned even when it is null; a null Guid value stays null.
            switch (dbType)
            {
            case DbType.Guid:
                orParameter.Value = value == null ? null : ((Guid)value).ToByteArray();
                break;
            default:
                orParameter.Value = value;
                break;
            }
        }
    }

    /// <summary>
    /// Oracle users provider.
    /// </summary>
    public class OracleUsersProvider : DbUsersProvider
    {
        /// <summary>
        /// Creates a new instance of the OracleUsersProvider class.
        /// </summary>
        /// <param name="owner">A <see cref="ProviderBase"/> to set.</param>
        /// <param name="provider">A <see cref="DbProviderFactory"/> to set.</param>
        /// <param name="applicationName">The name of the application.</param>
        public OracleUsersProvider(ProviderBase owner, DbProviderFactory provider, string applicationName)
            : base(owner, provider, applicationName)
        {
        }

        /// <summary>
        /// Sets the <see cref="OracleParameter.OracleDbType"/> of the parameter value.
        /// </summary>
        /// <param name="parameter">DbParameter to which information should be applied.</param>
        /// <param name="dbType">A <see cref="DbType"/> value which will be applied to the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <remarks>
        /// This method can be overrided in the descendants of the class
        /// to apply specific parameters of data provider.
        /// </remarks>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            OracleParameter orParameter = (OracleParameter) parameter;
            switch (dbType)
            {
            case DbType.DateTime:
                orParameter.OracleDbType = OracleDbType.TimeStamp;
                break;
            case DbType.Binary:
                orParameter.OracleDbType = OracleDbType.Blob;
                break;
            case DbType.Guid:
                orParameter.OracleDbType = OracleDbType.Raw;
                break;
            default:
                orParameter.DbType = dbType;
                break;
            }

            switch (dbType)
            {
            case DbType.Guid:
                orParameter.Value = value == null ? null : ((Guid)value).ToByteArray();
                break;
            default:
                orParameter.Value = value;
                break;
            }
        }

        /// <summary>
        /// Reads the value from the data reader.
        /// </summary>
        /// <param name="reader">The IDataReader used to read value.</param>
        /// <param name="i">The index of the column to read.</param>
        /// <param name="dbType">The <see cref="DbType"/> of the column being read.</param>
        /// <returns>The value of the specified column in the result set.</returns>
        /// <remarks>
        /// This method can be overrided in the descendants of the class
        /// to read value with specific data provider.
        /// </remarks>
        protected override object ReadField(IDataReader reader, int i, DbType dbType)
        {
            switch (dbType)
            {
            case DbType.Guid:
                byte[] guidBytes = reader.GetValue(i) as byte[];
                return new Guid(guidBytes);
            default:
                return reader.GetValue(i);
            }
        }

        /// <summary>
        /// Determines if an application table exists in the database.
        /// </summary>
        /// <param name="tableName">The name of a table to check.</param>
        /// <param name="conn">The <see cref="DbConnection"/> object used to communicate with the underlying database.</param>
        /// <returns>true if the specified table exists in the database; otherwise, false.</returns>
        protected override bool TableExists(string tableName, DbConnection conn)
        {
            // Oracle stores unquoted table names in upper case, so the name is upper-cased before
            // it is compared with user_all_tables.
            IDbCommand command = CreateCommand("select COUNT(*) from sys.user_all_tables where table_name = :p1", conn);
            command.Parameters.Add(CreateParameter("p1", DbType.String, tableName.ToUpper()));
            try
            {
                // Any failure, such as no access to the dictionary view, is swallowed and reported
                // as "table does not exist".
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        return reader.GetInt32(0) > 0;
                }
            }
            catch
            {
            }
            // This is also reached when the reader returns no row.
            return false;
        }
    }
}
