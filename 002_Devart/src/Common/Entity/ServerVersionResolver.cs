/*
 * Finds a database server's version for derived classes by reading ServerVersion from a connection
 * and parsing it into a System.Version. A closed connection is opened just for the read and closed
 * again, while one that is already open is left open.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Entity
{
  internal abstract class ServerVersionResolver
  {
    protected ServerVersionResolver()
    {
    }

    protected Version GetServerVersion(DbConnection connection)
    {
      return GetVersionFromManifestToken(connection);
    }

    private Version GetVersionFromManifestToken(DbConnection connection)
    {
      bool openConnection = connection.State == ConnectionState.Closed;
      if (openConnection)
      {
        try
        {
          connection.Open();
        }
        catch
        {
          // If the open fails and the registry's delete behaviour is Database, the fixed default
          // version is returned instead; otherwise the original exception is rethrown.
          if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Database)
            return DefaultServerVersion();
          throw;
        }
      }
      string storageVersion = null;
      try
      {
        storageVersion = connection.ServerVersion;
      }
      finally
      {
        if (openConnection)
          connection.Close();
      }

      Version result = ParseServerVersion(storageVersion);

      if (result == null)
        throw UnexpectedServerVersionError(storageVersion);

      return result;
    }

    protected virtual Version ParseServerVersion(string providerManifestToken)
    {
      // A null string yields the default 999.0 version rather than an error.
      if (providerManifestToken == null)
        return DefaultServerVersion();

      try
      { 
        return new Version(providerManifestToken);
      }
      catch
      {
      }

      return null;
    }

    protected static Version DefaultServerVersion()
    {
      return new Version(999, 0);
    }

    protected static Exception UnexpectedServerVersionError(string token)
    {
      return new InvalidOperationException(string.Format("Unexpected server version '{0}'. Could not determine storage version; a valid storage connection is required.", token));
    }

    protected static Exception UnexpectedManifestTokenError(string token)
    {
      return new InvalidOperationException(string.Format("Unexpected provider manifest token '{0}'. Could not determine storage version; a valid version hint is required.", token));
    }

  }
}
