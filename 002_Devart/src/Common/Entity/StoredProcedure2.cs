/*
 * Function definition describing a stored procedure by schema, command text, read-only flag and
 * alias. Each of the four is a settable property and is also exposed through an explicit
 * IProcedureDefinition getter that returns the same field. Instances come only from Create,
 * because the constructor is private, and they start with all four values at their defaults.
 * Parameters views the inherited Arguments as DbParameter2 values, and Visit, Accept and Rewrite
 * call back into the visitor or rewriter with this node.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
    internal sealed class StoredProcedure2 : FunctionDefinition2, IProcedureDefinition
    {
        private string schema;
        private string commandText;
        private bool isReadOnly;
        private string alias;

        /// <summary>
        /// Private, so Create is the only way to obtain an instance.
        /// </summary>
        private StoredProcedure2()
        {
        }

        public static StoredProcedure2 Create()
        {
            return new StoredProcedure2();
        }

        public string Schema
        {
            get
            {
                return schema;
            }

            set
            {
                schema = value;
            }
        }

        /// <summary>
        /// Explicit interface members like this are reachable only through an IProcedureDefinition
        /// reference; each one returns the matching property.
        /// </summary>
        string IProcedureDefinition.GetSchema()
        {
            return this.Schema;
        }

        public string CommandText
        {
            get
            {
                return commandText;
            }

            set
            {
                commandText = value;
            }
        }

        string IProcedureDefinition.GetCommandText()
        {
            return this.CommandText;
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }

            set
            {
                isReadOnly = value;
            }
        }

        bool IProcedureDefinition.GetIsReadOnly()
        {
            return this.IsReadOnly;
        }

        public string Alias
        {
            get
            {
                return alias;
            }

            set
            {
                alias = value;
            }
        }

        string IProcedureDefinition.GetAlias()
        {
            return this.Alias;
        }

        /// <summary>
        /// Returns the arguments as parameter references.
        /// </summary>
        public IEnumerable<DbParameter2> Parameters
        {
            get
            {
                // Each argument is cast lazily during enumeration. An argument that is not a
                // DbParameter2 throws InvalidCastException when enumeration reaches it, not when
                // the property is read.
                return Arguments.Select(argument => (DbParameter2)argument);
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
