/*
 * Holds an index tablespace name. Constructing an instance also turns off
 * ComponentRegistry.DatabaseScript.IndexOptions.Enabled, a shared setting outside this object.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderIndexConfig : DbEntityProviderConfig
  {
    private string tablespace;

    internal OracleEntityProviderIndexConfig()
    {
      ComponentRegistry.DatabaseScript.IndexOptions.Enabled = false;
    }

    public string Tablespace
    {
      get
      {
        return tablespace;
      }
      set
      {
        tablespace = value;
      }
    }
  }
}
