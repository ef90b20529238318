/*
 * Turns the predicate of a metadata query into Oracle SQL text and defines the expression nodes
 * that such trees can contain. OracleSqlGenerator2 walks a predicate tree through the visitor
 * overloads. Property references become text taken from a list of identifier mappings, parameter
 * references become inlined literal values, and comparisons on CatalogName collapse to an
 * always-false condition. Every other node kind it overrides is rejected with a
 * NotSupportedException. ColumnMetadata and the node classes at the end each hold their operands
 * and route visitors back to the matching Visit overload through their Accept methods.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Data.Entity.Core.Common.CommandTrees;

using Devart.Common.Entity;

namespace Devart.Common.Entity
{
	#region property
	/// <summary>
	/// A property expression that also carries column facts (key, identity, computed, default
	/// value) about the table it belongs to.
	/// </summary>
	internal class ColumnMetadata : PropertyExpression
	{
		#region .ctor

		public ColumnMetadata(string catalogName, TableDefinition instance)
			: base(catalogName, instance)
		{
		}

		#endregion

		#region accessors.public

		public bool IsPrimaryKey { get; set; }
		public bool IsIdentity { get; set; }
		public bool IsComputed { get; set; }
		public string DefaultValue { get; set; }
		/// <summary>
		/// A column counts as an expression column when it is an identity or a computed column;
		/// either flag alone is enough.
		/// </summary>
		public bool IsExpression => IsIdentity || IsComputed;
		/// <summary>
		/// Casts the base instance back to TableDefinition; the cast throws InvalidCastException if
		/// the base ever holds an object of another type.
		/// </summary>
		public TableDefinition Instance => (TableDefinition) base.Instance;

		#endregion

		#region factory methods

		#region visitor overrides

		/// <summary>
		/// Double dispatch: calling Visit with this typed reference makes the visitor pick its
		/// ColumnMetadata overload instead of a more general one.
		/// </summary>
		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#endregion
	}

	#endregion
}

namespace Devart.Data.Oracle.Entity
{
	#region OracleSqlGenerator2

	/// <summary>
	/// Translates only the small set of nodes that a metadata filter needs: property references,
	/// parameter references, equality and LIKE. The remaining overridden node kinds throw.
	/// </summary>
	internal class OracleSqlGenerator2 : OracleSqlGenerator
	{
		#region .ctor

		/// <summary>
		/// The owner cache belongs to this instance. An ordinal bound to an owner on one call stays
		/// bound for every later call on the same generator.
		/// </summary>
		public OracleSqlGenerator2(DbParameterCollection commandParameters, List<DbIdentifier> metadataParameters, CommandContext context)
			: base(context)
		{
			ownerCache = new Dictionary<int, string>();

			this.parameters = commandParameters;
			this.metadataMappings = metadataParameters;
		}

		/// <summary>
		/// Returns the SQL text for a predicate by visiting it into a fragment and writing that
		/// fragment through an indenting writer into a string builder.
		/// </summary>
		public string GenerateSql(ExpressionNode expression)
		{
			// A top-level NotExpression is unwrapped, so only its operand is translated and no
			// negation appears in the returned text.
			if (expression is NotExpression queryNode)
				expression = queryNode.GetOperand();
			SqlFragment targetSqlQuery = expression.Accept<SqlFragment>(this);
			StringBuilder targetCommandText = new StringBuilder(1024);
			// The writer is disposed before ToString is called, so all of the fragment's output
			// has been written to the builder by then.
			using (IndentingWriter sqlBuilder = new IndentingWriter(targetCommandText))
				targetSqlQuery.WriteTo(sqlBuilder, this);
			return targetCommandText.ToString();
		}

		#endregion

		#region fields

		/// <summary>
		/// Source of the values that parameter references are replaced with, looked up by name.
		/// </summary>
		private DbParameterCollection parameters;
		/// <summary>
		/// Each entry maps a property name (Category) to the SQL text (Text) that replaces it, with
		/// an Ordinal that ties the entry to one owner.
		/// </summary>
		private List<DbIdentifier> metadataMappings;
		/// <summary>
		/// Maps a mapping's ordinal to the first owner seen for it, so later properties with the
		/// same ordinal must come from that owner.
		/// </summary>
		private Dictionary<int, string> ownerCache;

		#endregion

		#region methods

		/// <summary>
		/// Picks the first mapping whose Category equals the property name and whose ordinal is
		/// unbound, or bound to this property's owner. Example: mappings ("Name", 0, ":a") and
		/// ("Name", 1, ":b"). A Name property of owner T1 binds ordinal 0 to T1 and yields ":a". A
		/// later Name property of owner T2 skips ordinal 0 (bound to T1), binds ordinal 1 to T2 and
		/// yields ":b".
		/// </summary>
		public override SqlFragment Visit(PropertyExpression column)
		{
			string parameterValue = null;
			foreach (DbIdentifier targetColumnFilter in metadataMappings)
				if (column.PropertyName == targetColumnFilter.Category())
				{
					// A negative ordinal means the entry applies to any owner: its text is used at
					// once and nothing is cached.
					if (targetColumnFilter.Ordinal() < 0)
					{
						parameterValue = targetColumnFilter.Text();
						break;
					}
					string catalogName = null;
					// The first time an ordinal is seen, it is bound to the current property's
					// owner, so the check below then always matches for that property.
					if (!ownerCache.TryGetValue(targetColumnFilter.Ordinal(), out catalogName))
					{
						catalogName = column.Owner;
						ownerCache.Add(targetColumnFilter.Ordinal(), catalogName);
					}
					// On an owner mismatch the loop goes on to the next mapping rather than
					// failing, so a later entry with another ordinal can still match.
					if (column.Owner == catalogName)
					{
						parameterValue = targetColumnFilter.Text();
						break;
					}
				}
			// Reached when no mapping fits, including when the mapping list is empty or every
			// matching ordinal is bound to other owners.
			if (parameterValue == null)
				throw new InvalidOperationException($"Unexpected property '{column.PropertyName}' in metadata query predicate.");
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(parameterValue);
			return builder;
		}

		/// <summary>
		/// Replaces the parameter reference with the parameter's current value written as a string
		/// literal, so the value is inlined rather than bound.
		/// </summary>
		public override SqlFragment Visit(ParameterReferenceExpression parameter)
		{
			DbParameter sourceCommandParameter = parameters[parameter.ParameterName];
			// The value is always formatted as a string type, whatever the parameter's own type
			// is.
			string parameterValue = GetProviderManifest().FormatValue(sourceCommandParameter.Value, PrimitiveTypeKind.String, 28);
			SqlBuilder builder = CreateBuilder();
			builder.AppendFragment(parameterValue);
			return builder;
		}

		/// <summary>
		/// Only the left operand is checked for the CatalogName case; if it doesn't match, the base
		/// generator renders the comparison normally.
		/// </summary>
		public override SqlFragment Visit(EqualityExpression predicate)
		{
			SqlFragment formNode = TryVisitSpecialExpression(predicate.GetLeft());
			if (formNode == null)
				formNode = base.Visit(predicate);
			return formNode;
		}

		/// <summary>
		/// Same rule as equality: a LIKE on CatalogName becomes the always-false fragment, and any
		/// other argument goes to the base generator.
		/// </summary>
		public override SqlFragment Visit(LikeExpression function)
		{
			SqlFragment formNode = TryVisitSpecialExpression(function.Argument());
			if (formNode == null)
				formNode = base.Visit(function);
			return formNode;
		}

		/// <summary>
		/// Returns null unless the expression is a property named CatalogName. The null result
		/// tells the caller to fall back to the base translation.
		/// </summary>
		private SqlFragment TryVisitSpecialExpression(ExpressionNode predicate)
		{
			if (!(predicate is PropertyExpression column))
				return null;
			// Replacing the comparison with 0=1 makes the predicate false for every row, whatever
			// value it compared CatalogName against.
			if (column.PropertyName == "CatalogName")
			{
				SqlBuilder builder = CreateBuilder();
				builder.AppendFragment("0=1");
				return builder;
			}
			return null;
		}

		/// <summary>
		/// Throws the NotSupportedException itself, naming the full runtime type of the rejected
		/// node.
		/// </summary>
		private Exception CreateUnsupportedExpressionException(ExpressionNode expression)
		{
			throw new NotSupportedException($"The specified metadata query predicate expression is of an unsupported type: '{expression.GetType().FullName}'.");
		}

		/// <summary>
		/// Each override from here down rejects a node kind that a metadata predicate may not
		/// contain.
		/// </summary>
		public override SqlFragment Visit(BinaryExpression2 exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(CrossJoinExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(DerefExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(DistinctExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(ElementExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(EntityRefExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(ExceptExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		/// <summary>
		/// The general ExpressionNode overload is rejected too, in the same way as the specific
		/// kinds.
		/// </summary>
		public override SqlFragment Visit(ExpressionNode exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(FilterExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(GroupByExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(IntersectExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(IsEmptyExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(KindedUnaryExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(BoundedExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(LimitExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(NewInstanceExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(TypedUnaryExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(ProjectExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(BindingExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(RefExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(RefKeyExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(CastExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(ScanExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(SkipExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(SortExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(DerefExpression2 exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(UnionAllExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(VariableReferenceExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(RawSqlExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		public override SqlFragment Visit(SkipTakeExpression exp)
		{
			throw CreateUnsupportedExpressionException(exp);
		}

		#endregion
	}

	#endregion
}

namespace Devart.Common.Entity
{
	#region expressionimplementations.inner.query

	#region BinaryExpression2

	/// <summary>
	/// A binary node whose two operands are variable references; the expression kind passed in
	/// decides which binary operation it is.
	/// </summary>
	internal class BinaryExpression2 : ExpressionNode
	{
		#region .ctor

		public BinaryExpression2(DbExpressionKind expressionType, VariableReference left, VariableReference right)
			: base(expressionType)
		{
			SetLeft(left);
			SetRight(right);
		}

		#endregion

		#region fields

		private VariableReference left;
		private VariableReference right;

		#endregion

		#region factory methods

		/// <summary>
		/// Like every Accept pair in these node classes, these forward this to the visitor so that
		/// the overload for the concrete type runs.
		/// </summary>
		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public VariableReference Left() { return left; }

		public void SetLeft(VariableReference value) { left = value; }

		/// <summary>
		/// The one-argument Left and SetLeft both assign the same field; the same pairing holds for
		/// every accessor pair in these classes.
		/// </summary>
		public void Left(VariableReference value) { left = value; }

		public VariableReference Right() { return right; }

		public void SetRight(VariableReference value) { right = value; }

		public void Right(VariableReference value) { right = value; }

		#endregion
	}

	#endregion

	#region GroupByExpression

	/// <summary>
	/// A grouping node over an input, a list of key references and a list of aggregate collections,
	/// with an optional having condition.
	/// </summary>
	internal class GroupByExpression : ExpressionNode
	{
		#region .ctor

		public GroupByExpression(RelationshipEndpoints groupKey, List<VariableReference> groupKeys, List<ExpressionCollectionBase> groupExpressions)
			: base(DbExpressionKind.GroupBy)
		{
			SetInput(groupKey);
			SetKeys(groupKeys);
			SetAggregates(groupExpressions);
		}

		#endregion

		#region fields

		private RelationshipEndpoints input;
		private List<VariableReference> keys;
		private List<ExpressionCollectionBase> aggregates;
		/// <summary>
		/// Not set by the constructor, so it stays null until SetHaving or Having(value) is called.
		/// </summary>
		private ExpressionNode having;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public RelationshipEndpoints Input() { return input; }

		public void SetInput(RelationshipEndpoints value) { input = value; }

		public void Input(RelationshipEndpoints value) { input = value; }

		public List<VariableReference> Keys() { return keys; }

		/// <summary>
		/// Keys and aggregates have private setters, so once the constructor sets them, outside
		/// code can only change the lists' contents.
		/// </summary>
		private void SetKeys(List<VariableReference> value) { keys = value; }

		private void Keys(List<VariableReference> value) { keys = value; }

		public List<ExpressionCollectionBase> Aggregates() { return aggregates; }

		private void SetAggregates(List<ExpressionCollectionBase> value) { aggregates = value; }

		private void Aggregates(List<ExpressionCollectionBase> value) { aggregates = value; }

		public ExpressionNode Having() { return having; }

		public void SetHaving(ExpressionNode value) { having = value; }

		public void Having(ExpressionNode value) { having = value; }
		#endregion
	}

	#endregion

	#region BoundedExpression

	/// <summary>
	/// A node holding lower and upper variable references around an input expression; the kind
	/// passed in tells what the bounds apply to.
	/// </summary>
	internal class BoundedExpression : ExpressionNode
	{
		#region .ctor

		public BoundedExpression(DbExpressionKind expressionKind, VariableReference lower, VariableReference upper, ExpressionNode input)
			: base(expressionKind)
		{
			SetLower(lower);
			SetUpper(upper);
			SetInput(input);
		}

		#endregion

		#region fields

		private VariableReference lower;
		private VariableReference upper;
		private ExpressionNode input;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public VariableReference Lower() { return lower; }

		public void SetLower(VariableReference value) { lower = value; }

		public void Lower(VariableReference value) { lower = value; }

		public VariableReference Upper() { return upper; }

		public void SetUpper(VariableReference value) { upper = value; }

		public void Upper(VariableReference value) { upper = value; }

		public ExpressionNode Input() { return input; }

		public void SetInput(ExpressionNode value) { input = value; }

		public void Input(ExpressionNode value) { input = value; }

		#endregion

	}

	#endregion

	#region BindingExpression

	/// <summary>
	/// Binds a variable reference to a body expression; the kind passed in says how the binding is
	/// used.
	/// </summary>
	internal class BindingExpression : ExpressionNode
	{
		#region .ctor

		public BindingExpression(DbExpressionKind expressionType, VariableReference variable, ExpressionNode body)
			: base(expressionType)
		{
			SetVariable(variable);
			SetBody(body);
		}

		#endregion

		#region fields

		private VariableReference variable;
		private ExpressionNode body;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public VariableReference Variable() { return variable; }

		public void SetVariable(VariableReference value) { variable = value; }

		public void Variable(VariableReference value) { variable = value; }

		public ExpressionNode Body() { return body; }

		public void SetBody(ExpressionNode value) { body = value; }

		public void Body(ExpressionNode value) { body = value; }

		#endregion

	}

	#endregion

	#region SkipExpression

	/// <summary>
	/// A skip node: a source reference, the sort clauses that order it and an expression giving how
	/// many rows to skip.
	/// </summary>
	internal class SkipExpression : ExpressionNode
	{
		#region .ctor

		public SkipExpression(VariableReference query, List<SortClause> sortOrder, ExpressionNode targetNode)
			: base(DbExpressionKind.Skip)
		{
			SetSource(query);
			SetSortClauses(sortOrder);
			// The count is an expression node, not a number, so it can be a constant or any other
			// expression the tree allows.
			SetCount(targetNode);
		}

		#endregion

		#region fields

		private VariableReference source;
		private List<SortClause> sortClauses;
		private ExpressionNode count;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public VariableReference Source() { return source; }

		public void SetSource(VariableReference value) { source = value; }

		public void Source(VariableReference value) { source = value; }

		/// <summary>
		/// Sort clauses can only be replaced through the constructor; outside code can read the
		/// list but cannot assign a new one.
		/// </summary>
		public List<SortClause> SortClauses() { return sortClauses; }

		private void SetSortClauses(List<SortClause> value) { sortClauses = value; }

		private void SortClauses(List<SortClause> value) { sortClauses = value; }

		public ExpressionNode Count() { return count; }

		public void SetCount(ExpressionNode value) { count = value; }

		public void Count(ExpressionNode value) { count = value; }

		#endregion
	}

	#endregion

	#region SortExpression

	/// <summary>
	/// A sort node pairing a source reference with its ordered sort clauses; as in SkipExpression,
	/// the clause list can only be assigned by the constructor.
	/// </summary>
	internal class SortExpression : ExpressionNode
	{
		#region .ctor

		public SortExpression(VariableReference query, List<SortClause> sortOrder)
			: base(DbExpressionKind.Sort)
		{
			SetSource(query);
			SetSortClauses(sortOrder);
		}

		#endregion

		#region fields

		private VariableReference source;
		private List<SortClause> sortClauses;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public VariableReference Source() { return source; }

		public void SetSource(VariableReference value) { source = value; }

		public void Source(VariableReference value) { source = value; }

		public List<SortClause> SortClauses() { return sortClauses; }

		private void SetSortClauses(List<SortClause> value) { sortClauses = value; }

		private void SortClauses(List<SortClause> value) { sortClauses = value; }

		#endregion
	}

	#endregion

	#region LimitExpression

	/// <summary>
	/// A limit node: an input expression, a count expression and a flag that marks the count as a
	/// percentage rather than a row count.
	/// </summary>
	internal class LimitExpression : ExpressionNode
	{
		#region .ctor

		public LimitExpression(ExpressionNode node, ExpressionNode countValue, bool isPercent)
			: base(DbExpressionKind.Limit)
		{
			SetArgument(node);
			SetCount(countValue);
			SetIsPercent(isPercent);
		}

		#endregion

		#region fields

		/// <summary>
		/// Holds the value that the Argument accessors read and write.
		/// </summary>
		private ExpressionNode input;
		private ExpressionNode count;
		private bool isPercent;

		#endregion

		#region factory methods

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override R Accept<R>(ExpressionVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}

		#endregion

		#region accessors.public

		public ExpressionNode Argument() { return input; }

		public void SetArgument(ExpressionNode value) { input = value; }

		public void Argument(ExpressionNode value) { input = value; }

		public ExpressionNode Count() { return count; }

		public void SetCount(ExpressionNode value) { count = value; }

		public void Count(ExpressionNode value) { count = value; }

		public bool IsPercent() { return isPercent; }

		public void SetIsPercent(bool value) { isPercent = value; }

		public void IsPercent(bool value) { isPercent = value; }

		#endregion
	}

	#endregion

	#endregion
}
