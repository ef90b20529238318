namespace Devart.Common.Entity
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// "Item IN (values)": a property compared with a list of constants, built when equality
    /// comparisons joined by OR are collected (ConditionNormalizer) and when batched commands share
    /// one filter.
    /// </summary>
    internal class ConstantGroup : DbExpression2
    {
        private readonly List<DbExpression2> values = new List<DbExpression2>();

        public ConstantGroup()
            : this(ExpressionKind2.ConstantGroup)
        {
        }

        protected ConstantGroup(ExpressionKind2 kind)
            : base(kind)
        {
        }

        /// <summary>
        /// The compared expression, a property reference where the group was collected.
        /// </summary>
        public DbExpression2 Item { get; set; }

        public DbExpression2 Instance
        {
            get { return Item; }
        }

        public DbExpression2 GetInstance()
        {
            return Item;
        }

        public void SetItem(DbExpression2 value)
        {
            Item = value;
        }

        public PropertyReference GetProperty()
        {
            return Item as PropertyReference;
        }

        public void SetProperty(PropertyReference value)
        {
            Item = value;
        }

        public List<DbExpression2> Values
        {
            get { return values; }
        }

        public List<DbExpression2> List
        {
            get { return values; }
        }

        public List<DbExpression2> Items
        {
            get { return values; }
        }

        public List<DbExpression2> GetValues()
        {
            return values;
        }

        public List<DbExpression2> GetArguments()
        {
            return values;
        }

        public IEnumerable<ConstantExpression> GetConstants()
        {
            return values.OfType<ConstantExpression>();
        }

        /// <summary>
        /// Value type of the listed constants (of the first one; the collector admits one type only).
        /// </summary>
        public PrimitiveKind GetElementType()
        {
            ValueNodeBase first = values.FirstOrDefault() as ValueNodeBase;
            return first == null ? default(PrimitiveKind) : first.GetValueType();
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
