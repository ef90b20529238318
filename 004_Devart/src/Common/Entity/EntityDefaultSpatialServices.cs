/*
 * Supplies the fallback spatial service as a single shared instance. The instance is created in
 * the static constructor and reached through Instance, and the private constructor keeps other
 * code from creating more. The service maps spatial values to DbType.Object, reports SRID handling
 * as ProviderObject and accepts any provider value. Building geography or geometry from well-known
 * text is not supported: both methods throw the exception made by CreateNotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Entity.Spatial;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents the default spatial service provider.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class EntityDefaultSpatialServices : EntityDefaultValueSpatialServices
	{
		public static EntityDefaultSpatialServices Instance { get; private set; }

		static EntityDefaultSpatialServices()
		{
			EntityDefaultSpatialServices.Instance = new EntityDefaultSpatialServices();
		}

		private EntityDefaultSpatialServices()
		{ }

		internal override string SpatialServiceName
		{
			get
			{
				return "Default spatial service";
			}
		}

		internal override DbType DbType
		{
			get
			{
				return DbType.Object;
			}
		}

		internal override SpatialHandling SridValueHandling
		{
			get
			{
				return SpatialHandling.ProviderObject;
			}
		}

		/// <summary>
		/// Returns true for any argument, null included, so no provider value is rejected at this
		/// check.
		/// </summary>
		protected override bool ProviderValueTypeSupported(object providerValue)
		{
			return true;
		}

		public override DbGeography GeographyFromText(string wellKnownText)
		{
			throw this.CreateNotSupportedException();
		}

		public override DbGeometry GeometryFromText(string wellKnownText)
		{
			throw this.CreateNotSupportedException();
		}
	}
}
