using System;
using System.Numerics;

namespace Devart.Cryptography.Ed
{
  /// <summary>
  /// The twisted Edwards curve -x^2 + y^2 = 1 + d x^2 y^2 over a field, with I = sqrt(-1) for
  /// decoding points.
  /// </summary>
  internal class EdwardsCurve
  {
    private readonly EdDomainParameters field;
    internal readonly FieldElement D;
    internal readonly FieldElement I;

    public EdwardsCurve(EdDomainParameters field, byte[] d, FieldElement i)
    {
      this.field = field;
      this.D = field.a(d);
      this.I = i;
    }

    public EdDomainParameters Field()
    {
      return field;
    }

    /// <summary>Decodes a point (y with the sign of x in the top bit).</summary>
    public KeyParameters DecodePoint(byte[] encoded, bool precompute)
    {
      byte[] yBytes = (byte[])encoded.Clone();
      bool xNegative = (yBytes[31] & 0x80) != 0;
      yBytes[31] &= 0x7f;
      FieldElement y = field.a(yBytes);
      FieldElement one = field.Element(1);
      FieldElement yy = y.Multiply(y);
      FieldElement u = yy.Subtract(one);
      FieldElement v = D.Multiply(yy).Add(one);
      // x = (u/v)^((q+3)/8), corrected by I when x^2 = -u/v
      FieldElement x = u.Multiply(v.Invert()).Pow((field.Q + 3) / 8);
      FieldElement check = v.Multiply(x).Multiply(x);
      if (check.Subtract(u).IsZero == false)
      {
        if (check.Add(u).IsZero == false)
          throw new ArgumentException("not a valid point");
        x = x.Multiply(I);
      }
      if (x.IsNegative != xNegative)
      {
        if (x.IsZero)
          throw new ArgumentException("not a valid point");
        x = x.Negate();
      }
      return new KeyParameters(this, x, y);
    }

    /// <summary>Decodes a public key; with negate set the point comes back as -A, as verification uses it.</summary>
    public KeyParameters DecodePubkey(byte[] encoded, bool negate)
    {
      KeyParameters point = DecodePoint(encoded, false);
      return negate ? point.Negate() : point;
    }
  }

  /// <summary>A point of the curve in extended coordinates (X:Y:Z:T), x = X/Z, y = Y/Z, xy = T/Z.</summary>
  internal class KeyParameters
  {
    private readonly EdwardsCurve curve;
    private readonly FieldElement X, Y, Z, T;

    internal KeyParameters(EdwardsCurve curve, FieldElement x, FieldElement y)
      : this(curve, x, y, curve.Field().Element(1), x.Multiply(y))
    {
    }

    private KeyParameters(EdwardsCurve curve, FieldElement x, FieldElement y, FieldElement z, FieldElement t)
    {
      this.curve = curve;
      X = x; Y = y; Z = z; T = t;
    }

    internal KeyParameters Negate()
    {
      return new KeyParameters(curve, X.Negate(), Y, Z, T.Negate());
    }

    internal KeyParameters Add(KeyParameters q)
    {
      FieldElement two = curve.Field().Element(2);
      FieldElement a = Y.Subtract(X).Multiply(q.Y.Subtract(q.X));
      FieldElement b = Y.Add(X).Multiply(q.Y.Add(q.X));
      FieldElement cc = T.Multiply(two).Multiply(curve.D).Multiply(q.T);
      FieldElement d = Z.Multiply(two).Multiply(q.Z);
      FieldElement e = b.Subtract(a), f = d.Subtract(cc), g = d.Add(cc), h = b.Add(a);
      return new KeyParameters(curve, e.Multiply(f), g.Multiply(h), f.Multiply(g), e.Multiply(h));
    }

