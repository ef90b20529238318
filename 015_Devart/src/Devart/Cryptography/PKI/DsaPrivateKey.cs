/*
 * Holds a DSA private value next to the public key kept in dvi, and makes signatures, key pairs
 * and domain primes. Sign draws fresh random bytes on each call and packs r and s into fixed-width
 * halves. Verify hands off to the public key. Generate calls GeneratePrimes for the two primes and
 * FindGenerator for the generator. It then draws privateX and derives publicY from these values.
 */
using System;

namespace Devart.Cryptography.PKI
{
  internal partial class DsaPrivateKey : PublicKeyBase, IPrivateKey, IPublicKey
  {
    private BigNumber privateX;

    public DsaPrivateKey(BigNumber primeP, BigNumber generator, BigNumber primeQ, BigNumber publicY, BigNumber privateX) {
      this.dvi = new DsaPublicKey(primeP, generator, primeQ, publicY);
      this.privateX = privateX;
    }

    public override PublicKeyAlgorithm Algorithm {
      get {
        return PublicKeyAlgorithm.DSA;
      }
    }

    public override PublicKeyFormat Parameters {
      get {
        return this.dvi;
      }
    }

    public BigNumber PrivateX {
      get {
        return this.privateX;
      }
    }

    public byte[] Sign(byte[] hash) {
      // A fresh secret nonce k in [1, q-1] per signature; reusing the private key as k would
      // reveal it.
      byte[] random = new byte[this.dvi.G.k().Length + 8];
      System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(random);
      BigNumber nonce = BigNumber.o(BigNumber.e(new BigNumber(random), BigNumber.n(this.dvi.G, new BigNumber(1L))), new BigNumber(1L));
      BigNumber r = BigNumber.e(this.dvi.Q.p(nonce, this.dvi.P), this.dvi.G);
      BigNumber s = BigNumber.e(BigNumber.m(nonce.i(this.dvi.G), BigNumber.o(new BigNumber(hash), BigNumber.m(this.privateX, r))), this.dvi.G);
      // r and s each get a half as wide as the hash, right-aligned over zero bytes. A 20-byte hash
      // gives a 40-byte signature, and a 19-byte r starts at offset 1 of its half.
      byte[] signature = new byte[hash.Length * 2];
      byte[] rBytes = r.k();
      byte[] sBytes = s.k();
      Array.Copy(rBytes, 0, signature, hash.Length - rBytes.Length, rBytes.Length);
      Array.Copy(sBytes, 0, signature, hash.Length * 2 - sBytes.Length, sBytes.Length);
      return signature;
    }

    public void Verify(byte[] signature, byte[] message) {
      this.dvi.Verify(signature, message);
    }

    public static DsaPrivateKey Generate(int bits, System.Security.Cryptography.RandomNumberGenerator random) {
      BigNumber one = new BigNumber(1L);
      // The subprime size is fixed at 160 whatever value bits has.
      BigNumber[] primes = DsaPrivateKey.GeneratePrimes((uint) bits, 160, random);
      BigNumber primeP = primes[0];
      BigNumber primeQ = primes[1];
      BigNumber generator = DsaPrivateKey.FindGenerator(primeQ, primeP, random);
      BigNumber privateX;
      // privateX is drawn again until neither check holds, the one against one nor the one against
      // primeQ.
      do {
        privateX = new BigNumber();
        privateX.cvh(primeQ.f(), random);
      }
      while (BigNumber.i(privateX, one) || BigNumber.j(privateX, primeQ));
      BigNumber publicY = generator.p(privateX, primeP);
      return new DsaPrivateKey(primeP, generator, primeQ, publicY, privateX);
    }

