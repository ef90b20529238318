/*
 * Stores ASP.NET profile property values in an aspnet_profiles table keyed by user id, and answers
 * search, count and delete requests by joining that table with aspnet_users. Initialize has to run
 * first, because it sets the connection string, application name, case-sensitivity flag and users
 * helper that every database method uses. Each public operation opens its own connection from the
 * factory and closes it in a finally block. Writes run inside a ReadCommitted transaction unless
 * the connection reports a distributed one, and failures are rethrown as ProviderException after
 * an optional event-log entry. PreparePropertySettings packs values into a colon-separated name
 * list, one string of concatenated text and one binary blob, and GetPropertySettings unpacks them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Data.Common;
using System.Configuration;
using System.Web.Profile;
using System.Configuration.Provider;
using System.Diagnostics;
using System.Text;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Permissions;

namespace Devart.Common.Web.Providers {


  /// <summary>
  /// Derived classes supply the DbProviderFactory through the constructor and the users helper
  /// through GetUsersProvider. They may override the placeholder, parameter-name, parameter-typing
  /// and delete-SQL hooks. The attribute asserts the serialization-formatter permission under code
  /// access security, so callers higher on the stack need not hold it themselves.
  /// </summary>
  [
  SecurityPermission(SecurityAction.Assert,
    Flags = SecurityPermissionFlag.SerializationFormatter)]
  public abstract class DbProfileProvider : ProfileProvider {

    #region Fields

    /// <summary>
    /// Set by Initialize from configuration and assigned to every connection this class creates.
    /// </summary>
    protected string connectionString;
    private string applicationName;
    /// <summary>
    /// Starts as the constructor's default name, which serves both as the fallback provider name in
    /// Initialize and as the event log source.
    /// </summary>
    private string eventLogSource;
    /// <summary>
    /// Default description, written into the config by Initialize when the config has none.
    /// </summary>
    private string description;
    private ConnectionStringSettings connectionStringSettings;
    /// <summary>
    /// The only source of connections, commands and parameters, so a derived class chooses the
    /// database by the factory it passes in.
    /// </summary>
    private readonly DbProviderFactory provider;
    /// <summary>
    /// Defaults to false, and Initialize doesn't set it, so only this property turns event logging
    /// on.
    /// </summary>
    private bool writeExceptionsToEventLog;
    /// <summary>
    /// Null until Initialize calls GetUsersProvider, and every user lookup, creation and deletion
    /// goes through it.
    /// </summary>
    private DbUsersProvider usersProvider;
    /// <summary>
    /// When false, application and user names are lowercased before binding and the SQL compares
    /// LOWER(column), so "MyApp" matches a stored "myapp".
    /// </summary>
    internal bool caseSensitive;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Records the defaults and the factory only; nothing can reach the database until Initialize
    /// has run.
    /// </summary>
    protected DbProfileProvider(string defaultName, string defaultDescription, DbProviderFactory provider) {
      eventLogSource = defaultName;
      description = defaultDescription;
      this.provider = provider;
    }

    #endregion Constructors

    #region Properties

    public override string ApplicationName {
      get { return applicationName; }
      set { applicationName = value; }
    }

    public bool WriteExceptionsToEventLog {
      get { return writeExceptionsToEventLog; }
      set { writeExceptionsToEventLog = value; }
    }

    #endregion Properties

    #region Methods

    public override void Initialize(string name, NameValueCollection config) {
      if (config == null)
        throw new ArgumentNullException("config");
      // An empty name falls back to the default name passed to the constructor.
      if (String.IsNullOrEmpty(name))
        name = eventLogSource;
      // The description is filled in before base.Initialize runs, because the base class reads it
      // from the config.
      if (String.IsNullOrEmpty(config["description"])) {
        config.Remove("description");
        config.Add("description", description);
      }
      base.Initialize(name, config);
      applicationName = ProviderConfigHelper.GetApplicationName(config);
      connectionString = ProviderConfigHelper.GetConnectionString(config);
      caseSensitive = ProviderConfigHelper.GetBooleanValue(config, "caseSensitive", false);
      // caseSensitive is removed after it is read, so the unrecognized-attribute check on the next
      // line doesn't see it as a stray key.
      config.Remove("caseSensitive");
      ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);
      // The users helper is fetched last, after the connection string and flags are set, in case
      // the derived implementation reads them.
      usersProvider = GetUsersProvider();
    }

    protected virtual string GetParameterPlaceHolder() {
      return ":";
    }

    /// <summary>
    /// Parameters are created with bare names such as "userid", and an override can add any prefix
    /// its provider needs.
    /// </summary>
    protected virtual string FormatParameterName(string name) {
      return name;
    }

    public override SettingsPropertyValueCollection GetPropertyValues(
      SettingsContext context, SettingsPropertyCollection properties) {
      // A value entry is added for every requested property before any database work, so the
      // result holds all properties even when nothing is loaded, and those keep their defaults.
      SettingsPropertyValueCollection spvc = new SettingsPropertyValueCollection();
      if (properties.Count == 0) return spvc;
      foreach (SettingsProperty prop in properties) {
        // ProviderSpecific is resolved in place: primitives and strings become String and every
        // other type becomes Xml. An int therefore goes to String and a List<string> to Xml.
        if (prop.SerializeAs == SettingsSerializeAs.ProviderSpecific) {
          if (prop.PropertyType.IsPrimitive || prop.PropertyType == typeof(string))
            prop.SerializeAs = SettingsSerializeAs.String;
          else
            prop.SerializeAs = SettingsSerializeAs.Xml;
        }
        spvc.Add(new SettingsPropertyValue(prop));
      }
      string username = (string)context["UserName"];
      // With no user name the defaults are returned without opening a connection.
      if (String.IsNullOrEmpty(username)) return spvc;
      string[] names = null;
      string values = null;
      byte[] buf = null;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        DbTransaction transaction = null;
        // A local transaction is started only when the connection reports no distributed
        // transaction; otherwise transaction stays null and the commit and rollback calls are
        // skipped.
        if (!((DbConnectionBase)(object)connection).InDistributedTransaction)
          transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
        try {
          // The user is looked up by name, lowercased unless caseSensitive is set. A null id means
          // no such user, so the transaction commits and the defaults come back.
          object userId = usersProvider.GetMembershipByUserName(connection, 
            "username", DbType.String, 
            caseSensitive ? username : username.ToLower() , out bool isAnonymous, false);
          if (userId == null) {
            if (transaction != null) transaction.Commit();
            return spvc;
          }
          // At most one profile row is read; its three columns hold the packed names, the
          // concatenated string values and the binary blob.
          IDbCommand cmd = CreateCommand("SELECT propertynames, propertyvaluesstring, propertyvaluesbinary FROM aspnet_profiles WHERE userid = :userid", connection);
          cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, (Guid)userId));
          IDataReader reader = cmd.ExecuteReader();
          if (reader.Read()) {
            byte[] namesBuf = reader.GetValue(0) as byte[];
            byte[] valBuf = reader.GetValue(1) as byte[];
            // A missing string or binary column is treated as empty, so no entry can pass the
            // range checks in GetPropertySettings for that data.
            if (valBuf == null)
              valBuf = new byte[0];
            buf = reader.GetValue(2) as byte[];
            if (buf == null)
              buf = new byte[0];
            // Names and string values were stored as UTF-16 bytes. Splitting on ':' yields groups
            // of four (name, S or B, start, length) followed by one empty element from the
            // trailing colon.
            names = Encoding.Unicode.GetString(namesBuf).Split(':');
            values = Encoding.Unicode.GetString(valBuf);
          }
          reader.Close();
          if (transaction != null)
            transaction.Commit();
        } catch (Exception ex) {
          if (transaction != null)
            transaction.Rollback();
          throw ex;
        }
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "GetPropertyValues");
        throw new ProviderException(ExceptionMessage, e);
      } finally {
        connection.Close();
      }
      // Unpacking happens after the connection is closed. If no row was found, names is still
      // null, GetPropertySettings returns at once, and the defaults stay.
      GetPropertySettings(names, values, buf, spvc);
      return spvc;
    }

    public override void SetPropertyValues(
    SettingsContext context, SettingsPropertyValueCollection properties) {
      string username = (string)context["UserName"];
      // The context must hold a boolean under "IsAuthenticated", because it is unboxed directly.
      bool isAuthenticated = (bool)context["IsAuthenticated"];
      if (String.IsNullOrEmpty(username) || properties.Count == 0)
        return;
      string propertyNames = String.Empty;
      string allValueStrings = String.Empty;
      byte[] allValueBinaries = null;
      // Only changed, non-default values that this user may save are packed. If none qualify the
      // name list stays empty and the method returns without connecting.
      PreparePropertySettings(ref propertyNames, ref allValueStrings, ref allValueBinaries, properties, isAuthenticated);
      if (propertyNames == String.Empty)
        return;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        DbTransaction transaction = null;
        if (!((DbConnectionBase)(object)connection).InDistributedTransaction)
          transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
        try {
          // The user is created or resolved as anonymous when the caller isn't authenticated. The
          // returned id is cast to Guid and becomes the profile key.
          object userId = usersProvider.CreateUser(
            connection, !isAuthenticated, username, null, false);
          // The existence check runs on the same connection and transaction, and it decides
          // between inserting a new row and overwriting the existing one.
          if (!IsExists(connection, (Guid)userId)) {
            IDbCommand cmd = CreateCommand(
              "INSERT INTO aspnet_profiles (userid, propertynames, propertyvaluesstring, propertyvaluesbinary, lastupdateddate) " +
              "VALUES (:userid, :propertynames, :propertyvaluesstring, :propertyvaluesbinary, :lastupdateddate)", connection);
            cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, (Guid)userId));
            // Names and string values are stored as UTF-16 bytes, which matches the
            // Encoding.Unicode decoding in GetPropertyValues.
            cmd.Parameters.Add(CreateParameter("propertynames", DbType.Binary, Encoding.Unicode.GetBytes(propertyNames)));
            cmd.Parameters.Add(CreateParameter("propertyvaluesstring", DbType.Binary, Encoding.Unicode.GetBytes(allValueStrings)));
            cmd.Parameters.Add(CreateParameter("propertyvaluesbinary", DbType.Binary, allValueBinaries));
            // The update time is local server time from DateTime.Now.
            cmd.Parameters.Add(CreateParameter("lastupdateddate", DbType.DateTime, DateTime.Now));
            cmd.ExecuteNonQuery();
          } else {
            IDbCommand cmd = CreateCommand(
              "UPDATE aspnet_profiles SET propertynames = :propertynames, propertyvaluesstring = :propertyvaluesstring, " +
              "propertyvaluesbinary = :propertyvaluesbinary, lastupdateddate = :lastupdateddate WHERE userid = :userid", connection);
            // Parameters are added in the order their placeholders appear in the SQL text, with
            // userid last here. This matters if a derived provider binds by position.
            cmd.Parameters.Add(CreateParameter("propertynames", DbType.Binary, Encoding.Unicode.GetBytes(propertyNames)));
            cmd.Parameters.Add(CreateParameter("propertyvaluesstring", DbType.Binary, Encoding.Unicode.GetBytes(allValueStrings)));
            cmd.Parameters.Add(CreateParameter("propertyvaluesbinary", DbType.Binary, allValueBinaries));
            cmd.Parameters.Add(CreateParameter("lastupdateddate", DbType.DateTime, DateTime.Now));
            cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, (Guid)userId));
            cmd.ExecuteNonQuery();
          }
          if (transaction != null)
            transaction.Commit();
        } catch (Exception ex) {
          if (transaction != null)
            transaction.Rollback();
          throw ex;
        }
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "SetPropertyValues");
        throw new ProviderException(ExceptionMessage, e);
      } finally {
        connection.Close();
      }
    }

    /// <summary>
    /// Called once from Initialize; the returned helper performs user lookup, creation and deletion
    /// on a connection this class has already opened.
    /// </summary>
    abstract public DbUsersProvider GetUsersProvider();

    private bool IsExists(DbConnection connection, Guid id) {
      // A count above zero means a profile row already exists for this user id.
      IDbCommand cmd = CreateCommand(
        "select COUNT(*) from aspnet_profiles WHERE userid = :userid", connection);
      cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, id));
      bool retValue = false;
      IDataReader reader = null;
      try {
        reader = cmd.ExecuteReader();
        if (reader.Read()) {
          retValue = reader.GetInt32(0) > 0;
        }
      } finally {
        // The reader is closed even when reading fails, so the connection is free for the INSERT
        // or UPDATE that follows.
        if (reader != null)
          reader.Close();
      }
      return retValue;
    }

    #endregion Methods

    #region ProfileProvider

    public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) {
      int deleteCount = 0;
      DbConnection connection = null;
      DbTransaction transaction = null;
      try {
        if (connection == null) {
          connection = provider.CreateConnection();
          connection.ConnectionString = this.connectionString;
          connection.Open();
          if (!((DbConnectionBase)(object)connection).InDistributedTransaction)
            transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
        }
        string sql;
        // Authenticated maps to false and Anonymous maps to true. With All, no anonymity filter is
        // added and this value goes unused.
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        // The optional filter fills the {0} slot of the delete template. With Anonymous, the
        // subquery ends "<= :lastactivitydate  AND isanonymous= :isanonymous )".
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql = String.Format(SqlDeleteInactiveProfiles, " AND isanonymous= :isanonymous ");
        else
          sql = String.Format(SqlDeleteInactiveProfiles, "");
        IDbCommand cmd = CreateCommand(sql, connection);
        // The application name is lowercased exactly when the template compares
        // LOWER(applicationname), so both sides use the same case.
        cmd.Parameters.Add(CreateParameter("applicationname",
          DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, userInactiveSinceDate));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        try {
          // Errors from the delete are swallowed, and deleteCount holds the number of rows
          // removed.
          deleteCount = cmd.ExecuteNonQuery();
        }
        catch { }
        if (transaction != null)
          transaction.Commit();
      } catch (Exception e) {
        if (transaction != null)
          transaction.Rollback();
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "DeleteInactiveProfiles");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        if (connection != null) connection.Close();
      }
      return deleteCount;
    }

    /// <summary>
    /// The template deletes profile rows whose users belong to this application and were last
    /// active on or before the given date. Derived classes can override it, but they must keep the
    /// {0} slot and the three parameter names.
    /// </summary>
    protected virtual string SqlDeleteInactiveProfiles {
      get {
        return
          "DELETE FROM aspnet_profiles WHERE userid IN (SELECT userid FROM aspnet_users WHERE " +
          (caseSensitive ? "applicationname" : "LOWER(applicationname)") +
          " = :applicationname AND lastactivitydate <= :lastactivitydate {0})";
      }
    }

    /// <summary>
    /// Null and empty names are skipped, and the connection is opened only at the first real name.
    /// An array of empty entries therefore never touches the database and returns 0.
    /// </summary>
    public override int DeleteProfiles(string[] usernames) {
      int deleteCount = 0;
      if (usernames == null)
        throw new ArgumentNullException("usernames");
      DbConnection connection = null;
      DbTransaction transaction = null;
      try {
        for (int i = 0; i < usernames.Length; i++) {
          string username = usernames[i];
          if (String.IsNullOrEmpty(username)) continue;
          if (connection == null) {
            connection = provider.CreateConnection();
            connection.ConnectionString = this.connectionString;
            connection.Open();
            if (!((DbConnectionBase)(object)connection).InDistributedTransaction)
              transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
          }
          try {
            // The count rises only when the helper reports a deletion. An exception for one name
            // is ignored and the loop moves on to the next.
            if (usersProvider.DeleteUser(connection, username, DbUsersProvider.ProviderType.Profile)) deleteCount++;
          }
          catch { }
        }
        // All deletions share one transaction, which is committed once after the loop.
        if (transaction != null)
          transaction.Commit();
      } catch (Exception e) {
        if (transaction != null)
          transaction.Rollback();
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "DeleteUser");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        if (connection != null) connection.Close();
      }
      return deleteCount;
    }

    public override int DeleteProfiles(ProfileInfoCollection profiles) {
      if (profiles == null)
        throw new ArgumentNullException("profiles");
      // The profiles' user names are copied into an array and handed to the string overload, so
      // both overloads skip, count and log in the same way.
      string[] usernamesToDelete = new string[profiles.Count];
      int counter = 0;
      foreach (ProfileInfo profile in profiles)
        usernamesToDelete[counter++] = profile.UserName;
      return DeleteProfiles(usernamesToDelete);
    }

    public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, 
      string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) {
      ProfileInfoCollection infos = null;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        // The user name is matched with LIKE, so the caller supplies any wildcards; "jo%" finds
        // "john" and "joan". The application and user names are compared lowercased unless
        // caseSensitive is set.
        string sql = "SELECT u.username, u.lastactivitydate, p.lastupdateddate FROM aspnet_profiles p, aspnet_users u WHERE p.userid = u.userid AND " +
          (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") +
          " = :applicationname AND u.lastactivitydate <= :lastactivitydate AND " +
          (caseSensitive ? "u.username" : "LOWER(u.username)") + " LIKE :username";
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql += " AND isanonymous= :isanonymous ";
        IDbCommand cmd = CreateCommand(sql, connection);
        cmd.Parameters.Add(CreateParameter("applicationname",
    DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, userInactiveSinceDate));
        cmd.Parameters.Add(CreateParameter("username", DbType.String, 255, caseSensitive ? usernameToMatch : usernameToMatch.ToLower()));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        // Each row becomes a ProfileInfo built from the user name, last activity date and last
        // update date. The reader casts these columns directly, so they must not be null.
        IDataReader reader = cmd.ExecuteReader();
        infos = new ProfileInfoCollection();
        while (reader.Read()) {
          string localUserName = (string)reader.GetValue(0);
          DateTime lastActivityDate = (DateTime)reader.GetValue(1);
          DateTime lastUpdatedDate = (DateTime)reader.GetValue(2);
          infos.Add(new ProfileInfo(localUserName, false /*not used*/,
            lastActivityDate, lastUpdatedDate, -1 /*not used*/));
        }
        reader.Close();
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "FindInactiveProfilesByUserName");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        connection.Close();
      }
      // Every matching row is returned, so totalRecords equals the number of rows read.
      totalRecords = infos.Count;
      return infos;
    }

    public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption,
     string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) {
      ProfileInfoCollection infos = null;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        // Same query as the inactive search but without the activity-date condition.
        string sql = "SELECT u.username, u.lastactivitydate, p.lastupdateddate FROM aspnet_profiles p, aspnet_users u WHERE p.userid = u.userid AND " +
          (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = :applicationname AND " +
          (caseSensitive ? "u.username" : "LOWER(u.username)") + " LIKE :username ";
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql += " AND isanonymous= :isanonymous ";
        IDbCommand cmd = CreateCommand(sql, connection);
        cmd.Parameters.Add(CreateParameter("applicationname",
    DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        cmd.Parameters.Add(CreateParameter("username", DbType.String, 255,
          caseSensitive ? usernameToMatch : usernameToMatch.ToLower()));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        IDataReader reader = cmd.ExecuteReader();
        infos = new ProfileInfoCollection();
        while (reader.Read()) {
          string localUserName = (string)reader.GetValue(0);
          DateTime lastActivityDate = (DateTime)reader.GetValue(1);
          DateTime lastUpdatedDate = (DateTime)reader.GetValue(2);
          infos.Add(new ProfileInfo(localUserName, false /*not used*/,
            lastActivityDate, lastUpdatedDate, -1 /*not used*/));
        }
        reader.Close();
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "FindProfilesByUserName");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        connection.Close();
      }
      // infos is always set by this point, because a failure above throws. The null check only
      // keeps totalRecords defined.
      if (infos != null)
        totalRecords = infos.Count;
      else
        totalRecords = 0;
      return infos;
    }

    public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption,
      DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) {
      ProfileInfoCollection infos = null;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        // Lists profiles of users in this application whose last activity is on or before the
        // given date, with no name filter.
        string sql = "SELECT u.username, u.lastactivitydate, p.lastupdateddate FROM aspnet_profiles p, aspnet_users u WHERE p.userid = u.userid AND " +
          (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = :applicationname AND u.lastactivitydate <= :lastactivitydate ";
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql += " AND isanonymous= :isanonymous ";
        IDbCommand cmd = CreateCommand(sql, connection);
        cmd.Parameters.Add(CreateParameter("applicationname",
    DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, userInactiveSinceDate));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        IDataReader reader = cmd.ExecuteReader();
        infos = new ProfileInfoCollection();
        while (reader.Read()) {
          string localUserName = (string)reader.GetValue(0);
          DateTime lastActivityDate = (DateTime)reader.GetValue(1);
          DateTime lastUpdatedDate = (DateTime)reader.GetValue(2);
          infos.Add(new ProfileInfo(localUserName, false /*not used*/,
            lastActivityDate, lastUpdatedDate, -1 /*not used*/));
        }
        reader.Close();
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "GetAllInactiveProfiles");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        connection.Close();
      }
      if (infos != null)
        totalRecords = infos.Count;
      else
        totalRecords = 0;
      return infos;
    }

    public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) {
      ProfileInfoCollection infos = null;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        // Lists every profile in this application, optionally filtered by anonymity.
        string sql = "SELECT u.username, u.lastactivitydate, p.lastupdateddate FROM aspnet_profiles p, aspnet_users u " +
          "WHERE p.userid = u.userid AND " +
          (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") + " = :applicationname";
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql += " AND isanonymous= :isanonymous ";
        IDbCommand cmd = CreateCommand(sql, connection);
        cmd.Parameters.Add(CreateParameter("applicationname",
    DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        IDataReader reader = cmd.ExecuteReader();
        infos = new ProfileInfoCollection();
        while (reader.Read()) {
          string localUserName = (string)reader.GetValue(0);
          DateTime lastActivityDate = (DateTime)reader.GetValue(1);
          DateTime lastUpdatedDate = (DateTime)reader.GetValue(2);
          infos.Add(new ProfileInfo(localUserName, false /*not used*/,
            lastActivityDate, lastUpdatedDate, -1 /*not used*/));
        }
        reader.Close();
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "GetAllProfiles");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        connection.Close();
      }
      if (infos != null)
        totalRecords = infos.Count;
      else
        totalRecords = 0;
      return infos;
    }

    public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) {
      int retValue = 0;
      DbConnection connection = provider.CreateConnection();
      connection.ConnectionString = this.connectionString;
      try {
        connection.Open();
        // Counts with the same join and filters as GetAllInactiveProfiles instead of returning the
        // rows.
        string sql = "SELECT COUNT(*) FROM aspnet_profiles p, aspnet_users u WHERE p.userid = u.userid AND " +
          (caseSensitive ? "u.applicationname" : "LOWER(u.applicationname)") +
          " = :applicationname AND lastactivitydate <= :lastactivitydate ";
        bool isAnonymous = (!(authenticationOption == ProfileAuthenticationOption.Authenticated));
        if (authenticationOption != ProfileAuthenticationOption.All)
          sql += " AND isanonymous= :isanonymous ";
        IDbCommand cmd = CreateCommand(sql, connection);
        cmd.Parameters.Add(CreateParameter("applicationname",
    DbType.String, 255, caseSensitive ? ApplicationName : ApplicationName.ToLower()));
        cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, userInactiveSinceDate));
        if (authenticationOption != ProfileAuthenticationOption.All) {
          cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
        }
        IDataReader reader = cmd.ExecuteReader();
        // COUNT(*) returns one row, and GetInt32 expects the provider to deliver it as a 32-bit
        // integer.
        if (reader.Read())
          retValue = reader.GetInt32(0);
        reader.Close();
      } catch (Exception e) {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "SetPropertyValues");
        throw new ProviderException(ExceptionMessage, e);
      }
      finally {
        connection.Close();
      }
      return retValue;
    }

    #endregion ProfileProvider

    #region Helper methods

    private void GetPropertySettings(
    String[] names,
    String values,
    byte[] buf,
    SettingsPropertyValueCollection properties) {

      // A null name list means no profile row was read, so the properties keep their defaults.
      if (names == null || values == null || buf == null || properties == null)
        return;
      // Entries are walked four at a time. For "Age:S:0:2:Photo:B:0:100:", Age gets
      // values.Substring(0, 2) and Photo gets 100 bytes of buf from offset 0. The empty last
      // element finds no property and is skipped.
      for (int iter = 0; iter < names.Length; iter += 4) {
        string name = names[iter];
        SettingsPropertyValue pp = properties[name];
        if (pp == null)
          continue;
        int startPos = Int32.Parse(names[iter + 2], CultureInfo.InvariantCulture);
        int length = Int32.Parse(names[iter + 3], CultureInfo.InvariantCulture);
        // A length of -1 records a null. Reference-type properties are set to null and marked
        // deserialized and unchanged, while value types keep their default.
        if (length == -1 && !pp.Property.PropertyType.IsValueType) {
          pp.PropertyValue = null;
          pp.IsDirty = false;
          pp.Deserialized = true;
        }
        // An entry is applied only if its range lies within the stored data; any other entry
        // leaves the property at its default.
        if (names[iter + 1] == "S" && startPos >= 0 && length > 0 && values.Length >= startPos + length)
          pp.SerializedValue = values.Substring(startPos, length);
        if (names[iter + 1] == "B" && startPos >= 0 && length > 0 && buf.Length >= startPos + length) {
          // The slice is copied into a new array, so each binary property gets its own bytes.
          byte[] buffer = new byte[length];
          Buffer.BlockCopy(buf, startPos, buffer, 0, length);
          pp.SerializedValue = buffer;
        }
      }
    }

    private void PreparePropertySettings(
      ref string allNames,
      ref string allValues,
      ref byte[] buf,
      SettingsPropertyValueCollection properties,
      Boolean userIsAuthenticated) {
      // Builds the three packed outputs together: names holds the index, values the concatenated
      // strings, and stream the concatenated binary values.
      StringBuilder names = new StringBuilder();
      StringBuilder values = new StringBuilder();
      MemoryStream stream = new MemoryStream();
      try {
        foreach (SettingsPropertyValue pp in properties) {
          // Anonymous users save only properties whose AllowAnonymous attribute is true. The
          // attribute is unboxed as bool, so it must be present on every property.
          if (!(userIsAuthenticated || (bool)pp.Property.Attributes["AllowAnonymous"]))
            continue;
          // Properties that are unchanged and still at their default are left out, so they are
          // absent from the stored row.
          if (!pp.IsDirty && pp.UsingDefaultValue)
            continue;
          int length = 0;
          int startPos = 0;
          string sValue = null;
          // A value that was deserialized as null, or has no serialized form, is written with
          // length -1.
          if (pp.Deserialized && pp.PropertyValue == null)
            length = -1;
          else {
            object value = pp.SerializedValue;
            if (value == null) {
              length = -1;
            } else if (value is String) {
              sValue = (String)value;
              length = sValue.Length;
              // A string's start is the length of the value text before it is appended. For "42"
              // followed by "abc", the starts are 0 and 2.
              startPos = values.Length;
            } else {
              byte[] buffer = (byte[])value;
              // A binary value's start is its offset in the stream, so offsets grow as values are
              // appended.
              startPos = (int)stream.Position;
              stream.Write(buffer, 0, buffer.Length);
              stream.Position = startPos + buffer.Length;
              length = buffer.Length;
            }
          }
          // Each entry is written as name:S|B:start:length:, and a null value is written as B with
          // start 0 and length -1. Property names must not contain ':', because the reader splits
          // on it.
          names.Append(pp.Name + ":" + (sValue != null ? "S" : "B")
            + ":" + startPos.ToString(CultureInfo.InvariantCulture) + ":"
            + length.ToString(CultureInfo.InvariantCulture) + ":");
          if (sValue != null) values.Append(sValue);
        }
        // The whole stream becomes the blob, which is an empty array when no binary values were
        // written.
        buf = stream.ToArray();
      } finally {
        if (stream != null)
          stream.Close();
      }
      allNames = names.ToString();
      allValues = values.ToString();
    }

    /// <summary>
    /// Writes one entry to the Application event log under eventLogSource, recording the failing
    /// action name and the full exception text.
    /// </summary>
    private void WriteToEventLog(Exception e, string action) {
      EventLog log = new EventLog();
      log.Source = eventLogSource;
      log.Log = "Application";
      string message = "An exception occurred communicating with the data source.\n\n";
      message += "Action: " + action + "\n\n";
      message += "Exception: " + e.ToString();
      log.WriteEntry(message);
    }

    #region DataHelper methods

    /// <summary>
    /// Callers see only this generic text. Details are kept in the inner exception and, if enabled,
    /// in the event log.
    /// </summary>
    private const string ExceptionMessage = "An exception occurred. Please contact your administrator.";

    private DbCommand CreateCommand(string cmdText, DbConnection connection) {
      DbCommand cmd = provider.CreateCommand();
      cmd.Connection = connection;
      // Every colon in the SQL text is rewritten, not only those that mark parameters.
      cmd.CommandText = cmdText.Replace(":", GetParameterPlaceHolder());
      return cmd;
    }

    private DbParameter CreateParameter(string name, DbType dbType, object value) {
      DbParameter param = provider.CreateParameter();
      param.ParameterName = FormatParameterName(name);
      ApplyParameterInfo(param, dbType, value);
      return param;
    }

    /// <summary>
    /// The size overload is used for string parameters and caps them at 255 characters.
    /// </summary>
    private DbParameter CreateParameter(string name, DbType dbType, int size, object value) {
      DbParameter param = provider.CreateParameter();
      param.ParameterName = FormatParameterName(name);
      param.Size = size;
      ApplyParameterInfo(param, dbType, value);
      return param;
    }

    virtual protected object ReadField(IDataReader reader, int i, DbType dbType) {
      return reader.GetValue(i);
    }

    /// <summary>
    /// The hook sets type and value; an override can map DbType or convert values for a specific
    /// provider, for example the Guid and Boolean parameters.
    /// </summary>
    virtual protected void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value) {
      parameter.DbType = dbType;
      parameter.Value = value;
    }

    #endregion DataHelper methods

    #endregion Helper methods

  }

}
