using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  /// <summary>
  /// Arbitrary-size integer for the key and key-exchange code, over System.Numerics.BigInteger.
  /// Byte arrays are unsigned big-endian. The short static names are the operators (k !=, l ==,
  /// i &lt;, j &gt;=, o +, n -, m *, f /, e remainder, b shift left).
  /// </summary>
  internal class BigNumber
  {
    private BigInteger value;

    public BigNumber() { }

    public BigNumber(long value)
    {
      this.value = value;
    }

    public BigNumber(byte[] data)
    {
      byte[] le = new byte[data.Length + 1];
      for (int i = 0; i < data.Length; i++)
        le[i] = data[data.Length - 1 - i];
      value = new BigInteger(le);
    }

    public BigNumber(string digits, int radix)
    {
      if (radix != 16)
        throw new ArgumentException("Only hexadecimal digits are read.", "radix");
      value = BigInteger.Parse("0" + digits, NumberStyles.HexNumber);
    }

    private BigNumber(BigInteger value)
    {
      this.value = value;
    }

    internal BigInteger Value { get { return value; } }

    public static bool k(BigNumber a, BigNumber b) { return a.value != b.value; }
    public static bool l(BigNumber a, BigNumber b) { return a.value == b.value; }
    public static bool i(BigNumber a, BigNumber b) { return a.value < b.value; }
    public static bool j(BigNumber a, BigNumber b) { return a.value >= b.value; }
    public static BigNumber o(BigNumber a, BigNumber b) { return new BigNumber(a.value + b.value); }
    public static BigNumber n(BigNumber a, BigNumber b) { return new BigNumber(a.value - b.value); }
    public static BigNumber m(BigNumber a, BigNumber b) { return new BigNumber(a.value * b.value); }
    public static BigNumber f(BigNumber a, BigNumber b) { return new BigNumber(a.value / b.value); }
    public static BigNumber e(BigNumber a, BigNumber b) { return new BigNumber(a.value % b.value); }
    public static BigNumber b(BigNumber a, int shift) { return new BigNumber(a.value << shift); }
    public static BigNumber cvh(int value) { return new BigNumber(value); }

    public static BigNumber Mod(BigNumber a, BigNumber b) { return e(a, b); }
    public static BigNumber Multiply(BigNumber a, BigNumber b) { return m(a, b); }
    public static bool NotEquals(BigNumber a, BigNumber b) { return k(a, b); }

    /// <summary>A probable prime of exactly the given bit length.</summary>
    public static BigNumber cvh(int bits, int certainty, RandomNumberGenerator random)
    {
      BigNumber candidate = new BigNumber();
      do
      {
        candidate.cvh(bits, random);
        candidate.value |= BigInteger.One | (BigInteger.One << (bits - 1));
      } while (!candidate.f(certainty));
      return candidate;
    }

    /// <summary>Sets this number to a random value of at most the given bit length.</summary>
    public void cvh(int bits, RandomNumberGenerator random)
    {
      byte[] data = new byte[(bits + 7) / 8];
      random.GetBytes(data);
      if (bits % 8 != 0)
        data[0] &= (byte)((1 << (bits % 8)) - 1);
      value = new BigNumber(data).value;
    }

    public bool cvh()
    {
      return value.Sign < 0;
    }

    /// <summary>Sets the given bit.</summary>
    public void b(uint bit)
    {
      value |= BigInteger.One << (int)bit;
    }

    public int f()
    {
      BigInteger v = BigInteger.Abs(value);
      int bits = 0;
      while (v > 0) { v >>= 1; bits++; }
      return bits;
    }

    /// <summary>Miller-Rabin with certainty/2 rounds (at least one).</summary>
    public bool f(int certainty)
    {
      BigInteger n = BigInteger.Abs(value);
      if (n < 2) return false;
      foreach (int p in new[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 })
        if (n % p == 0) return n == p;
      BigInteger d = n - 1;
      int s = 0;
      while (d.IsEven) { d >>= 1; s++; }
      Random random = new Random();
      byte[] buffer = new byte[n.ToByteArray().Length];
      for (int round = 0; round < Math.Max(1, certainty / 2); round++)
      {
        random.NextBytes(buffer);
        buffer[buffer.Length - 1] &= 0x7f;
        BigInteger a = new BigInteger(buffer) % (n - 3) + 2;
        BigInteger x = BigInteger.ModPow(a, d, n);
        if (x == 1 || x == n - 1) continue;
        bool composite = true;
        for (int r = 1; r < s && composite; r++)
        {
          x = BigInteger.ModPow(x, 2, n);
          if (x == n - 1) composite = false;
        }
        if (composite) return false;
      }
      return true;
    }

    public long j()
    {
      return (long)value;
    }

    public BigNumber p(BigNumber exponent, BigNumber modulus)
    {
      BigInteger r = BigInteger.ModPow(value, exponent.value, modulus.value);
      return new BigNumber(r.Sign < 0 ? r + modulus.value : r);
    }

    public BigNumber ModPow(BigNumber exponent, BigNumber modulus) { return p(exponent, modulus); }

    public BigNumber h(BigNumber other)
    {
      return new BigNumber(BigInteger.GreatestCommonDivisor(value, other.value));
    }

    /// <summary>The inverse of this number modulo the given one.</summary>
    public BigNumber i(BigNumber modulus)
    {
      BigInteger a = ((value % modulus.value) + modulus.value) % modulus.value, m = modulus.value;
      BigInteger x0 = 0, x1 = 1;
      BigInteger b0 = m;
      while (a > 1)
      {
        if (b0 == 0) throw new ArithmeticException("Not invertible.");
        BigInteger q = a / b0, t = b0;
        b0 = a % b0; a = t;
        t = x0; x0 = x1 - q * x0; x1 = t;
      }
      if (a != 1) throw new ArithmeticException("Not invertible.");
      return new BigNumber(x1 < 0 ? x1 + m : x1);
    }

    public BigNumber ModInverse(BigNumber modulus) { return i(modulus); }

    /// <summary>Unsigned big-endian bytes with no leading zero byte.</summary>
    public byte[] k()
    {
      byte[] le = BigInteger.Abs(value).ToByteArray();
      int length = le.Length;
      while (length > 1 && le[length - 1] == 0) length--;
      byte[] be = new byte[length];
      for (int idx = 0; idx < length; idx++)
        be[idx] = le[length - 1 - idx];
      return be;
    }

    /// <summary>The magnitude as big-endian bytes; MpintWriter adds the sign byte an mpint needs.</summary>
    public byte[] ToByteArray()
    {
      return k();
    }

    public int BitCount()
    {
      return f();
    }

    public override bool Equals(object obj)
    {
      BigNumber other = obj as BigNumber;
      return other != null && other.value == value;
    }

    public override int GetHashCode()
    {
      return value.GetHashCode();
    }

    public override string ToString()
    {
      return value.ToString();
    }
  }
}