    private static BigNumber[] GeneratePrimes(uint bits, int subprimeBits, System.Security.Cryptography.RandomNumberGenerator random) {
      BigNumber one = new BigNumber(1L);
      PrimeSieve sieve = new PrimeSieve(16000);
      uint count = sieve.CountPlusOne() - 1u;
      BigNumber primeP = null;
      BigNumber primeQ = BigNumber.cvh(subprimeBits, 20, random);
      long[] smallPrimes = new long[(int) count];
      long[] steps = new long[(int) count];
      long[] residues = new long[(int) count];
      int index = 0;
      int prime = 2;
      // Starting from 2, NextPrime is followed until it returns 0, filling smallPrimes in rising
      // order. count, taken from the sieve, sizes this array and the two parallel ones.
      while (prime != 0) {
        smallPrimes[index] = prime;
        prime = sieve.NextPrime(prime);
        index++;
      }
      for (index = 0; index < count; index++) {
        // steps[i] is taken % smallPrimes[i], and residue i advances by it once per attempt.
        steps[index] = BigNumber.e(primeQ, new BigNumber(smallPrimes[index])).j() * 2L % smallPrimes[index];
      }
      // This loop ends only at the break below. Until then each pass draws a new starting
      // candidate.
      while (true) {
        BigNumber candidate = new BigNumber();
        candidate.cvh((int) bits, random);
        candidate.b(bits - 1u);
        BigNumber offset = BigNumber.b(primeQ, 1);
        BigNumber remainder = BigNumber.e(candidate, offset);
        candidate = BigNumber.n(candidate, remainder);
        candidate = BigNumber.o(candidate, one);
        // A candidate that fails the f() check against bits - 1 is dropped, and the outer loop
        // draws again.
        if (candidate.f() > (long) (bits - 1u)) {
          for (int i = 0; i < count; i++) {
            residues[i] = BigNumber.e(candidate, new BigNumber(smallPrimes[i])).j();
          }
          BigNumber twiceQ = BigNumber.b(primeQ, 1);
          int attempt;
          // Each attempt tries candidate plus twiceQ times attempt, with at most 16777216 attempts
          // per candidate.
          for (attempt = 0; attempt < 16777216; attempt++) {
            bool passed = true;
            // Index 0, the prime 2, is skipped. The loop keeps going after a zero residue because
            // every residue must advance exactly once per attempt to stay in step with attempt.
            for (int i = 1; i < count; i++) {
              long smallPrime = smallPrimes[i];
              long residue = residues[i];
              if (residue >= smallPrime) {
                residue -= smallPrime;
              }
              // A zero residue rejects the attempt. Only attempts that pass every small prime pay
              // for the BigNumber arithmetic and the f(20) check.
              if (residue == 0L) {
                passed = false;
              }
              residues[i] = residue + steps[i];
            }
            if (passed) {
              offset = BigNumber.m(twiceQ, new BigNumber((long) attempt));
              primeP = BigNumber.o(candidate, offset);
              if (primeP.f() <= (long) bits && primeP.f(20)) {
                break;
              }
            }
          }
          // When the limit is reached without a break, control goes back to draw a new candidate.
          if (attempt < 16777216) {
            break;
          }
        }
      }
      return new BigNumber[] { primeP, primeQ };
    }

    /// <summary>
    /// Returns null in two cases. The first is a nonzero cofactor.j() at the start. The second is
    /// when check, taken after the loop, satisfies BigNumber.k against one.
    /// </summary>
    private static BigNumber FindGenerator(BigNumber primeQ, BigNumber primeP, System.Security.Cryptography.RandomNumberGenerator random) {
      BigNumber one = new BigNumber(1L);
      BigNumber pMinusOne = BigNumber.n(primeP, new BigNumber(1L));
      BigNumber cofactor = BigNumber.e(pMinusOne, primeQ);
      if (cofactor.j() != 0L) {
        return null;
      }
      cofactor = BigNumber.f(pMinusOne, primeQ);
      BigNumber generator;
      // Random values are drawn again while the result still satisfies BigNumber.k against one.
      do {
        generator = new BigNumber();
        generator.cvh(primeP.f(), random);
        generator = BigNumber.e(generator, primeP);
        generator = generator.p(cofactor, primeP);
      }
      while (!BigNumber.k(generator, one));
      BigNumber check = generator.p(primeQ, primeP);
      if (BigNumber.k(check, one)) {
        return null;
      }
      return generator;
    }
  }
}
