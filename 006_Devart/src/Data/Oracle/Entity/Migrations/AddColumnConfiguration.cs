/*
 * Public, editor-hidden alias for OracleAddColumnConfiguration that adds no members.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class AddColumnConfiguration : OracleAddColumnConfiguration
  {
    public AddColumnConfiguration()
      : base()
    {
    }
  }
}
