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
    private static readonly InstanceSettings instance = new InstanceSettings();

    public static WorkaroundSettings Workarounds()
    {
      return workarounds;
    }

    public static ScriptSettings ScriptOptions()
    {
      return scriptOptions;
    }

    /// <summary>
    /// The spatial and table settings (OracleEntityProviderSpatialConfig keeps its SRID and
    /// precision values here).
    /// </summary>
    public static InstanceSettings GetInstance()
    {
      return instance;
    }

    internal sealed class InstanceSettings
    {
      private readonly TableSettings tableSettings = new TableSettings();
      private int geometryDefaultSrid = SpatialConstants.Unspecified;
      private int geographyDefaultSrid = SpatialConstants.Wgs84Srid;
      private bool useGeometryDefaultSrid;
      private bool useGeographyDefaultSrid;
      private double precisionModel;

      /// <summary>
      /// The SRID a geometry value without one gets; 0 (unspecified) unless configured.
      /// </summary>
      public int GetGeometryDefaultSrid() { return geometryDefaultSrid; }
      public void SetGeometryDefaultSrid(int value) { geometryDefaultSrid = value; }

      /// <summary>
      /// The SRID a geography value without one gets; WGS 84 (4326) unless configured.
      /// </summary>
      public int GetGeographyDefaultSrid() { return geographyDefaultSrid; }
      public void SetGeographyDefaultSrid(int value) { geographyDefaultSrid = value; }

      /// <summary>
      /// When set, every geometry value is given the default SRID, whatever SRID it carries.
      /// </summary>
      public bool UseGeometryDefaultSrid() { return useGeometryDefaultSrid; }
      public void SetUseGeometryDefaultSrid(bool value) { useGeometryDefaultSrid = value; }

      public bool UseGeographyDefaultSrid() { return useGeographyDefaultSrid; }
      public void SetUseGeographyDefaultSrid(bool value) { useGeographyDefaultSrid = value; }

      /// <summary>
      /// The NetTopologySuite precision model scale; 0 means floating precision.
      /// </summary>
      public double GetPrecisionModel() { return precisionModel; }
      public void SetPrecisionModel(double value) { precisionModel = value; }

      public TableSettings GetTableSettings() { return tableSettings; }
    }

    internal sealed class TableSettings
    {
      private string tablespace;

      /// <summary>
      /// The tablespace new tables go to; null leaves it to the server.
      /// </summary>
      public string GetTablespace() { return tablespace; }
      public void SetTablespace(string value) { tablespace = value; }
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
