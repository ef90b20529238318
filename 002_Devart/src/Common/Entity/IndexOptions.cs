namespace Devart.Common.Entity
{
  /// <summary>
  /// Index settings of the generated DDL script (ScriptOptions2.IndexOptions): whether indexes are
  /// written and with which tablespace.
  /// </summary>
  internal class IndexOptions
  {
    internal IndexOptions()
    {
      Enabled = true;
    }

    public bool Enabled { get; set; }

    public string Tablespace { get; set; }
  }
}
