/*
 * Mutable holder for one string, which stays null until SetText is called.
 */
namespace Devart.Common.Entity
{
  internal class TextHolder
  {
    string text;

    internal TextHolder()
    {
    }

    public string GetText()
    {
      return text;
    }

    public void SetText(string value)
    {
      text = value;
    }
  }
}
