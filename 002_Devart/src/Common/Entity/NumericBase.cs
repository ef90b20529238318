/*
 * Attaches one NumericSpec to a schema action. The spec is null until SetSpec is called, so
 * readers must handle a missing spec.
 */
namespace Devart.Common.Entity
{
    internal abstract class NumericBase : SchemaAction
    {
        private NumericSpec spec;
        
        protected NumericBase(ActionKind kind) : base(kind)
        {
        }
        #region Properties
        public NumericSpec GetSpec()
        {
            return spec;
        }

        public void SetSpec(NumericSpec value)
        {
            spec = value;
        }
        #endregion
    }
}
