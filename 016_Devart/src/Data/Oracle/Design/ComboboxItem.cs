/*
 * Pairs any object with a display name, so a list control that shows ToString displays the name
 * while Component returns the wrapped object.
 */
namespace Devart.Data.Oracle.Design
{
  /// <summary>
  /// For objects selection by user.
  /// </summary>
  public class ComboboxItem
  {
    private object item;
    private string name;

    public ComboboxItem(object item, string name)
    {
      this.item = item;
      this.name = name;
    }
    public object Component
    {
      get { return item; }
    }

    public override string ToString()
    {
      return name;
    }
  }
}
