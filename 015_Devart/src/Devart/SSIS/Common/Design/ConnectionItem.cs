using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// An entry of an editor's connection combo box: a package connection manager, or one of the two
  /// fixed entries that mean "none chosen" and "create a new connection".
  /// </summary>
  internal class ConnectionItem
  {
    public static readonly ConnectionItem NotSelectedItem = new ConnectionItem("<Not selected>", null);
    public static readonly ConnectionItem CreateNewItem = new ConnectionItem("<New connection...>", null);

    public ConnectionItem(string name, ConnectionManager connection)
    {
      Name = name;
      Connection = connection;
    }

    public string Name { get; private set; }

    public ConnectionManager Connection { get; private set; }

    public bool IsNotSelected
    {
      get { return this == NotSelectedItem; }
    }

    public bool IsCreateNewConn
    {
      get { return this == CreateNewItem; }
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
