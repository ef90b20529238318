/*
 * Base for resolving a database's storage version. GetServerVersion opens the connection if it was
 * closed, reads ServerVersion, closes the connection again and parses the text into a Version. It
 * does this inside the provider's execution strategy when one is registered. Subclasses can
 * override ParseServerVersion, and the static helpers supply the fallback version and the errors
 * for unusable versions or manifest tokens.
 */
using System;
using System.Security;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Transactions;

#pragma warning disable 1591

namespace Devart.Common.Entity
{
  internal abstract class StorageVersionResolver
  {
    protected StorageVersionResolver()
    {
    }

    protected Version GetServerVersion(DbConnection connection)
    {
      // see if a specific execution strategy is registered for the provider used, and if so, use it.
      IDbExecutionStrategy executionStrategy = DbProviderServices.GetExecutionStrategy(connection);
      if (executionStrategy != null)
      {
        // Open, read and close all sit inside the delegate, so a retry by the strategy repeats the
        // whole sequence.
        return executionStrategy.Execute(() =>
          {
            return GetStoreVersionInternal(connection);
          }
        );
      }
      else
      {
        //not using an executionStrategy, should not retry
        return GetStoreVersionInternal(connection);
      }
    }

    private Version GetStoreVersionInternal(DbConnection connection)
    {
      // Only a connection this method opened is closed again; a connection the caller opened is
      // left open.
      bool justOpened = (connection.State == ConnectionState.Closed);
      if (justOpened)
      {
        try
        {
          connection.Open();
        }
        catch
        {
          // If opening fails and the delete behaviour is Database, the fallback version is
          // returned instead of rethrowing the error.
          if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
          {
            return DefaultStorageVersion();
          }

          throw;
        }
      }
      string serverVersion = null;
      try
      {
        serverVersion = connection.ServerVersion;
      }
      finally
      {
        if (justOpened)
        {
          connection.Close();
        }
      }

      Version version = ParseServerVersion(serverVersion);
      if (version == null)
      {
        throw UnexpectedServerVersionError(serverVersion);
      }

      return version;
    }

    protected virtual Version ParseServerVersion(string version)
    {
      if (version == null)
      {
        return DefaultStorageVersion();
      }

      Version ver;
      if (Version.TryParse(version, out ver))
      {
        return ver;
      }

      return null;
    }

    protected static Version DefaultStorageVersion()
    {
      return new Version(999, 0);
    }

    protected static Exception UnexpectedServerVersionError(string serverVersion)
    {
      return new InvalidOperationException(String.Format("Unexpected server version '{0}'. Could not determine storage version; a valid storage connection is required.", serverVersion));
    }

    protected static Exception UnexpectedManifestTokenError(string manifestToken)
    {
      return new InvalidOperationException(String.Format("Unexpected provider manifest token '{0}'. Could not determine storage version; a valid version hint is required.", manifestToken));
    }
  }
}

#pragma warning restore 1591
