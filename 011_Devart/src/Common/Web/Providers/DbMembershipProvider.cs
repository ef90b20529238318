namespace Devart.Common.Web.Providers {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.Security;

    /// <summary>
    /// Membership provider over the aspnet_users and aspnet_membership tables. The user row itself
    /// is kept by the DbUsersProvider that the subclass supplies; this class keeps the membership
    /// row (password, e-mail, question and answer, approval, lockout and failure counters).
    /// Hashed and encrypted values carry their 16-byte salt in front, so one column holds each.
    /// </summary>
    public abstract class DbMembershipProvider : MembershipProvider {

        private const string ApplicationExceptionText = "An exception occurred. Please contact your administrator.";
        private const int SaltSize = 16;

        private const string SelectUser = "SELECT u.userid, u.username, m.email, m.passwordquestion, m.comments, m.isapproved, m.islockedout, " +
            "m.createdate, m.lastlogindate, u.lastactivitydate, m.lastpasswordchangeddate, m.lastlockoutdate, " +
            "m.password, m.passwordanswer, m.passwordformat FROM aspnet_users u, aspnet_membership m WHERE u.userid = m.userid AND ";

        private readonly string defaultName;
        private readonly string defaultDescription;
        private readonly DbProviderFactory provider;

        protected string connectionString;
        internal bool caseSensitive;
        private DbUsersProvider usersProvider;

        private string applicationName;
        private bool enablePasswordReset;
        private bool enablePasswordRetrieval;
        private bool requiresQuestionAndAnswer;
        private bool requiresUniqueEmail;
        private int maxInvalidPasswordAttempts;
        private int passwordAttemptWindow;
        private int minRequiredPasswordLength;
        private int minRequiredNonAlphanumericCharacters;
        private string passwordStrengthRegularExpression;
        private MembershipPasswordFormat passwordFormat;
        private bool writeExceptionsToEventLog;

        protected DbMembershipProvider(string defaultName, string defaultDescription, DbProviderFactory provider) {
            this.defaultName = defaultName;
            this.defaultDescription = defaultDescription;
            this.provider = provider;
        }

        public abstract DbUsersProvider GetUsersProvider();

        #region Properties

        public override string ApplicationName {
            get { return applicationName; }
            set { applicationName = value; }
        }

        public bool WriteExceptionsToEventLog {
            get { return writeExceptionsToEventLog; }
            set { writeExceptionsToEventLog = value; }
        }

        public override bool EnablePasswordReset { get { return enablePasswordReset; } }
        public override bool EnablePasswordRetrieval { get { return enablePasswordRetrieval; } }
        public override bool RequiresQuestionAndAnswer { get { return requiresQuestionAndAnswer; } }
        public override bool RequiresUniqueEmail { get { return requiresUniqueEmail; } }
        public override int MaxInvalidPasswordAttempts { get { return maxInvalidPasswordAttempts; } }
        public override int PasswordAttemptWindow { get { return passwordAttemptWindow; } }
        public override MembershipPasswordFormat PasswordFormat { get { return passwordFormat; } }
        public override int MinRequiredPasswordLength { get { return minRequiredPasswordLength; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return minRequiredNonAlphanumericCharacters; } }
        public override string PasswordStrengthRegularExpression { get { return passwordStrengthRegularExpression; } }

        #endregion

        #region ProviderBase

        /// <summary>
        /// Reads the keys SqlMembershipProvider reads (same names and defaults) plus
        /// connectionStringName/connectionString, applicationName and caseSensitive. Any other key
        /// is rejected.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config) {
            if (config == null)
                throw new ArgumentNullException("config");

            if (string.IsNullOrEmpty(name))
                name = defaultName;

            if (string.IsNullOrEmpty(config["description"])) {
                config.Remove("description");
                config.Add("description", defaultDescription);
            }
            base.Initialize(name, config);

            applicationName = ProviderConfigHelper.GetApplicationName(config);
            enablePasswordRetrieval = ProviderConfigHelper.GetBooleanValue(config, "enablePasswordRetrieval", false);
            enablePasswordReset = ProviderConfigHelper.GetBooleanValue(config, "enablePasswordReset", true);
            requiresQuestionAndAnswer = ProviderConfigHelper.GetBooleanValue(config, "requiresQuestionAndAnswer", true);
            requiresUniqueEmail = ProviderConfigHelper.GetBooleanValue(config, "requiresUniqueEmail", true);
            maxInvalidPasswordAttempts = ProviderConfigHelper.GetIntegerValue(config, "maxInvalidPasswordAttempts", 5, false, 0);
            passwordAttemptWindow = ProviderConfigHelper.GetIntegerValue(config, "passwordAttemptWindow", 10, false, 0);
            minRequiredPasswordLength = ProviderConfigHelper.GetIntegerValue(config, "minRequiredPasswordLength", 7, true, 128);
            minRequiredNonAlphanumericCharacters = ProviderConfigHelper.GetIntegerValue(config, "minRequiredNonalphanumericCharacters", 1, true, 128);
            if (minRequiredNonAlphanumericCharacters > minRequiredPasswordLength)
                throw new ProviderException("The minRequiredNonalphanumericCharacters can not be greater than minRequiredPasswordLength.");

            passwordStrengthRegularExpression = config["passwordStrengthRegularExpression"];
            if (!string.IsNullOrEmpty(passwordStrengthRegularExpression)) {
                try {
                    new Regex(passwordStrengthRegularExpression);
                }
                catch (ArgumentException e) {
                    throw new ProviderException(e.Message, e);
                }
            }
            else
                passwordStrengthRegularExpression = string.Empty;

            switch (config["passwordFormat"] ?? "Hashed") {
                case "Clear":
                    passwordFormat = MembershipPasswordFormat.Clear;
                    break;
                case "Encrypted":
                    passwordFormat = MembershipPasswordFormat.Encrypted;
                    break;
                case "Hashed":
                    passwordFormat = MembershipPasswordFormat.Hashed;
                    break;
                default:
                    throw new ProviderException("Password format not supported.");
            }
            if (passwordFormat == MembershipPasswordFormat.Hashed && enablePasswordRetrieval)
                throw new ProviderException("Configured settings are invalid: Hashed passwords cannot be retrieved. Either set the password format to different type, or set enablePasswordRetrieval to false.");

            connectionString = ProviderConfigHelper.GetConnectionString(config);
            caseSensitive = ProviderConfigHelper.GetBooleanValue(config, "caseSensitive", false);
            writeExceptionsToEventLog = ProviderConfigHelper.GetBooleanValue(config, "writeExceptionsToEventLog", false);

            foreach (string key in new string[] { "enablePasswordRetrieval", "enablePasswordReset", "requiresQuestionAndAnswer",
                "requiresUniqueEmail", "maxInvalidPasswordAttempts", "passwordAttemptWindow", "minRequiredPasswordLength",
                "minRequiredNonalphanumericCharacters", "passwordStrengthRegularExpression", "passwordFormat", "caseSensitive",
                "writeExceptionsToEventLog" })
                config.Remove(key);
            ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);

            // Created last: the users provider takes caseSensitive from this provider.
            usersProvider = GetUsersProvider();
        }

        #endregion

        #region MembershipProvider

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) {
            if (string.IsNullOrEmpty(username) || username.IndexOf(',') >= 0) {
                status = MembershipCreateStatus.InvalidUserName;
                return null;
            }
            status = CheckPasswordRules(username, password, true);
            if (status != MembershipCreateStatus.Success)
                return null;
            if (RequiresQuestionAndAnswer && string.IsNullOrEmpty(passwordQuestion)) {
                status = MembershipCreateStatus.InvalidQuestion;
                return null;
            }
            if (RequiresQuestionAndAnswer && string.IsNullOrEmpty(passwordAnswer)) {
                status = MembershipCreateStatus.InvalidAnswer;
                return null;
            }
            if (providerUserKey != null && !(providerUserKey is Guid)) {
                status = MembershipCreateStatus.InvalidProviderUserKey;
                return null;
            }
            if (RequiresUniqueEmail && string.IsNullOrEmpty(email)) {
                status = MembershipCreateStatus.InvalidEmail;
                return null;
            }

            DbConnection conn = OpenConnection();
            try {
                DbTransaction tran = BeginTransaction(conn);
                try {
                    if (RequiresUniqueEmail && GetUserNameByEmail(conn, email) != null)
                        status = MembershipCreateStatus.DuplicateEmail;
                    else if (GetUserInfo(conn, "u.username", DbType.String, username) != null)
                        status = MembershipCreateStatus.DuplicateUserName;
                    else if (providerUserKey != null && GetUserInfo(conn, "u.userid", DbType.Guid, providerUserKey) != null)
                        status = MembershipCreateStatus.DuplicateProviderUserKey;
                    object userId = null;
                    if (status == MembershipCreateStatus.Success)
                        // An aspnet_users row left by the profile or role provider is taken over.
                        userId = usersProvider.CreateUser(conn, false, username, providerUserKey, false, out status);
                    if (status != MembershipCreateStatus.Success) {
                        if (tran != null)
                            tran.Rollback();
                        return null;
                    }

                    DateTime now = DateTime.Now;
                    IDbCommand cmd = CreateCommand("INSERT INTO aspnet_membership (userid, password, passwordformat, email, passwordquestion, " +
                        "passwordanswer, isapproved, islockedout, createdate, lastlogindate, lastpasswordchangeddate, lastlockoutdate, " +
                        "failedpwdattemptcount, failedpwdanswercount, comments) VALUES (:userid, :password, :passwordformat, :email, " +
                        ":passwordquestion, :passwordanswer, :isapproved, :islockedout, :createdate, :lastlogindate, " +
                        ":lastpasswordchangeddate, :lastlockoutdate, :failedpwdattemptcount, :failedpwdanswercount, :comments)", conn);
                    cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
                    cmd.Parameters.Add(CreateParameter("password", DbType.String, EncodePassword(password, PasswordFormat)));
                    cmd.Parameters.Add(CreateParameter("passwordformat", DbType.Int32, (int)PasswordFormat));
                    cmd.Parameters.Add(CreateParameter("email", DbType.String, DbValue(email)));
                    cmd.Parameters.Add(CreateParameter("passwordquestion", DbType.String, DbValue(passwordQuestion)));
                    cmd.Parameters.Add(CreateParameter("passwordanswer", DbType.String,
                        passwordAnswer == null ? (object)DBNull.Value : EncodePassword(NormalizeAnswer(passwordAnswer), PasswordFormat)));
                    cmd.Parameters.Add(CreateParameter("isapproved", DbType.Boolean, isApproved));
                    cmd.Parameters.Add(CreateParameter("islockedout", DbType.Boolean, false));
                    cmd.Parameters.Add(CreateParameter("createdate", DbType.DateTime, now));
                    cmd.Parameters.Add(CreateParameter("lastlogindate", DbType.DateTime, now));
                    cmd.Parameters.Add(CreateParameter("lastpasswordchangeddate", DbType.DateTime, now));
                    cmd.Parameters.Add(CreateParameter("lastlockoutdate", DbType.DateTime, now));
                    cmd.Parameters.Add(CreateParameter("failedpwdattemptcount", DbType.Int32, 0));
                    cmd.Parameters.Add(CreateParameter("failedpwdanswercount", DbType.Int32, 0));
                    cmd.Parameters.Add(CreateParameter("comments", DbType.String, ""));
                    cmd.ExecuteNonQuery();
                    if (tran != null)
                        tran.Commit();
                }
                catch {
                    if (tran != null)
                        tran.Rollback();
                    throw;
                }
                UserInfo info = GetUserInfo(conn, "u.username", DbType.String, username);
                return info == null ? null : info.User;
            }
            catch (Exception e) {
                throw Fail(e, "CreateUser");
            }
            finally {
                conn.Close();
            }
        }

        public override bool ValidateUser(string username, string password) {
            if (string.IsNullOrEmpty(username) || password == null)
                return false;
            DbConnection conn = OpenConnection();
            try {
                UserInfo info = GetUserInfo(conn, "u.username", DbType.String, username);
                if (info == null || !info.User.IsApproved || info.User.IsLockedOut)
                    return false;
                if (!CheckPassword(password, info.Password, info.PasswordFormat)) {
                    UpdateFailureCount(conn, info.User.ProviderUserKey, false);
                    return false;
                }
                DateTime now = DateTime.Now;
                IDbCommand cmd = CreateCommand("UPDATE aspnet_membership SET lastlogindate = :lastlogindate, failedpwdattemptcount = :failedpwdattemptcount WHERE userid = :userid", conn);
                cmd.Parameters.Add(CreateParameter("lastlogindate", DbType.DateTime, now));
                cmd.Parameters.Add(CreateParameter("failedpwdattemptcount", DbType.Int32, 0));
                cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, info.User.ProviderUserKey));
                cmd.ExecuteNonQuery();
                TouchUser(conn, info.User.ProviderUserKey);
                return true;
            }
            catch (Exception e) {
                throw Fail(e, "ValidateUser");
            }
            finally {
                conn.Close();
            }
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword) {
            if (!ValidateUser(username, oldPassword))
                return false;
            ValidatePasswordEventArgs args = new ValidatePasswordEventArgs(username, newPassword, false);
            if (CheckPasswordRules(username, newPassword, false, args) != MembershipCreateStatus.Success) {
                if (args.FailureInformation != null)
                    throw args.FailureInformation;
                throw new ArgumentException("The new password does not meet the password rules.", "newPassword");
            }
            return UpdateMembership(username, "ChangePassword", "password", DbType.String, EncodePassword(newPassword, PasswordFormat),
                "passwordformat", DbType.Int32, (int)PasswordFormat, "lastpasswordchangeddate", DbType.DateTime, DateTime.Now);
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) {
            if (!ValidateUser(username, password))
                return false;
            if (RequiresQuestionAndAnswer && (string.IsNullOrEmpty(newPasswordQuestion) || string.IsNullOrEmpty(newPasswordAnswer)))
                throw new ArgumentException("The password question and answer are required.");
            return UpdateMembership(username, "ChangePasswordQuestionAndAnswer", "passwordquestion", DbType.String, DbValue(newPasswordQuestion),
                "passwordanswer", DbType.String, newPasswordAnswer == null ? (object)DBNull.Value : EncodePassword(NormalizeAnswer(newPasswordAnswer), PasswordFormat));
        }

        public override string GetPassword(string username, string answer) {
            if (!EnablePasswordRetrieval)
                throw new NotSupportedException("Password retrieval is not enabled.");
            if (PasswordFormat == MembershipPasswordFormat.Hashed)
                throw new ProviderException("Cannot retrieve hashed passwords.");
            UserInfo info = CheckAnswer(username, answer, "GetPassword");
            return UnEncodePassword(info.Password, info.PasswordFormat);
        }

        public override string ResetPassword(string username, string answer) {
            if (!EnablePasswordReset)
                throw new NotSupportedException("Password reset is not enabled.");
            CheckAnswer(username, answer, "ResetPassword");
            string newPassword = Membership.GeneratePassword(Math.Max(MinRequiredPasswordLength, 14), MinRequiredNonAlphanumericCharacters);
            ValidatePasswordEventArgs args = new ValidatePasswordEventArgs(username, newPassword, false);
            OnValidatingPassword(args);
            if (args.Cancel) {
                if (args.FailureInformation != null)
                    throw args.FailureInformation;
                throw new ProviderException("Reset password canceled due to password validation failure.");
            }
            if (!UpdateMembership(username, "ResetPassword", "password", DbType.String, EncodePassword(newPassword, PasswordFormat),
                "passwordformat", DbType.Int32, (int)PasswordFormat, "lastpasswordchangeddate", DbType.DateTime, DateTime.Now))
                throw new MembershipPasswordException("User not found, or user is locked out. Password not reset.");
            return newPassword;
        }

        public override bool UnlockUser(string userName) {
            return UpdateMembership(userName, "UnlockUser", "islockedout", DbType.Boolean, false, "failedpwdattemptcount", DbType.Int32, 0,
                "failedpwdanswercount", DbType.Int32, 0, "lastlockoutdate", DbType.DateTime, DateTime.Now);
        }

        public override void UpdateUser(MembershipUser user) {
            if (user == null)
                throw new ArgumentNullException("user");
            DbConnection conn = OpenConnection();
            try {
                if (RequiresUniqueEmail) {
                    string owner = GetUserNameByEmail(conn, user.Email);
                    if (owner != null && !NamesEqual(owner, user.UserName))
                        throw new ProviderException("The E-mail supplied is invalid.");
                }
                // Throws when the user is unknown; also refreshes the activity date.
                Guid userId = usersProvider.UpdateUser(conn, user);
                IDbCommand cmd = CreateCommand("UPDATE aspnet_membership SET email = :email, comments = :comments, isapproved = :isapproved, lastlogindate = :lastlogindate WHERE userid = :userid", conn);
                cmd.Parameters.Add(CreateParameter("email", DbType.String, DbValue(user.Email)));
                cmd.Parameters.Add(CreateParameter("comments", DbType.String, DbValue(user.Comment)));
                cmd.Parameters.Add(CreateParameter("isapproved", DbType.Boolean, user.IsApproved));
                cmd.Parameters.Add(CreateParameter("lastlogindate", DbType.DateTime, user.LastLoginDate));
                cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                throw Fail(e, "UpdateUser");
            }
            finally {
                conn.Close();
            }
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData) {
            DbConnection conn = OpenConnection();
            try {
                return usersProvider.DeleteUser(conn, username,
                    deleteAllRelatedData ? DbUsersProvider.ProviderType.All : DbUsersProvider.ProviderType.Membership);
            }
            catch (Exception e) {
                throw Fail(e, "DeleteUser");
            }
            finally {
                conn.Close();
            }
        }

        public override MembershipUser GetUser(string username, bool userIsOnline) {
            if (string.IsNullOrEmpty(username))
                return null;
            return GetUser("u.username", DbType.String, username, userIsOnline);
        }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) {
            if (providerUserKey == null)
                throw new ArgumentNullException("providerUserKey");
            if (!(providerUserKey is Guid))
                throw new ArgumentException("The provider user key supplied is invalid. It must be of type System.Guid.", "providerUserKey");
            return GetUser("u.userid", DbType.Guid, providerUserKey, userIsOnline);
        }

        public override string GetUserNameByEmail(string email) {
            DbConnection conn = OpenConnection();
            try {
                return GetUserNameByEmail(conn, email);
            }
            catch (Exception e) {
                throw Fail(e, "GetUserNameByEmail");
            }
            finally {
                conn.Close();
            }
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) {
            return FindUsers(null, null, pageIndex, pageSize, out totalRecords);
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) {
            return FindUsers("u.username", usernameToMatch, pageIndex, pageSize, out totalRecords);
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) {
            return FindUsers("m.email", emailToMatch, pageIndex, pageSize, out totalRecords);
        }

        public override int GetNumberOfUsersOnline() {
            DbConnection conn = OpenConnection();
            try {
                IDbCommand cmd = CreateCommand("SELECT COUNT(*) FROM aspnet_users u, aspnet_membership m WHERE u.userid = m.userid AND " +
                    Column("u.applicationname") + " = :applicationname AND u.lastactivitydate > :lastactivitydate", conn);
                cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, Value(ApplicationName)));
                cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, DateTime.Now.AddMinutes(-Membership.UserIsOnlineTimeWindow)));
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception e) {
                throw Fail(e, "GetNumberOfUsersOnline");
            }
            finally {
                conn.Close();
            }
        }

        #endregion

        #region Password rules and encoding

        internal MembershipCreateStatus CheckPasswordRules(string username, string password, bool isNewUser) {
            return CheckPasswordRules(username, password, isNewUser, new ValidatePasswordEventArgs(username, password, isNewUser));
        }

        /// <summary>
        /// Length, count of non-alphanumeric characters, the strength expression, then the
        /// ValidatingPassword event; the first that fails gives InvalidPassword.
        /// </summary>
        private MembershipCreateStatus CheckPasswordRules(string username, string password, bool isNewUser, ValidatePasswordEventArgs args) {
            if (password == null || password.Length < MinRequiredPasswordLength)
                return MembershipCreateStatus.InvalidPassword;
            int nonAlphanumeric = 0;
            foreach (char c in password)
                if (!char.IsLetterOrDigit(c))
                    nonAlphanumeric++;
            if (nonAlphanumeric < MinRequiredNonAlphanumericCharacters)
                return MembershipCreateStatus.InvalidPassword;
            if (PasswordStrengthRegularExpression.Length > 0 && !Regex.IsMatch(password, PasswordStrengthRegularExpression))
                return MembershipCreateStatus.InvalidPassword;
            OnValidatingPassword(args);
            return args.Cancel ? MembershipCreateStatus.InvalidPassword : MembershipCreateStatus.Success;
        }

        /// <summary>
        /// Clear is kept as is. Hashed is Base64(salt + SHA-256(salt + UTF-16 password)); Encrypted is
        /// Base64 of the machine-key encryption of salt + UTF-16 password.
        /// </summary>
        internal string EncodePassword(string password, MembershipPasswordFormat format) {
            if (format == MembershipPasswordFormat.Clear)
                return password;
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            return EncodePassword(password, format, salt);
        }

        private string EncodePassword(string password, MembershipPasswordFormat format, byte[] salt) {
            byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
            byte[] all = new byte[salt.Length + passwordBytes.Length];
            Buffer.BlockCopy(salt, 0, all, 0, salt.Length);
            Buffer.BlockCopy(passwordBytes, 0, all, salt.Length, passwordBytes.Length);
            if (format == MembershipPasswordFormat.Encrypted)
                return Convert.ToBase64String(EncryptPassword(all));
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(all);
            byte[] result = new byte[salt.Length + hash.Length];
            Buffer.BlockCopy(salt, 0, result, 0, salt.Length);
            Buffer.BlockCopy(hash, 0, result, salt.Length, hash.Length);
            return Convert.ToBase64String(result);
        }

        internal string UnEncodePassword(string encodedPassword, MembershipPasswordFormat format) {
            switch (format) {
                case MembershipPasswordFormat.Clear:
                    return encodedPassword;
                case MembershipPasswordFormat.Encrypted:
                    byte[] all = DecryptPassword(Convert.FromBase64String(encodedPassword));
                    return Encoding.Unicode.GetString(all, SaltSize, all.Length - SaltSize);
                default:
                    throw new ProviderException("Cannot unencode a hashed password.");
            }
        }

        /// <summary>
        /// Compares a given password (or answer) with the stored value in the stored format, using
        /// the salt kept in front of a hashed value.
        /// </summary>
        internal bool CheckPassword(string password, string stored, MembershipPasswordFormat format) {
            if (password == null || stored == null)
                return false;
            switch (format) {
                case MembershipPasswordFormat.Clear:
                    return password == stored;
                case MembershipPasswordFormat.Encrypted:
                    return password == UnEncodePassword(stored, format);
                default:
                    byte[] bytes = Convert.FromBase64String(stored);
                    if (bytes.Length <= SaltSize)
                        return false;
                    byte[] salt = new byte[SaltSize];
                    Buffer.BlockCopy(bytes, 0, salt, 0, SaltSize);
                    return EncodePassword(password, format, salt) == stored;
            }
        }

        private static string NormalizeAnswer(string answer) {
            return answer.Trim().ToLowerInvariant();
        }

        #endregion

        #region Private methods

        private MembershipUser GetUser(string column, DbType dbType, object value, bool userIsOnline) {
            DbConnection conn = OpenConnection();
            try {
                UserInfo info = GetUserInfo(conn, column, dbType, value);
                if (info == null)
                    return null;
                if (userIsOnline) {
                    TouchUser(conn, info.User.ProviderUserKey);
                    info = GetUserInfo(conn, column, dbType, value);
                }
                return info.User;
            }
            catch (Exception e) {
                throw Fail(e, "GetUser");
            }
            finally {
                conn.Close();
            }
        }

        /// <summary>
        /// Reads the user with its stored password and answer; null when the name (or id) has no
        /// membership row in this application.
        /// </summary>
        private UserInfo GetUserInfo(DbConnection conn, string column, DbType dbType, object value) {
            string where = Column("u.applicationname") + " = :applicationname AND " +
                (dbType == DbType.String ? Column(column) : column) + " = :value";
            IDbCommand cmd = CreateCommand(SelectUser + where, conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, Value(ApplicationName)));
            cmd.Parameters.Add(CreateParameter("value", dbType, dbType == DbType.String ? Value((string)value) : value));
            using (IDataReader reader = cmd.ExecuteReader()) {
                if (!reader.Read())
                    return null;
                return new UserInfo(ReadUser(reader), reader.GetValue(12) as string, reader.GetValue(3) as string,
                    reader.GetValue(13) as string, (MembershipPasswordFormat)Convert.ToInt32(reader.GetValue(14)));
            }
        }

        private MembershipUser ReadUser(IDataReader reader) {
            return new MembershipUser(Name, (string)reader.GetValue(1), ReadField(reader, 0, DbType.Guid),
                reader.GetValue(2) as string, reader.GetValue(3) as string, reader.GetValue(4) as string,
                Convert.ToBoolean(reader.GetValue(5)), Convert.ToBoolean(reader.GetValue(6)),
                ReadDate(reader, 7), ReadDate(reader, 8), ReadDate(reader, 9), ReadDate(reader, 10), ReadDate(reader, 11));
        }

        private static DateTime ReadDate(IDataReader reader, int i) {
            return reader.IsDBNull(i) ? DateTime.MinValue : Convert.ToDateTime(reader.GetValue(i));
        }

        private string GetUserNameByEmail(DbConnection conn, string email) {
            IDbCommand cmd = CreateCommand("SELECT u.username FROM aspnet_users u, aspnet_membership m WHERE u.userid = m.userid AND " +
                Column("u.applicationname") + " = :applicationname AND " + (email == null ? "m.email IS NULL" : Column("m.email") + " = :email"), conn);
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, Value(ApplicationName)));
            if (email != null)
                cmd.Parameters.Add(CreateParameter("email", DbType.String, Value(email)));
            using (IDataReader reader = cmd.ExecuteReader())
                return reader.Read() ? reader.GetString(0) : null;
        }

        /// <summary>
        /// Users whose column matches the LIKE pattern (all users when column is null), ordered by
        /// name; totalRecords counts all matches, the collection holds page pageIndex only.
        /// </summary>
        private MembershipUserCollection FindUsers(string column, string pattern, int pageIndex, int pageSize, out int totalRecords) {
            if (pageIndex < 0)
                throw new ArgumentException("The pageIndex must be greater than or equal to zero.", "pageIndex");
            if (pageSize < 1)
                throw new ArgumentException("The pageSize must be greater than zero.", "pageSize");
            MembershipUserCollection users = new MembershipUserCollection();
            totalRecords = 0;
            DbConnection conn = OpenConnection();
            try {
                string where = Column("u.applicationname") + " = :applicationname";
                if (column != null)
                    where += pattern == null ? " AND " + column + " IS NULL" : " AND " + Column(column) + " LIKE :pattern";
                IDbCommand cmd = CreateCommand(SelectUser + where + " ORDER BY u.username", conn);
                cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, Value(ApplicationName)));
                if (column != null && pattern != null)
                    cmd.Parameters.Add(CreateParameter("pattern", DbType.String, Value(pattern)));
                long first = (long)pageIndex * pageSize;
                using (IDataReader reader = cmd.ExecuteReader()) {
                    while (reader.Read()) {
                        if (totalRecords >= first && totalRecords < first + pageSize)
                            users.Add(ReadUser(reader));
                        totalRecords++;
                    }
                }
            }
            catch (Exception e) {
                throw Fail(e, "FindUsers");
            }
            finally {
                conn.Close();
            }
            return users;
        }

        /// <summary>
        /// Checks the answer when the configuration requires one; a wrong answer counts as a failed
        /// answer attempt. A missing or locked-out user throws.
        /// </summary>
        private UserInfo CheckAnswer(string username, string answer, string action) {
            DbConnection conn = OpenConnection();
            try {
                UserInfo info = GetUserInfo(conn, "u.username", DbType.String, username);
                if (info == null)
                    throw new MembershipPasswordException("The supplied user name is not found.");
                if (info.User.IsLockedOut)
                    throw new MembershipPasswordException("The supplied user is locked out.");
                if (RequiresQuestionAndAnswer) {
                    if (string.IsNullOrEmpty(answer) || !CheckPassword(NormalizeAnswer(answer), info.PasswordAnswer, info.PasswordFormat)) {
                        UpdateFailureCount(conn, info.User.ProviderUserKey, true);
                        throw new MembershipPasswordException("Incorrect password answer.");
                    }
                }
                return info;
            }
            catch (MembershipPasswordException) {
                throw;
            }
            catch (Exception e) {
                throw Fail(e, action);
            }
            finally {
                conn.Close();
            }
        }

        /// <summary>
        /// Counts a failed password (or answer) attempt. A failure outside the attempt window starts
        /// a new window at 1; reaching MaxInvalidPasswordAttempts locks the user out.
        /// </summary>
        private void UpdateFailureCount(DbConnection conn, object userId, bool answer) {
            string countColumn = answer ? "failedpwdanswercount" : "failedpwdattemptcount";
            string startColumn = answer ? "failedpwdanswerwindowstart" : "failedpwdattemptwindowstart";
            IDbCommand cmd = CreateCommand("SELECT " + countColumn + ", " + startColumn + " FROM aspnet_membership WHERE userid = :userid", conn);
            cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
            int count = 0;
            DateTime start = DateTime.MinValue;
            using (IDataReader reader = cmd.ExecuteReader()) {
                if (reader.Read()) {
                    count = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0));
                    start = ReadDate(reader, 1);
                }
            }
            DateTime now = DateTime.Now;
            if (count == 0 || now > start.AddMinutes(PasswordAttemptWindow)) {
                count = 1;
                start = now;
            }
            else
                count++;
            bool lockOut = count >= MaxInvalidPasswordAttempts;
            cmd = CreateCommand("UPDATE aspnet_membership SET " + countColumn + " = :failurecount, " + startColumn + " = :windowstart" +
                (lockOut ? ", islockedout = :islockedout, lastlockoutdate = :lastlockoutdate" : "") + " WHERE userid = :userid", conn);
            cmd.Parameters.Add(CreateParameter("failurecount", DbType.Int32, count));
            cmd.Parameters.Add(CreateParameter("windowstart", DbType.DateTime, start));
            if (lockOut) {
                cmd.Parameters.Add(CreateParameter("islockedout", DbType.Boolean, true));
                cmd.Parameters.Add(CreateParameter("lastlockoutdate", DbType.DateTime, now));
            }
            cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets membership columns of the named user from triples (column, DbType, value); false
        /// when the user has no membership row.
        /// </summary>
        private bool UpdateMembership(string username, string action, params object[] values) {
            DbConnection conn = OpenConnection();
            try {
                UserInfo info = GetUserInfo(conn, "u.username", DbType.String, username);
                if (info == null)
                    return false;
                List<string> sets = new List<string>();
                for (int i = 0; i < values.Length; i += 3)
                    sets.Add((string)values[i] + " = :" + (string)values[i]);
                IDbCommand cmd = CreateCommand("UPDATE aspnet_membership SET " + string.Join(", ", sets.ToArray()) + " WHERE userid = :userid", conn);
                for (int i = 0; i < values.Length; i += 3)
                    cmd.Parameters.Add(CreateParameter((string)values[i], (DbType)values[i + 1], values[i + 2]));
                cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, info.User.ProviderUserKey));
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception e) {
                throw Fail(e, action);
            }
            finally {
                conn.Close();
            }
        }

        private void TouchUser(DbConnection conn, object userId) {
            IDbCommand cmd = CreateCommand("UPDATE aspnet_users SET lastactivitydate = :lastactivitydate WHERE userid = :userid", conn);
            cmd.Parameters.Add(CreateParameter("lastactivitydate", DbType.DateTime, DateTime.Now));
            cmd.Parameters.Add(CreateParameter("userid", DbType.Guid, userId));
            cmd.ExecuteNonQuery();
        }

        private bool NamesEqual(string a, string b) {
            return string.Equals(a, b, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Column as compared: wrapped in LOWER() unless the provider is case-sensitive. Value
        /// lowers the compared value to match.
        /// </summary>
        private string Column(string column) {
            return caseSensitive ? column : "LOWER(" + column + ")";
        }

        private string Value(string value) {
            return caseSensitive || value == null ? value : value.ToLower();
        }

        private static object DbValue(object value) {
            return value ?? DBNull.Value;
        }

        private DbConnection OpenConnection() {
            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            return conn;
        }

        private static DbTransaction BeginTransaction(DbConnection conn) {
            // Inside a distributed transaction no local one is started.
            DbConnectionBase connection = conn as DbConnectionBase;
            if (connection != null && connection.InDistributedTransaction)
                return null;
            return conn.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Argument, provider and password exceptions pass as they are; any other is logged when
        /// asked and wrapped with the generic message.
        /// </summary>
        private Exception Fail(Exception e, string action) {
            if (e is ProviderException || e is ArgumentException || e is MembershipPasswordException || e is NotSupportedException)
                return e;
            if (WriteExceptionsToEventLog)
                WriteToEventLog(e, action);
            return new ProviderException(ApplicationExceptionText, e);
        }

        private void WriteToEventLog(Exception e, string action) {
            EventLog log = new EventLog();
            log.Source = defaultName;
            log.Log = "Application";
            log.WriteEntry("An exception occurred communicating with the data source.\n\nAction: " + action + "\n\nException: " + e.ToString());
        }

        private DbCommand CreateCommand(string commandText, DbConnection conn) {
            DbCommand cmd = provider.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = commandText.Replace(":", GetParameterPlaceHolder());
            return cmd;
        }

        private DbParameter CreateParameter(string name, DbType dbType, object value) {
            DbParameter param = provider.CreateParameter();
            param.ParameterName = FormatParameterName(name);
            ApplyParameterInfo(param, dbType, value);
            return param;
        }

        protected virtual object ReadField(IDataReader reader, int i, DbType dbType) {
            return reader.GetValue(i);
        }

        protected virtual void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value) {
            parameter.DbType = dbType;
            parameter.Value = value;
        }

        protected virtual string GetParameterPlaceHolder() {
            return ":";
        }

        protected virtual string FormatParameterName(string name) {
            return name;
        }

        #endregion
    }
}
