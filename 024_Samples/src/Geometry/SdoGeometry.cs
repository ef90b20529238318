using System;

namespace Samples.Geometry
{
	/// <summary>
	/// A point of SDO_POINT_TYPE: X, Y and the optional Z.
	/// </summary>
	public class Point3D
	{
		public decimal X;
		public decimal Y;
		public decimal Z;

		public Point3D()
		{
		}

		public Point3D(decimal x, decimal y, decimal z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	/// <summary>
	/// An SDO_GEOMETRY value: SDO_GTYPE (DLTT: dimensions, LRS dimension, geometry type), SDO_SRID,
	/// SDO_POINT, SDO_ELEM_INFO (offset, etype, interpretation triples) and SDO_ORDINATES.
	/// </summary>
	public class SdoGeometry
	{
		public decimal SdoGType;
		public decimal SdoSrid;
		public Point3D SdoPoint;
		public decimal[] SdoElemInfo = new decimal[0];
		public decimal[] SdoOrdinate = new decimal[0];

		public SdoGeometry()
		{
		}

		/// <summary>Copies a geometry; the copy's arrays and point are its own.</summary>
		public SdoGeometry(SdoGeometry geometry)
		{
			if (geometry == null)
				return;
			SdoGType = geometry.SdoGType;
			SdoSrid = geometry.SdoSrid;
			if (geometry.SdoPoint != null)
				SdoPoint = new Point3D(geometry.SdoPoint.X, geometry.SdoPoint.Y, geometry.SdoPoint.Z);
			SdoElemInfo = (decimal[])geometry.SdoElemInfo.Clone();
			SdoOrdinate = (decimal[])geometry.SdoOrdinate.Clone();
		}

		/// <summary>The number of dimensions: the D of SDO_GTYPE's DLTT.</summary>
		public int GetDims()
		{
			return (int)(SdoGType / 1000);
		}

		/// <summary>The geometry type: the TT of SDO_GTYPE's DLTT (1 point, 2 line, 3 polygon...).</summary>
		public int GetGType()
		{
			return (int)(SdoGType % 100);
		}
	}
}
