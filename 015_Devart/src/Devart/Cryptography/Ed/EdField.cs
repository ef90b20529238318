using System;
using System.Numerics;

namespace Devart.Cryptography.Ed
{
  /// <summary>
  /// The prime field of an Edwards curve: b is the bit size of encodings, q the prime (little-endian
  /// bytes), and the codec turns 32-byte encodings into field elements and back.
  /// </summary>
  internal class EdDomainParameters
  {
    private readonly int bits;
    internal readonly BigInteger Q;
    internal readonly CodecBase Codec;

    public EdDomainParameters(int bits, byte[] q, CodecBase codec)
    {
      this.bits = bits;
      this.Q = EdByteUtils.ToInteger(q);
      this.Codec = codec;
      codec.dwi = this;
    }

    public int a()
    {
      return bits;
    }

    public FieldElement a(byte[] encoded)
    {
      return Codec.Decode(encoded);
    }

    internal FieldElement Element(BigInteger value)
    {
      value %= Q;
      return new LimbFieldElement(this, value.Sign < 0 ? value + Q : value);
    }
  }

  /// <summary>Turns field elements into their encoding and back.</summary>
  internal abstract class CodecBase
  {
    internal EdDomainParameters dwi;

    public abstract byte[] Encode(FieldElement element);
    public abstract FieldElement Decode(byte[] data);
    public abstract bool IsNegative(FieldElement element);
  }

  /// <summary>An element of the field, reduced modulo q.</summary>
  internal abstract class FieldElement
  {
    internal readonly EdDomainParameters Field;
    internal readonly BigInteger Value;

    protected FieldElement(EdDomainParameters field, BigInteger value)
    {
      Field = field;
      Value = value;
    }

    public FieldElement Add(FieldElement other) { return Field.Element(Value + other.Value); }
    public FieldElement Subtract(FieldElement other) { return Field.Element(Value - other.Value); }
    public FieldElement Multiply(FieldElement other) { return Field.Element(Value * other.Value); }
    public FieldElement Negate() { return Field.Element(-Value); }
    public FieldElement Invert() { return Field.Element(BigInteger.ModPow(Value, Field.Q - 2, Field.Q)); }
    public FieldElement Pow(BigInteger exponent) { return Field.Element(BigInteger.ModPow(Value, exponent, Field.Q)); }
    public bool IsZero { get { return Value.IsZero; } }
    public bool IsNegative { get { return Field.Codec.IsNegative(this); } }
    public byte[] Encode() { return Field.Codec.Encode(this); }
  }

  /// <summary>
  /// A field element as ten signed limbs of 26 and 25 bits alternately (radix 2^25.5), the form
  /// FieldElementCodec reads and writes.
  /// </summary>
  internal sealed class LimbFieldElement : FieldElement
  {
    private static readonly int[] Shift = { 0, 26, 51, 77, 102, 128, 153, 179, 204, 230 };

    public LimbFieldElement(EdDomainParameters field, int[] limbs)
      : base(field, FromLimbs(field, limbs))
    {
    }

    internal LimbFieldElement(EdDomainParameters field, BigInteger value)
      : base(field, value)
    {
    }

    private static BigInteger FromLimbs(EdDomainParameters field, int[] limbs)
    {
      BigInteger v = 0;
      for (int i = 0; i < 10; i++)
        v += (BigInteger)limbs[i] << Shift[i];
      v %= field.Q;
      return v.Sign < 0 ? v + field.Q : v;
    }

    internal int[] dws
    {
      get
      {
        int[] limbs = new int[10];
        for (int i = 0; i < 10; i++)
          limbs[i] = (int)((Value >> Shift[i]) & ((BigInteger.One << (i % 2 == 0 ? 26 : 25)) - 1));
        return limbs;
      }
    }
  }

  /// <summary>Hex and comparison helpers.</summary>
  internal static class EdByteUtils
  {
    public static byte[] FromHex(string hex)
    {
      byte[] result = new byte[hex.Length / 2];
      for (int i = 0; i < result.Length; i++)
        result[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      return result;
    }

    /// <summary>1 when both arrays hold the same bytes, else 0; the time does not depend on where they differ.</summary>
    public static int ConstantTimeEquals(byte[] first, byte[] second)
    {
      if (first.Length != second.Length)
        return 0;
      int diff = 0;
      for (int i = 0; i < first.Length; i++)
        diff |= first[i] ^ second[i];
      return diff == 0 ? 1 : 0;
    }

    internal static BigInteger ToInteger(byte[] littleEndian)
    {
      byte[] le = new byte[littleEndian.Length + 1];
      Buffer.BlockCopy(littleEndian, 0, le, 0, littleEndian.Length);
      return new BigInteger(le);
    }

    internal static byte[] ToBytes(BigInteger value, int length)
    {
      byte[] le = value.ToByteArray();
      byte[] result = new byte[length];
      Buffer.BlockCopy(le, 0, result, 0, Math.Min(length, le.Length));
      return result;
    }
  }

  /// <summary>Curve25519 base point for X25519: u = 9.</summary>
  internal static class X25519BasePoint
  {
    public static readonly byte[] U = EdByteUtils.ToBytes(9, 32);
  }
}
