/*
 * Represents a table column as a property reference owned by an EntityTableDefinition, with key,
 * identity, computed and default-value settings that callers assign after construction. Visitors
 * receive it as a plain PropertyReference.
 */
namespace Devart.Common.Entity
{
    internal class ColumnProperty : PropertyReference
    {
        private bool isPrimaryKey;
        private bool isIdentity;
        private bool isComputed;
        private string defaultValue;

        public ColumnProperty(string name, EntityTableDefinition table)
            : base(name, table)
        {
        }

        public bool IsPrimaryKey
        {
            get { return this.isPrimaryKey; }
            set { this.isPrimaryKey = value; }
        }

        public bool IsIdentity
        {
            get { return this.isIdentity; }
            set { this.isIdentity = value; }
        }

        public bool IsComputed
        {
            get { return this.isComputed; }
            set { this.isComputed = value; }
        }

        public string DefaultValue
        {
            get { return this.defaultValue; }
            set { this.defaultValue = value; }
        }

        public bool IsExpression
        {
            // True when either flag is set, e.g. IsIdentity false and IsComputed true gives true.
            get { return this.IsIdentity || this.IsComputed; }
        }

        /// <summary>
        /// Hides the base Instance with a typed view; the cast throws InvalidCastException if the
        /// base holds anything other than an EntityTableDefinition.
        /// </summary>
        public new EntityTableDefinition Instance
        {
            get { return (EntityTableDefinition)base.Instance; }
        }

        /// <summary>
        /// Passes this column to the given visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Visit(VoidExpressionVisitor visitor)
        {
            // The cast selects the visitor's PropertyReference overload, so columns are visited
            // like any other property.
            visitor.Visit((PropertyReference)this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            // Same dispatch as Visit, returning the visitor's result.
            return visitor.Visit((PropertyReference)this);
        }
    }
}
