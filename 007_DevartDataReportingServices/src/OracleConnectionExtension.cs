using System.Data;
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

        public override Microsoft.ReportingServices.DataProcessing.IDbCommand CreateCommand()
        {
            return new OracleCommandAnalyzer(GetUnderlyingConnection().CreateCommand());
        }

        /// <summary>
        /// The analyzer's own scan (DbCommandWrapper.GetInputParameters, called non-virtually) reads the
        /// arguments that the provider's command derives when a stored procedure's text is set, and
        /// OracleCommand derives none: a stored procedure's input arguments come from
        /// OracleCommandBuilder.DeriveParameters, on a copy of the command.
        /// </summary>
        private sealed class OracleCommandAnalyzer : DbCommandAnalyzer
        {
            public OracleCommandAnalyzer(IDbCommand command)
                : base(command)
            {
            }

            public override Microsoft.ReportingServices.DataProcessing.IDataParameterCollection GetParameters()
            {
                if (GetUnderlyingCommand().CommandType != CommandType.StoredProcedure)
                    return base.GetParameters();
                Microsoft.ReportingServices.DataProcessing.IDataParameterCollection parameters = new ParameterCollection();
                using (OracleCommand command = (OracleCommand)((OracleCommand)GetUnderlyingCommand()).Clone())
                {
                    OracleCommandBuilder.DeriveParameters(command);
                    foreach (OracleParameter parameter in command.Parameters)
                        if (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput)
                            parameters.Add(new ParameterWrapper(parameter));
                }
                return parameters;
            }
        }
    }
}
