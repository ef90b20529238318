/*
 * Stores and loads ASP.NET Web Parts personalization data as binary blobs in an
 * aspnet_personalization table. Each path and application has a shared row with no user id, and
 * named users have their own rows keyed by a user id. Concrete subclasses supply the connection
 * type, the blob parameter type and the DbUsersProvider. Each operation creates a new connection,
 * sets the configured connection string, opens it and closes it in a finally block. User names are
 * turned into Guids through a users provider that is created only when first needed. SQL
 * placeholders use ParameterSqlPrefix and parameter names use ParameterNamePrefix, so subclasses
 * can adapt both to their database.
 */
#region Using directives

using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Web.UI.WebControls.WebParts;

#endregion

namespace Devart.Common.Web.Providers
{
    public abstract class DbPersonalizationProvider : PersonalizationProvider
    {
	    #region Fields

	    /// <summary>
	    /// Application scope added to every query. It is read from config in Initialize and exposed
	    /// through ApplicationName.
	    /// </summary>
	    string _applicationName;
	    /// <summary>
	    /// Set in Initialize and copied onto each new connection before it is opened.
	    /// </summary>
	    protected string connectionString;
	    /// <summary>
	    /// Filled by EnsureUsersProvider the first time a user id is needed, then reused.
	    /// </summary>
	    DbUsersProvider _usersProvider;

	    #endregion

        /// <summary>
        /// Must return a connection that is not yet open; callers set its connection string, open
        /// it and close it.
        /// </summary>
        protected abstract DbConnection CreateConnection();
        /// <summary>
        /// Used instead of a DbType assignment for the personalizationblob parameter in
        /// SavePersonalizationBlob.
        /// </summary>
        protected abstract void SetBlobType(DbParameter parameter);
        /// <summary>
        /// EnsureUsersProvider calls this only while _usersProvider is still null.
        /// </summary>
        public abstract DbUsersProvider CreateUsersProvider();

	    #region Provider
	    /// <summary>
	    /// Initializes the provider.
	    /// The parameter name is the friendly name of the provider.
	    /// The parameter config is a collection of the name/value pairs representing the provider-specific attributes specified in the configuration for this provider.
	    /// </summary>
	    public override void Initialize(string name, NameValueCollection config)
	    {
		    if (config == null)
		    {
			    throw new ArgumentNullException("config");
		    }
		    if (string.IsNullOrEmpty(name))
		    {
			    name = "PersonalizationProvider";
		    }
		    // The empty entry is removed first because NameValueCollection.Add would otherwise
		    // append to the existing key instead of replacing it.
		    if (string.IsNullOrEmpty(config["description"]))
		    {
			    config.Remove("description");
			    config.Add("description", "Personalization provider");
		    }
		    base.Initialize(name, config);
		    // Both values are read after base.Initialize, and the unrecognized-attribute check
		    // runs after they have been read.
		    connectionString = ProviderConfigHelper.GetConnectionString(config);
		    _applicationName = ProviderConfigHelper.GetApplicationName(config);
		    ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);
	    }

	    #endregion

	    #region Provider specific