    /// <summary>Multiplies the point by a scalar given as 32 little-endian bytes.</summary>
    public KeyParameters c(byte[] scalar)
    {
      KeyParameters result = new KeyParameters(curve, curve.Field().Element(0), curve.Field().Element(1));
      KeyParameters addend = this;
      for (int i = 0; i < 256; i++)
      {
        if (((scalar[i >> 3] >> (i & 7)) & 1) != 0)
          result = result.Add(addend);
        addend = addend.Add(addend);
      }
      return result;
    }

    /// <summary>a*A + b*this, where A is usually a negated public key; not constant-time.</summary>
    public KeyParameters DoubleScalarMultIgnoreSecret(KeyParameters point, byte[] a, byte[] b)
    {
      return point.c(a).Add(c(b));
    }

    /// <summary>The 32-byte encoding: y with the sign of x in the top bit.</summary>
    public byte[] g()
    {
      FieldElement zInverse = Z.Invert();
      byte[] result = Y.Multiply(zInverse).Encode();
      if (X.Multiply(zInverse).IsNegative)
        result[31] |= 0x80;
      return result;
    }
  }

  /// <summary>
  /// Scalar arithmetic modulo the group order l = 2^252 + 27742317777372353535851937790883648493,
  /// and the X25519 function on Montgomery u-coordinates.
  /// </summary>
  internal class EdPointEncoding
  {
    private static readonly BigInteger L = (BigInteger.One << 252) + BigInteger.Parse("27742317777372353535851937790883648493");
    private readonly EdDomainParameters field;

    public EdPointEncoding(EdDomainParameters field)
    {
      this.field = field;
    }

    /// <summary>Reduces a 64-byte little-endian number modulo l to 32 bytes.</summary>
    public byte[] a(byte[] s)
    {
      return EdByteUtils.ToBytes(EdByteUtils.ToInteger(s) % L, 32);
    }

    /// <summary>(h * a + r) mod l, each read from its first 32 little-endian bytes.</summary>
    public byte[] a(byte[] h, byte[] a, byte[] r)
    {
      return EdByteUtils.ToBytes((Scalar(h) * Scalar(a) + Scalar(r)) % L, 32);
    }

    private static BigInteger Scalar(byte[] bytes)
    {
      byte[] first = new byte[32];
      Buffer.BlockCopy(bytes, 0, first, 0, 32);
      return EdByteUtils.ToInteger(first);
    }

    /// <summary>X25519 (RFC 7748): the clamped scalar k times the point with u-coordinate u.</summary>
    public byte[] a(byte[] k, byte[] u)
    {
      byte[] kc = (byte[])k.Clone();
      kc[0] &= 248; kc[31] &= 127; kc[31] |= 64;
      byte[] ub = (byte[])u.Clone();
      ub[31] &= 127;
      BigInteger p = field.Q, x1 = EdByteUtils.ToInteger(ub) % p, x2 = 1, z2 = 0, x3 = x1, z3 = 1;
      BigInteger scalar = EdByteUtils.ToInteger(kc);
      int swap = 0;
      for (int t = 254; t >= 0; t--)
      {
        int bit = (int)((scalar >> t) & 1);
        swap ^= bit;
        if (swap == 1) { BigInteger tmp = x2; x2 = x3; x3 = tmp; tmp = z2; z2 = z3; z3 = tmp; }
        swap = bit;
        BigInteger A = (x2 + z2) % p, AA = A * A % p, B = (x2 - z2 + p) % p, BB = B * B % p;
        BigInteger E = (AA - BB + p) % p, C = (x3 + z3) % p, D = (x3 - z3 + p) % p;
        BigInteger DA = D * A % p, CB = C * B % p;
        x3 = BigInteger.Pow(DA + CB, 2) % p;
        z3 = x1 * BigInteger.Pow((DA - CB + p) % p, 2) % p;
        x2 = AA * BB % p;
        z2 = E * ((AA + 121665 * E) % p) % p;
      }
      if (swap == 1) { x2 = x3; z2 = z3; }
      return EdByteUtils.ToBytes(x2 * BigInteger.ModPow(z2, p - 2, p) % p, 32);
    }
  }
}
