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
      // ComponentRegistry.NameResolver.
      get { return ComponentRegistry.NameResolver.SchemaOptions.GetDescription(); }
      set { ComponentRegistry.NameResolver.SchemaOptions.SetDescription(value); }
    }
  }
}
