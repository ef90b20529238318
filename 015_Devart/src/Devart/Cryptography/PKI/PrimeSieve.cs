using System.Collections;

namespace Devart.Cryptography.PKI
{
  /// <summary>
  /// Sieve of Eratosthenes for the small primes below a limit, used to weed out DSA prime
  /// candidates.
  /// </summary>
  internal class PrimeSieve
  {
    private readonly BitArray composite;
    private readonly uint count;

    public PrimeSieve(int limit)
    {
      composite = new BitArray(limit);
      for (int i = 2; i < limit; i++)
      {
        if (composite[i])
          continue;
        count++;
        for (long j = (long)i * i; j < limit; j += i)
          composite[(int)j] = true;
      }
    }

    /// <summary>The number of primes in the sieve plus one.</summary>
    public uint CountPlusOne()
    {
      return count + 1;
    }

    /// <summary>The next prime after the given one, or 0 past the last.</summary>
    public int NextPrime(int prime)
    {
      for (int i = prime + 1; i < composite.Length; i++)
        if (!composite[i])
          return i;
      return 0;
    }
  }
}
