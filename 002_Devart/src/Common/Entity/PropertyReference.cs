using System;

namespace Devart.Common.Entity
{
    /// <summary>
    /// Represents a reference to property (data field). An instance of this class always has a property name and may have an instance expression. For example, the expression Customer.Name is a property reference, with Customer being the instance expression and Name the property name.
    /// 
    /// </summary>
    internal class PropertyReference : ValueNodeBase
    {
        private DbExpression2 instance;
        private string propertyName;
        private bool isNullable;

        /// <summary>
        /// Initializes a new instance of the PropertyReference class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="instance">The expression defining the instance.</param>
        public PropertyReference(string propertyName, DbExpression2 instance) : this(propertyName, instance, PrimitiveKind.Unknown, ValueNodeBase.DefaultFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyReference class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="instance">The expression defining the instance.</param>
        /// <param name="resultType">The type of result.</param>
        public PropertyReference(string propertyName, DbExpression2 instance, PrimitiveKind resultType) : this(propertyName, instance, resultType, ValueNodeBase.DefaultFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyReference class.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="instance">The expression defining the instance.</param>
        /// <param name="resultType">The type of result.</param>
        /// <param name="discriminator">The discriminator.</param>
        public PropertyReference(string propertyName, DbExpression2 instance, PrimitiveKind resultType, int discriminator) : base(ExpressionKind2.Property, resultType, discriminator)
        {
            this.PropertyName = propertyName;
            this.Instance = instance;
        }

        /// <summary>
        /// The expression defining the instance to which the property belongs. If it is empty, then this is a reference to a schema property.
        /// 
        /// </summary>
        public DbExpression2 Instance
        {
            get
            {
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Converts a property reference to a KeyValuePair{string, DbExpression2} containing the property name and property expression.
        /// 
        /// </summary>
        /// <param name="value">The property reference to convert.</param>
        /// <returns>A KeyValuePair{String, DbExpression2} with key = PropertyName and value = the property reference.</returns>
        /// <exception cref="T:System.ArgumentNullException">value is null.</exception>
        public static System.Collections.Generic.KeyValuePair<string, DbExpression2> ToKeyValue(PropertyReference value)
        {
            // Guards the static form. AsKeyValue itself needs no check because it runs on this
            // instance.
            if (value == null)
            {
                throw new System.ArgumentNullException("value");
            }
            return value.AsKeyValue();
        }

        /// <summary>
        /// Returns an instance of KeyValuePair{string,DbExpression2} created from this property reference.
        /// </summary>
        /// <returns>A KeyValuePair{String, DbExpression2} with key = PropertyName and value = this instance.</returns>
        public System.Collections.Generic.KeyValuePair<string, DbExpression2> AsKeyValue()
        {
            // The key is PropertyName and the value is the reference itself, not its instance. For
            // example, Customer.Name gives the pair ("Name", this node).
            return new System.Collections.Generic.KeyValuePair<string, DbExpression2>(PropertyName, (DbExpression2)this);
        }

        /// <summary>
        /// True if the property can have null values.
        /// 
        /// </summary>
        public bool IsNullable
        {
            get
            {
                return isNullable;
            }

            set
            {
                isNullable = value;
            }
        }

        /// <summary>
        /// The property name.
        /// 
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }

            set
            {
                this.propertyName = value;
            }
        }

        /// <summary>
        /// Gets the name of the owner (the parent).
        /// 
        /// </summary>
        /// <value>
        /// The name of the owner.
        /// </value>
        public string Owner
        {
            // Null means there is no instance at all. An instance that is neither a variable nor a
            // property gives an empty string, not null.
            get
            {
                if (this.Instance == null)
                {
                    return null;
                }
                System.Text.StringBuilder builder = new System.Text.StringBuilder(100);
                // Only the immediate owner's name is used. For a.b.c, the owner is "b", not "a.b".
                if (this.Instance.IsKind(ExpressionKind2.VariableReference))
                {
                    VariableReference variable = (VariableReference)this.Instance;
                    builder.Append(variable.Name);
                }
                else if (this.Instance.IsKind(ExpressionKind2.Property))
                {
                    PropertyReference property = (PropertyReference)this.Instance;
                    builder.Append(property.PropertyName);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Gives "owner.name" when an owner name is present. Without an instance it gives just the
        /// name.
        /// </summary>
        public string Identity
        {
            get
            {
                if (this.Instance == null)
                {
                    return this.PropertyName;
                }
                System.Text.StringBuilder builder = new System.Text.StringBuilder(100);
                string owner = this.Owner;
                // If the owner is empty, for example when the instance is neither a variable nor a
                // property, the dot is left out. Then only the property name is returned, for
                // example "Name".
                if (!string.IsNullOrEmpty(owner))
                {
                    builder.Append(owner);
                    builder.Append('.');
                }
                builder.Append(this.PropertyName);
                return builder.ToString();
            }
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