	    protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
	    {
		    // Both blobs start as null, so either stays null when no row matches.
		    sharedDataBlob = null;
		    userDataBlob = null;
		    DbConnection conn = CreateConnection();
		    conn.ConnectionString = connectionString;
		    DbCommand command = conn.CreateCommand();
		    // Shared blob: the row with no user for this path and application. ExecuteScalar
		    // returns null when there is no row, so the cast then yields null.
		    command.CommandText = string.Format(CultureInfo.InvariantCulture, "select personalizationblob from aspnet_personalization where userid is null and path = {0}path and applicationname = {0}applicationname", ParameterSqlPrefix);
		    DbParameter p = command.CreateParameter();
		    p.DbType = DbType.String;
		    p.ParameterName = ParameterNamePrefix + "path";
		    p.Value = path;
		    command.Parameters.Add(p);
		    p = command.CreateParameter();
		    p.DbType = DbType.String;
		    p.ParameterName = ParameterNamePrefix + "applicationname";
		    p.Value = _applicationName;
		    command.Parameters.Add(p);
		    conn.Open();
		    try
		    {
			    sharedDataBlob = (byte[])command.ExecuteScalar();
			    // The user blob is read only for a non-empty name. Resolving the name through
			    // CreateUser inserts an aspnet_users row when the name is unknown, and turns an
			    // existing anonymous user into a non-anonymous one.
			    if ((userName != null) && (userName.Length > 0))
			    {
				    command = conn.CreateCommand();
				    // With useridnull = 1 the first branch matches the shared row; with 0, only
				    // rows whose userid equals the bound id match.
				    command.CommandText = string.Format(CultureInfo.InvariantCulture, "select personalizationblob from aspnet_personalization where (({0}useridnull = 1 and userid is null) or (userid = {0}userid)) and path = {0}path and applicationname = {0}applicationname", ParameterSqlPrefix);
				    EnsureUsersProvider();
				    Guid userId = (Guid)_usersProvider.CreateUser(conn, false, userName, null, false);
				    p = command.CreateParameter();
				    p.DbType = DbType.Int32;
				    p.ParameterName = ParameterNamePrefix + "useridnull";
				    // An empty Guid sets the flag to 1 and leaves userid unset, so the query falls
				    // back to the shared row. Otherwise the flag is 0 and userid carries the
				    // Guid's string form.
				    p.Value = (userId == Guid.Empty ? 1 : 0);
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "userid";
				    if (userId != Guid.Empty)
					    p.Value = userId.ToString();
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "path";
				    p.Value = path;
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "applicationname";
				    p.Value = _applicationName;
				    command.Parameters.Add(p);
				    userDataBlob = (byte[])command.ExecuteScalar();
				    command.Dispose();
			    }
		    }
		    finally
		    {
				// The finally block closes the connection even when a query or the user lookup
				// throws.
				conn.Close();
		    }
	    }

	    protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
	    {
		    // Only a named user's rows are deleted; with a null or empty name the method returns
		    // without using the database, so the shared blob is never removed here.
		    if ((userName != null) && (userName.Length > 0))
		    {
			    DbConnection conn = CreateConnection();
			    conn.ConnectionString = connectionString;
			    DbCommand command = conn.CreateCommand();
			    // Parameters start with shared-row defaults and are overwritten after the
			    // connection opens, because CreateUser runs its own commands on this connection.
			    command.CommandText = string.Format(CultureInfo.InvariantCulture, "delete from aspnet_personalization where (({0}useridnull = 1 and userid is null) or (userid = {0}userid)) and path = {0}path and applicationname ={0}applicationname", ParameterSqlPrefix);
			    command.Connection = conn;
				DbParameter p = command.CreateParameter();
			    p.DbType = DbType.Int32;
			    p.ParameterName = ParameterNamePrefix + "useridnull";
			    p.Value = 1;
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "userid";
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "path";
			    p.Value = path;
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "applicationname";
			    p.Value = _applicationName;
			    command.Parameters.Add(p);
			    conn.Open();
			    try
			    {
				    EnsureUsersProvider();
				    Guid userId = (Guid)_usersProvider.CreateUser(conn, false, userName, null, false);
					command.Parameters[ParameterNamePrefix + "userid"].Value = userId.ToString();
				    // Flag 0 limits the delete to rows whose userid equals this user's id.
				    command.Parameters[ParameterNamePrefix + "useridnull"].Value = 0;
				    command.ExecuteNonQuery();
			    }
			    finally
			    {
				    conn.Close();
			    }
		    }
	    }

