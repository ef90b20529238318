/*
 * Holds two per-instance column settings, numeric identity behaviour and maximum string size. The
 * internal constructor sets them to Default and Standard, and the setters store values without
 * checks.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderColumnConfig : DbEntityProviderConfig
  {
    private NumericIdentityBehavior numericIdentityBehavior;
    private OracleMaxStringSize maxStringSize;

    internal OracleEntityProviderColumnConfig()
    {
      NumericIdentityBehavior = NumericIdentityBehavior.Default;
      MaxStringSize = OracleMaxStringSize.Standard;
    }

    public NumericIdentityBehavior NumericIdentityBehavior
    {
      get { return this.numericIdentityBehavior; }
      set { this.numericIdentityBehavior = value; }
    }

    public OracleMaxStringSize MaxStringSize
    {
      get { return this.maxStringSize; }
      set { this.maxStringSize = value; }
    }
  }
}
