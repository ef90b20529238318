/*
 * Binds the DML attributes to the EntityInsertOptions from ComponentRegistry.DmlOptions. The
 * constructor copies its values in as the element's starting values, and PostDeserialize copies
 * the loaded values back. The provider DML section derives from this class and calls this
 * PostDeserialize before its own.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderDmlConfigurationSection : ConfigurationElement
  {
    public EntityProviderDmlConfigurationSection()
    {
      Assign(ComponentRegistry.DmlOptions, this);
    }

    protected override void PostDeserialize()
    {
      Assign(this, ComponentRegistry.DmlOptions);
    }

    private static void Assign(EntityProviderDmlConfigurationSection source, EntityInsertOptions target)
    {
      // EmptyUpdates travels through SetSendAsBatch and SendAsBatch, and ReuseParameters through
      // SetReturnIdentity and ReturnIdentity. InsertNullBehaviour and ParametersAsLiterals go to
      // members named like them. The reverse Assign uses the same pairs, so both must be changed
      // together.
      target.SetSendAsBatch(source.EmptyUpdates);
      target.SetNullBehaviour(source.InsertNullBehaviour);
      target.ParametersAsLiterals = source.ParametersAsLiterals;
      target.SetReturnIdentity(source.ReuseParameters);
    }

    private static void Assign(EntityInsertOptions source, EntityProviderDmlConfigurationSection target)
    {
      target.EmptyUpdates = source.SendAsBatch();
      target.InsertNullBehaviour = source.NullBehaviour();
      target.ParametersAsLiterals = source.ParametersAsLiterals;
      target.ReuseParameters = source.ReturnIdentity();
    }

    [ConfigurationProperty("ParametersAsLiterals")]
    public bool ParametersAsLiterals
    {
      get { return (bool)base["ParametersAsLiterals"]; }
      set { base["ParametersAsLiterals"] = value; }
    }

    [ConfigurationProperty("InsertNullBehaviour")]
    public InsertNullBehaviour InsertNullBehaviour
    {
      get { return (InsertNullBehaviour)base["InsertNullBehaviour"]; }
      set { base["InsertNullBehaviour"] = value; }
    }

    [ConfigurationProperty("ReuseParameters")]
    public bool ReuseParameters
    {
      get { return (bool)base["ReuseParameters"]; }
      set { base["ReuseParameters"] = value; }
    }

    [ConfigurationProperty("EmptyUpdates")]
    public bool EmptyUpdates
    {
      get { return (bool)base["EmptyUpdates"]; }
      set { base["EmptyUpdates"] = value; }
    }
  }
}
