/*
 * Adds a name to curve parameters; the name plays no part in Equals or GetHashCode, which are
 * inherited unchanged.
 */
namespace Devart.Cryptography.Ed
{
  internal class NamedEdCurve : EdCurveParameters
  {
    private readonly string name;

    public NamedEdCurve(string name, EdwardsCurve curve, string hashName, EdPointEncoding encoding, KeyParameters keyParameters)
      : base(curve, hashName, encoding, keyParameters)
    {
      this.name = name;
    }

    public string Name() {
      return this.name;
    }
  }
}
