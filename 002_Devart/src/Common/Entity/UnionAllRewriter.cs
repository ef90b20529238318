/*
 * Rewrite creates a fresh visitor for each tree, so the state the visitor keeps between nodes
 * lasts for one tree only. The visitor walks the whole tree. At each UNION ALL node, after
 * visiting its children, it lines up by position the columns of every flat operand, every nested
 * UNION ALL projection and the union's result set. It then copies the type from the first source
 * column to the others when both have a primitive kind the subclass supports. Bindings over a
 * union are remembered by variable name, so that later property references through them take the
 * flags of the matching result column.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Copies the database-specific type of a column of one UNION ALL operand to the matching columns of the other operands.
  /// </summary>
  internal abstract class UnionAllRewriter
  {
    protected UnionAllRewriter()
    {
    }

    protected abstract UnionAllVisitor CreateVisitor();

    /// <summary>
    /// Rejecting null here raises ArgumentNullException before the visitor reads tree.Expression.
    /// </summary>
    public void Rewrite(DbStatement tree)
    {
      if (tree == null)
        throw new ArgumentNullException("tree");

      CreateVisitor().ProcessTree(tree);
    }

    protected abstract class UnionAllVisitor : DbExpressionVisitor2
    {
      /// <summary>
      /// Result column list of the most recently processed union. It is set in
      /// Visit(QualifiedExpression) and read by VisitBinding right after a union under a binding
      /// has been visited.
      /// </summary>
      private BindingListExpression resultColumns;
      /// <summary>
      /// Maps a binding's variable name to that union's result columns. Dictionary.Add throws
      /// ArgumentException if two union bindings share a name.
      /// </summary>
      private Dictionary<string, BindingListExpression> unionColumns = new Dictionary<string, BindingListExpression>();

      protected UnionAllVisitor()
      {
      }

      protected abstract PrimitiveKind[] GetSupportedPrimitiveTypes();

      public void ProcessTree(DbStatement tree)
      {
        this.VisitExpression(tree.Expression);
      }

      public override void Visit(QualifiedExpression expression)
      {
        // Children are visited first, so nested unions are rewritten before this union reads its
        // own result columns.
        base.Visit(expression);
        this.resultColumns = expression.TableAlias();
        if (this.resultColumns == null)
          throw new InvalidOperationException("Unexpected DbUnionAll empty TypeUsage result set.");

        // Once stored in resultColumns, the result column list is removed from the node; a null
        // list is treated as an error instead.
        expression.TableAlias(null);

        List<List<DbExpression2>> operandColumns = new List<List<DbExpression2>>();
        List<List<DbExpression2>> nestedColumns = new List<List<DbExpression2>>();
        // Copying happens only for a positive count, which means both sides are projections with
        // non-empty column lists of equal length.
        int count = this.CollectColumns(expression, operandColumns, nestedColumns);
        if (count > 0)
        {
          for (int i = 0; i < count; i++)
          {
            List<DbExpression2> targets = new List<DbExpression2>();
            List<DbExpression2> sources = new List<DbExpression2>();
            for (int j = 0; j < operandColumns.Count; j++)
            {
              DbExpression2 column = operandColumns[j][i];
              // For column position i, parameter references become targets and property references
              // become sources. A deref adds its operand as a source when it has one; other kinds
              // are ignored.
              if (column.IsKind(ExpressionKind2.Parameter))
                targets.Add((ParameterReference)column);
              else if (column.IsKind(ExpressionKind2.Property))
                sources.Add((PropertyReference)column);
              else if (column.IsKind(ExpressionKind2.Deref))
              {
                DbExpression2 resolved = ((DerefExpression)column).GetOperand();
                if (resolved != null)
                  sources.Add(resolved);
              }
            }

            // A nested projection adds its column i as a target only when it has at least i + 1
            // columns.
            foreach (List<DbExpression2> columns in nestedColumns)
            {
              if (columns.Count >= i + 1)
                targets.Add(columns[i]);
            }

            // The union's own result column i is always a target. Example: for (A UNION ALL B)
            // UNION ALL C with two columns, operandColumns holds the lists of A, B and C, and
            // nestedColumns holds the inner projection's list. Column 0 then gathers as targets
            // any parameters among A0, B0 and C0, the inner column 0, and result column 0.
            targets.Add(this.resultColumns.Bindings[i].Expression);
            if (targets.Count > 0 && sources.Count > 0)
            {
              // Only the first source is used; later sources are neither read nor changed.
              DbExpression2 source = sources[0];
              foreach (DbExpression2 target in targets)
                this.CopyDatabaseType(source, target);
            }
          }
        }
      }

      /// <summary>
      /// The base call runs first, so a union under this binding has already set resultColumns by
      /// the time the binding is recorded.
      /// </summary>
      protected override void VisitBinding(VariableBinding binding)
      {
        base.VisitBinding(binding);
        if (binding.Expression.IsKind(ExpressionKind2.UnionAll) && this.resultColumns != null)
          this.unionColumns.Add(binding.VariableName, this.resultColumns);
      }

      /// <summary>
      /// Applies only to references shaped like v.Column, where v names a recorded union binding;
      /// any other reference returns unchanged.
      /// </summary>
      public override void Visit(PropertyReference expression)
      {
        base.Visit(expression);
        if (this.unionColumns.Count == 0)
          return;
        if (expression.Instance.ExpressionKind != ExpressionKind2.Property)
          return;

        string name = ((PropertyReference)expression.Instance).PropertyName;
        BindingListExpression columns;
        if (!this.unionColumns.TryGetValue(name, out columns))
          return;

        VariableBinding column = columns.Bindings.FirstOrDefault(binding => binding.VariableName == expression.PropertyName);
        if (column == null)
          return;

        // The cast requires the matching result column's expression to be a ValueNodeBase.
        expression.SetFlags(((ValueNodeBase)column.Expression).GetFlags());
      }

      /// <summary>
      /// Virtual so a subclass can change how the type is copied. The base writes
      /// DatabaseSpecificType only when both expressions are ColumnMappings of a supported
      /// primitive kind.
      /// </summary>
      protected virtual void CopyDatabaseType(DbExpression2 source, DbExpression2 target)
      {
        ColumnMapping mapping = GetSupportedMapping(target, source, this.GetSupportedPrimitiveTypes());
        if (mapping != null)
          ((ColumnMapping)target).DatabaseSpecificType = mapping.DatabaseSpecificType;
      }

      /// <summary>
      /// Returns 0 when either side is not a projection. Returns -1 when either projection is not a
      /// new-instance column list, or when the two lists are empty or differ in length. Otherwise
      /// returns the column count.
      /// </summary>
      private int CollectColumns(QualifiedExpression unionAll, List<List<DbExpression2>> operandColumns, List<List<DbExpression2>> nestedColumns)
      {
        if (!unionAll.GetLeft().IsKind(ExpressionKind2.Project) || !unionAll.GetRight().IsKind(ExpressionKind2.Project))
          return 0;

        AssignmentExpression left = (AssignmentExpression)unionAll.GetLeft();
        AssignmentExpression right = (AssignmentExpression)unionAll.GetRight();
        if (!left.Value.IsKind(ExpressionKind2.NewInstance) || !right.Value.IsKind(ExpressionKind2.NewInstance))
          return -1;

        BindingListExpression leftColumns = (BindingListExpression)left.Value;
        BindingListExpression rightColumns = (BindingListExpression)right.Value;
        if (leftColumns.Bindings.Count == 0 || leftColumns.Bindings.Count != rightColumns.Bindings.Count)
          return -1;

        int count = leftColumns.Bindings.Count;
        // When an operand's input is itself a UNION ALL, its flat operands are gathered
        // recursively and its projection columns go to nestedColumns instead of operandColumns.
        if (left.Target.Expression.IsKind(ExpressionKind2.UnionAll))
        {
          this.CollectNestedColumns(count, (QualifiedExpression)left.Target.Expression, operandColumns, nestedColumns);
          nestedColumns.Add(leftColumns.Bindings.Select(binding => binding.Expression).ToList());
        }
        else
          operandColumns.Add(leftColumns.Bindings.Select(binding => binding.Expression).ToList());

        if (right.Target.Expression.IsKind(ExpressionKind2.UnionAll))
        {
          this.CollectNestedColumns(count, (QualifiedExpression)right.Target.Expression, operandColumns, nestedColumns);
          nestedColumns.Add(rightColumns.Bindings.Select(binding => binding.Expression).ToList());
        }
        else
          operandColumns.Add(rightColumns.Bindings.Select(binding => binding.Expression).ToList());

        return count;
      }

      /// <summary>
      /// The inner lists are merged only if the nested union reports the same column count as the
      /// outer one. Otherwise its columns are dropped, while the outer projection columns are still
      /// collected.
      /// </summary>
      private void CollectNestedColumns(int expectedCount, QualifiedExpression unionAll, List<List<DbExpression2>> operandColumns, List<List<DbExpression2>> nestedColumns)
      {
        List<List<DbExpression2>> innerOperandColumns = new List<List<DbExpression2>>();
        List<List<DbExpression2>> innerNestedColumns = new List<List<DbExpression2>>();
        int count = this.CollectColumns(unionAll, innerOperandColumns, innerNestedColumns);
        if (expectedCount == count)
        {
          operandColumns.AddRange(innerOperandColumns);
          nestedColumns.AddRange(innerNestedColumns);
        }
      }

      /// <summary>
      /// Returns source as the mapping to copy only when target and source are both ColumnMapping
      /// instances with a supported kind; a non-mapping on either side yields null.
      /// </summary>
      private static ColumnMapping GetSupportedMapping(DbExpression2 target, DbExpression2 source, PrimitiveKind[] supportedTypes)
      {
        if (!IsSupported(target as ColumnMapping, supportedTypes) || !IsSupported(source as ColumnMapping, supportedTypes))
          return null;

        return (ColumnMapping)source;
      }

      private static bool IsSupported(ColumnMapping mapping, PrimitiveKind[] supportedTypes)
      {
        if (mapping == null)
          return false;

        foreach (PrimitiveKind kind in supportedTypes)
        {
          if (mapping.PrimitiveTypeKind == kind)
            return true;
        }
        return false;
      }
    }
  }
}
