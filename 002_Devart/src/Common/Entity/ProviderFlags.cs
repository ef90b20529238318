/*
 * Holds a single enabled flag behind get and set methods; each new instance starts enabled.
 */
namespace Devart.Common.Entity
{
  internal class ProviderFlags
  {
    private bool enabled;

    public ProviderFlags()
    {
      this.SetEnabled(true);
    }

    public bool GetEnabled()
    {
      return this.enabled;
    }

    public void SetEnabled(bool value)
    {
      this.enabled = value;
    }
  }
}
