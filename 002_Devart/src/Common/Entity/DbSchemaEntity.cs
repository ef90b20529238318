/*
 * Holds the option objects used when scripting a schema. ScriptOptions2 bundles delete, schema,
 * foreign-key and index options, and DeleteOptions keeps a single DeleteDatabaseBehaviour that
 * starts at ModelObjectsOnly.
 */
namespace Devart.Common.Entity
{
  internal class ScriptOptions2
  {
    public DeleteOptions DeleteOptions { get; private set; }

    public ScriptDescription SchemaOptions { get; private set; }

    public ScriptFlags ForeignKeyOptions { get; private set; }

    public IndexOptions IndexOptions { get; private set; }

    /// <summary>
    /// Each option object is created once here and can't be replaced from outside because the
    /// setters are private, so callers change an object's contents instead.
    /// </summary>
    internal ScriptOptions2()
    {
      this.DeleteOptions = new DeleteOptions();
      this.SchemaOptions = new ScriptDescription();
      this.ForeignKeyOptions = new ScriptFlags();
      this.IndexOptions = new IndexOptions();
    }
  }

  internal class DeleteOptions
  {
    private DeleteDatabaseBehaviour m_behaviour;

    internal DeleteOptions()
    {
      this.SetDeleteBehaviour(DeleteDatabaseBehaviour.ModelObjectsOnly);
    }

    public DeleteDatabaseBehaviour DeleteBehaviour()
    {
      return this.m_behaviour;
    }

    public void SetDeleteBehaviour(DeleteDatabaseBehaviour value)
    {
      this.m_behaviour = value;
    }
  }
}
