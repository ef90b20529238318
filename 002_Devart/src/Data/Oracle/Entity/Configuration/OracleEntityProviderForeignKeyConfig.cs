using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Settings for foreign key constraints in generated scripts.
  /// </summary>
  public class OracleEntityProviderForeignKeyConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderForeignKeyConfig()
      : base()
    { }

    /// <summary>
    /// Specifies whether to create a foreign key constraint or not.
    /// </summary>
    public bool Enabled
    {
      get
      {
        return ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled();
      }
      set
      {
        ComponentRegistry.DatabaseScript.ForeignKeyOptions.SetEnabled(value);
      }
    }

    /// <summary>
    /// Specifies whether to create an index on foreign keys or not.
    /// </summary>
    public bool IndexCreation
    {
      get
      {
        return ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetIndexCreation();
      }
      set
      {
        ComponentRegistry.DatabaseScript.ForeignKeyOptions.SetIndexCreation(value);
      }
    }

    string _indexTablespace;
    /// <summary>
    /// Specifies tablespace to create fk indices in.
    /// </summary>
    public string IndexTablespace
    {
      get
      {
        return _indexTablespace;
      }
      set
      {
        _indexTablespace = value;
      }
    }
  }
}
