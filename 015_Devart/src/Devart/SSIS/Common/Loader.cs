using System;

namespace Devart.Common
{
  /// <summary>
  /// A bulk writer as the SSIS destination drives it: BeginLoad, then per row SetValue for each
  /// column and Add, then EndLoad, which writes what is still pending.
  /// </summary>
  public abstract class Loader : IDisposable
  {
    public abstract void BeginLoad();

    public abstract void SetValue(string columnName, object value);

    public abstract void Add();

    public abstract void EndLoad();

    public virtual void Dispose()
    {
    }
  }
}
