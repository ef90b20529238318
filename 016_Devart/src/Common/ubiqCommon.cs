/*
 * Provides a License holding a key, owner, trial flag, version and product name, with a signature
 * fixed at construction. It also provides a random source that draws all values from a
 * cryptographic generator through one reused four-byte buffer, using rejection sampling for
 * uniform integer ranges.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Text;
using System.Security.Cryptography;

namespace Devart.Common
{
  internal class ProductLicense : License
  {
    private string licenseKey;
    private string owner;
    private string signature;
    private bool isTrial;
    internal int Version;
    internal string ProductName;

    public ProductLicense(string licenseKey, string owner, bool isTrial, int version, string productName)
    {
      // An empty key is stored as null, so LicenseKey yields null for both null and empty input.
      if (licenseKey == "")
        this.licenseKey = null;
      else
        this.licenseKey = licenseKey;
      this.owner = owner;
      this.isTrial = isTrial;
      this.Version = version;
      this.ProductName = productName;
      // The signature depends only on version and product name, never on the key, owner or trial
      // flag.
      this.signature = LicenseHasher.f().a(version, productName);
    }

    public override void Dispose()
    {
    }

    public override string LicenseKey
    {
      get
      {
        return this.licenseKey;
      }
    }

    public string GetOwner()
    {
      return this.owner;
    }

    public string GetSignature()
    {
      return this.signature;
    }

    public bool IsTrial()
    {
      return this.isTrial;
    }
  }
  internal sealed class SecureRandom
  {
    private RNGCryptoServiceProvider rng;
    private byte[] buffer;

    public SecureRandom()
    {
      this.rng = new RNGCryptoServiceProvider();
      this.buffer = new byte[4];
    }

    public int NextPositiveInt()
    {
      this.rng.GetBytes(this.buffer);
      // Masking the sign bit yields a value from 0 to int.MaxValue.
      return BitConverter.ToInt32(this.buffer, 0) & 0x7fffffff;
    }

    public int NextInt(int maxValue)
    {
      if (maxValue < 0)
        throw new ArgumentOutOfRangeException("maxValue");
      return this.NextIntRange(0, maxValue);
    }

    public int NextIntRange(int minValue, int maxValue)
    {
      if (minValue > maxValue)
        throw new ArgumentOutOfRangeException("minValue");
      if (minValue == maxValue)
        return minValue;
      // The range is computed as a long, so int.MinValue to int.MaxValue gives 4294967295 without
      // overflow; the result always lies in [minValue, maxValue).
      long range = (long)maxValue - minValue;
      long limit = 4294967296L;
      long remainder = limit % ((long)range);
      while (true)
      {
        this.rng.GetBytes(this.buffer);
        uint value = BitConverter.ToUInt32(this.buffer, 0);
        // Draws at or above limit - remainder are redrawn so every residue is equally likely; for
        // a range of 10, remainder is 6 and only values below 4294967290 are kept.
        if (value < (limit - remainder))
        {
          return (int)((long)minValue + (((long)value) % range));
        }
      }
    }

    public double NextDouble()
    {
      this.rng.GetBytes(this.buffer);
      return (((double)BitConverter.ToUInt32(this.buffer, 0)) / 4294967296.0);
    }

    public void NextBytes(byte[] buffer)
    {
      if (buffer == null)
        throw new ArgumentNullException("buffer");
      this.rng.GetBytes(buffer);
    }
  }
}
