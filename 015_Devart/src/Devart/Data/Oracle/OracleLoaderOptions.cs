using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// How OracleLoader treats the table during a load. By default it disables the table's primary
  /// key and foreign keys while loading and enables them again at the end.
  /// </summary>
  [Flags]
  public enum OracleLoaderOptions
  {
    Default = 0,
    /// <summary>Rows go through an array-bound INSERT instead of the OCI direct path.</summary>
    Conventional = 1,
    /// <summary>The load runs in a transaction of its own when the connection has none.</summary>
    InternalTransaction = 2,
    /// <summary>ALTER TABLE ... NOLOGGING during the load.</summary>
    NoLogging = 4,
    /// <summary>The table's indexes are made UNUSABLE during the load and rebuilt after it.</summary>
    DisableIndexes = 8,
    /// <summary>The table's triggers are disabled during the load.</summary>
    DisableTriggers = 16,
    /// <summary>The primary key stays enabled.</summary>
    KeepPrimaryKeys = 32,
    /// <summary>Foreign keys to other tables stay enabled.</summary>
    KeepForeignKeys = 64,
    /// <summary>Foreign keys of the table to itself stay enabled.</summary>
    KeepSelfReferencingForeignKeys = 128,
    /// <summary>No constraint is touched.</summary>
    KeepConstraints = 256,
  }

  /// <summary>What a load does after a failed batch; only Default (stop the load) is acted upon.</summary>
  public enum LoaderErrorHandling
  {
    Default = 0,
  }

  /// <summary>Raised every NotifyAfter rows; the handler may set Abort.</summary>
  public delegate void LoadNotifyHandler(object sender, ProgressEventArgs e);

  /// <summary>Raised when a statement of the load fails; the handler may set IsHandled to go on.</summary>
  public delegate void OracleLoaderErrorEventHandler(object sender, OracleLoaderErrorEventArgs e);
}
