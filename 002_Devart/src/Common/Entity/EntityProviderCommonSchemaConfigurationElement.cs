/*
 * Configuration element that keeps DeleteDatabaseBehaviour in step with
 * ComponentRegistry.DatabaseScript.DeleteOptions. The constructor copies the runtime value into
 * the element, and once the XML has been read, PostDeserialize copies the element's value back
 * out, so loading the file updates the runtime option.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityProviderCommonSchemaConfigurationElement : ConfigurationElement
  {
    /// <summary>
    /// Seeds DeleteDatabaseBehaviour from ComponentRegistry.DatabaseScript.DeleteOptions, so an omitted
    /// attribute keeps the current runtime value.
    /// </summary>
    public EntityProviderCommonSchemaConfigurationElement() : base()
    {
      Copy(ComponentRegistry.DatabaseScript.DeleteOptions, this);
    }

    protected override void PostDeserialize()
    {
      Copy(this, ComponentRegistry.DatabaseScript.DeleteOptions);
    }

    private static void Copy(EntityProviderCommonSchemaConfigurationElement source,
      DeleteOptions target)
    {
      target.SetDeleteBehaviour(source.DeleteDatabaseBehaviour);
    }

    private static void Copy(DeleteOptions source,
      EntityProviderCommonSchemaConfigurationElement target)
    {
      target.DeleteDatabaseBehaviour = source.DeleteBehaviour();
    }

    /// <summary>
    /// No ConfigurationProperty attribute is declared here;
    /// EntityProviderSchemaConfigurationElement redeclares the property with one, and both read and
    /// write the same named slot.
    /// </summary>
    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      get { return ((DeleteDatabaseBehaviour)(this["DeleteDatabaseBehaviour"])); }
      set { this["DeleteDatabaseBehaviour"] = value; }
    }
  }
}
