/*
 * Defines the concrete schema actions. Each one fixes its ActionKind in its constructor and
 * implements Execute by calling the one SchemaVisitor method made for its type, so a visitor such
 * as SchemaValidator receives the concrete class without casting. Most are built through a static
 * Create that is marked Obsolete and wraps a protected constructor; SynonymDefinition and
 * CommentDefinition are sealed and have public constructors instead. Each class holds its data in
 * fields set by plain setters. Arrays are kept as the same reference the caller passed, so later
 * edits to that array show through the getters.
 */
#region Using Directives

using System;

#endregion

namespace Devart.Common.Entity
{
  internal class IndexDefinition : SchemaAction
  {
    /// <summary>
    /// SchemaValidator.VisitIndex reads the identifier and label from these details without a null
    /// check, so they must be set before the action is visited.
    /// </summary>
    private SequenceEntity _details;

    protected IndexDefinition() : base(ActionKind.Index) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static IndexDefinition Create()
    {
      return new IndexDefinition();
    }

    public SequenceEntity GetDetails()
    {
      return _details;
    }

    public void SetDetails(SequenceEntity details)
    {
      _details = details;
    }

    /// <summary>
    /// Double dispatch: the override picks VisitIndex, letting the visitor handle an index action
    /// apart from the other kinds.
    /// </summary>
    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitIndex(this);
    }
  }

  /// <summary>
  /// The sequence spec that SchemaValidator checks comes from NumericBase through GetSpec.
  /// Procedure, Function and Package differ only in their kind and in the Visit method they call.
  /// </summary>
  internal class ProcedureDefinition : NumericBase
  {
    protected ProcedureDefinition() : base(ActionKind.Procedure) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ProcedureDefinition Create()
    {
      return new ProcedureDefinition();
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitProcedure(this);
    }
  }

  internal class FunctionDefinition : NumericBase
  {
    protected FunctionDefinition() : base(ActionKind.Function) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static FunctionDefinition Create()
    {
      return new FunctionDefinition();
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitFunction(this);
    }
  }

  internal class PackageDefinition : NumericBase
  {
    protected PackageDefinition() : base(ActionKind.Package) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static PackageDefinition Create()
    {
      return new PackageDefinition();
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitPackage(this);
    }
  }

  internal class TriggerDefinition : SchemaAction
  {
    /// <summary>
    /// Read through GetTrigger by SchemaValidator.VisitTrigger, which calls members on it directly,
    /// so a null here fails during validation.
    /// </summary>
    private ReferenceEntity _trigger;

    protected TriggerDefinition() : base(ActionKind.Trigger) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static TriggerDefinition Create()
    {
      return new TriggerDefinition();
    }

    public ReferenceEntity GetTrigger()
    {
      return _trigger;
    }

    public void SetTrigger(ReferenceEntity trigger)
    {
      _trigger = trigger;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitTrigger(this);
    }
  }

  /// <summary>
  /// Sealed and publicly constructible; SchemaValidator.VisitSynonym does nothing with the label or
  /// the enabled flag.
  /// </summary>
  internal sealed class SynonymDefinition : SchemaAction
  {
    private string _label;
    private bool _enabled;

    public SynonymDefinition() : base(ActionKind.Synonym) { }

    public string GetLabel()
    {
      return _label;
    }

    public void SetLabel(string label)
    {
      _label = label;
    }

    public bool IsEnabled()
    {
      return _enabled;
    }

    public void SetEnabled(bool enabled)
    {
      _enabled = enabled;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitSynonym(this);
    }
  }

  /// <summary>
  /// SchemaValidator.VisitComment ignores the comment text, so no length rule is applied to it.
  /// </summary>
  internal sealed class CommentDefinition : SchemaAction
  {
    private string _comment;

    public CommentDefinition() : base(ActionKind.Comment) { }

    public string GetComment()
    {
      return _comment;
    }

    public void SetComment(string comment)
    {
      _comment = comment;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitComment(this);
    }
  }

  /// <summary>
  /// SchemaValidator.VisitKey checks only the comment inherited from CommentBase, against the
  /// table-name limit; the key columns and values are not part of that check.
  /// </summary>
  internal class KeyDefinition : CommentBase
  {
    private string[] _keyColumns;
    /// <summary>
    /// A two-dimensional array stored and returned as given; no shape or size is enforced against
    /// the key columns.
    /// </summary>
    private string[,] _keyValues;

    protected KeyDefinition() : base(ActionKind.Key) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static KeyDefinition Create()
    {
      return new KeyDefinition();
    }

    public string[] GetKeyColumns()
    {
      return _keyColumns;
    }

    public void SetKeyColumns(string[] columns)
    {
      _keyColumns = columns;
    }

    public string[,] GetKeyValues()
    {
      return _keyValues;
    }

    public void SetKeyValues(string[,] values)
    {
      _keyValues = values;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitKey(this);
    }
  }

  /// <summary>
  /// Holds two column lists and two value grids, one pair for the index and one for the
  /// partitioning. Each is set and returned by reference, with no checks that their lengths agree.
  /// </summary>
  internal class PartitionedIndexDefinition : CommentBase
  {
    private string[] _indexColumns;
    private string[,] _indexValues;
    private string[] _partitionColumns;
    private string[,] _partitionValues;

    protected PartitionedIndexDefinition() : base(ActionKind.PartitionedIndex) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static PartitionedIndexDefinition Create()
    {
      return new PartitionedIndexDefinition();
    }

    public string[] GetIndexColumns()
    {
      return _indexColumns;
    }

    public void SetIndexColumns(string[] columns)
    {
      _indexColumns = columns;
    }

    public string[,] GetIndexValues()
    {
      return _indexValues;
    }

    public void SetIndexValues(string[,] values)
    {
      _indexValues = values;
    }

    public string[] GetPartitionColumns()
    {
      return _partitionColumns;
    }

    public void SetPartitionColumns(string[] columns)
    {
      _partitionColumns = columns;
    }

    public string[,] GetPartitionValues()
    {
      return _partitionValues;
    }

    public void SetPartitionValues(string[,] values)
    {
      _partitionValues = values;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitPartitionedIndex(this);
    }
  }

  /// <summary>
  /// Same layout as KeyDefinition, visited through VisitUniqueKey, where only the inherited comment
  /// is length-checked.
  /// </summary>
  internal class UniqueKeyDefinition : CommentBase
  {
    private string[] _uniqueColumns;
    private string[,] _uniqueValues;

    protected UniqueKeyDefinition() : base(ActionKind.UniqueKey) { }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static UniqueKeyDefinition Create()
    {
      return new UniqueKeyDefinition();
    }

    public string[] GetUniqueColumns()
    {
      return _uniqueColumns;
    }

    public void SetUniqueColumns(string[] columns)
    {
      _uniqueColumns = columns;
    }

    public string[,] GetUniqueValues()
    {
      return _uniqueValues;
    }

    public void SetUniqueValues(string[,] values)
    {
      _uniqueValues = values;
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitUniqueKey(this);
    }
  }
}
