/*
 * Holds the settings for entity inserts: a value generator object, null handling, identity return,
 * batching and three auto-property switches. The constructor fixes the defaults. The
 * InsertNullBehaviour property is a second route to the field that NullBehaviour and
 * SetNullBehaviour use. A tracked flag, off at construction, comes from the abstract base.
 */
namespace Devart.Common.Entity
{
  using System.Runtime.CompilerServices;

  internal class EntityInsertOptions : EntityFlagBase
  {
    private BatchOptions valueGenerator;
    private InsertNullBehaviour nullBehaviour;
    private bool returnIdentity;
    private bool sendAsBatch;

    /// <summary>
    /// Defaults are a fresh BatchOptions, no identity returned, batching on and InsertNull. The
    /// value generator setter is private, so only code in this class can replace it after
    /// construction.
    /// </summary>
    public EntityInsertOptions()
    {
      this.SetValueGenerator(new BatchOptions());
      this.SetReturnIdentity(false);
      this.SetSendAsBatch(true);
      this.SetNullBehaviour(InsertNullBehaviour.InsertNull);
    }

    /// <summary>
    /// Values are written into the SQL text as literals instead of parameters.
    /// </summary>
    public bool ParametersAsLiterals { get; set; }

    /// <summary>
    /// One parameter serves every occurrence of the same value in a batch.
    /// </summary>
    public bool ReuseParameters { get; set; }

    /// <summary>
    /// An UPDATE is sent even when no column changed.
    /// </summary>
    public bool EmptyUpdates { get; set; }

    /// <summary>
    /// Reads and writes the same nullBehaviour field as NullBehaviour and SetNullBehaviour, so a
    /// change made through either route is seen by the other.
    /// </summary>
    public InsertNullBehaviour InsertNullBehaviour
    {
      get { return NullBehaviour(); }
      set { SetNullBehaviour(value); }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public BatchOptions ValueGenerator()
    {
      return this.valueGenerator;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetValueGenerator(BatchOptions value)
    {
      this.valueGenerator = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public InsertNullBehaviour NullBehaviour()
    {
      return this.nullBehaviour;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetNullBehaviour(InsertNullBehaviour value)
    {
      this.nullBehaviour = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool ReturnIdentity()
    {
      return this.returnIdentity;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetReturnIdentity(bool value)
    {
      this.returnIdentity = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool SendAsBatch()
    {
      return this.sendAsBatch;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetSendAsBatch(bool value)
    {
      this.sendAsBatch = value;
    }
  }

  /// <summary>
  /// The constructor clears the tracked flag, and IsTracked and SetTracked are the only shown
  /// access to it.
  /// </summary>
  internal abstract class EntityFlagBase
  {
    private bool tracked;

    public EntityFlagBase()
    {
      this.SetTracked(false);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsTracked()
    {
      return this.tracked;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetTracked(bool value)
    {
      this.tracked = value;
    }
  }
}
