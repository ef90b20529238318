namespace Devart.Data.Oracle.Web.Providers
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Web.Security;
    using Devart.Common.Web.Providers;

    /// <summary>
    /// Provides a role provider for dotConnect for Oracle.
    /// </summary>
    public class OracleRoleProvider : DbRoleProvider
    {
        /// <summary>
        /// Creates and initializes a new instance of the OracleRoleProvider class.
        /// </summary>
        public OracleRoleProvider() : 
            base("OracleRoleProvider","dotConnect for Oracle Role provider", OracleProviderFactory.Instance)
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
        /// Applies additional parameters to the parameter instance.
        /// </summary>
        /// <param name="parameter">The parameter to set.</param>
        /// <param name="dbType">Data type of the <paramref name="parameter"/>.</param>
        /// <param name="value">Parameter value.</param>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            // Same type mapping as the membership side: TIMESTAMP for dates, BLOB for binary data,
            // RAW for Guids.
            OracleParameter orParameter = (OracleParameter)parameter;
            switch(dbType)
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
            // A null value leaves Value unset, which keeps the Guid cast from throwing on null.
            if (value != null)
            {
                switch (dbType)
                {
                    case DbType.Guid:
                        orParameter.Value = ((Guid)value).ToByteArray();
                        break;
                    default:
                        orParameter.Value = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the value from the data reader.
        /// </summary>
        /// <param name="reader">The IDataReader used to read the value.</param>
        /// <param name="i">The index of the column to read.</param>
        /// <param name="dbType">The <see cref="DbType"/> of the column being read.</param>
        /// <returns>The value of the specified column in the result set.</returns>
        protected override object ReadField(IDataReader reader, int i, DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Guid:
                    // A RAW column is turned back into a Guid. A null column makes the constructor
                    // throw.
                    byte[] guidBytes = reader.GetValue(i) as byte[];
                    return new Guid(guidBytes);
                default:
                    return reader.GetValue(i);
            }
        }
    }
}
