namespace Devart.Data.Oracle
{
  /// <summary>
  /// A server cursor of the direct client: its number (0 for none yet), the SQL text it was parsed
  /// for, whether a server error spoiled it and whether it may be kept for the next statement.
  /// </summary>
  internal class CursorHandle
  {
    public short Id;
    public string SqlText;
    public bool IsInvalid;
    public bool IsReusable;

    public CursorHandle(short id)
    {
      Id = id;
    }
  }
}