	    /// <summary>
	    /// Counts the matching rows, then updates them if the count is positive or inserts a new
	    /// row otherwise.
	    /// </summary>
	    protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
	    {
		    DbConnection conn = CreateConnection();
		    conn.ConnectionString = connectionString;
		    DbCommand command = conn.CreateCommand();
		    // The count command starts with shared-row defaults (useridnull 1, no userid); for a
		    // named user both are replaced once the id is known.
		    command.CommandText = string.Format(CultureInfo.InvariantCulture, "select count(*) from aspnet_personalization where (({0}useridnull = 1 and userid is null) or (userid = {0}userid)) and path = {0}path and applicationname = {0}applicationname", ParameterSqlPrefix);
		    command.Connection = conn;
		    DbParameter p = command.CreateParameter();
		    p.DbType = DbType.Int32;
		    p.ParameterName = ParameterNamePrefix + "useridnull";
		    p.Value = 1;
		    command.Parameters.Add(p);
		    p = command.CreateParameter();
		    p.DbType = DbType.String;
		    p.ParameterName = ParameterNamePrefix + "userid";
		    command.Parameters.Add(p);
		    p = command.CreateParameter();
		    p.DbType = DbType.String;
		    p.ParameterName = ParameterNamePrefix + "path";
		    p.Value = path;
		    command.Parameters.Add(p);
		    p = command.CreateParameter();
		    p.DbType = DbType.String;
		    p.ParameterName = ParameterNamePrefix + "applicationname";
		    p.Value = _applicationName;
		    command.Parameters.Add(p);
		    conn.Open();
		    try
		    {
				// The users provider is created even for a shared save, although it is only called
				// for a named user.
				EnsureUsersProvider();
			    Guid userId;
				if ((userName != null) && (userName.Length > 0))
			    {
				    userId = (Guid)_usersProvider.CreateUser(conn, false, userName, null, false);
					command.Parameters[ParameterNamePrefix + "userid"].Value = userId.ToString();
				    command.Parameters[ParameterNamePrefix + "useridnull"].Value = 0;
			    }
			    else
				    userId = Guid.Empty;
			    // If the reader yields no row, -1 stays and takes the insert branch, like a count
			    // of 0. For example, a count of 2 updates both rows, while 0 inserts one.
			    long num = -1;
			    IDataReader reader = command.ExecuteReader();
			    try
			    {
				    if (reader.Read())
				    {
					    num = GetCountValue(reader, 0);
				    }
			    }
			    finally
			    {
				    if (reader != null)
					    reader.Dispose();
			    }
			    command.Dispose();
			    // A new command gives the update or insert an empty parameter collection.
			    command = conn.CreateCommand();
				if (num > 0)
					command.CommandText = string.Format(CultureInfo.InvariantCulture, "update aspnet_personalization set personalizationblob = {0}personalizationblob where (({0}useridnull = 1 and userid is null) or (userid = {0}userid)) and applicationname = {0}applicationname and path = {0}path", ParameterSqlPrefix);
				else
					command.CommandText = string.Format(CultureInfo.InvariantCulture, "insert into aspnet_personalization (userid, path, applicationname, personalizationblob) values ({0}userid, {0}path, {0}applicationname, {0}personalizationblob)", ParameterSqlPrefix);
			    command.Connection = conn;
			    // Only the update text uses useridnull, so that parameter is added only in that
			    // branch. For a shared save, userid is left without a value in both branches.
			    if (num > 0)
			    {
				    p = command.CreateParameter();
				    p.DbType = DbType.Int32;
				    p.ParameterName = ParameterNamePrefix + "useridnull";
				    p.Value = (userId == Guid.Empty ? 1 : 0);
				    command.Parameters.Add(p);
			    }
			    p = command.CreateParameter();
			    SetBlobType(p);
			    p.ParameterName = ParameterNamePrefix + "personalizationblob";
			    p.Value = dataBlob;
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "userid";
			    if (userId != Guid.Empty)
				    p.Value = userId.ToString();
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "applicationname";
			    p.Value = _applicationName;
			    command.Parameters.Add(p);
			    p = command.CreateParameter();
			    p.DbType = DbType.String;
			    p.ParameterName = ParameterNamePrefix + "path";
			    p.Value = path;
			    command.Parameters.Add(p);
			    command.ExecuteNonQuery();
			    command.Dispose();
		    }
		    finally
		    {
				conn.Close();
				// This method also disposes the connection after closing it.
				conn.Dispose();
		    }
	    }

	    /// <summary>
	    /// Virtual so that subclasses can read a COUNT result whose provider type is not Int64.
	    /// SavePersonalizationBlob and GetCountOfState both use it.
	    /// </summary>
	    protected virtual long GetCountValue(IDataReader reader, int index)
	    {
		    return reader.GetInt64(index);
	    }

