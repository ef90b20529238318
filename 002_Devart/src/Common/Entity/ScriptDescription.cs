/*
 * Holds one description string behind get and set methods; it stays null until SetDescription is
 * called.
 */
namespace Devart.Common.Entity
{
  internal class ScriptDescription
  {
    private string description;

    internal ScriptDescription()
    {
    }

    public string GetDescription()
    {
      return description;
    }

    public void SetDescription(string value)
    {
      description = value;
    }
  }
}
