/*
 * Holds an RSA private exponent, both primes and inverseQ next to the public key kept in dvd.
 * Decrypt and Sign go through DecryptCrt, which joins a partial result for primeP with one for
 * primeQ. ReduceExponent derives the exponents for these partial results anew on every call. Sign
 * hashes with SHA-1, prepends Sha1DigestInfo.Prefix and pads to the modulus length. Generate
 * builds a new key from random primes.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography.PKI
{
  internal partial class RsaPrivateKey : PublicKeyBase, IPrivateKey, IPublicKey
  {
    private BigNumber privateExponent;

    private BigNumber inverseQ;

    private BigNumber primeP;

    private BigNumber primeQ;

    public RsaPrivateKey(BigNumber exponent, BigNumber privateExponent, BigNumber modulus, BigNumber inverseQ, BigNumber primeP, BigNumber primeQ) {
      this.dvd = new RsaPublicKey(exponent, modulus);
      this.privateExponent = privateExponent;
      this.inverseQ = inverseQ;
      this.primeP = primeP;
      this.primeQ = primeQ;
    }

    public BigNumber PrivateExponent {
      get {
        return this.privateExponent;
      }
    }

    public BigNumber InverseQ {
      get {
        return this.inverseQ;
      }
    }

    public BigNumber PrimeP {
      get {
        return this.primeP;
      }
    }

    public BigNumber PrimeQ {
      get {
        return this.primeQ;
      }
    }

    public override PublicKeyAlgorithm Algorithm {
      get {
        return PublicKeyAlgorithm.RSA;
      }
    }

    public override PublicKeyFormat Parameters {
      get {
        return this.dvd;
      }
    }

    public byte[] Decrypt(byte[] data) {
      BigNumber exponentP = RsaPrivateKey.ReduceExponent(this.privateExponent, this.primeP);
      BigNumber exponentQ = RsaPrivateKey.ReduceExponent(this.privateExponent, this.primeQ);
      // k() gives a byte array whose length is not fixed, so Sign pads it back out to full width.
      return this.DecryptCrt(new BigNumber(data), exponentP, exponentQ).k();
    }

    public void Verify(byte[] signature, byte[] message) {
      // The message is hashed with SHA-1 to match Sign, and VerifyPadded on the public key does
      // the check.
      this.dvd.VerifyPadded(signature, (new SHA1CryptoServiceProvider()).ComputeHash(message));
    }

    public byte[] Sign(byte[] data) {
      byte[] hash = (new SHA1CryptoServiceProvider()).ComputeHash(data);
      byte[] digestInfo = new byte[hash.Length + Sha1DigestInfo.Prefix.Length];
      Array.Copy(Sha1DigestInfo.Prefix, 0, digestInfo, 0, Sha1DigestInfo.Prefix.Length);
      Array.Copy(hash, 0, digestInfo, Sha1DigestInfo.Prefix.Length, hash.Length);
      BigNumber message = new BigNumber(digestInfo);
      // length is Modulus().f() rounded up to a multiple of 8, then divided by 8: 1024 gives 128,
      // and 1025 gives 129.
      int length = (this.dvd.Modulus().f() + 7) / 8;
      message = Pkcs1Padding.Pad(message, length);
      // The signature is as long as the modulus, leading zero bytes included.
      byte[] value = this.Decrypt(message.k());
      byte[] signature = new byte[length];
      Array.Copy(value, 0, signature, length - value.Length, value.Length);
      return signature;
    }

    /// <summary>
    /// Each prime gets its own partial result, and resultP is returned directly when the l() check
    /// on the two holds. Otherwise the difference has primeQ added when cvh() holds. It is then
    /// multiplied by inverseQ and taken with primeQ, and finally scaled by primeP and added to
    /// resultP.
    /// </summary>
    private BigNumber DecryptCrt(BigNumber input, BigNumber exponentP, BigNumber exponentQ) {
      BigNumber resultP = BigNumber.e(input, this.primeP).p(exponentP, this.primeP);
      BigNumber resultQ = BigNumber.e(input, this.primeQ).p(exponentQ, this.primeQ);
      if (BigNumber.l(resultP, resultQ)) {
        return resultP;
      }
      BigNumber difference = BigNumber.e(BigNumber.n(resultQ, resultP), this.primeQ);
      if (difference.cvh()) {
        difference = BigNumber.o(difference, this.primeQ);
      }
      difference = BigNumber.e(BigNumber.m(difference, this.inverseQ), this.primeQ);
      return BigNumber.o(BigNumber.m(difference, this.primeP), resultP);
    }

    /// <summary>
    /// Derives, from privateExponent and one prime, the exponent that DecryptCrt uses and that
    /// ExportParameters writes out as DP or DQ.
    /// </summary>
    private static BigNumber ReduceExponent(BigNumber exponent, BigNumber prime) {
      BigNumber primeMinusOne = BigNumber.n(prime, new BigNumber(1L));
      return BigNumber.e(exponent, primeMinusOne);
    }

    public RSAParameters ExportParameters() {
      RSAParameters parameters = new RSAParameters();
      parameters.D = this.privateExponent.k();
      parameters.Exponent = this.dvd.Exponent().k();
      parameters.Modulus = this.dvd.Modulus().k();
      parameters.P = this.primeP.k();
      parameters.Q = this.primeQ.k();
      // DP and DQ are not stored, so they are worked out here the same way Decrypt does.
      BigNumber exponentP = RsaPrivateKey.ReduceExponent(this.privateExponent, this.primeP);
      BigNumber exponentQ = RsaPrivateKey.ReduceExponent(this.privateExponent, this.primeQ);
      parameters.DP = exponentP.k();
      parameters.DQ = exponentQ.k();
      parameters.InverseQ = this.inverseQ.k();
      return parameters;
    }

    public static RsaPrivateKey Generate(int bits, RandomNumberGenerator random) {
      BigNumber one = new BigNumber(1L);
      BigNumber primeP = null;
      BigNumber primeQ = null;
      BigNumber exponent = null;
      BigNumber privateExponent = null;
      BigNumber inverse = null;
      BigNumber modulus = null;
      bool found = false;
      // Each pass draws a fresh pair of primes. Exponents, modulus and inverse are set only in a
      // pass where both checks succeed.
      while (!found) {
        // bits is split between the two primes: 1024 gives 512 and 512, and 1025 gives 512 and
        // 513.
        primeP = BigNumber.cvh(bits / 2, 64, random);
        primeQ = BigNumber.cvh(bits - bits / 2, 64, random);
        if (!BigNumber.l(primeP, BigNumber.cvh(0))) {
          // The primes are swapped when the i() check holds, so their order is fixed before
          // inverse is derived from them.
          if (BigNumber.i(primeQ, primeP)) {
            BigNumber swap = primeQ;
            primeQ = primeP;
            primeP = swap;
          }
          BigNumber divisor = primeP.h(primeQ);
          if (!BigNumber.k(divisor, one)) {
            BigNumber pMinusOne = BigNumber.n(primeP, one);
            BigNumber qMinusOne = BigNumber.n(primeQ, one);
            BigNumber phi = BigNumber.m(pMinusOne, qMinusOne);
            BigNumber gcd = pMinusOne.h(qMinusOne);
            BigNumber.f(phi, gcd);
            exponent = BigNumber.b(one, 5);
            exponent = BigNumber.n(exponent, one);
            // exponent starts from the value built just above and steps by o(one, one) until its
            // h() with phi no longer satisfies the k() check against one.
            do {
              exponent = BigNumber.o(exponent, BigNumber.o(one, one));
              divisor = exponent.h(phi);
            }
            while (BigNumber.k(divisor, one));
            privateExponent = exponent.i(phi);
            modulus = BigNumber.m(primeP, primeQ);
            inverse = primeP.i(primeQ);
            found = true;
          }
        }
      }
      return new RsaPrivateKey(exponent, privateExponent, modulus, inverse, primeP, primeQ);
    }
  }
}
