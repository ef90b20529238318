/*
 * Binds an expression to a variable that is identified either by a plain name or by a
 * VariableReference node. When a reference is present it takes precedence: VariableName reads the
 * reference's Name and refuses to be set.
 */
using System;

namespace Devart.Common.Entity
{
    internal class VariableBinding
    {
        private string variableName;
        private DbExpression2 expression;
        private VariableReference variable;

        public VariableBinding(DbExpression2 expression, string variableName)
        {
            Expression = expression;
            // Assigned to the field directly; Variable stays null, so VariableName returns this
            // string.
            this.variableName = variableName;
        }

        /// <summary>
        /// Here the stored name stays null, and the name comes from the reference on each read.
        /// </summary>
        public VariableBinding(DbExpression2 expression, VariableReference variable)
        {
            Expression = expression;
            Variable = variable;
        }

        public DbExpression2 Expression
        {
            get
            {
                return expression;
            }

            set
            {
                expression = value;
            }
        }

        public VariableReference Variable
        {
            get
            {
                return variable;
            }

            set
            {
                variable = value;
            }
        }

        public string VariableName
        {
            get
            {
                if (Variable != null)
                {
                    return Variable.Name;
                }
                return variableName;
            }

            set
            {
                // Setting the name while a reference exists throws InvalidOperationException, so a
                // stored name cannot be set over an existing reference.
                if (Variable != null)
                {
                    throw new InvalidOperationException("DbVariableReferenceExpression exists");
                }
                variableName = value;
            }
        }
    }
}
