/*
 * Holds mutable spatial settings (precision, SRID, Z and M flags and tolerance), each a get/set
 * property over a private field that stores any value without checks.
 */
namespace Devart.Common.Entity
{
  internal class SpatialOptions2
  {
    private int precision;
    private int srid;
    private bool hasZ;
    private bool hasM;
    private double tolerance;

    /// <summary>
    /// Sets Srid to 4326 and Precision and Tolerance to zero, while HasZ and HasM keep their
    /// default of false.
    /// </summary>
    public SpatialOptions2()
    {
      this.Precision = 0;
      this.Srid = 4326;
      this.Tolerance = 0.0;
    }

    public int Precision
    {
      get
      {
        return this.precision;
      }
      set
      {
        this.precision = value;
      }
    }

    public int Srid
    {
      get
      {
        return this.srid;
      }
      set
      {
        this.srid = value;
      }
    }

    public bool HasZ
    {
      get
      {
        return this.hasZ;
      }
      set
      {
        this.hasZ = value;
      }
    }

    public bool HasM
    {
      get
      {
        return this.hasM;
      }
      set
      {
        this.hasM = value;
      }
    }

    public double Tolerance
    {
      get
      {
        return this.tolerance;
      }
      set
      {
        this.tolerance = value;
      }
    }
  }
}
