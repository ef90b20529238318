/*
 * Collection of schema grant elements, read from Add, Remove and Clear child elements, that
 * mirrors the string list at OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants. The
 * constructor preloads one element per runtime grant, so entries in the file act on that starting
 * list. After deserialization, a modified collection clears the runtime list and refills it from
 * its own elements in enumeration order.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [ConfigurationCollection(typeof(OracleEntityProviderSchemaGrantConfigurationElement),
    AddItemName = "Add", RemoveItemName = "Remove", ClearItemsName = "Clear",
    CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderSchemaGrantsConfigurationElementCollection : ConfigurationElementCollection
  {
    public OracleEntityProviderSchemaGrantsConfigurationElementCollection()
    {
      foreach (string grant in OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants)
        AddInternal(grant);
    }

    protected override void PostDeserialize()
    {
      if (IsModified() == false)
        return;

      OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants.Clear();
      foreach (OracleEntityProviderSchemaGrantConfigurationElement element in this)
        OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants.Add(element.Grant);
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new OracleEntityProviderSchemaGrantConfigurationElement();
    }

    /// <summary>
    /// The grant string is the key, so Remove entries match by that text and two Add entries with
    /// the same text refer to one key.
    /// </summary>
    protected override object GetElementKey(ConfigurationElement element)
    {
      return (((OracleEntityProviderSchemaGrantConfigurationElement)(element))).Grant;
    }

    private void AddInternal(string grant)
    {
      BaseAdd(new OracleEntityProviderSchemaGrantConfigurationElement(grant));
    }
  }
#pragma warning restore 11001
}
