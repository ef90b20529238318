/*
 * Public DML settings for the Oracle entity provider. Every flag property reads and writes
 * ProviderSettings.DmlOptions() directly instead of a field, so this object keeps no copy of those
 * values. The constructor turns the returning clause on, replacing whatever DmlOptions held. It
 * also creates the batch update settings, which only this class can replace.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderDmlConfig : DbEntityProviderConfig
  {
    private OracleEntityProviderBatchUpdateConfig batchUpdates;

    internal OracleEntityProviderDmlConfig()
    {
      this.UseReturningClause = true;

      this.BatchUpdates = new OracleEntityProviderBatchUpdateConfig();
    }

    public bool ParametersAsLiterals
    {
      get { return Devart.Common.Entity.ProviderSettings.DmlOptions().ParametersAsLiterals(); }
      set { Devart.Common.Entity.ProviderSettings.DmlOptions().SetParametersAsLiterals(value); }
    }

    public InsertNullBehaviour InsertNullBehaviour
    {
      // The casts convert between this enum and Devart.Common.Entity.InsertNullBehaviour by
      // underlying value, so both enums must keep matching numbers for each member.
      get { return (InsertNullBehaviour) Devart.Common.Entity.ProviderSettings.DmlOptions().InsertNullBehaviour(); }
      set { Devart.Common.Entity.ProviderSettings.DmlOptions().SetInsertNullBehaviour((Devart.Common.Entity.InsertNullBehaviour) value); }
    }

    public bool ReuseParameters
    {
      get { return Devart.Common.Entity.ProviderSettings.DmlOptions().ReuseParameters(); }
      set { Devart.Common.Entity.ProviderSettings.DmlOptions().SetReuseParameters(value); }
    }

    public bool EmptyUpdates
    {
      get { return Devart.Common.Entity.ProviderSettings.DmlOptions().EmptyUpdates(); }
      set { Devart.Common.Entity.ProviderSettings.DmlOptions().SetEmptyUpdates(value); }
    }

    public bool UseReturningClause
    {
      get { return Devart.Common.Entity.ProviderSettings.DmlOptions().UseReturningClause(); }
      set { Devart.Common.Entity.ProviderSettings.DmlOptions().SetUseReturningClause(value); }
    }

    public OracleEntityProviderBatchUpdateConfig BatchUpdates
    {
      get { return this.batchUpdates; }
      private set {
        this.batchUpdates = value;
      }
    }
  }
}
