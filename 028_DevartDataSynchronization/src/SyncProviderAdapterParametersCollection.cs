using System;
using System.Collections.ObjectModel;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Filter parameter values of the tables of a scope, one entry per table.
  /// </summary>
  [Serializable]
  public class SyncProviderAdapterParametersCollection : Collection<SyncProviderAdapterParameters>
  {
  }
}
