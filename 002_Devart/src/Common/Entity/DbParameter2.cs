namespace Devart.Common.Entity
{
    /// <summary>
    /// Node that refers to a named command parameter. Its node kind is always ParameterReference.
    /// </summary>
    internal class DbParameter2 : ValueNodeBase
    {
        private string parameterName;
        private ParameterMode mode;
        private bool isReplaceable;
        private bool isQuoted;

        /// <summary>
        /// Initializes a new instance of the parameter reference class.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        public DbParameter2(string parameterName) : this(parameterName, PrimitiveKind.Unknown, ValueNodeBase.DefaultFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the parameter reference class for the specified type.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="resultType">The type of result.</param>
        public DbParameter2(string parameterName, PrimitiveKind resultType) : this(parameterName, resultType, ValueNodeBase.DefaultFlags)
        {
        }

        /// <summary>
        /// Initializes a new instance of the parameter reference class.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="resultType">The type of result.</param>
        /// <param name="discriminator">The discriminator.</param>
        public DbParameter2(string parameterName, PrimitiveKind resultType, int discriminator) : base(ExpressionKind2.ParameterReference, resultType, discriminator)
        {
            // The name is stored as given, with no null or format check.
            ParameterName = parameterName;
        }

        /// <summary>
        /// Gets or sets the name of the parameter that is being referenced.
        /// 
        /// </summary>
        public string ParameterName
        {
            get
            {
                return parameterName;
            }

            set
            {
                parameterName = value;
            }
        }

        /// <summary>
        /// Gets or sets the mode of the parameter that is being referenced.
        /// 
        /// </summary>
        public ParameterMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Get or set whether the value of this parameter may be substituted by the provider if it is possible for the reference to the parameter to be safely removed from the command tree without altering its meaning.
        /// 
        ///             Set to false by default.
        ///             
        /// </summary>
        public bool IsReplaceable
        {
            get
            {
                return isReplaceable;
            }

            set
            {
                isReplaceable = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the parameter is already quoted in the command tree ([ ]). Set to false by default.
        /// 
        /// </summary>
        public bool IsQuoted
        {
            get
            {
                return isQuoted;
            }

            set
            {
                isQuoted = value;
            }
        }

        /// <summary>
        /// Each of the three dispatch methods passes this exact type to the visitor. That way, the
        /// visitor and rewriter overloads for DbParameter2 are the ones that get chosen.
        /// </summary>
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
