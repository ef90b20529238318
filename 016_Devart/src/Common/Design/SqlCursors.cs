using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>The cursors the designers show while they wait for the server.</summary>
  public static class SqlCursors
  {
    public static Cursor WaitCursor
    {
      get { return Cursors.WaitCursor; }
    }
  }
}
