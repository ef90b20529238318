#region Using Directives

using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity.Migrations;

#endregion

#pragma warning disable 612

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Provides functionality to generate VB code for this provider migrations.
  /// </summary>
  public class OracleVisualBasicMigrationCodeGenerator : EntityVisualBasicMigrationCodeGenerator
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="OracleVisualBasicMigrationCodeGenerator"/> class.
    /// </summary>
    public OracleVisualBasicMigrationCodeGenerator()
    {
    }
  }
}
