/*
 * Command definition pairing a stored procedure with an arguments expression. It reports
 * OutputParameters as its return mode, and the constructor is internal to the assembly.
 */
namespace Devart.Common.Entity
{
    internal class StoredProcedureCall : CommandDefinition
    {
        private StoredProcedure2 procedure;
        private DbExpression2 arguments;

        internal StoredProcedureCall(StoredProcedure2 procedure, DbExpression2 arguments)
        {
            this.Procedure = procedure;
            this.Arguments = arguments;
        }

        public StoredProcedure2 Procedure
        {
            get
            {
                return procedure;
            }

            set
            {
                procedure = value;
            }
        }

        public DbExpression2 Arguments
        {
            get
            {
                return arguments;
            }

            set
            {
                arguments = value;
            }
        }

        public override ReturnMode Kind
        {
            get
            {
                return ReturnMode.OutputParameters;
            }
        }

        /// <summary>
        /// Here IsReadOnly only reports whether an arguments expression is present. It is not a
        /// filter.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                // For example, a call built with arguments null reports false, and any non-null
                // arguments expression reports true, whatever the procedure's own IsReadOnly is.
                return this.Arguments != null;
            }
        }
    }
}
