/*
 * Implements an ASP.NET role provider over any ADO.NET provider factory, storing roles in
 * aspnet_roles and memberships in aspnet_usersinroles, joined to aspnet_users, all scoped by
 * application name. Initialize must run first: it sets the connection string, application name and
 * case mode that every query reads. Each public operation creates its own connection, builds SQL
 * with ':'-prefixed parameters and closes the connection in a finally block. Subclasses adapt the
 * dialect through the virtual placeholder, parameter-naming, field-reading and SQL-text members,
 * and CreateCommand and CreateParameter apply those hooks to every statement.
 */
namespace Devart.Common.Web.Providers {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Text;

    using System.Configuration.Provider;
    using System.Web;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Web.Configuration;
    using System.Web.Management;
    using System.Web.Security;

    /// <summary>
    /// Base role provider whose SQL is shared across databases; a derived class supplies the
    /// factory, default name and description, and the users provider.
    /// </summary>
    public abstract class DbRoleProvider : System.Web.Security.RoleProvider {
        // Error Text

        private const string InvalidUserNameText = "User name must be defined.";
        private const string InvalidRoleNameText = "Role name must be defined.";
        /// <summary>
        /// Generic message used for the ProviderException thrown when a data-source call fails, so
        /// callers see no database detail; the original exception is kept as the inner exception.
        /// </summary>
        private const string ApplicationExceptionText = "An exception occurred. Please contact your administrator.";

        // Fields

        private readonly string defaultName;
        private readonly string defaultDescription;

        /// <summary>
        /// Set only by Initialize; every connection the provider opens uses it, so calls made
        /// before Initialize have no connection string.
        /// </summary>
        protected string connectionString;
        private DbUsersProvider usersProvider;
        /// <summary>
        /// Called once at the end of Initialize; its result is stored in usersProvider.
        /// </summary>
        public abstract DbUsersProvider GetUsersProvider();

        private ConnectionStringSettings connectionStringSettings;

        /// <summary>
        /// When false, every comparison wraps the column in LOWER() and lower-cases the parameter
        /// value in .NET, so both sides match in lower case.
        /// </summary>
        internal bool caseSensitive;

        /// <summary>
        /// Factory passed to the constructor; it creates every connection, command and parameter
        /// used here.
        /// </summary>
        private readonly DbProviderFactory provider;
        private string _applicationName;
        /// <summary>
        /// Name of the log that WriteToEventLog writes to.
        /// </summary>
        private string _eventLog = "Application";
        private string _exceptionMessage = ApplicationExceptionText;
        /// <summary>
        /// Off by default; when on, failures are written to the event log before being thrown.
        /// </summary>
        private bool _WriteExceptionsToEventLog = false;

        /// <summary>
        /// If true, exceptions are written to the event log.
        /// </summary>

        public bool WriteExceptionsToEventLog {
            get { return _WriteExceptionsToEventLog; }
            set { _WriteExceptionsToEventLog = value; }
        }

        #region ProviderBase
        /// <summary>
        /// Stores the defaults and the factory; no database work happens until Initialize and the
        /// role methods run.
        /// </summary>
        protected DbRoleProvider(string defaultName, string defaultDescription, DbProviderFactory provider) {
            this.defaultName = defaultName;
            this.defaultDescription = defaultDescription;
            this.provider = provider;
        }


        public override string ApplicationName {
            get { return _applicationName;}
            set { _applicationName = value; }
        }

        /// <summary>
        /// Reads the provider settings from config, filling in the default name and description
        /// when they are missing or empty.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config) {
            if (config == null)
                throw new ArgumentNullException("config");

            if (string.IsNullOrEmpty(name))
                name = defaultName;

            // An empty description is removed and replaced with the default before
            // base.Initialize, which receives the config.
            if (string.IsNullOrEmpty(config["description"])) {
                config.Remove("description");
                config.Add("description", defaultDescription);
            }
            base.Initialize(name, config);

            _applicationName = ProviderConfigHelper.GetApplicationName(config);

            connectionString = ProviderConfigHelper.GetConnectionString(config);

