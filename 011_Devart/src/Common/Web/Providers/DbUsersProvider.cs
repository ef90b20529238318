/*
 * Manages rows of the aspnet_users table for its owning provider: it looks users up by name,
 * creates them on demand, updates activity data and deletes them along with related role, profile
 * and membership rows. Every method runs on a connection the caller supplies and has opened,
 * except UpdateUserParameter, which opens and closes its own. Commands and parameters come from
 * the given DbProviderFactory, and ':' placeholders are rewritten by GetParameterPlaceHolder.
 * ApplyParameterInfo, ReadField, FormatParameterName and TableExists are virtual hooks for
 * database-specific subclasses. When case sensitivity, copied from the owner at construction, is
 * off, names and the application name are compared in lower case on both sides.
 */
#region Using directives

using System;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;

#endregion

namespace Devart.Common.Web.Providers
{
	using System.Configuration.Provider;
	using System.Diagnostics.CodeAnalysis;

	public abstract class DbUsersProvider
	{
		/// <summary>
		/// Supplies Name and, through Init, the case-sensitivity flag.
		/// </summary>
		ProviderBase _owner;
		/// <summary>
		/// Stays false unless the owner is one of the three provider types checked in Init.
		/// </summary>
		bool _caseSensitive;
		string _applicationName;

		DbProviderFactory _provider;

		/// <summary>
		/// Related tables that DeleteUser checks or clears before deleting the aspnet_users row.
		/// </summary>
		const string AspNetUsersInRoles = "aspnet_usersinroles";
		const string AspNetProfiles = "aspnet_profiles";
		const string AspNetMembership = "aspnet_membership";

		/// <summary>
		/// Bit flags: DeleteUser tests bit 1 for Membership, 2 for Role and 4 for Profile; All is
		/// the three combined.
		/// </summary>
		public enum ProviderType { Membership = 1, Role = 2, Profile = 4, All = 7 }

		#region UserManagement

		public DbUsersProvider(ProviderBase owner, DbProviderFactory provider, string applicationName)
		{
			_owner = owner;
			_applicationName = applicationName;
			_provider = provider;
			// Runs last so that _owner is set before case sensitivity is read from it.
			Init();
		}

		private string Name
		{
			get
			{
				return _owner.Name;
			}
		}

		private string ApplicationName
		{
			get
			{
				return _applicationName;
			}
		}

		/// <summary>
		/// Turns the full overload's status into exceptions for invalid and duplicate names; any
		/// other status returns the id unchanged.
		/// </summary>
		public object CreateUser(DbConnection conn, bool isAnonymous, string username, object userId, bool userMustNotExist)
		{
			MembershipCreateStatus status;
			object guid = CreateUser(conn, isAnonymous, username, userId, userMustNotExist, out status);
			switch (status)
			{
				case MembershipCreateStatus.Success:
					return guid;
				case MembershipCreateStatus.InvalidUserName:
					throw new ProviderException("Invalid user name");
				case MembershipCreateStatus.DuplicateUserName:
					throw new ProviderException("Duplicate user name");
				default:
					return guid;
			}
		}

