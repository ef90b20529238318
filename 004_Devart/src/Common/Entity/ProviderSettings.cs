namespace Devart.Common.Entity
{
  /// <summary>
  /// Process-wide provider settings. The configuration classes (OracleEntityProviderWorkaroundConfig
  /// and the like) read and write these values; the script, migration and metadata code reads them.
  /// </summary>
  internal static class ProviderSettings
  {
    private static readonly WorkaroundSettings workarounds = new WorkaroundSettings();
    private static readonly ScriptSettings scriptOptions = new ScriptSettings();

    public static WorkaroundSettings Workarounds()
    {
      return workarounds;
    }

    public static ScriptSettings ScriptOptions()
    {
      return scriptOptions;
    }

    internal sealed class WorkaroundSettings
    {
      private bool ignoreSchemaName;
      private bool ignoreDboSchemaName;
      private bool disableQuoting;
      private bool useInvariantProviderManifestToken;

      public bool IgnoreSchemaName() { return ignoreSchemaName; }
      public void IgnoreSchemaName(bool value) { ignoreSchemaName = value; }

      /// <summary>
      /// When set, a "dbo." prefix (the SQL Server default schema that Code First writes) is
      /// removed from table names.
      /// </summary>
      public bool IgnoreDboSchemaName() { return ignoreDboSchemaName; }
      public void IgnoreDboSchemaName(bool value) { ignoreDboSchemaName = value; }

      public bool DisableQuoting() { return disableQuoting; }
      public void DisableQuoting(bool value) { disableQuoting = value; }

      public bool UseInvariantProviderManifestToken() { return useInvariantProviderManifestToken; }
      public void UseInvariantProviderManifestToken(bool value) { useInvariantProviderManifestToken = value; }
    }

    internal sealed class ScriptSettings
    {
      private readonly ForeignKeySettings foreignKeyOptions = new ForeignKeySettings();

      public ForeignKeySettings ForeignKeyOptions() { return foreignKeyOptions; }
    }

    internal sealed class ForeignKeySettings
    {
      private bool createForeignKeys = true;

      /// <summary>
      /// Foreign keys are written to scripts and migrations unless this is turned off.
      /// </summary>
      public bool CreateForeignKeys() { return createForeignKeys; }
      public void CreateForeignKeys(bool value) { createForeignKeys = value; }
    }
  }
}
