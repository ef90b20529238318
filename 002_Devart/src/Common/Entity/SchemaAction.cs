/*
 * Abstract schema action that fixes its ActionKind at construction and is run by Execute against a
 * SchemaVisitor.
 */
namespace Devart.Common.Entity
{
  internal abstract class SchemaAction
  {
    public abstract void Execute(SchemaVisitor visitor);

    public SchemaAction(ActionKind actionType)
    {
      ActionType = actionType;
    }

    public ActionKind ActionType { get; private set; }
  }
}