	    /// <summary>
	    /// Shared scope counts distinct path/application pairs among rows with no user. User scope
	    /// joins personalization rows to users and counts distinct user/path/application triples.
	    /// PathToMatch and UsernameToMatch are bound unchanged as LIKE patterns.
	    /// </summary>
	    public override int GetCountOfState(PersonalizationScope scope, PersonalizationStateQuery query)
	    {
		    DbConnection conn = CreateConnection();
		    conn.ConnectionString = connectionString;
		    conn.Open();
		    int num;
		    try
		    {
			    DbCommand command = conn.CreateCommand();
			    command.Connection = conn;
			    if (scope == PersonalizationScope.Shared)
			    {
				    command.CommandText = string.Format(CultureInfo.InvariantCulture, "select count(distinct path, applicationname) from aspnet_personalization where userid is null and path like {0}path and applicationname = {0}applicationname", ParameterSqlPrefix);
					DbParameter p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "path";
				    p.Value = query.PathToMatch;
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "applicationname";
				    p.Value = _applicationName;
				    command.Parameters.Add(p);
			    }
			    else
			    {
				    command.CommandText = string.Format(CultureInfo.InvariantCulture, @"select
  count(distinct p.userid, p.path, p.applicationname)
from
  aspnet.aspnet_personalization p,
  aspnet.aspnet_users u
where
  p.userid = u.userid and
  p.path like {0}path and
  p.applicationname = {0}applicationname and
  u.username like {0}username", ParameterSqlPrefix);
				    DbParameter p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "username";
				    p.Value = query.UsernameToMatch;
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "path";
				    p.Value = query.PathToMatch;
				    command.Parameters.Add(p);
				    p = command.CreateParameter();
				    p.DbType = DbType.String;
				    p.ParameterName = ParameterNamePrefix + "applicationname";
				    p.Value = _applicationName;
				    command.Parameters.Add(p);
			    }
			    // Stays -1 when the reader returns no row; otherwise the long count is narrowed to
			    // int.
			    num = -1;
			    IDataReader reader = command.ExecuteReader();
			    try
			    {
				    if (reader.Read())
				    {
					    num = (int)GetCountValue(reader, 0);
				    }
			    }
			    finally
			    {
				    if (reader != null)
					    reader.Dispose();
			    }
		    }
		    finally
		    {
			    conn.Close();
		    }
		    return num;
	    }

	    /// <summary>
	    /// Paged search and the two bulk reset operations throw NotSupportedException.
	    /// </summary>
	    public override PersonalizationStateInfoCollection FindState(PersonalizationScope scope, PersonalizationStateQuery query, int pageIndex, int pageSize, out int totalRecords)
	    {
		    throw new NotSupportedException();
	    }

	    public override int ResetState(PersonalizationScope scope, string[] paths, string[] usernames)
		{
		    throw new NotSupportedException();
		}

	    public override int ResetUserState(string path, DateTime userInactiveSinceDate)
		{
		    throw new NotSupportedException();
		}

	    #endregion

	    #region Helpers

	    /// <summary>
	    /// Delays creation until an operation needs a user id; later calls reuse the same instance.
	    /// </summary>
	    private void EnsureUsersProvider()
	    {
		    if (_usersProvider == null)
			    _usersProvider = CreateUsersProvider();
	    }

		public override string ApplicationName
	    {
		    get
		    {
			    return _applicationName;
		    }
		    set
		    {
			    // Changes the application scope of every later query made by this provider.
			    _applicationName = value;
		    }
	    }
		
	    /// <summary>
	    /// Added to parameter names in the collection. It is empty by default, so the placeholder
	    /// ":path" binds to a parameter named "path".
	    /// </summary>
	    protected virtual string ParameterNamePrefix
	    {
		    get
		    {
			    return "";
		    }
	    }
		
	    /// <summary>
	    /// Inserted into the SQL text through string.Format's {0}; it is ":" by default.
	    /// </summary>
	    protected virtual string ParameterSqlPrefix
	    {
		    get
		    {
			    return ":";
		    }
	    }

	    #endregion
    }
}
