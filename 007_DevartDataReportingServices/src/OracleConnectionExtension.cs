using Devart.Data.Oracle;

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// The data extension the Report Server loads by type name: a connection to Oracle through
    /// Devart.Data.Oracle, with the commands, readers and transactions of the wrappers.
    /// </summary>
    public sealed class OracleConnectionExtension : DbConnectionWrapper
    {
        public OracleConnectionExtension()
            : base(new OracleConnection())
        {
        }

        public override string LocalizedName
        {
            get { return "Oracle"; }
        }
    }
}
