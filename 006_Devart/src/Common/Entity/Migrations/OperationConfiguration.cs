namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Runtime.CompilerServices;
  using System.ComponentModel;

  /// <summary>
  /// Defines a base class for migration operations configuration
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class OperationConfiguration
  {
    /// <summary>
    /// Initialiazes a new instance of the OperationConfiguration class
    /// </summary>
    protected OperationConfiguration()
    {
    }

    /// <summary>
    /// These overrides only delegate to the base so they can be hidden from IntelliSense with
    /// EditorBrowsable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Hides object.GetType with new; the result is the same runtime type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new Type GetType()
    {
      return base.GetType();
    }

    /// <summary>
    /// Representation of the OperationConfiguration class as a System.String
    /// </summary>
    /// <returns>System.String object with classname</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string ToString()
    {
      return base.ToString();
    }
  }
}
