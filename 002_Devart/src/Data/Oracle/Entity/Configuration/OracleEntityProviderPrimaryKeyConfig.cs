/*
 * Stores one index tablespace name for primary keys. It stays null until set, because the
 * constructor does nothing.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderPrimaryKeyConfig : DbEntityProviderConfig
  {
    private string indexTablespace;

    internal OracleEntityProviderPrimaryKeyConfig()
    {
    }

    public string IndexTablespace
    {
      get
      {
        return this.indexTablespace;
      }
      set
      {
        this.indexTablespace = value;
      }
    }
  }
}
