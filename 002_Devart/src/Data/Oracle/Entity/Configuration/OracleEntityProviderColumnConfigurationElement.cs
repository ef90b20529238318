/*
 * Configuration element for the column options NumericIdentityBehavior and MaxStringSize, mirrored
 * with OracleEntityProviderConfig.Instance.DatabaseScript.Column. The constructor takes the
 * current runtime values as defaults. After the XML is read, PostDeserialize runs the base step
 * and then writes both values back, so an omitted attribute returns the runtime value unchanged.
 */
using System.ComponentModel;
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderColumnConfigurationElement : ConfigurationElement
  {
    public OracleEntityProviderColumnConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.Column, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.Column);
    }

    /// <summary>
    /// The two Copy overloads mirror each other; a property added to one must be added to the
    /// other, or its value will flow in only one direction.
    /// </summary>
    private static void Copy(OracleEntityProviderColumnConfigurationElement source,
      OracleEntityProviderColumnConfig target)
    {
      target.NumericIdentityBehavior = source.NumericIdentityBehavior;
      target.MaxStringSize = source.MaxStringSize;
    }

    private static void Copy(OracleEntityProviderColumnConfig source,
      OracleEntityProviderColumnConfigurationElement target)
    {
      target.NumericIdentityBehavior = source.NumericIdentityBehavior;
      target.MaxStringSize = source.MaxStringSize;
    }

    [ConfigurationProperty("NumericIdentityBehavior")]
    public NumericIdentityBehavior NumericIdentityBehavior
    {
      get { return ((NumericIdentityBehavior)(this["NumericIdentityBehavior"])); }
      set { this["NumericIdentityBehavior"] = value; }
    }

    [ConfigurationProperty("MaxStringSize")]
    public OracleMaxStringSize MaxStringSize
    {
      get { return ((OracleMaxStringSize)(this["MaxStringSize"])); }
      set { this["MaxStringSize"] = value; }
    }
  }
#pragma warning restore 11001
}
