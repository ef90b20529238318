/*
 * Base for a provider's Entity Framework spatial services. A provider value becomes a DbGeometry
 * or DbGeography only after a null check and a subclass type check. The wrapped value is bound to
 * this instance, so its later operations call back into these overrides, which throw
 * NotSupportedException unless a subclass overrides them. A static section keeps a library
 * default. Through reflection on the private static _defaultServices field of DbSpatialServices,
 * it replaces Entity Framework's process-wide default with a Lazy returning the chosen services,
 * and remembers the first replaced value so RestoreDefault can put it back. Subclasses supply the
 * data reader, type check, name and SQL transformation details.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Spatial;
using System.Reflection;
using System.ComponentModel;

#pragma warning disable 1591

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntitySpatialServices : DbSpatialServices
  {
    #region Default DbSpatialServices

    /// <summary>
    /// Library-level default, starting as EntityDefaultSpatialServices.Instance; HasDefault is
    /// false only after SetDefault(null) or if that instance is null.
    /// </summary>
    private static EntitySpatialServices _default;
    /// <summary>
    /// Handle to the private static field of DbSpatialServices that holds Entity Framework's global
    /// default; every read and write of that default here goes through it.
    /// </summary>
    private static FieldInfo _defaultServices;
    /// <summary>
    /// Holds the field's value from before the first replacement since the last restore. Later
    /// SetDefault calls do not overwrite it, so RestoreDefault returns to that value rather than to
    /// the one set just before.
    /// </summary>
    private static object hasDefaultSpatialOld;

    /// <summary>
    /// Runs once before the first use of the type. If the reflected field is absent it throws,
    /// which reaches callers as a TypeInitializationException, and the type then stays unusable.
    /// </summary>
    static EntitySpatialServices()
    {
      _default = EntityDefaultSpatialServices.Instance;
      // The private static field is looked up by name, so this depends on that field existing in
      // the loaded Entity Framework assembly.
      _defaultServices = typeof(DbSpatialServices).GetField("_defaultServices", BindingFlags.Static | BindingFlags.NonPublic);
      if (_defaultServices == null)
      {
        throw UnexpectedDbSpatialServicesImplementation();
      }
    }

    /// <summary>
    /// Gets the default DbSpatialServices.
    /// </summary>
    internal static EntitySpatialServices Default
    {
      get {return _default;}
    }

    /// <summary>
    /// Sets both the library default and Entity Framework's global default. Example: SetDefault(A)
    /// saves the original value O and installs a Lazy returning A; SetDefault(B) keeps O and
    /// installs one returning B; RestoreDefault then writes O back.
    /// </summary>
    public static void SetDefault(EntitySpatialServices spatialServices)
    {
      _default = spatialServices;

      // The library default is assigned first, so if the reflected write then throws, Default
      // already holds the new services while Entity Framework's default is unchanged.
      SetDefaultInternal(spatialServices);
    }

    /// <summary>
    /// Indicates whether the default DbSpatialServices is set by this library.
    /// </summary>
    internal static bool HasDefault
    {
      get { return _default != null; }
    }

    /// <summary>
    /// Sets the DbSpatialServices as default.
    /// </summary>
    /// <param name="spatialServices">The services to set.</param>
    private static void SetDefaultInternal(DbSpatialServices spatialServices)
    {
      var spatialServices1 = spatialServices;
      var initialValue = _defaultServices.GetValue(null);
      if (hasDefaultSpatialOld == null) hasDefaultSpatialOld = initialValue;
      // The field is written as a Lazy<DbSpatialServices> whose Value is the captured services;
      // FieldInfo.SetValue throws ArgumentException if the field's type does not accept that.
      _defaultServices.SetValue(null, new Lazy<DbSpatialServices>(() => spatialServices1));
    }

    /// <summary>
    /// Sets the default default DbSpatialServices.
    /// </summary>
    internal static void RestoreDefault()
    {
      // Resets the library default even when nothing was saved, so a restore without a prior
      // SetDefault still leaves Default at EntityDefaultSpatialServices.Instance.
      _default = EntityDefaultSpatialServices.Instance;

      // Writing the saved value back and clearing it lets a later SetDefault save the then-current
      // value afresh; a second RestoreDefault in a row leaves the Entity Framework field
      // untouched.
      if (hasDefaultSpatialOld != null)
      {
        var value1 = _defaultServices.GetValue(null);
        _defaultServices.SetValue(null, hasDefaultSpatialOld);
        hasDefaultSpatialOld = null;
      }
    }

    /// <summary>
    /// The message carries the full assembly name, including its version, of the loaded assembly
    /// whose DbSpatialServices lacks the expected field.
    /// </summary>
    private static Exception UnexpectedDbSpatialServicesImplementation()
    {
      return new InvalidOperationException(String.Format("Unexpected DbSpatialServices implementation (assembly '{0}').", typeof(DbSpatialServices).Assembly.FullName));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Internal entry point that forwards the reader and manifest token unchanged to the subclass's
    /// CreateSpatialDataReader.
    /// </summary>
    internal DbSpatialDataReader ReadSpatialData(DbDataReader fromReader, string manifestToken)
    {
      return CreateSpatialDataReader(fromReader, manifestToken);
    }

    /// <summary>
    /// Implemented per provider; receives the raw data reader and manifest token and returns the
    /// spatial data reader for them.
    /// </summary>
    protected abstract DbSpatialDataReader CreateSpatialDataReader(DbDataReader fromReader, string manifestToken);

    #endregion

    #region Properties

    /// <summary>
    /// Used in the messages of the type-check and not-supported exceptions.
    /// </summary>
    internal abstract string SpatialServiceName { get;}

    /// <summary>
    /// Abstract flags each subclass must define; this class itself reads none of them apart from
    /// SpatialServiceName.
    /// </summary>
    internal abstract bool SqlTransformationNeeded { get; }
    
    internal abstract DbType DbType { get;}
    
    internal abstract bool UseWkbComparison { get;}


    #region SqlTransformation
    
    /// <summary>
    /// SQL transformation function names are null unless a subclass overrides them. The extended
    /// variants fall back to the simple ones, so overriding only the simple name sets both.
    /// </summary>
    internal virtual string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return null; }
    }

    /// <summary>
    /// Read on each access, so an override of FromProviderValueAsSimpleValueEdmFunction alone also
    /// changes this value.
    /// </summary>
    internal virtual string FromProviderValueAsExtendedValueEdmFunction
    {
      get { return FromProviderValueAsSimpleValueEdmFunction; }
    }

    /// <summary>
    /// Names for the reverse direction, converting to provider values; like the pair above, null by
    /// default, with the extended one falling back to the simple one.
    /// </summary>
    internal virtual string SimpleValueToProviderValueEdmFunction
    {
      get { return null; }
    }

    internal virtual string ExtendedValueToProviderValueEdmFunction
    {
      get { return SimpleValueToProviderValueEdmFunction; }
    }

    #endregion SqlTransformation
    
    #region ProviderValue conversion

    /// <summary>
    /// Order matters: a null value gives ArgumentNullException before the type check runs, and only
    /// a value passing both checks is wrapped.
    /// </summary>
    public override DbGeometry GeometryFromProviderValue(object providerValue)
    {
      EnsureProviderValue(providerValue);
      CheckProviderValueType(providerValue);

      // CreateGeometry binds the value to this instance, so members called on the returned
      // DbGeometry later reach this class's overrides.
      return CreateGeometry(this, providerValue);
    }

    public override DbGeography GeographyFromProviderValue(object providerValue)
    {
      EnsureProviderValue(providerValue); 
      CheckProviderValueType(providerValue);
      
      // Same as the geometry path, but produces a DbGeography bound to this instance.
      return CreateGeography(this, providerValue);
    }

    protected void EnsureProviderValue(object providerValue)
    {
      if (ProviderValueTypeIsNull(providerValue))
      {
        throw new ArgumentNullException("providerValue");
      }
    }
    
    /// <summary>
    /// The base treats only a null reference as null; overrides can make further values fail
    /// EnsureProviderValue.
    /// </summary>
    protected virtual bool ProviderValueTypeIsNull(object providerValue)
    {
      return (providerValue == null);
    }

    /// <summary>
    /// Subclasses decide which runtime types they accept; returning false makes
    /// CheckProviderValueType throw.
    /// </summary>
    protected abstract bool ProviderValueTypeSupported(object providerValue);
    
    /// <summary>
    /// Virtual so a subclass can replace the whole check, including the exception raised.
    /// </summary>
    protected virtual void CheckProviderValueType(object providerValue)
    {
      if (!ProviderValueTypeSupported(providerValue))
      {
        // GetType needs a non-null value, which the FromProviderValue methods ensure by running
        // the null check first.
        throw new InvalidOperationException(String.Format("{0} provider value checking failed. Unexpected provider value type '{1}'.", SpatialServiceName, providerValue.GetType().FullName));
      }
    }

    /// <summary>
    /// Identity by default: the spatial value is passed on unchanged unless a subclass converts it.
    /// </summary>
    protected internal virtual object ConvertToDbValue(object spatialValue)
    {
      return spatialValue;
    }

    #endregion ProviderValue conversion

    #region Native support

    /// <summary>
    /// False by default; subclasses that handle extended values natively override it.
    /// </summary>
    protected internal virtual bool SupportsNativeExtendedValue
    {
      get { return false; }
    }

    /// <summary>
    /// Abstract; each subclass states how it handles SRID values, and this class does not read the
    /// setting.
    /// </summary>
    internal abstract SpatialHandling SridValueHandling { get; }

    #endregion Native support

    /// <summary>
    /// Returns rather than throws the exception, so each caller writes throw itself and still
    /// compiles where a return value is required.
    /// </summary>
    protected Exception CreateNotSupportedException()
    {
      return new NotSupportedException(String.Format("This functionality is not supported by {0}.", SpatialServiceName));
    }

    #endregion

    #region Overriden. Not supported by provider.

    /// <summary>
    /// From here on every override throws NotSupportedException naming SpatialServiceName, and a
    /// subclass overrides the operations its provider supports. Values from
    /// GeometryFromProviderValue and GeographyFromProviderValue are bound to this instance, so
    /// calling, for example, AsBinary on such a value throws unless a subclass overrides it.
    /// </summary>
    public override byte[] AsBinary(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override byte[] AsBinary(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override string AsGml(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override string AsGml(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override string AsText(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override string AsText(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry Buffer(DbGeometry geometryValue, double distance)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography Buffer(DbGeography geographyValue, double distance)
    {
      throw CreateNotSupportedException();
    }

    public override bool Contains(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Neither direction between well-known values and provider values works here, so the only
    /// route from provider data to a spatial value is the FromProviderValue pair.
    /// </summary>
    public override object CreateProviderValue(DbGeometryWellKnownValue wellKnownValue)
    {
      throw CreateNotSupportedException();
    }

    public override object CreateProviderValue(DbGeographyWellKnownValue wellKnownValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometryWellKnownValue CreateWellKnownValue(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeographyWellKnownValue CreateWellKnownValue(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool Crosses(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry Difference(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography Difference(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override bool Disjoint(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override bool Disjoint(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override double Distance(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override double Distance(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry ElementAt(DbGeometry geometryValue, int index)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography ElementAt(DbGeography geographyValue, int index)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Every factory that builds a geography from well-known text, well-known binary or GML throws,
    /// with or without a coordinate system id.
    /// </summary>
    public override DbGeography GeographyCollectionFromBinary(byte[] geographyCollectionWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyCollectionFromText(string geographyCollectionWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyFromBinary(byte[] wellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// The overloads without a coordinate system id throw as well, so no default id is applied
    /// here.
    /// </summary>
    public override DbGeography GeographyFromBinary(byte[] wellKnownBinary)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyFromGml(string geographyMarkup, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyFromGml(string geographyMarkup)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyFromText(string wellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyLineFromBinary(byte[] lineWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyLineFromText(string lineWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiLineFromBinary(byte[] multiLineWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiLineFromText(string multiLineWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiPointFromBinary(byte[] multiPointWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiPointFromText(string multiPointWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiPolygonFromBinary(byte[] multiPolygonWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyMultiPolygonFromText(string multiPolygonWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyPointFromBinary(byte[] pointWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyPointFromText(string pointWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyPolygonFromBinary(byte[] polygonWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GeographyPolygonFromText(string polygonWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// The geometry factories from well-known text, binary and GML throw in the same way as the
    /// geography ones.
    /// </summary>
    public override DbGeometry GeometryCollectionFromBinary(byte[] geometryCollectionWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryCollectionFromText(string geometryCollectionWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryFromBinary(byte[] wellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryFromBinary(byte[] wellKnownBinary)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryFromGml(string geometryMarkup, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryFromGml(string geometryMarkup)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryFromText(string wellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryLineFromBinary(byte[] lineWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryLineFromText(string lineWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiLineFromBinary(byte[] multiLineWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiLineFromText(string multiLineWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiPointFromBinary(byte[] multiPointWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiPointFromText(string multiPointWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiPolygonFromBinary(byte[] multiPolygonWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryMultiPolygonFromText(string multiPolygonKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryPointFromBinary(byte[] pointWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryPointFromText(string pointWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryPolygonFromBinary(byte[] polygonWellKnownBinary, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GeometryPolygonFromText(string polygonWellKnownText, int coordinateSystemId)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetArea(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Area, length and distance are unavailable for both geometry and geography in the base.
    /// </summary>
    public override double? GetArea(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetBoundary(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetCentroid(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetConvexHull(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Reading CoordinateSystemId on a value created by this class reaches this override, so the
    /// identifier is not available through the base.
    /// </summary>
    public override int GetCoordinateSystemId(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override int GetCoordinateSystemId(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override int GetDimension(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override int GetDimension(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Counts of elements and points are unavailable as well.
    /// </summary>
    public override int? GetElementCount(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override int? GetElementCount(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetElevation(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetElevation(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetEndPoint(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GetEndPoint(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetEnvelope(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetExteriorRing(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override int? GetInteriorRingCount(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool? GetIsClosed(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool? GetIsClosed(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Even simple property checks such as emptiness throw; no operation on a bound value gets an
    /// answer from the base.
    /// </summary>
    public override bool GetIsEmpty(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool GetIsEmpty(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool? GetIsRing(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool GetIsSimple(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override bool GetIsValid(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Latitude, longitude, coordinates, elevation and measure are all unavailable in the base
    /// class.
    /// </summary>
    public override double? GetLatitude(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetLength(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetLength(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetLongitude(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetMeasure(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetMeasure(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override int? GetPointCount(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override int? GetPointCount(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetPointOnSurface(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override string GetSpatialTypeName(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override string GetSpatialTypeName(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry GetStartPoint(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography GetStartPoint(DbGeography geographyValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetXCoordinate(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override double? GetYCoordinate(DbGeometry geometryValue)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry InteriorRingAt(DbGeometry geometryValue, int index)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Set operations such as intersection, union and difference each throw for both value kinds.
    /// </summary>
    public override DbGeometry Intersection(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography Intersection(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override bool Intersects(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override bool Intersects(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override bool Overlaps(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry PointAt(DbGeometry geometryValue, int index)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography PointAt(DbGeography geographyValue, int index)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// The intersection-matrix pattern is never inspected; the call throws before using any
    /// argument.
    /// </summary>
    public override bool Relate(DbGeometry geometryValue, DbGeometry otherGeometry, string matrix)
    {
      throw CreateNotSupportedException();
    }

    public override bool SpatialEquals(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override bool SpatialEquals(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry SymmetricDifference(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography SymmetricDifference(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    public override bool Touches(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeometry Union(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    public override DbGeography Union(DbGeography geographyValue, DbGeography otherGeography)
    {
      throw CreateNotSupportedException();
    }

    /// <summary>
    /// Last unsupported override; with no subclass override, every spatial predicate, measurement
    /// and set operation above throws.
    /// </summary>
    public override bool Within(DbGeometry geometryValue, DbGeometry otherGeometry)
    {
      throw CreateNotSupportedException();
    }

    #endregion Overriden. Not supported by provider.
  }
}
