namespace Devart.Data.Oracle.Web.Providers
{
    using System;
    using System.Data;
    using System.Data.Common;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides user profile services for an ASP.NET web application.
    /// </summary>
    public class OracleProfileProvider : DbProfileProvider
    {
        /// <summary>
        /// Creates a new instance of the <see cref="OracleProfileProvider"/> class.
        /// </summary>
        public OracleProfileProvider() : base("OracleProfileProvider", "dotConnect for Oracle profile provider", OracleProviderFactory.Instance)
        {
        }

        /// <summary>
        /// Gets a new instance of the <see cref="OracleUsersProvider"/> class.
        /// </summary>
        public override DbUsersProvider GetUsersProvider()
        {
            // The users provider shares this provider's application name.
            return new OracleUsersProvider(this, OracleProviderFactory.Instance, ApplicationName);
        }

        /// <summary>
        /// Reads the value out of the supplied <see cref="IDataReader"/>.
        /// </summary>
        /// <param name="reader">An <see cref="IDataReader"/> object.</param>
        /// <param name="i">The integer offset to read the field.</param>
        /// <param name="dbType">A value from the <see cref="DbType"/> enumeration.</param>
        protected override object ReadField(IDataReader reader, int i, DbType dbType)
        {
            switch(dbType)
            {
                case DbType.Guid:
                    // Guids stored as RAW are rebuilt from their bytes. DBNull gives null, and the
                    // constructor then throws.
                    byte[] guidBytes = reader.GetValue(i) as byte[];
                    return new Guid(guidBytes);
                default:
                    return reader.GetValue(i);
            }
        }

        /// <summary>
        /// Sets the <see cref="OracleParameter.OracleDbType"/> of the parameter value.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            OracleParameter orParameter = (OracleParameter)parameter;
            switch(dbType)
            {
                case DbType.DateTime:
                    orParameter.OracleDbType = OracleDbType.TimeStamp;
                    break;
                case DbType.Binary:
                    // BLOB, as the profile table's columns: bound as LONG, a byte[] went in as its text.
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
}
