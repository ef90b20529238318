namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;

  /// <summary>
  /// The AlterColumnConfiguration class represents the set of configuration arguments which can be used in the EF 4.3 alter column operation call
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class AlterColumnConfiguration : OracleAlterColumnConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the AlterColumnConfiguration class and sets all properties to their default values
    /// </summary>
    public AlterColumnConfiguration()
      : base()
    {
    }
  }
}
