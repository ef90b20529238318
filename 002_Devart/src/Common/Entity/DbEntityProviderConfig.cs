/*
 * Abstract base for provider configuration objects; it overrides or shadows the standard object
 * members only to mark them EditorBrowsable(Never), which hides them from IntelliSense, and each
 * still calls the base implementation, so behaviour is unchanged.
 */
using System;
using System.ComponentModel;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents configuration settings.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DbEntityProviderConfig
  {
    protected DbEntityProviderConfig()
    {
    }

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

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string ToString()
    {
      return base.ToString();
    }

    /// <summary>
    /// GetType is not virtual, so new hides it; calls made through an object-typed reference bypass
    /// this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new Type GetType()
    {
      return base.GetType();
    }
  }
}
