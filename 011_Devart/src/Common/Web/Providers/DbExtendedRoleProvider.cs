/*
 * Implements an ASP.NET role provider with two modes, chosen by the InitializeCalled flag. Until
 * Initialize finds the id column, name column, user table and connection string all configured,
 * calls are forwarded to a wrapped previous provider. After that, roles are served from two fixed
 * role tables joined to the configured user table. Each database operation creates a manager
 * through the overridable CreateDatabaseManager and disposes it in finally. AddUsersToRoles,
 * DeleteRole and RemoveUsersFromRoles run inside a ReadCommitted transaction from that manager,
 * which is committed at the end and rolled back on any exception. Subclasses supply the manager
 * and the DDL for the tables.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Web.Security;
using System.Collections.Specialized;
using Devart.Common;

namespace Devart.Common.Web.Providers {
  public abstract class DbExtendedRoleProvider : RoleProvider {

    private string defaultName;
    private string defaultDescription;
    /// <summary>
    /// Provider that receives forwarded calls until this one takes over; it may be null, in which
    /// case forwarded calls throw through the previousProvider property, except GetRolesForUser,
    /// which returns an empty array.
    /// </summary>
    private readonly RoleProvider previousRoleProvider;
    /// <summary>
    /// Resolved connection string, set from the connectionString or connectionStringName attribute
    /// during Initialize; it is protected, so subclasses can read it.
    /// </summary>
    protected string connectionString;
    /// <summary>
    /// Configured names of the external user table and its id and name columns; they are spliced
    /// into SQL text, not passed as parameters.
    /// </summary>
    private string userIdColumn;
    private string userNameColumn;
    private string userTableName;
    /// <summary>
    /// Set once Initialize takes over; every public method checks it to choose between forwarding
    /// and querying the database, while Initialized is set only after the tables are ensured.
    /// </summary>
    private bool initializeCalled;
    private bool initialized;

    protected DbExtendedRoleProvider(string defaultName, string defaultDescription, RoleProvider previousProvider) {
      this.defaultName = defaultName;
      this.defaultDescription = defaultDescription;
      this.previousRoleProvider = previousProvider;
      InitializeCalled = false;
      Initialized = false;
    }

    public string UserIdColumn {
      get { return userIdColumn; }
      set { userIdColumn = value; }
    }

    public string UserNameColumn {
      get { return userNameColumn; }
      set { userNameColumn = value; }
    }

    public string UserTableName {
      get { return userTableName; }
      set { userTableName = value; }
    }

    /// <summary>
    /// Only usable in forwarding mode: after takeover both accessors throw NotSupportedException,
    /// and with no previous provider they throw InvalidOperationException.
    /// </summary>
    public override string ApplicationName {
      get { 
        if (InitializeCalled) {
          throw new NotSupportedException();
        }  
        return previousProvider.ApplicationName; 
      }
      set { 
        if (InitializeCalled) {
          throw new NotSupportedException();
        }
        previousProvider.ApplicationName = value; 
      }
    }

    public override void Initialize(string name, NameValueCollection config) {
      if (config == null)
        throw new ArgumentNullException("config");

      if (String.IsNullOrEmpty(name))
        name = defaultName;

      // A missing or empty description is replaced so that base.Initialize records the default
      // passed to the constructor.
      if (String.IsNullOrEmpty(config["description"])) {
        config.Remove("description");
        config.Add("description", defaultDescription);
      }

      // Iterates over the AllKeys array rather than the collection itself, while the
      // connection-string helper removes keys from config; any key not listed aborts
      // initialization.
      foreach (string key in config.AllKeys) {
        switch (key) {
          case "description":  //Handled by base
            break;
          case "useridcolumn":
            userIdColumn = config[key];
            break;
          case "usernamecolumn":
            userNameColumn = config[key];
            break;
          case "usertablename":
            userTableName = config[key];
            break;
          // Both attributes are handled by one helper call, which reads and removes both keys and
          // throws if both are given or neither yields a connection string.
          case "connectionStringName":
          case "connectionString" :
            connectionString = ProviderConfigHelper.GetConnectionString(config);
            break;
          default:
            throw new ProviderException("Unrecognized attribute: " + key);
        }
      }
      base.Initialize(name, config);
      // Takes over from the previous provider only when the id column, name column, user table and
      // connection string are all non-empty; otherwise calls keep being forwarded. Taking over
      // creates the role tables when they are missing.
      string[] values = new string[] { userIdColumn, userNameColumn, userTableName, connectionString};
      if (!StringsHasNullOrEmptyIndex(values)) {
        // The flag is raised before table creation, so if EnsureTablesExist throws, calls are no
        // longer forwarded while Initialized stays false.
        InitializeCalled = true;
        EnsureTablesExist();
        Initialized = true;
      }
    }

    /// <summary>
    /// Adds every user to every role as one transaction: 2 users and 3 roles give 6 inserts, and a
    /// pair already present, an unknown user or role, or an insert not affecting exactly one row
    /// rolls all of them back.
    /// </summary>
    public override void AddUsersToRoles(string[] usernames, string[] roleNames) {
      if (!InitializeCalled) {
        previousProvider.AddUsersToRoles(usernames, roleNames);
        return;
      }
      DbDatabaseManager manager = CreateDatabaseManager();
      DbTransaction transaction = manager.GetTransaction(IsolationLevel.ReadCommitted);
      try {
        int usersCount = usernames.Length;
        int rolesCount = roleNames.Length;

        // Ids are resolved up front in input order, so userIds[i] matches usernames[i] and
        // roleIds[j] matches roleNames[j].
        List<int> userIds = GetUserIds(manager, usernames);
        List<int> roleIds = GetRoleIds(manager, roleNames);

        for (int i = 0; i < usersCount; i++) {
          for (int j = 0; j < rolesCount; j++) {
            if (IsUserInRole(manager, usernames[i], roleNames[j])) 
              throw new InvalidOperationException(String.Format("User {0} already in role {1} ", usernames[i], roleNames[j]));

            manager.CreateCommand("INSERT INTO " + UsersInRoleTableName + "(UserId,RoleId) VALUES ( :userid,:roleid ) ");
            manager.AddCommandParameter("userid", DbType.Int32, userIds[i]);
            manager.AddCommandParameter("roleid", DbType.Int32, roleIds[j]);
            int affectedRows = manager.ExecuteNonQuery();

            if (affectedRows != 1)
              throw new ProviderException("Database failure");
          }
        }

        // When the manager returns no transaction, there is nothing to commit or roll back here.
        if(transaction != null)
          transaction.Commit();

      } catch (Exception ex) {
        if(transaction != null)
          transaction.Rollback();
        throw ex;
      } finally {
        manager.Dispose();
      }
    }

    /// <summary>
    /// Any failure, including the duplicate-name check below, surfaces as a ProviderException
    /// wrapping the original exception.
    /// </summary>
    public override void CreateRole(string roleName) {
      if (!InitializeCalled) {
        previousProvider.CreateRole(roleName);
        return;
      }
      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        int riId = GetRoleId(manager, roleName);
        if (riId != -1) 
          throw new InvalidOperationException(string.Format("Role already exists: {0}", roleName));

        manager.CreateCommand("INSERT INTO " + RoleTableName + " (RoleName) VALUES (:rolename)");
        manager.AddCommandParameter("rolename", DbType.String, roleName);

        int affectedRows = manager.ExecuteNonQuery();
        if (affectedRows != 1)
          throw new ProviderException("Database failure");
      } catch (Exception ex) {
        throw new ProviderException("Create role error", ex);
      } finally {
        manager.Dispose();
      }
    }

    /// <summary>
    /// Returns false for an unknown role and true only when exactly one role row was deleted.
    /// </summary>
    public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) {
      if (!InitializeCalled) {
        return previousProvider.DeleteRole(roleName, throwOnPopulatedRole);
      }

      DbDatabaseManager manager = CreateDatabaseManager();
      DbTransaction transaction = manager.GetTransaction(IsolationLevel.ReadCommitted);
      try {
        int roleId = GetRoleId(manager, roleName);
        if (roleId == -1)
          return false;

        // With throwOnPopulatedRole, a role that still has members is refused; without it, its
        // membership rows are deleted first, so no membership row is left pointing at the removed
        // role.
        if (throwOnPopulatedRole) {
          manager.CreateCommand("SELECT COUNT(*) FROM " + UsersInRoleTableName + " WHERE (RoleId = :roleid)");
          manager.AddCommandParameter("roleid", DbType.Int32, roleId);
          long rowsCount = Convert.ToInt64(manager.ExecuteScalar());

          if (rowsCount > 0)
            throw new InvalidOperationException(string.Format("There are users currently associated with the role {0}", roleName));
        } else {
          manager.CreateCommand("Delete FROM " + UsersInRoleTableName + " WHERE (RoleId = :roleid)");
          manager.AddCommandParameter("roleid", DbType.Int32, roleId);
          manager.ExecuteNonQuery();
        }

        manager.CreateCommand("Delete FROM " + RoleTableName + " WHERE (RoleId = :roleid)");
        manager.AddCommandParameter("roleid", DbType.Int32, roleId);
        int affectedRows = manager.ExecuteNonQuery();

        if(transaction != null)
          transaction.Commit();

        return (affectedRows == 1);
      } catch (Exception ex) {
        if(transaction != null)
          transaction.Rollback();
        throw ex;
      } finally {
        manager.Dispose();
      }
    }

    public override string[] FindUsersInRole(string roleName, string usernameToMatch) {
      if (!InitializeCalled) {
        return previousProvider.FindUsersInRole(roleName, usernameToMatch);
      }

      // Both arguments are required, and the role must exist; otherwise a ProviderException is
      // thrown rather than an empty result returned.
      if (string.IsNullOrEmpty(roleName))
        throw new ArgumentException("Role must be defined");
      if (string.IsNullOrEmpty(usernameToMatch))
        throw new ArgumentException("User must be defined");

      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        int roleId = GetRoleId(manager, roleName);
        if (roleId == -1)
          throw new ProviderException("Invalid role name");

        // Selects the names of members whose lowercased role name equals roleName and whose
        // lowercased user name matches the lowercased pattern with SQL LIKE, so wildcards come
        // from the caller: "Jo%" becomes "jo%" and matches "John".
        return GetNameValuesList(manager, UserNameColumn, "rolename", roleName.ToLower(), usernameToMatch.ToLower());

      } finally {
        manager.Dispose();
      }
    }

    /// <summary>
    /// Returns every name in the role table in the order the database yields them; an empty table
    /// gives an empty array.
    /// </summary>
    public override string[] GetAllRoles() {
      if (!InitializeCalled) {
        return previousProvider.GetAllRoles();
      }

      DbDatabaseManager manager = CreateDatabaseManager();
      try {

        List<string> roles = new List<string>();

        manager.CreateCommand("SELECT RoleName FROM " + RoleTableName);

        using (IDataReader reader = manager.ExecuteReader()) {
          while (reader.Read()) {
            roles.Add(reader.GetString(0));
          }
        }

        return roles.ToArray();
      } finally {
        manager.Dispose();
      }
    }

    public override string[] GetRolesForUser(string username) {
      if (!InitializeCalled) {
        // Unlike the other methods, forwarding mode with no previous provider returns an empty
        // array here instead of throwing.
        if (previousRoleProvider != null) 
          return previousProvider.GetRolesForUser(username);
        return new string[0];
      }
      if (string.IsNullOrEmpty(username))
        throw new ArgumentException("User must be defined");

      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        // The user must exist in the user table, matched case-insensitively; otherwise a
        // ProviderException is thrown.
        int userId = GetUserId(manager, UserTableName, UserNameColumn, UserIdColumn, username);
        if (userId == -1)
          throw new ProviderException("Invalid user name");

        // Returns the role names of the user's memberships, matched on the lowercased user name
        // with no LIKE filter.
        return GetNameValuesList(manager, "rolename", UserNameColumn, username.ToLower(), null);
      } finally {
        manager.Dispose();
      }
    }

    public override string[] GetUsersInRole(string roleName) {
      if (!InitializeCalled) {
        return previousProvider.GetUsersInRole(roleName);
      }
      if (string.IsNullOrEmpty(roleName))
        throw new ArgumentException("Role must be defined");
      
      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        int roleId = GetRoleId(manager, roleName);
        if (roleId == -1)
          throw new ProviderException("Invalid role name");

        // Returns the user names of the role's members, matched on the lowercased role name with
        // no LIKE filter.
        return GetNameValuesList(manager, UserNameColumn, "rolename", roleName.ToLower(), null);
      } finally {
        manager.Dispose();
      }
    }

    public override bool IsUserInRole(string username, string roleName) {
      if (!InitializeCalled) {
        return previousProvider.IsUserInRole(username, roleName);
      }

      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        return IsUserInRole(manager, username, roleName);
      } finally {
        manager.Dispose();
      }
    }

    /// <summary>
    /// Validates everything before deleting: every role must exist and every user must be in every
    /// role, so the deletes run only on a complete set of pairs, and any failure rolls the
    /// transaction back.
    /// </summary>
    public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) {
      if (!InitializeCalled) {
        previousProvider.RemoveUsersFromRoles(usernames, roleNames);
        return;
      }
      DbDatabaseManager manager = CreateDatabaseManager();
      DbTransaction transaction = manager.GetTransaction(IsolationLevel.ReadCommitted);
      try {
        foreach (string roleName in roleNames) {
          if (GetRoleId(manager, roleName) == -1)
            throw new InvalidOperationException(string.Format("Role not found", roleName));
        }

        foreach (string userName in usernames) {
          foreach (string roleName in roleNames) {
            // This calls the public overload, which creates its own manager instead of using this
            // method's manager and transaction.
            if (!IsUserInRole(userName, roleName))
              throw new InvalidOperationException(string.Format("User not in role", userName, roleName));
          }
        }

        List<int> userIds = GetUserIds(manager, usernames);
        List<int> roleIds = GetRoleIds(manager, roleNames);

        // Each user-role pair must delete exactly one row; for example, 2 users and 2 roles must
        // yield 4 single-row deletes.
        foreach (int userId in userIds) {
          foreach (int roleId in roleIds) {
            manager.CreateCommand("DELETE FROM " + UsersInRoleTableName + " WHERE UserId = :userid AND RoleId = :roleid");
            manager.AddCommandParameter("userid", DbType.Int32, userId);
            manager.AddCommandParameter("roleid", DbType.Int32, roleId);

            int affectedRows = manager.ExecuteNonQuery();
            if (affectedRows != 1)
              throw new ProviderException("Database failure");
          }
        }

        if(transaction != null)
          transaction.Commit();
      } catch (Exception ex) {
        if(transaction != null)
          transaction.Rollback();
        throw ex;
      } finally {
        manager.Dispose();
      }
    }

    public override bool RoleExists(string roleName) {
      if (!InitializeCalled) {
        return previousProvider.RoleExists(roleName);
      }
      using (DbDatabaseManager manager = CreateDatabaseManager()) {
        return (GetRoleId(manager, roleName) != -1);
      }
    }

    /// <summary>
    /// The setter treats the value as a name in the connectionStrings configuration section and
    /// stores the resolved string; the getter returns whatever is stored.
    /// </summary>
    internal string ConnectionString {
      get { return connectionString; }
      set { connectionString = ConfigurationManager.ConnectionStrings[value].ConnectionString; }
    }
    /// <summary>
    /// Fixed table names used by all role queries, unlike the configurable user table.
    /// </summary>
    internal string RoleTableName {
      get { return "webpages_Roles"; }
    }

    internal string UsersInRoleTableName {
      get { return "webpages_UsersInRoles"; }
    }

    /// <summary>
    /// DDL that creates the membership table, run by EnsureTablesExist right after the role table.
    /// </summary>
    protected abstract string UsersInRoleTableSql { get; }

    internal bool InitializeCalled {
      get { return initializeCalled; }
      set { initializeCalled = value;}
    }

    internal bool Initialized{
      get { return initialized; }
      set { initialized = value;}
    }

    /// <summary>
    /// Only the role table's existence is checked: when it is missing both tables are created, and
    /// when it exists neither statement runs; failures are wrapped in ProviderException.
    /// </summary>
    internal void EnsureTablesExist() {
      DbDatabaseManager manager = CreateDatabaseManager();
      try {
        if (!manager.CheckTableExist(RoleTableName)) {
          CreateRoleTable(manager);

          manager.CreateCommand(UsersInRoleTableSql);
          manager.ExecuteNonQuery();
        }
      }
      catch (Exception e) {
        throw new ProviderException("Error creating ExtendedRole tables", e);
      }
      finally {
        manager.Dispose();
      }
    }

    /// <summary>
    /// DDL for the role table, run by CreateRoleTable; the base returns an empty string.
    /// </summary>
    protected virtual string RoleTableSql {
      get { return ""; }
    }

    protected virtual void CreateRoleTable(DbDatabaseManager manager) {
      manager.CreateCommand(RoleTableSql);
      manager.ExecuteNonQuery();
    }

    /// <summary>
    /// Supplies the manager that every database path in this class uses; the base returns null, and
    /// each caller disposes the result.
    /// </summary>
    protected virtual DbDatabaseManager CreateDatabaseManager() {
      return null;
    }

    #region Properties

    /// <summary>
    /// Forwarding target that throws InvalidOperationException when no previous provider was given,
    /// which is what forwarded calls do in that case.
    /// </summary>
    private RoleProvider previousProvider {
      get {
        if (previousRoleProvider == null)
          throw new InvalidOperationException("Operation is not supported");
        return previousRoleProvider;
      }
    }

    #endregion

    #region Supported methods

    /// <summary>
    /// Looks up a role id by exact role name; a null scalar, meaning no row, becomes -1, the
    /// not-found marker that callers check.
    /// </summary>
    private int GetRoleId(DbDatabaseManager manager, string roleName) {
      manager.CreateCommand("SELECT RoleId FROM " + RoleTableName + " WHERE (RoleName = :rolename)");
      manager.AddCommandParameter("rolename", DbType.String, roleName);
      return Convert.ToInt32(manager.ExecuteScalar() ?? -1);
    }

    /// <summary>
    /// Resolves each name in order and throws on the first unknown one, so the result is
    /// index-aligned with names.
    /// </summary>
    private List<int> GetUserIds(DbDatabaseManager manager, string[] names) {
      List<int> ids = new List<int>(names.Length);
      foreach (string userName in names) {
        int id = GetUserId(manager, UserTableName, UserNameColumn, UserIdColumn, userName);
        if (id == -1)
          throw new InvalidOperationException(string.Format("User not found {0}", userName));
        ids.Add(id);
      }

      return ids;
    }

    /// <summary>
    /// Same contract as GetUserIds, applied to role names.
    /// </summary>
    private List<int> GetRoleIds(DbDatabaseManager manager, string[] names) {
      List<int> ids = new List<int>(names.Length);
      foreach (string roleName in names) {
        int id = GetRoleId(manager, roleName);
        if (id == -1)
          throw new InvalidOperationException(string.Format("Role not found {0}", roleName));
        ids.Add(id);
      }

      return ids;
    }

    /// <summary>
    /// Callers pass the name column as idColumn and the id column as valueColumn, so this returns
    /// the id of the row whose lowercased name equals the lowercased input, or -1 when no value
    /// comes back.
    /// </summary>
    private int GetUserId(DbDatabaseManager manager, string table, string idColumn, string valueColumn, string name) {
      manager.CreateCommand("SELECT " + valueColumn + " FROM " + table + " WHERE LOWER(" + idColumn + ") = :username");
      manager.AddCommandParameter("username", DbType.String, name.ToLower());

      return Convert.ToInt32(manager.ExecuteScalar() ?? -1);
    }

    /// <summary>
    /// Joins users, memberships and roles and returns the value column where LOWER(idColumn) equals
    /// valueOrExpression, which callers pass already lowercased; a non-null expression adds
    /// LOWER(value) LIKE expression. With value set to the user name column and idColumn to
    /// "rolename", it lists a role's members; swapped, it lists a user's roles.
    /// </summary>
    private string[] GetNameValuesList(DbDatabaseManager manager, string value, string idColumn, string valueOrExpression, string expression) { 
      List<string> list = new List<string>();
      string command = "SELECT {0} FROM {1} u, {2} ur, {3} r Where (ur.RoleId = r.RoleId and ur.UserId = u.{4} and LOWER({5}) =:expression )";
      string sql = string.Format(command, value, UserTableName, UsersInRoleTableName, RoleTableName, UserIdColumn, idColumn);
      if (expression != null) sql += string.Format(" AND LOWER({0}) LIKE :likeexpr", value);
      manager.CreateCommand(sql);
      manager.AddCommandParameter("expression", DbType.String, valueOrExpression);
      if (expression != null) manager.AddCommandParameter("likeexpr", DbType.String, expression);
      using (IDataReader reader = manager.ExecuteReader()) {
        while (reader.Read()) {
          list.Add(reader.GetString(0));
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Counts join rows for an exact user name and role name, and only a count of exactly 1 is
    /// true, so 0 or duplicate rows give false; unlike GetUserId, the name is not lowercased.
    /// </summary>
    private bool IsUserInRole(DbDatabaseManager manager, string username, string roleName) {
      manager.CreateCommand("SELECT COUNT(*) FROM " + UserTableName + " u, "
        + UsersInRoleTableName + " ur, "
        + RoleTableName + " r " +
        "Where (u." + UserNameColumn + " = :username and r.RoleName = :rolename and ur.RoleId = r.RoleId and ur.UserId = u." + UserIdColumn +")");
      manager.AddCommandParameter("username", DbType.String, username);
      manager.AddCommandParameter("rolename", DbType.String, roleName);

      return (Convert.ToInt64(manager.ExecuteScalar()) == 1);
    }

    /// <summary>
    /// Returns true if any argument is null or empty; with no arguments it returns false.
    /// </summary>
    private bool StringsHasNullOrEmptyIndex(params string[] args) {
      foreach (string s in args) {
        if (string.IsNullOrEmpty(s))
          return true;
      }
      return false;
    }
    #endregion //Supported methods
  }  
}
