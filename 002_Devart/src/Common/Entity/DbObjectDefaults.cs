/*
 * Supplies default entity objects. Each virtual method returns a new object from the static Create
 * of the type it declares, so a subclass can override a method to hand back its own subtype. The
 * constructor is protected, so only subclasses create instances.
 */
using Devart.Common;

namespace Devart.Common.Entity
{
  internal abstract class DbObjectDefaults
  {
    /// <summary>
    /// Warning text that names DbObjectFactory as the way to create instances.
    /// </summary>
    internal const string ConstructorWarning = "Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.";

    protected DbObjectDefaults ()
    {
    }

    internal virtual TableEntity DefaultFactory()
    {
      return TableEntity.Create();
    }

    internal virtual ColumnInfo DefaultColumn()
    {
      return ColumnInfo.Create();
    }

    internal virtual IndexEntity DefaultPrimaryKey()
    {
      return IndexEntity.Create();
    }

    internal virtual ConstraintEntity DefaultConstraint()
    {
      return ConstraintEntity.Create();
    }

    internal virtual SequenceEntity DefaultIndex()
    {
      return SequenceEntity.Create();
    }

    internal virtual NumericSpec DefaultSequence()
    {
      return NumericSpec.Create();
    }

    internal virtual ReferenceEntity DefaultTrigger()
    {
      return ReferenceEntity.Create();
    }
  }
}
