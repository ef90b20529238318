/*
 * Holds adapter configurations as an ordered collection and adds a lookup by global table name.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Devart.Data.Synchronization
{
  [System.SerializableAttribute()]
  public class SyncProviderAdapterConfigurationCollection : Collection<SyncProviderAdapterConfiguration>
  {
    /// <summary>
    /// Scans the items in order and returns the first whose global table name matches exactly,
    /// using ordinal, case-sensitive comparison; later duplicates are never returned, and no match
    /// gives null rather than throwing.
    /// </summary>
    public SyncProviderAdapterConfiguration this[string globalTableName]
    {
      get
      {
        if (string.IsNullOrEmpty(globalTableName))
        {
          throw new System.ArgumentException("globalTableName");
        }

        foreach (SyncProviderAdapterConfiguration item in this)
        {
          if (item.GlobalTableName.Equals(globalTableName))
          {
            return item;
          }
        }

        return null;
      }
    }
  }
}
