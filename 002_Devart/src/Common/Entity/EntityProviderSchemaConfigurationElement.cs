/*
 * Concrete schema element that only redeclares DeleteDatabaseBehaviour with a
 * ConfigurationProperty attribute so that it is read from XML; both accessors pass through to the
 * base property, which holds the value and syncs it with the runtime options.
 */
using System.ComponentModel;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderSchemaConfigurationElement : EntityProviderCommonSchemaConfigurationElement
  {
    public EntityProviderSchemaConfigurationElement() : base()
    {
    }

    [System.Configuration.ConfigurationProperty("DeleteDatabaseBehaviour")]
    public new DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      get { return base.DeleteDatabaseBehaviour; }
      set { base.DeleteDatabaseBehaviour = value; }
    }
  }
}
