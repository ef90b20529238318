/*
 * Supplies the Oracle-specific objects that the base provider services ask for: each of the three
 * Create overrides returns a new instance of an Oracle class. The private constructor means
 * outside code reaches the single shared object through the static Instance field.
 */
namespace Devart.Data.Oracle.Entity
{
    internal class OracleProviderServices2 : Common.Entity.ProviderServicesBase
    {
        #region constructor
        private OracleProviderServices2()
        {
        }
        #endregion

        #region methods
        internal override Common.Entity.SchemaFactory CreateSchemaFactory()
        {
            return new OracleTableDefinition();
        }

        internal override Common.Entity.ActionDefinition CreateManifestLoader()
        {
            return new OracleNamedText();
        }

        internal override Common.Entity.FunctionLoader CreateFunctionLoader()
        {
            return new OracleIndexDefinition();
        }
        #endregion

        #region singleton implementation

        internal static OracleProviderServices2 Instance = new OracleProviderServices2();
        #endregion
    }
}
