using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Represents configuration settings for the creation database tables.
  /// </summary>
  public class OracleEntityProviderTableConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderTableConfig() : base()
    {
    }

    /// <summary>
    /// Defines the name of the tablespace for the new table.
    /// </summary>
    public string Tablespace
    {
      // This instance stores nothing. Both accessors forward to the object returned by
      // ComponentRegistry.DatabaseScript.
      get { return ComponentRegistry.DatabaseScript.SchemaOptions.GetDescription(); }
      set { ComponentRegistry.DatabaseScript.SchemaOptions.SetDescription(value); }
    }
  }
}
