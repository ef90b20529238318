/*
 * Holds two boolean switches, enabled and index creation. The constructor turns both on, and only
 * their setters change them.
 */
namespace Devart.Common.Entity
{
  internal class ScriptFlags
  {
    private bool enabled;
    private bool indexCreation;

    public ScriptFlags()
    {
      SetEnabled(true);
      SetIndexCreation(true);
    }

    public bool GetEnabled()
    {
      return enabled;
    }

    public void SetEnabled(bool value)
    {
      enabled = value;
    }

    public bool GetIndexCreation()
    {
      return indexCreation;
    }

    public void SetIndexCreation(bool value)
    {
      indexCreation = value;
    }
  }
}
