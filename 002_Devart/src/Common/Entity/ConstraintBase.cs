/*
 * Adds an alias string to a schema action. The constructor is public, but the class is abstract,
 * so it runs only through a subclass.
 */
namespace Devart.Common.Entity
{
    using System.Data.Common;

    internal abstract class ConstraintBase : SchemaAction
    {
        public ConstraintBase(ActionKind kind)
            : base(kind)
        {

        }

        #region Properties

        private string alias;

        public string GetAlias()
        {
            return alias;
        }

        public void SetAlias(string value)
        {
            alias = value;
        }

        #endregion
    }
}
