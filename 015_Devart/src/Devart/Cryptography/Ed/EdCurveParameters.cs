/*
 * Bundles an Edwards curve with a hash name, a point encoding and key parameters. The constructor
 * checks that the hash output fits the curve field. Instances compare by hash name, curve and key
 * parameters only.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography.Ed
{
  internal class EdCurveParameters
  {
    private readonly EdwardsCurve curve;

    private readonly string hashName;

    private readonly EdPointEncoding encoding;

    private readonly KeyParameters keyParameters;

    public EdCurveParameters(EdwardsCurve curve, string hashName, EdPointEncoding encoding, KeyParameters keyParameters) {
      HashAlgorithm hashAlgorithm = HashAlgorithm.Create(hashName);
      // HashSize is in bits, so HashSize / 8 is bytes. For SHA-512 that is 64, which passes only
      // when Field().a() / 4 is 64, meaning a() lies from 256 through 259.
      if (curve.Field().a() / 4 != hashAlgorithm.HashSize / 8) {
        throw new ArgumentException("Hash output is not 2b-bit");
      }
      this.curve = curve;
      this.hashName = hashName;
      this.encoding = encoding;
      this.keyParameters = keyParameters;
    }

    public EdwardsCurve Curve() {
      return this.curve;
    }

    public string HashName() {
      return this.hashName;
    }

    public EdPointEncoding Encoding() {
      return this.encoding;
    }

    public KeyParameters KeyParameters() {
      return this.keyParameters;
    }

    public override int GetHashCode() {
      return this.hashName.GetHashCode() ^ this.curve.GetHashCode() ^ this.keyParameters.GetHashCode();
    }

    public override bool Equals(object obj) {
      if (this == obj) {
        return true;
      }
      EdCurveParameters other = obj as EdCurveParameters;
      if (other == null) {
        return false;
      }
      // Encoding is left out here, just as in GetHashCode, so two instances that differ only in
      // encoding are equal.
      return this.hashName.Equals(other.HashName()) && this.curve.Equals(other.Curve()) && this.keyParameters.Equals(other.KeyParameters());
    }
  }
}
