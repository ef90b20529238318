/*
 * Base for services whose provider value is the driver's own spatial object rather than text or
 * binary. Rows are read through DefaultValueSpatialDataReader, which passes raw column values to
 * GeometryFromProviderValue or GeographyFromProviderValue, and no SQL transformation is requested.
 */
#region Using Directives

using System.ComponentModel;
using System.Data.Entity.Spatial;

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides spatial services support for storing <b>Default</b> spatial values in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityDefaultValueSpatialServices : EntityNoWktSpatialServices
  {
    #region Constructors

    protected EntityDefaultValueSpatialServices()
    {
    }

    #endregion

    #region Overrides

    protected override DbSpatialDataReader CreateSpatialDataReader(System.Data.Common.DbDataReader fromReader, string manifestToken)
    {
      return new DefaultValueSpatialDataReader(fromReader, this, manifestToken);
    }

    internal override bool SqlTransformationNeeded
    {
      get { return false; }
    }

    internal override bool UseWkbComparison
    {
      // Reading this property throws the not-supported exception; a subclass that supports
      // comparison must override it.
      get { throw CreateNotSupportedException(); }
    }

    #endregion
  }
}
