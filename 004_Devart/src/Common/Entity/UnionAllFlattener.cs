/*
 * Aligns the database-specific size of UNION ALL columns by running a rewriter over a query tree.
 * At each UnionAll, the rewriter takes the row constructor and collects the column expressions of
 * every projected branch, including the branches of nested UnionAll inputs. It then copies a
 * source column's size onto null columns, nested columns and the row-constructor column. Variables
 * bound to a UnionAll remember its row constructor, so later property accesses through them take
 * the column's size.
 */
namespace Devart.Common.Entity
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;

	internal abstract class UnionAllFlattener
	{
		protected UnionAllFlattener()
		{
		}

		protected abstract UnionAllRewriter GetRewriter();

		public void Process(QueryCommandTree tree)
		{
			if (tree == null)
			{
				throw new ArgumentNullException("tree");
			}
			this.GetRewriter().Process(tree);
		}

		protected abstract class UnionAllRewriter : ExpressionVisitorBase
		{
			/// <summary>
			/// Row constructor of the UnionAll visited most recently; VisitBinding reads it right
			/// after a bound UnionAll has been visited.
			/// </summary>
			private NewInstanceExpression rowConstructor;

			/// <summary>
			/// Maps a variable name to the row constructor of the UnionAll it binds. Add throws on
			/// a duplicate name, so each such variable name must be unique in the tree.
			/// </summary>
			private Dictionary<string, NewInstanceExpression> unionAllBindings = new Dictionary<string, NewInstanceExpression>();

			protected UnionAllRewriter()
			{
			}

			protected abstract PrimitiveTypeKind[] GetSupportedKinds();

			public void Process(QueryCommandTree tree)
			{
				this.VisitExpression(tree.GetExpression());
			}

			/// <summary>
			/// Children are visited first, so inner UnionAll nodes are rewritten before the outer
			/// one. The row constructor is read once and then set to null on the node.
			/// </summary>
			public override void Visit(UnionAllExpression expression)
			{
				base.Visit(expression);
				this.rowConstructor = expression.GetRowConstructor();
				if (this.rowConstructor == null)
				{
					throw new InvalidOperationException("Unexpected DbUnionAll empty TypeUsage result set.");
				}
				expression.SetRowConstructor(null);
				List<List<ExpressionNode>> directColumns = new List<List<ExpressionNode>>();
				List<List<ExpressionNode>> nestedColumns = new List<List<ExpressionNode>>();
				// Only a positive column count continues. Both 0 and -1 mark shapes that are not
				// two NewInstance projections of equal, non-zero width.
				int columnCount = this.CollectColumns(expression, directColumns, nestedColumns);
				if (columnCount > 0)
				{
					for (int column = 0; column < columnCount; column++)
					{
						List<ExpressionNode> targets = new List<ExpressionNode>();
						List<ExpressionNode> sources = new List<ExpressionNode>();
						// For each column, null items become targets and property items become
						// sources. Case items count as sources only if ExpressionCaster.Convert
						// yields an expression node, and every other kind is ignored.
						for (int row = 0; row < directColumns.Count; row++)
						{
							ExpressionNode item = directColumns[row][column];
							if (item.IsKind(DbExpressionKind.Null))
							{
								targets.Add((NullExpression)item);
							}
							else
							{
								if (item.IsKind(DbExpressionKind.Property))
								{
									sources.Add((PropertyExpression)item);
								}
								else
								{
									if (item.IsKind(DbExpressionKind.Case))
									{
										ExpressionNode converted = ExpressionCaster.Convert(item) as ExpressionNode;
										if (converted != null)
										{
											sources.Add(converted);
										}
									}
								}
							}
						}
						foreach (List<ExpressionNode> nested in nestedColumns)
						{
							if (nested.Count >= column + 1)
							{
								ExpressionNode nestedItem = nested[column];
								targets.Add(nestedItem);
							}
						}
						targets.Add(this.rowConstructor.GetArguments()[column].Expression);
						// Only the first source is used. Example: for NULL UNION ALL t.Name in one
						// column, the null and the row-constructor column both receive the size of
						// t.Name, provided each target's kind and the source's kind are supported.
						if (targets.Count > 0 && sources.Count > 0)
						{
							ExpressionNode source = sources[0];
							foreach (ExpressionNode target in targets)
							{
								this.PropagateType(source, target);
							}
						}
					}
				}
			}

			/// <summary>
			/// The bound expression is visited first. When it is a UnionAll, rowConstructor already
			/// holds the row read by that node's Visit by the time it is recorded here.
			/// </summary>
			protected override void VisitBinding(VariableReference binding)
			{
				base.VisitBinding(binding);
				if (binding.Expression.IsKind(DbExpressionKind.UnionAll) && this.rowConstructor != null)
				{
					this.unionAllBindings.Add(binding.VariableName, this.rowConstructor);
				}
			}

			/// <summary>
			/// Handles accesses of the form variable.Column. The instance's PropertyName is looked
			/// up as a recorded variable name, and the row column whose VariableName equals this
			/// property's name supplies the size. That column's expression must be a
			/// TypedValueExpression.
			/// </summary>
			public override void Visit(PropertyExpression property)
			{
				base.Visit(property);
				if (this.unionAllBindings.Count == 0)
				{
					return;
				}
				if (property.Instance.ExpressionKind != DbExpressionKind.Property)
				{
					return;
				}
				string instanceName = ((PropertyExpression)property.Instance).PropertyName;
				NewInstanceExpression row;
				if (!this.unionAllBindings.TryGetValue(instanceName, out row))
				{
					return;
				}
				VariableReference column = row.GetArguments().FirstOrDefault((VariableReference binding) => binding.VariableName == property.PropertyName);
				if (column == null)
				{
					return;
				}
				property.SetSize(((TypedValueExpression)column.Expression).GetSize());
			}

			/// <summary>
			/// Copies the source's DatabaseSpecificType onto the target only when both have a
			/// supported primitive kind; otherwise the target is left unchanged.
			/// </summary>
			protected virtual void PropagateType(ExpressionNode source, ExpressionNode target)
			{
				TypedExpression typed = UnionAllFlattener.UnionAllRewriter.FindCompatibleType(target, source, this.GetSupportedKinds());
				if (typed != null)
				{
					((TypedExpression)target).DatabaseSpecificType = typed.DatabaseSpecificType;
				}
			}

			/// <summary>
			/// A branch whose input is itself a UnionAll contributes that input's rows through
			/// CollectNestedColumns and adds its own row to nestedColumns. Otherwise its row goes
			/// to directColumns.
			/// </summary>
			private int CollectColumns(UnionAllExpression unionAll, List<List<ExpressionNode>> directColumns, List<List<ExpressionNode>> nestedColumns)
			{
				if (!unionAll.GetLeft().IsKind(DbExpressionKind.Project) || !unionAll.GetRight().IsKind(DbExpressionKind.Project))
				{
					return 0;
				}
				ProjectExpression leftProject = (ProjectExpression)unionAll.GetLeft();
				ProjectExpression rightProject = (ProjectExpression)unionAll.GetRight();
				if (!leftProject.GetProjection().IsKind(DbExpressionKind.NewInstance) || !rightProject.GetProjection().IsKind(DbExpressionKind.NewInstance))
				{
					return -1;
				}
				NewInstanceExpression leftRow = (NewInstanceExpression)leftProject.GetProjection();
				NewInstanceExpression rightRow = (NewInstanceExpression)rightProject.GetProjection();
				if (leftRow.GetArguments().Count == 0 || leftRow.GetArguments().Count != rightRow.GetArguments().Count)
				{
					return -1;
				}
				int columnCount = leftRow.GetArguments().Count;
				if (leftProject.GetInput().Expression.IsKind(DbExpressionKind.UnionAll))
				{
					this.CollectNestedColumns(columnCount, (UnionAllExpression)leftProject.GetInput().Expression, directColumns, nestedColumns);
					nestedColumns.Add(leftRow.GetArguments().Select((VariableReference binding) => binding.Expression).ToList<ExpressionNode>());
				}
				else
				{
					directColumns.Add(leftRow.GetArguments().Select((VariableReference binding) => binding.Expression).ToList<ExpressionNode>());
				}
				if (rightProject.GetInput().Expression.IsKind(DbExpressionKind.UnionAll))
				{
					this.CollectNestedColumns(columnCount, (UnionAllExpression)rightProject.GetInput().Expression, directColumns, nestedColumns);
					nestedColumns.Add(rightRow.GetArguments().Select((VariableReference binding) => binding.Expression).ToList<ExpressionNode>());
				}
				else
				{
					directColumns.Add(rightRow.GetArguments().Select((VariableReference binding) => binding.Expression).ToList<ExpressionNode>());
				}
				return columnCount;
			}

			/// <summary>
			/// The inner results are kept only when the inner width equals the outer one; otherwise
			/// they are dropped without error.
			/// </summary>
			private void CollectNestedColumns(int expectedCount, UnionAllExpression unionAll, List<List<ExpressionNode>> directColumns, List<List<ExpressionNode>> nestedColumns)
			{
				List<List<ExpressionNode>> innerDirect = new List<List<ExpressionNode>>();
				List<List<ExpressionNode>> innerNested = new List<List<ExpressionNode>>();
				int columnCount = this.CollectColumns(unionAll, innerDirect, innerNested);
				if (expectedCount == columnCount)
				{
					directColumns.AddRange(innerDirect);
					nestedColumns.AddRange(innerNested);
				}
			}

			private static TypedExpression FindCompatibleType(ExpressionNode first, ExpressionNode second, PrimitiveTypeKind[] kinds)
			{
				if (!UnionAllFlattener.UnionAllRewriter.IsSupportedKind(first as TypedExpression, kinds) || !UnionAllFlattener.UnionAllRewriter.IsSupportedKind(second as TypedExpression, kinds))
				{
					return null;
				}
				return (TypedExpression)second;
			}

			private static bool IsSupportedKind(TypedExpression typed, PrimitiveTypeKind[] kinds)
			{
				if (typed == null)
				{
					return false;
				}
				foreach (PrimitiveTypeKind kind in kinds)
				{
					if (typed.PrimitiveTypeKind == kind)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
