namespace Devart.Common.Entity
{
#if !ONLY_MICROSOFT
  internal abstract class CommandTreeBase
  {
    public abstract DbCommandTreeKind Kind { get; }

    public virtual bool HasBinding
    {
      get { return false; }
    }
  }
#endif
}