            // caseSensitive defaults to false when the key is absent; the key is removed from
            // config before EnsureNoUnrecognizedAttributes is called on it.
            caseSensitive = ProviderConfigHelper.GetBooleanValue(config, "caseSensitive", false);
            config.Remove("caseSensitive");

            ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);

            this.usersProvider = GetUsersProvider();
        }
        #endregion

        #region RoleProvider

        /// <summary>
        /// Counts the rows joining user, role and membership for this application; a count above
        /// zero means the user is in the role.
        /// </summary>
        public override bool IsUserInRole(string username, string roleName) {
            if (String.IsNullOrEmpty(roleName))
                throw new ArgumentException(InvalidRoleNameText);

            if (String.IsNullOrEmpty(username))
                throw new ArgumentException(InvalidUserNameText);

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            // Built with caseSensitive false: LOWER(u.applicationname) = :applicationname AND
            // LOWER(r.applicationname) = LOWER(u.applicationname) … AND LOWER(username) =
            // :username AND LOWER(rolename) = :rolename.
            string sqlCommand = "SELECT COUNT(*) FROM aspnet_users u, aspnet_roles r, aspnet_usersinroles ur" +
            " WHERE " + (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = :applicationname" +
            " AND " + (caseSensitive ? "r.applicationname" : "LOWER(r.applicationname)") + " = " + (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") +
            " AND u.userid = ur.userid AND r.roleid = ur.roleid" +
            " AND " + (caseSensitive ? "username" : "LOWER(username)") + " = :username" +
            " AND " + (caseSensitive ? "rolename" : "LOWER(rolename)") + " = :rolename";

            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            // With caseSensitive false and ApplicationName "MyApp", the parameter value is
            // "myapp", which matches stored values "MyApp" or "MYAPP" through LOWER().
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
            cmd.Parameters.Add(CreateParameter("username", DbType.String, (object)(caseSensitive ? username : username.ToLower())));
            cmd.Parameters.Add(CreateParameter("rolename", DbType.String, (object)(caseSensitive ? roleName : roleName.ToLower())));

            int rowCount = 0;

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read())
                        rowCount = reader.GetInt32(0);
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "GetAllUsers");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            // A zero count leads to separate existence checks, so an unknown user or role raises
            // ProviderException instead of returning false; false is returned only when both exist
            // but are not linked.
            if (rowCount > 0) {
                return true;
            } else {
                if (!UserExists(username))
                    throw new ProviderException("Invalid user name");

                if (!RoleExists(roleName))
                    throw new ProviderException("Invalid role name");
            }

            return false;
        }


        /// <summary>
        /// Looks up the names in the rolename column for rows whose username matches, through
        /// GetRoles.
        /// </summary>
        public override string[] GetRolesForUser(string username) {
            if (String.IsNullOrEmpty(username))
                throw new ArgumentException("User name must be defined.");

            string[] m = GetRoles("rolename", "username", caseSensitive ? username : username.ToLower(), null);

            if (m != null && m.Length >= 0)
                return m;

            if (!UserExists(username))
                throw new ProviderException("Invalid user name");

            return m;
        }


        /// <summary>
        /// Same join as GetRolesForUser with the columns swapped: selects username for rows whose
        /// rolename matches.
        /// </summary>
        public override string[] GetUsersInRole(string roleName) {
            if (String.IsNullOrEmpty(roleName))
                throw new ArgumentException("Role name must be defined.");

            string[] m = GetRoles("username", "rolename", caseSensitive ? roleName : roleName.ToLower(), null);

            if (m != null && m.Length >= 0)
                return m;

            if (!RoleExists(roleName))
                throw new ProviderException("Invalid role name");

            return m;
        }


        /// <summary>
        /// Lists every role name stored for the current application; with no rows it returns an
        /// empty array, not null.
        /// </summary>
        public override string[] GetAllRoles() {
            ArrayList tmpRoleNames = new ArrayList();

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            string sqlCommand = "SELECT rolename FROM aspnet_roles " +
                " WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname";
            
            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader()) {
                    while (reader.Read()) {
                        tmpRoleNames.Add(reader.GetString(0));
                    }
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "QueryRoles");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            // ArrayList.ToArray(typeof(string)) produces a string[], so the as-cast yields the
            // typed array.
            return tmpRoleNames.ToArray(typeof(string)) as string[];
        }


        /// <summary>
        /// Counts the role rows for this application and name; any count above zero means the role
        /// exists.
        /// </summary>
        public override bool RoleExists(string roleName) {
            if (String.IsNullOrEmpty(roleName))
                throw new ArgumentException("Role name must be defined.");

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            string sqlCommand = "SELECT COUNT(*) FROM aspnet_roles WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname"
                + " AND " + (caseSensitive ? "rolename" : "LOWER(rolename)") + " = :rolename";
            
            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
            cmd.Parameters.Add(CreateParameter("rolename", DbType.String, 255, (object)(caseSensitive ? roleName : roleName.ToLower())));

            int rowCount = 0;

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read()) {
                        rowCount = reader.GetInt32(0);
                    }
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "RoleExists");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            return (rowCount > 0);
        }


        /// <summary>
        /// Same as RoleExists but against aspnet_users; used by IsUserInRole and GetRolesForUser.
        /// </summary>
        private bool UserExists(string userName) {
            if (String.IsNullOrEmpty(userName))
                throw new ArgumentException("User name must be defined.");

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            string sqlCommand = "SELECT COUNT(*) FROM aspnet_users WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname"
                + " AND " + (caseSensitive ? "username" : "LOWER(username)") + " = :username";
            
            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
            cmd.Parameters.Add(CreateParameter("username", DbType.String, 255, (object)(caseSensitive ? userName : userName.ToLower())));

            int rowCount = 0;

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read()) {
                        rowCount = reader.GetInt32(0);
                    }
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "UserExists");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            return (rowCount > 0);
        }


        /// <summary>
        /// Role names containing a comma are rejected along with empty ones, with the same message.
        /// </summary>
        public override void CreateRole(string roleName) {
            if (string.IsNullOrEmpty(roleName) || roleName.IndexOf(',') >= 0)
                throw new ArgumentException("Role name must be defined.");

            // RoleExists runs on its own connection before the insert opens a second one.
            if (RoleExists(roleName))
                throw new ProviderException("Role exists");

            DbConnection conn = provider.CreateConnection();

            try {
                conn.ConnectionString = connectionString;
                string cmdText = "INSERT INTO aspnet_roles (applicationname, roleid, rolename) VALUES (:applicationname, :roleid, :rolename)";
                // The role id is generated here in .NET, not by the database.
                Guid roleId = Guid.NewGuid();

                IDbCommand cmd = CreateCommand(cmdText, conn);
                // ApplicationName and roleName are stored in their given case; in case-insensitive
                // mode the lookups lower both sides, so the stored case doesn't affect matching.
                cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)ApplicationName));
                cmd.Parameters.Add(CreateParameter("roleid", DbType.Guid, 255, (object)roleId));
                cmd.Parameters.Add(CreateParameter("rolename", DbType.String, 255, (object)roleName));

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                // With logging on, the failure is logged and wrapped in a ProviderException; with
                // logging off, the original exception is rethrown unchanged.
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "CreateRole");
                    throw new ProviderException(_exceptionMessage, ex);
                }
                else {
                    throw;
                }
            }
            finally {
                conn.Close();
            }
        }


        /// <summary>
        /// Deletes the role's membership rows and then the role row, both on one connection opened
        /// once, with no transaction; returns true when the second delete removed any row.
        /// </summary>
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) {
            if (String.IsNullOrEmpty(roleName))
                throw new ArgumentException("Role name must be defined.");

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            int rowsAffected = 0;

            try {
                // Checks for members on a separate connection, matching rolename exactly
                // (partialMatch false); lower-cased unless caseSensitive. When
                // throwOnPopulatedRole is false, a populated role is deleted together with its
                // memberships.
                if (HasUsersInRole("rolename", caseSensitive ? roleName : roleName.ToLower(), false, false)) {
                    // Throw an exception if roleName has users in it
                    if (throwOnPopulatedRole)
                        throw new ProviderException("There are users currently associated with the role");
                }

                // SqlDeleteRole removes the membership rows first, while the role row still exists
                // for the subquery that finds its roleid.
                IDbCommand cmd = CreateCommand(SqlDeleteRole, conn);
                cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
                cmd.Parameters.Add(CreateParameter("rolename", DbType.String, 255, (object)(caseSensitive ? roleName : roleName.ToLower())));

                conn.Open();
                cmd.ExecuteNonQuery();

                string sqlCommand = "DELETE FROM aspnet_roles WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname"
                    + " AND " + (caseSensitive ? "rolename" : "LOWER(rolename)") + " = :rolename";

                cmd = CreateCommand(sqlCommand, conn);
                cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
                cmd.Parameters.Add(CreateParameter("rolename", DbType.String, 255, (object)(caseSensitive ? roleName : roleName.ToLower())));

                rowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                // The ProviderException for a populated role also passes through this catch; with
                // logging on it is wrapped in a new ProviderException carrying the generic
                // message.
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "DeleteRole");
                    throw new ProviderException(_exceptionMessage, ex);
                }
                throw;
            }
            finally {
                conn.Close();
            }

            return rowsAffected > 0;
        }


        /// <summary>
        /// Adds every user to every role: for each (user, role) pair it looks up both ids and
        /// inserts one membership row. For example, 2 users and 3 roles give 6 lookups and 6
        /// inserts. All of them run on one connection.
        /// </summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames) {
            DbConnection conn = provider.CreateConnection();

            try {
                conn.ConnectionString = connectionString;
                conn.Open();

                DbTransaction tran = null;
                // A local ReadCommitted transaction is started only when the connection, cast to
                // DbConnectionBase, reports no distributed transaction; otherwise tran stays null
                // and commit and rollback are skipped.
                if (!((DbConnectionBase)conn).InDistributedTransaction) {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                try {
                    // Joins user and role on the same application and returns one row with both
                    // ids when the user name and role name both exist.
                    IDbCommand cmd = CreateCommand(
                        "SELECT u.userid, r.roleid FROM aspnet_users u, aspnet_roles r WHERE " + (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = :applicationname and " +
                        (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = " + (caseSensitive ? "r.applicationname" : "LOWER(r.applicationname)") +
                        " AND " + (caseSensitive ? "u.username" : "LOWER(u.username)") + " = :username AND " + (caseSensitive ? "r.rolename" : "LOWER(r.rolename)") + " = :rolename", conn);

                    // Define the Parameters for the Select Statement
                    DbParameter applicationNameParam1 = CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower()));
                    // Parameter objects are created once and only their values change on each pass
                    // of the loops, so the two commands are reused for every pair.
                    DbParameter userParm1 = CreateParameter("username", DbType.String, 255, "");
                    DbParameter roleParm1 = CreateParameter("rolename", DbType.String, 255, "");

                    cmd.Parameters.Add(applicationNameParam1);
                    cmd.Parameters.Add(userParm1);
                    cmd.Parameters.Add(roleParm1);

                    IDbCommand cmd2 = CreateCommand("INSERT INTO aspnet_usersinroles (userid, roleid) VALUES (:userid, :roleid)", conn);
                    DbParameter userIdParam2 = CreateParameter("userid", DbType.Guid, 255, Guid.Empty);
                    DbParameter roleIdParam2 = CreateParameter("roleid", DbType.Guid, 255, Guid.Empty);

                    cmd2.Parameters.Add(userIdParam2);
                    cmd2.Parameters.Add(roleIdParam2);

                    // An empty name found partway through throws after earlier pairs were
                    // inserted; the catch below then rolls back any local transaction.
                    for (int i = 0; i < usernames.Length; i++) {
                        string tmpUser = usernames[i];
                        if (string.IsNullOrEmpty(tmpUser)) {
                            throw new ArgumentException("User name must be defined.");
                        }

                        for (int j = 0; j < roleNames.Length; j++) {
                            string tmpRole = roleNames[j];
                            if (string.IsNullOrEmpty(tmpRole)) {
                                throw new ArgumentException("Role name must be defined.");
                            }

                            userParm1.Value = caseSensitive ? tmpUser : tmpUser.ToLower();
                            roleParm1.Value = caseSensitive ? tmpRole : tmpRole.ToLower();

                            // A reader on the shared connection must be closed before cmd2 runs on
                            // the same connection, hence the explicit Close before
                            // ExecuteNonQuery.
                            IDataReader reader = cmd.ExecuteReader();

                            if (reader.Read()) {
                                // ReadField lets a subclass convert the raw column; the cast
                                // requires it to return a Guid for DbType.Guid.
                                Guid userId = (Guid)ReadField(reader, 0, DbType.Guid);
                                Guid roleId = (Guid)ReadField(reader, 1, DbType.Guid);

                                ApplyParameterInfo(userIdParam2, DbType.Guid, userId);
                                ApplyParameterInfo(roleIdParam2, DbType.Guid, roleId);

                                reader.Close();
                                cmd2.ExecuteNonQuery();
                            } else {
                                // A missing user or role aborts the whole call; the outer catch
                                // rolls back every pair inserted so far in the local transaction.
                                throw new ProviderException(string.Format("User {0} or role {1} was not found", tmpUser, tmpRole));
                            }
                        }
                    }

                    if (tran != null)
                        tran.Commit();
                }
                catch {
                    if (tran != null)
                        tran.Rollback();

                    throw;
                }
            }
            catch (ProviderException ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "AddUsersToRoles");
                }
                throw;
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "AddUsersToRoles");
                    throw new ProviderException(_exceptionMessage, ex);
                }
                throw;
            }
            finally {
                conn.Close();
            }
        }


        /// <summary>
        /// Returns user names in the role that also match usernameToMatch with SQL LIKE. No
        /// wildcards are added, so "jo%" matches names starting with "jo", while "jo" alone matches
        /// only "jo".
        /// </summary>
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) {
            if (string.IsNullOrEmpty(roleName))
                throw new ArgumentException("Role name must be defined.");

            if (string.IsNullOrEmpty(usernameToMatch))
                throw new ArgumentException("User name must be defined.");

            // Passing a non-null value2 makes GetRoles append the LIKE clause on the username
            // column.
            string[] m = GetRoles("username", "rolename", caseSensitive ? roleName : roleName.ToLower(), caseSensitive ? usernameToMatch : usernameToMatch.ToLower());

            if (m != null && m.Length >= 0)
                return m;

            if (!RoleExists(roleName))
                throw new ProviderException("Invalid role name");

            return m;
        }


        /// <summary>
        /// Runs one DELETE for each (user, role) pair. A pair whose user or role is not found makes
        /// the subquery return no row and deletes nothing, without raising an error.
        /// </summary>
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) {
            DbConnection conn = provider.CreateConnection();

            try {
                conn.ConnectionString = connectionString;
                conn.Open();

                DbTransaction tran = null;

                if (!((DbConnectionBase)conn).InDistributedTransaction) {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                try {
                    IDbCommand cmd = CreateCommand(SqlRemoveUsersFromRoles, conn);

                    // The application name is bound twice, as applicationname1 and
                    // applicationname2, because SqlRemoveUsersFromRoles names one parameter for
                    // each subquery.
                    DbParameter applicationNameParam1 = CreateParameter("applicationname1", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower()));
                    DbParameter rolenameParm = CreateParameter("rolename", DbType.String, 255, "");
                    DbParameter applicationNameParam2 = CreateParameter("applicationname2", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower()));
                    DbParameter usernameParm = CreateParameter("username", DbType.String, 255, "");

                    cmd.Parameters.Add(applicationNameParam1);
                    cmd.Parameters.Add(rolenameParm);
                    cmd.Parameters.Add(applicationNameParam2);
                    cmd.Parameters.Add(usernameParm);

                    for (int i = 0; i < usernames.Length; i++) {
                        string tmpUser = usernames[i];
                        if (string.IsNullOrEmpty(tmpUser)) {
                            throw new ArgumentException("User name must be defined.");
                        }

                        for (int j = 0; j < roleNames.Length; j++) {
                            string tmpRole = roleNames[j];
                            if (String.IsNullOrEmpty(tmpRole)) {
                                throw new ArgumentException("Role name must be defined.");
                            }

                            // Values are set per pair on the reused parameters; in
                            // case-insensitive mode both are lower-cased to match the LOWER()
                            // columns.
                            rolenameParm.Value = (caseSensitive ? roleNames[j] : roleNames[j].ToLower());
                            usernameParm.Value = (caseSensitive ? usernames[i] : usernames[i].ToLower());

                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex) {
                    // Rolls back the local transaction before rethrowing or wrapping the
                    // exception; the commit below runs only when every delete succeeded.
                    if (tran != null)
                        tran.Rollback();

                    if (WriteExceptionsToEventLog) {
                        WriteToEventLog(ex, "RemoveUsersFromRoles");
                        throw new ProviderException(_exceptionMessage, ex);
                    }
                    else {
                        throw ex;
                    }
                }

                if (tran != null)
                    tran.Commit();
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "RemoveUsersFromRoles");
                    throw new ProviderException(_exceptionMessage, ex);
                }
                throw ex;
            }
            finally {
                conn.Close();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Selects column1 from the user-role join where column2 equals value1, adding "column1
        /// LIKE value2" when value2 is non-null. For GetRolesForUser("Bob") with caseSensitive
        /// false: SELECT rolename … AND LOWER(username) = :username, with the parameter set to
        /// "bob".
        /// </summary>
        private string[] GetRoles(string column1, string column2, string value1, string value2) {
            ArrayList tmpRoleNames = new ArrayList();

            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;
            // column1 and column2 are placed into the SQL as column names, and column2 also names
            // the bound parameter, so callers pass only fixed column names here.
            string sqlCommand = "SELECT " + column1 + " from aspnet_users u, aspnet_roles r, aspnet_usersinroles ur "
                + (caseSensitive ? "WHERE u.applicationname = :applicationname AND r.applicationname = u.applicationname " : "WHERE LOWER(u.applicationname) = :applicationname AND LOWER(r.applicationname) = LOWER(u.applicationname) ")
                + (caseSensitive ? "AND u.userid = ur.userid AND r.roleid = ur.roleid AND " : "AND u.userid = ur.userid AND r.roleid = ur.roleid AND LOWER(")
                + column2 + (caseSensitive ? " = :" : ") = :") + column2;

            if (value2 != null) {
                if (caseSensitive) {
                    sqlCommand += " AND " + column1 + " LIKE :" + column1;
                }
                else {
                    sqlCommand += " AND LOWER(" + column1 + ") LIKE :" + column1;
                }
            }
            
            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
            // This overload sets no Size; only the application-name parameter gets size 255.
            cmd.Parameters.Add(CreateParameter(column2, DbType.String, (object)value1));
            if (value2 != null) {
                cmd.Parameters.Add(CreateParameter(column1, DbType.String, (object)value2));
            }

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) {
                        tmpRoleNames.Add(reader.GetString(0));
                    }
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "GetAllUsers");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            return tmpRoleNames.ToArray(typeof(string)) as string[];
         }


        /// <summary>
        /// Counts membership rows where column1 matches value1, using equality or LIKE as
        /// partialMatch chooses. The comparison applies LOWER() only when both caseSensitive and
        /// sensitive are false. DeleteRole calls it with exact, insensitive matching on rolename.
        /// </summary>
        private bool HasUsersInRole(string column1, string value1, bool partialMatch, bool sensitive) {
            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;

            string sqlCommand = "SELECT COUNT(*) FROM aspnet_users u, aspnet_roles r, aspnet_usersinroles ur "
                + (caseSensitive ? "WHERE u.applicationname = :applicationname AND r.applicationname = u.applicationname " : "WHERE LOWER(u.applicationname) = :applicationname AND LOWER(r.applicationname) = LOWER(u.applicationname) ")
                + "AND u.userid = ur.userid AND r.roleid = ur.roleid AND ";

            if ((caseSensitive) || (sensitive)) {
                if (!partialMatch) {
                    sqlCommand += column1 + " = :" + column1;
                }
                else {
                    sqlCommand += column1 + " LIKE :" + column1;
                }
            }
            else {
                if (!partialMatch) {
                    sqlCommand += "LOWER(" + column1 + ") = :" + column1;
                }
                else {
                    sqlCommand += "LOWER(" + column1 + ") LIKE :" + column1;
                }
            }

            IDbCommand cmd = CreateCommand(sqlCommand, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, (object)(caseSensitive ? ApplicationName : ApplicationName.ToLower())));
            cmd.Parameters.Add(CreateParameter(column1, DbType.String, (object)value1));

            int rowCount = 0;

            try {
                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read()) {
                        rowCount = reader.GetInt32(0);
                    }
                }
            }
            catch (Exception ex) {
                if (WriteExceptionsToEventLog) {
                    WriteToEventLog(ex, "HasUsersRoles");
                }
                throw new ProviderException(_exceptionMessage, ex);
            }
            finally {
                conn.Close();
            }

            return (rowCount > 0);
        }


        /// <summary>
        /// Writes one entry under the source defaultName in the log named by _eventLog, holding the
        /// action label and the exception's full ToString text.
        /// </summary>
        private void WriteToEventLog(Exception e, string action) {
            EventLog log = new EventLog();
            log.Source = defaultName;
            log.Log = _eventLog;

            string message =
              "An exception occurred communicating with the data source.\n\n";
            message += "Action: " + action + "\n\n";
            message += "Exception: " + e.ToString();
            log.WriteEntry(message);
        }


        private DbCommand CreateCommand(string commandText, DbConnection conn) {
            DbCommand cmd = provider.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = commandText.Replace(":", GetParameterPlaceHolder());
            return cmd;
        }

        /// <summary>
        /// Names the parameter through FormatParameterName so it matches the placeholder style that
        /// CreateCommand applied to the SQL text.
        /// </summary>
        private DbParameter CreateParameter(string paramName, DbType paramType, object paramValue) {
            DbParameter param = provider.CreateParameter();
            param.ParameterName = FormatParameterName(paramName);
            ApplyParameterInfo(param, paramType, paramValue);
            return param;
        }

        private DbParameter CreateParameter(string paramName, DbType paramType, int size, object paramValue) {
            DbParameter param = provider.CreateParameter();
            param.ParameterName = FormatParameterName(paramName);
            param.Size = size;
            ApplyParameterInfo(param, paramType, paramValue);
            return param;
        }

        /// <summary>
        /// Default returns the raw column value; a subclass overrides it when its driver returns
        /// ids in a form other than Guid.
        /// </summary>
        protected virtual object ReadField(IDataReader reader, int i, DbType dbType) {
            return reader.GetValue(i);
        }

        /// <summary>
        /// Sets DbType before Value; AddUsersToRoles also calls this to rebind the id parameters on
        /// each pair.
        /// </summary>
        protected virtual void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value) {
            parameter.DbType = dbType;
            parameter.Value = value;
        }

        /// <summary>
        /// Default ':' leaves the SQL text unchanged.
        /// </summary>
        protected virtual string GetParameterPlaceHolder() {
            return ":";
        }

        protected virtual string FormatParameterName(string name) {
            return name;
        }

        /// <summary>
        /// Deletes the memberships of one role by finding its roleid through a subquery; it binds
        /// applicationname and rolename, which DeleteRole supplies.
        /// </summary>
        protected virtual string SqlDeleteRole {
            get {
                return "DELETE FROM aspnet_usersinroles WHERE roleid = (SELECT roleid FROM aspnet_roles WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname" +
                    " AND " + (caseSensitive ? "rolename" : "LOWER(rolename)") + " = :rolename)";
            }
        }

        /// <summary>
        /// Deletes the single membership row for one user and one role, each id found through a
        /// subquery scoped by its own application-name parameter.
        /// </summary>
        protected virtual string SqlRemoveUsersFromRoles {
            get {
                return "DELETE FROM aspnet_usersinroles WHERE roleid = (SELECT roleid FROM aspnet_roles WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname1 AND " +
                    (caseSensitive ? "rolename" : "LOWER(rolename)") + " = :rolename)" +
                    "  AND userid = (SELECT userid FROM aspnet_users WHERE " + (caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname2 AND " +
                    (caseSensitive ? "username" : "LOWER(username)") + " = :username)";
            }
        }
        #endregion
    }
}
