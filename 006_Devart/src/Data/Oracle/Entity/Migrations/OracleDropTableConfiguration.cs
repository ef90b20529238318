/*
 * Holds the identity sequence options for an Oracle drop-table migration operation. Both start as
 * null.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;

  using Devart.Common.Entity.Migrations;

  public class OracleDropTableConfiguration : OperationConfiguration
  {
    /// <summary>
    /// Nullable, so an unset value (null) stays distinguishable from an explicit false.
    /// </summary>
    private bool? identitySequenceDroppingEnabled;
    private string identitySequenceName;

    public bool? IdentitySequenceDroppingEnabled
    {
      get { return this.identitySequenceDroppingEnabled; }
      set { this.identitySequenceDroppingEnabled = value; }
    }

    public string IdentitySequenceName
    {
      get { return this.identitySequenceName; }
      set { this.identitySequenceName = value; }
    }
  }

  /// <summary>
  /// Empty subclass hidden from editor completion lists; it adds nothing to the base.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DropTableConfiguration : OracleDropTableConfiguration
  {
    public DropTableConfiguration()
    {
    }
  }
}
