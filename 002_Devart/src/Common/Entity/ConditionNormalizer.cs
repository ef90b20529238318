/*
 * Folds an OR tree of comparisons between one property and constants, plus existing IN groups,
 * into a single InGroupExpression. TryNormalize resets the per-call state and walks the tree
 * recursively. Each visited property, constant or group is checked against the accumulating root
 * group for the same property, the same value type and the size limit, and the walk stops at the
 * first mismatch. Successful roots are kept in a condition list that persists across calls, and
 * groups absorbed later are removed from it. Separately, RegisterPending collects groups that
 * RewriteGroups later splits into OR chains of groups no larger than GroupLimit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
	internal class ConditionNormalizer
	{
		/// <summary>
		/// Value type fixed by the first constant or group seen in the current call; every later
		/// constant or group must match it.
		/// </summary>
		private PrimitiveKind valueType;

		/// <summary>
		/// Group being built in the current call; null until the first property, constant or group
		/// is processed.
		/// </summary>
		private InGroupExpression currentGroup;

		/// <summary>
		/// Not cleared by Reset, so it accumulates the successful roots of every TryNormalize call
		/// on this instance.
		/// </summary>
		private List<InGroupExpression> conditionList;

		/// <summary>
		/// Created lazily by RegisterPending; stays null while grouping is disabled, which makes
		/// RewriteGroups return at once.
		/// </summary>
		private List<KeyValuePair<DbExpression2, ConstantGroup>> pendingGroups;

		public ConditionNormalizer()
		{
			SetConditionList(new List<InGroupExpression>());
		}

		/// <summary>
		/// Returns false as soon as any part of the tree cannot join the group; the partially
		/// filled root is then left behind until the next call resets it.
		/// </summary>
		public bool TryNormalize(LogicalExpression expression)
		{
			Reset();
			bool flag = ProcessLogical(expression);
			// The root may be an existing group that is already in the list, because MergeGroup
			// adopts a group object as the root, so it is added only once.
			if (flag && !ConditionList().Contains(RootExpression()))
			{
				ConditionList().Add(RootExpression());
			}
			return flag;
		}

		/// <summary>
		/// Pairs are recorded only when grouping is enabled; the parent is what RewriteGroups later
		/// edits to swap in the split condition.
		/// </summary>
		public void RegisterPending(DbExpression2 parent, ConstantGroup group)
		{
			if (IsGroupingEnabled())
			{
				if (GetPendingGroups() == null)
				{
					SetPendingGroups(new List<KeyValuePair<DbExpression2, ConstantGroup>>());
				}
				GetPendingGroups().Add(new KeyValuePair<DbExpression2, ConstantGroup>(parent, group));
			}
		}

		/// <summary>
		/// Reset leaves the condition list intact.
		/// </summary>
		private void Reset()
		{
			SetRootExpression(null);
			valueType = PrimitiveKind.None;
		}

		/// <summary>
		/// Both operands must be an OR, a comparison or an IN group before either one is processed,
		/// so any other shape fails without touching the root.
		/// </summary>
		private bool ProcessLogical(LogicalExpression expression)
		{
			return expression.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Or, ExpressionKind2.Comparison, ExpressionKind2.InGroup }) && expression.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Or, ExpressionKind2.Comparison, ExpressionKind2.InGroup }) && ProcessOperands(expression.GetLeft(), expression.GetRight());
		}

		private bool ProcessOperands(DbExpression2 left, DbExpression2 right)
		{
			// When only the right side is an IN group it goes first, so it can become the root and
			// later constants are appended to that existing group.
			if (!right.IsKind(ExpressionKind2.InGroup) || left.IsKind(ExpressionKind2.InGroup))
			{
				if (!ProcessExpression(left))
				{
					return false;
				}
				return ProcessExpression(right);
			}
			if (!ProcessExpression(right))
			{
				return false;
			}
			return ProcessExpression(left);
		}

		private bool ProcessExpression(DbExpression2 expression)
		{
			ExpressionKind2 expressionKind = expression.ExpressionKind;
			switch (expressionKind)
			{
			case ExpressionKind2.Or:
				return ProcessLogical(expression as LogicalExpression);
			case ExpressionKind2.Comparison:
				return ProcessComparison(expression as ComparisonExpression2);
			case ExpressionKind2.Property:
				return ProcessProperty(expression as PropertyReference);
			case ExpressionKind2.Constant:
				return ProcessConstant(expression as ConstantExpression);
			case ExpressionKind2.Cast:
				return ProcessCast(expression as CastExpression2);
			case ExpressionKind2.InGroup:
				if (expression is InGroupExpression)
				{
					return MergeGroup(expression as InGroupExpression);
				}
				return false;
			// Property, constant and cast are reached only through comparisons; any other kind is
			// treated as an error rather than a mismatch.
			default:
				throw ErrorFactory.UnexpectedExpressionKindError(expression.ExpressionKind);
			}
		}

		/// <summary>
		/// Accepts only a property on one side with a constant or cast on the other, in either
		/// order.
		/// </summary>
		private bool ProcessComparison(ComparisonExpression2 comparison)
		{
			if (!(comparison.GetLeft().IsKind(ExpressionKind2.Property) && comparison.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Constant, ExpressionKind2.Cast })) && !(comparison.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Constant, ExpressionKind2.Cast }) && comparison.GetRight().IsKind(ExpressionKind2.Property)))
			{
				return false;
			}
			return ProcessOperands(comparison.GetLeft(), comparison.GetRight());
		}

		/// <summary>
		/// The first property seen names the root; every later one must match it by IsSameProperty.
		/// </summary>
		private bool ProcessProperty(PropertyReference property)
		{
			if (RootExpression() == null)
			{
				SetRootExpression(new InGroupExpression());
			}
			if (RootExpression().GetProperty() == null)
			{
				RootExpression().SetProperty(property);
				return true;
			}
			return IsSameProperty(RootExpression().GetProperty(), property);
		}

		/// <summary>
		/// A cast counts only when it wraps a constant directly; the cast node itself is not
		/// stored, only its constant.
		/// </summary>
		private bool ProcessCast(CastExpression2 cast)
		{
			if (cast.GetArgument().IsKind(ExpressionKind2.Constant))
			{
				ConstantExpression constant = (ConstantExpression)cast.GetArgument();
				return ProcessConstant(constant);
			}
			return false;
		}

		/// <summary>
		/// Constants of the three excluded kinds make the whole normalization fail.
		/// </summary>
		private bool ProcessConstant(ConstantExpression constant)
		{
			switch (constant.GetValueType())
			{
			case PrimitiveKind.Binary:
			case PrimitiveKind.LongText:
			case PrimitiveKind.LongBinary:
				return false;
			default:
				return AddConstant(constant);
			}
		}

		private bool AddConstant(ConstantExpression constant)
		{
			// The first constant fixes the type; for example an int constant followed by a string
			// constant fails on the second.
			if (valueType == default(PrimitiveKind))
			{
				valueType = constant.GetValueType();
			}
			else if (valueType != constant.GetValueType())
			{
				return false;
			}
			if (RootExpression() == null)
			{
				SetRootExpression(new InGroupExpression());
			}
			// A negative limit means no limit; with a limit of 3, a fourth constant is refused.
			if (GroupLimit() < 0 || RootExpression().GetValues().Count < GroupLimit())
			{
				RootExpression().GetValues().Add(constant);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Either adopts the group as the root or appends its values to the current root.
		/// </summary>
		private bool MergeGroup(InGroupExpression group)
		{
			if (group.GetValues().Count == 0)
			{
				throw new InvalidOperationException("Unexpected empty InExpression.");
			}
			// A group already at or above the limit is never merged, even as the root.
			if (GroupLimit() > 0 && group.GetValues().Count >= GroupLimit())
			{
				return false;
			}
			// Adopting the group object itself means later constants are added into it.
			if (RootExpression() == null)
			{
				SetRootExpression(group);
				valueType = group.GetElementType();
				return true;
			}
			if (!IsSameProperty(RootExpression().GetProperty(), group.GetProperty()))
			{
				return false;
			}
			if (valueType != group.GetElementType())
			{
				return false;
			}
			// For example, with a limit of 5 a root of 3 values and a group of 3 give 6, so the
			// merge fails.
			if (GroupLimit() > 0 && RootExpression().GetValues().Count + group.GetValues().Count > GroupLimit())
			{
				return false;
			}
			RootExpression().GetValues().AddRange(group.GetValues());
			// The absorbed group may have become a root in an earlier call; dropping it from the
			// list leaves only the merged root.
			ConditionList().Remove(group);
			return true;
		}

		private bool IsSameProperty(PropertyReference left, PropertyReference right)
		{
			if (right == null)
			{
				return false;
			}
			// Properties match only by name and by an instance that is either a variable with the
			// same name or a property that matches by these same rules. Any other instance shape never matches.
			if (left.PropertyName != right.PropertyName)
			{
				return false;
			}
			VariableReference leftVariable = left.Instance as VariableReference;
			VariableReference rightVariable = right.Instance as VariableReference;
			if (leftVariable != null && rightVariable != null)
			{
				return leftVariable.Name == rightVariable.Name;
			}
			PropertyReference leftProperty = left.Instance as PropertyReference;
			PropertyReference rightProperty = right.Instance as PropertyReference;
			if (leftProperty != null && rightProperty != null)
			{
				return IsSameProperty(leftProperty, rightProperty);
			}
			return false;
		}

		/// <summary>
		/// Replaces each oversized pending group inside its parent with a left-nested OR of smaller
		/// groups, all on the same property.
		/// </summary>
		public void RewriteGroups()
		{
			if (!IsGroupingEnabled() || GetPendingGroups() == null)
			{
				return;
			}
			foreach (KeyValuePair<DbExpression2, ConstantGroup> item in GetPendingGroups())
			{
				DbExpression2 key = item.Key;
				ConstantGroup value = item.Value;
				// Groups within the limit stay as they are.
				if (value.GetValues().Count <= GroupLimit())
				{
					continue;
				}
				// itemCount is the next position in the current chunk and chunkIndex the number of
				// the chunk about to be closed; the first two chunks fill both sides of the first
				// OR node.
				int chunkIndex = 1;
				int itemCount = 1;
				ConstantGroup group = null;
				LogicalExpression condition = new LogicalExpression(null, null);
				foreach (DbExpression2 element in value.GetValues())
				{
					if (itemCount <= GroupLimit())
					{
						if (group == null)
						{
							group = new ConstantGroup();
							group.SetProperty(value.GetProperty());
						}
						group.GetValues().Add(element);
						itemCount++;
						continue;
					}
					// With a limit of 2 and values a, b, c, d, e: c closes [a,b] as the left side,
					// e closes [c,d] as the right side, and the leftover [e] builds
					// OR(OR([a,b],[c,d]),[e]).
					if (chunkIndex == 1)
					{
						condition.SetLeft(group);
					}
					else if (chunkIndex == 2)
					{
						condition.SetRight(group);
					}
					else
					{
						condition = new LogicalExpression(condition, group);
					}
					chunkIndex++;
					group = new ConstantGroup();
					group.SetProperty(value.GetProperty());
					group.GetValues().Add(element);
					itemCount = 2;
				}
				// The final chunk is never closed inside the loop; with exactly two chunks it
				// fills the empty right side, otherwise it wraps the chain.
				if (group != null)
				{
					if (chunkIndex == 2)
					{
						condition.SetRight(group);
					}
					else
					{
						condition = new LogicalExpression(condition, group);
					}
				}
				// Only unary expressions, SET clauses and binary expressions can hold a pending
				// group; any other parent throws.
				if (key is UnaryExpressionBase)
				{
					(key as UnaryExpressionBase).SetOperand(condition);
				}
				else if (key is SetClause)
				{
					(key as SetClause).SetValue(condition);
				}
				else
				{
					if (!(key is BinaryExpression2))
					{
						throw new InvalidOperationException("Unexpected expression type.");
					}
					BinaryExpression2 binary = key as BinaryExpression2;
					// The side is found by reference; if the left side is not this group, the
					// right side is replaced.
					if (binary.GetLeft() == value)
					{
						binary.SetLeft(condition);
					}
					else
					{
						binary.SetRight(condition);
					}
				}
			}
		}

		/// <summary>
		/// A negative value disables the size checks in AddConstant and MergeGroup.
		/// </summary>
		protected virtual int GroupLimit()
		{
			return -1;
		}

		/// <summary>
		/// When false, RegisterPending records nothing and RewriteGroups does nothing.
		/// </summary>
		public virtual bool IsGroupingEnabled()
		{
			return false;
		}

		internal InGroupExpression RootExpression()
		{
			return currentGroup;
		}

		private void SetRootExpression(InGroupExpression value)
		{
			currentGroup = value;
		}

		internal List<InGroupExpression> ConditionList()
		{
			return conditionList;
		}

		private void SetConditionList(List<InGroupExpression> value)
		{
			conditionList = value;
		}

		private List<KeyValuePair<DbExpression2, ConstantGroup>> GetPendingGroups()
		{
			return pendingGroups;
		}

		private void SetPendingGroups(List<KeyValuePair<DbExpression2, ConstantGroup>> value)
		{
			pendingGroups = value;
		}
	}
}