		public object CreateUser(DbConnection conn, bool isAnonymous, string username, object userId, bool userMustNotExist, out MembershipCreateStatus status)
		{
			IDbCommand cmd = null;
			status = MembershipCreateStatus.Success;
			object existID = null;
			bool test;
			// When case-insensitive, the name is lowered here and the query lowers the column, so
			// "Bob" matches a stored "BOB".
			existID = GetMembershipByUserName(conn, "username", DbType.String, _caseSensitive ? username : username.ToLower(), out test, false);
			if (existID != null)
			{
				// A name that must be new, or an explicit id that differs from the stored one,
				// counts as a duplicate; the existing id is still returned.
				if (userMustNotExist || (userId != null && (Guid)existID != (Guid)userId))
				{
					status = MembershipCreateStatus.DuplicateUserName;
					return existID;
				}
				// test is false when the stored user is anonymous. A non-anonymous call then
				// clears the flag and refreshes the activity date; an existing non-anonymous user
				// is returned with no update.
				if (test == false && !isAnonymous)
				{
					cmd = CreateCommand("UPDATE aspnet_users SET lastactivitydate = :lastactivitydate, isanonymous = FALSE WHERE userid = :userid ", conn);
					cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, DateTime.Now));
					cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, existID));
					cmd.ExecuteNonQuery();
				}
				return existID;
			}
			// Reached only when no user matched. An empty name gives InvalidUserName and a null
			// id.
			if (string.IsNullOrEmpty(username))
			{
				status = MembershipCreateStatus.InvalidUserName;
				return existID;
			}
			DateTime dte = DateTime.Now;
			cmd = CreateCommand("INSERT INTO aspnet_users ( lastactivitydate, applicationname, username, userid, isanonymous) VALUES ( :lastactivitydate, :applicationname, :username, :userid, :isanonymous)", conn);
			cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, dte));

			// A supplied id must be a Guid, and null gets a new one. The check runs before
			// ExecuteNonQuery, so nothing is written on failure.
			if (userId != null && !(userId is Guid))
			{
				throw new ArgumentException("userid");
			}
			if (userId == null)
				userId = Guid.NewGuid();
			cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, ApplicationName));
			cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
			// The name is stored in the case it was given; only lookups lower it.
			cmd.Parameters.Add(CreateParameter("username", DbType.String, 255, username));
			cmd.Parameters.Add(CreateParameter("isanonymous", DbType.Boolean, isAnonymous));
			cmd.ExecuteNonQuery();
			return userId;
		}

		/// <summary>
		/// Reads values from a database by parameter
		/// </summary>
		/// <param name="conn">A connection.</param>
		/// <param name="parameterName">A parameter name.</param>
		/// <param name="dbType">A parameter type</param>
		/// <param name="value">A parameter value</param>
		/// <param name="authenticated">Set to true if user is authenticated</param>
		public object GetMembershipByUserName(DbConnection conn, string parameterName, DbType dbType, object value, out bool authenticated, bool forceCaseSensitive)
		{
            // Reads values from a database by parameter
            authenticated = false;
			// When case sensitivity is off, the application name column is always lowered;
			// forceCaseSensitive affects only the compared column. Example (case-insensitive, by
			// username): "... WHERE LOWER(applicationname) = :applicationname AND LOWER(username)
			// = :username".
			string tsql = "SELECT userid, isanonymous FROM aspnet_users WHERE " + (_caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = :applicationname AND ";
			if (_caseSensitive || forceCaseSensitive)
				tsql += parameterName + " = " + ":" + parameterName;
			else
				tsql += "LOWER(" + parameterName + ") = " + ":" + parameterName;
			IDbCommand command = CreateCommand(tsql, conn);
			command.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, _caseSensitive ? ApplicationName : ApplicationName.ToLower()));
			// The value is bound as given; callers lower it themselves for case-insensitive
			// comparison.
			command.Parameters.Add(CreateParameter(parameterName, dbType, value));

			object field = null;

			IDataReader reader = null;
			try
			{
				reader = command.ExecuteReader();

				// Only the first row is read, and authenticated is the inverse of isanonymous.
				// Null is returned when no user matches.
				if (reader.Read())
				{
					field = (Guid)ReadField(reader, 0, DbType.Guid);
					authenticated = !reader.GetBoolean(1);
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return field;
		}

		protected DbCommand CreateCommand(string commandText, DbConnection connection)
		{
			DbCommand command = _provider.CreateCommand();
			command.Connection = connection;
			// Every ':' in the text is replaced by GetParameterPlaceHolder(), so this class writes
			// its SQL with ':' names; with the default ':' the text is unchanged.
			command.CommandText = commandText.Replace(":", GetParameterPlaceHolder());
			return command;
		}

		protected virtual string GetParameterPlaceHolder()
		{
			return ":";
		}

		protected virtual string FormatParameterName(string name)
		{
			return name;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Eventual caller closes the parameter in the command.")]
		protected DbParameter CreateParameter(string name, DbType dbType, object value)
		{
			DbParameter parameter = _provider.CreateParameter();
			// This overload passes the name through FormatParameterName; the sized overload below
			// uses the name unchanged.
			parameter.ParameterName = FormatParameterName(name);
			ApplyParameterInfo(parameter, dbType, value);
			return parameter;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Eventual caller closes the parameter in the command.")]
		private DbParameter CreateParameter(string name, DbType dbType, int size, object value)
		{
			DbParameter parameter = _provider.CreateParameter();
			parameter.ParameterName = name;
			parameter.Size = size;
			ApplyParameterInfo(parameter, dbType, value);
			return parameter;
		}
		
		/// <summary>
		/// Returns the user's row count in one table. A thrown error and an empty result both give
		/// 0.
		/// </summary>
		private int ExistUsers(DbConnection conn, string table, object userId)
		{
			IDbCommand command = CreateCommand(string.Format("SELECT COUNT(*) FROM {0} WHERE userid = :userid ", table), conn);
			command.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
			IDataReader reader = null;
			try
			{
				reader = command.ExecuteReader();
				if (reader.Read())
					return reader.GetInt32(0);
			}
			catch
			{
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return 0;
		}

		/// <summary>
		/// Returns true if a table with the specified name exists in the specified connection; otherwise, false.
		/// </summary>
		protected virtual bool TableExists(string tableName, DbConnection conn)
		{
			// The base version treats every table as existing; subclasses may override it.
			return true;
		}

		/// <summary>
		/// -1 means not yet checked. The first TableExists result is cached for the lifetime of
		/// this instance.
		/// </summary>
		int rolesTable = -1; // 0 - none, 1 - roles
		
		private bool IsRolesTableExist(DbConnection conn)
		{
			if (rolesTable == -1)
				rolesTable = TableExists(AspNetUsersInRoles, conn) ? 1 : 0;
			return (rolesTable == 1);
		}

		int profilesTable = -1; // 0 - none, 1 - profile
		
		private bool IsProfilesTableExist(DbConnection conn)
		{
			if (profilesTable == -1)
				profilesTable = TableExists(AspNetProfiles, conn) ? 1 : 0;
			return (profilesTable == 1);
		}

		/// <summary>
		/// Deletes user from all tables in database.
		/// </summary>
		/// <remarks>Method flag defines tables from which data removal is possible</remarks>
		public bool DeleteUser(DbConnection conn, string username, ProviderType providerType)
		{
			int affectedRows = 0;
			int total = 0;

			object id = null;
			bool auth;
			// An unknown user returns false before anything is deleted.
			if ((id = GetMembershipByUserName(conn, "username", DbType.String, _caseSensitive ? username : username.ToLower(), out auth, false)) == null)
				return false;

			IDbCommand cmd = null;
			if (!IsRolesTableExist(conn))
			{
				total++;
			}
			else if (((int)providerType & 2) > 0)
			{
				cmd = CreateCommand(string.Format("DELETE FROM {0} WHERE userid = :userid", AspNetUsersInRoles), conn);
				cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, id));
				try
				{
					if (cmd.ExecuteNonQuery() > 0)
						affectedRows++;
					total++;
				}
				catch
				{ }
			}
			else
			{
				if (ExistUsers(conn, AspNetUsersInRoles, id) == 0)
					total++;
			}

			if (!IsProfilesTableExist(conn))
			{
				total++;
			}
			else if (((int)providerType & 4) > 0)
			{
				#region Sql text
				string tsql = "DELETE FROM aspnet_profiles WHERE userid = :userid";
				#endregion

				cmd = CreateCommand(tsql, conn);
				cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, id));
				try
				{
					if (cmd.ExecuteNonQuery() > 0)
						affectedRows++;
					total++;
				}
				catch
				{ }
			}
			else
			{
				if (ExistUsers(conn, AspNetProfiles, id) == 0)
					total++;
			}

			// Membership has no existence check, unlike roles and profiles.
			if (((int)providerType & 1) > 0)
			{
				#region Sql text
				string tsql = "DELETE FROM aspnet_membership WHERE userid = :userid";
				#endregion

				cmd = CreateCommand(tsql, conn);
				cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, id));
				try
				{
					if (cmd.ExecuteNonQuery() > 0)
						affectedRows++;
					total++;
				}
				catch
				{ }
			}
			else
			{
				if (ExistUsers(conn, AspNetMembership, id) == 0)
					total++;
			}

			// Example: Membership only, no profiles table, user still has role rows: roles add 0,
			// profiles add 1, and the membership delete brings total to 2, so aspnet_users stays.
			if ((providerType & ProviderType.All) == ProviderType.All || total == 3)
			{
				#region Sql text
				string tsql = "DELETE FROM aspnet_users WHERE userid = :userid";
				#endregion

				cmd = CreateCommand(tsql, conn);
				cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, id));
				if (cmd.ExecuteNonQuery() > 0)
					affectedRows++;
			}

			// True when any delete removed at least one row.
			return (affectedRows > 0);
		}

		public Guid UpdateUser(DbConnection conn, MembershipUser user)
		{
			object objId = null;
			bool auth;
			object id = objId = GetMembershipByUserName(conn, "username", DbType.String, _caseSensitive ? user.UserName : user.UserName.ToLower(), out auth, false);
			// Throws when the name is unknown or resolves to an id other than a given
			// ProviderUserKey; otherwise only lastactivitydate is updated and the stored id is
			// returned.
			if (id == null || (user.ProviderUserKey != null && (Guid)objId != (Guid)user.ProviderUserKey))
			{
				throw new ProviderException("User does not exist.");
			}
			#region Sql text
			string cmdString = "UPDATE aspnet_users SET lastactivitydate = :lastactivitydate WHERE " + (_caseSensitive ? "applicationname" : "LOWER(applicationname)") + " = " + ":applicationname AND " + (_caseSensitive ? "username" : "LOWER(username)") + " = " + ":username";
			#endregion
			IDbCommand cmd = CreateCommand(cmdString, conn);
			cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, DateTime.Now));
			cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, _caseSensitive ? ApplicationName : ApplicationName.ToLower()));
			cmd.Parameters.Add(CreateParameter("username", DbType.String, 255, _caseSensitive ? user.UserName : user.UserName.ToLower()));
			cmd.ExecuteNonQuery();
			return (Guid)objId;
		}

		/// <summary>
		/// Reads parameters in triples of column name, DbType and value, so the length must be a
		/// multiple of three. Example: ("isanonymous", DbType.Boolean, false) builds "UPDATE
		/// aspnet_users SET isanonymous = :isanonymous WHERE ...".
		/// </summary>
		public void UpdateUserParameter(string connectionString, string userName, params object[] parameters)
		{
			DbConnection conn = _provider.CreateConnection();
			conn.ConnectionString = connectionString;
			string tsql;
			tsql = "UPDATE aspnet_users SET ";

			int i;
			for (i = 0; i < parameters.Length; i += 3)
			{
				tsql += (string)parameters[i] + " = " + ":" + (string)parameters[i];
				// A comma separates the columns, and a space follows the last one before WHERE.
				if (i + 3 < parameters.Length)
					tsql += ", ";
				else
					tsql += " ";
			}

			if (_caseSensitive)
				tsql += "WHERE applicationname = :applicationname AND username = :username";
			else
				tsql += "WHERE LOWER(applicationname) = :applicationname AND LOWER(username) = :username";

			IDbCommand cmd = CreateCommand(tsql, conn);
			for (i = 0; i < parameters.Length; i += 3)
			{
				// Column names are also used as parameter names.
				cmd.Parameters.Add(CreateParameter((string)parameters[i], (DbType)parameters[i + 1], parameters[i + 2]));
			}
			cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, 255, _caseSensitive ? ApplicationName : ApplicationName.ToLower()));
			cmd.Parameters.Add(CreateParameter("username", DbType.String, 255, _caseSensitive ? userName : userName.ToLower()));

			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion

		#region DataReader
		/// <summary>
		/// Hook for databases that need converted values or provider-specific types; the base sets
		/// DbType and value as given.
		/// </summary>
		protected virtual void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
		{
			parameter.DbType = dbType;
			parameter.Value = value;
		}

		/// <summary>
		/// The base returns the raw value, which GetMembershipByUserName casts to Guid, so an
		/// override must return a Guid for that column.
		/// </summary>
		protected virtual object ReadField(IDataReader reader, int i, DbType dbType)
		{
			return reader.GetValue(i);
		}
		#endregion

		private void Init()
		{
            // Owners other than these three provider types leave case sensitivity off.
            if (_owner is DbMembershipProvider)
				_caseSensitive = ((DbMembershipProvider)_owner).caseSensitive;
            else if (_owner is DbProfileProvider)
				_caseSensitive = ((DbProfileProvider)_owner).caseSensitive;
            else
                if (_owner is DbRoleProvider)
				_caseSensitive = ((DbRoleProvider)_owner).caseSensitive;
		}
	}
}
