/*
 * Defines the node types for a query tree and a helper that turns any node into a typed
 * expression. VariableReference pairs an expression with either a plain name or a
 * variable-reference expression. NewInstanceExpression holds a list of such references, and
 * QueryCommandTree holds the root expression, the parameter bindings and a result limit.
 * NewInstanceExpression, UnionAllExpression and NullExpression each override three Accept
 * overloads so that visitors reach the matching Visit overload. ExpressionCaster keeps one shared
 * cast visitor for nodes that are not already typed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;

namespace Devart.Common.Entity
{
    /// <summary>
    /// The name can come from two sources: the Variable expression when one is set, otherwise the
    /// stored string.
    /// </summary>
    internal class VariableReference
    {
        /// <summary>
        /// Read only while variable is null; once a Variable is set, the getter ignores this field.
        /// </summary>
        private String variableName;
        private ExpressionNode expression;
        private VariableReferenceExpression variable;

        public VariableReference(ExpressionNode expression, String variableName)
        {
            Expression = expression;
            this.variableName = variableName;
        }

        /// <summary>
        /// With this constructor variableName stays null, so VariableName reports the variable's
        /// own name and cannot be assigned.
        /// </summary>
        public VariableReference(ExpressionNode expression, VariableReferenceExpression variable)
        {
            Expression = expression;
            Variable = variable;
        }

        public ExpressionNode Expression
        {
            get => expression;

            set => expression = value;
        }

        /// <summary>
        /// The setter accepts null, after which VariableName falls back to the stored string (null
        /// if the other constructor was not used).
        /// </summary>
        public VariableReferenceExpression Variable
        {
            get => variable;

            set => variable = value;
        }

        public String VariableName
        {
            get
            {
                if (Variable != null)
                    return Variable.GetVariableName();
                return variableName;
            }
            set
            {
                // Without this guard, assigning a name while Variable is set would change a field
                // that the getter never reads.
                if (Variable != null)
                    throw new InvalidOperationException("DbVariableReferenceExpression exists");
                variableName = value;
            }
        }
    }

    internal class NewInstanceExpression : ExpressionNode
    {
        /// <summary>
        /// The list passed in is stored by reference, so changes made through GetArguments or by
        /// the caller's list alter this node's arguments.
        /// </summary>
        private List<VariableReference> arguments;

        /// <summary>
        /// Starts with an empty list, so GetArguments on a node built this way never returns null.
        /// </summary>
        public NewInstanceExpression()
            : this(new List<VariableReference>())
        {
        }

        public NewInstanceExpression(List<VariableReference> arguments)
            : base(DbExpressionKind.NewInstance)
        {
            SetArguments(arguments);
        }

        public List<VariableReference> GetArguments()
        {
            return arguments;
        }

        private void SetArguments(List<VariableReference> value)
        {
            arguments = value;
        }

        /// <summary>
        /// Double dispatch: the static type of this picks the visitor's NewInstanceExpression
        /// overload.
        /// </summary>
        public override void Accept(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResult Accept<TResult>(ExpressionVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// The node returned is whatever the visitor produces, which may be a different node from
        /// this one.
        /// </summary>
        public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
        {
            return visitor.Visit(this);
        }
    }

    internal class QueryCommandTree : CommandTreeBase
    {
        private ExpressionNode expression;
        private List<ParameterReferenceExpression> bindings;
        /// <summary>
        /// Stays 0 unless SetResultLimit is called; the constructor never sets it.
        /// </summary>
        private int resultLimit;

        public QueryCommandTree(ExpressionNode expression, List<ParameterReferenceExpression> bindings)
        {
            SetExpression(expression);
            SetBindings(bindings);
        }

        public ExpressionNode GetExpression()
        {
            return expression;
        }

        public void SetExpression(ExpressionNode value)
        {
            expression = value;
        }

        public List<ParameterReferenceExpression> GetBindings()
        {
            return bindings;
        }

        private void SetBindings(List<ParameterReferenceExpression> value)
        {
            bindings = value;
        }

        public override DbCommandTreeKind Kind
        {
            get { return DbCommandTreeKind.Query; }
        }

        public int GetResultLimit()
        {
            return resultLimit;
        }

        public void SetResultLimit(int value)
        {
            resultLimit = value;
        }
    }

    internal class UnionAllExpression : BinaryExpression
    {
        /// <summary>
        /// Null until SetRowConstructor is called, because the constructor takes only the two
        /// operands.
        /// </summary>
        private NewInstanceExpression rowConstructor;

        public UnionAllExpression(ExpressionNode left, ExpressionNode right)
            : base(DbExpressionKind.UnionAll, left, right)
        {
        }

        public NewInstanceExpression GetRowConstructor()
        {
            return rowConstructor;
        }

        public void SetRowConstructor(NewInstanceExpression value)
        {
            rowConstructor = value;
        }

        public override void Accept(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResult Accept<TResult>(ExpressionVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
        {
            return visitor.Visit(this);
        }
    }

    internal class NullExpression : TypedValueExpression
    {
	    /// <summary>
	    /// Chains to the three-argument constructor, using PrimitiveTypeKind.Default and
	    /// TypedValueExpression.DefaultSize.
	    /// </summary>
	    public NullExpression()
            : this(PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize)
        {
        }

        public NullExpression(PrimitiveTypeKind typeKind)
            : this(typeKind, TypedValueExpression.DefaultSize)
        {
        }

        public NullExpression(PrimitiveTypeKind typeKind, Int32 size)
            : base(DbExpressionKind.Null, typeKind, size)
        {
        }

        public override void Accept(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResult Accept<TResult>(ExpressionVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
        {
            return visitor.Visit(this);
        }
    }

    internal static partial class ExpressionCaster
    {
        /// <summary>
        /// One instance is created by the static constructor and reused by every Convert call.
        /// </summary>
        private static CastVisitor castVisitor;

        static ExpressionCaster()
        {
            castVisitor = new CastVisitor();
        }

        /// <summary>
        /// Null input gives null, and a node that is already a TypedExpression is returned
        /// unchanged without visiting. Any other node, such as a NewInstanceExpression, goes
        /// through castVisitor, and its result is returned as is.
        /// </summary>
        public static TypedExpression Convert(ExpressionNode node)
        {
            if (node == null)
                return null;

            var typed = node as TypedExpression;
            if (typed != null)
                return typed;

            return node.Accept<TypedExpression>(castVisitor);
        }
    }
}
