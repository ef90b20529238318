/*
 * Holds an expression node made of a list of child DbExpression2 nodes paired with a ScopedSource
 * context, and sends visitors and rewriters to their CompositeExpression overloads.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
    internal class CompositeExpression : DbExpression2
    {
        private ScopedSource context;
        private List<DbExpression2> children;

        /// <summary>
        /// Tags the node with ExpressionKind2.a5 through the base constructor and stores both
        /// arguments as given, with no null check. The list is held by reference, so the caller's
        /// later edits show through GetChildren.
        /// </summary>
        public CompositeExpression(ScopedSource context, List<DbExpression2> children)
            : base(ExpressionKind2.a5)
        {
            SetContext(context);
            SetChildren(children);
        }

        public ScopedSource GetContext()
        {
            return context;
        }

        public void SetContext(ScopedSource value)
        {
            context = value;
        }

        public List<DbExpression2> GetChildren()
        {
            return children;
        }

        public void SetChildren(List<DbExpression2> value)
        {
            children = value;
        }

        /// <summary>
        /// Visit, Accept and Rewrite each call the visitor overload for CompositeExpression.
        /// Rewrite returns whatever the rewriter gives back, which need not be this node.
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
