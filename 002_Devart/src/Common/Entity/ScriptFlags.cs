namespace Devart.Common.Entity
{
  internal class ScriptFlags
  {
    private bool enabled;
    private bool visible;

    /// <summary>
    /// Both flags start as true.
    /// </summary>
    public ScriptFlags()
    {
      SetEnabled(true);
      SetVisible(true);
    }

    public bool GetEnabled()
    {
      return enabled;
    }

    public void SetEnabled(bool value)
    {
      enabled = value;
    }

    public bool GetVisible()
    {
      return visible;
    }

    public void SetVisible(bool value)
    {
      visible = value;
    }
  }
}
