/*
 * Holds the four DSA numbers of a public key, writes them as mpints into a key blob, and checks a
 * signature against a message. Verify splits the signature into halves r and s. It uses _g as the
 * modulus for the inverse of s and for u1 and u2, and _p as the modulus for the powers of _q and
 * _y. The result must equal r, or PkiException is thrown.
 */
using System;


namespace Devart.Cryptography.PKI
{
    internal class DsaPublicKey : PublicKeyFormat, IPublicKey
    {
        public DsaPublicKey(BigNumber p, BigNumber q, BigNumber g, BigNumber y)
        {
            _p = p;
            _q = q;
            _g = g;
            _y = y;
        }

        public override PublicKeyAlgorithm Algorithm
        {
            get { return PublicKeyAlgorithm.DSA; }
        }

        public BigNumber P
        {
            get { return _p; }
        }

        public BigNumber G
        {
            get { return _g; }
        }

        public BigNumber Y
        {
            get { return _y; }
        }

        public BigNumber Q
        {
            get { return _q; }
        }

        /// <summary>
        /// The wire order is P, G, Q, Y, so whatever reads this blob back must take the values in
        /// the same order.
        /// </summary>
        public override void WriteTo(KeyWriter pkt)
        {
            pkt.WriteMpint(_p);
            pkt.WriteMpint(_g);
            pkt.WriteMpint(_q);
            pkt.WriteMpint(_y);
        }

        public void Verify(byte[] signature, byte[] message)
        {
            // With an odd signature length the last byte is never read: 41 bytes give two 20-byte
            // halves.
            byte[] buf = new byte[signature.Length / 2];
            byte[] buf2 = new byte[signature.Length / 2];
            Array.Copy(signature, 0, buf, 0, buf.Length);
            Array.Copy(signature, buf.Length, buf2, 0, buf2.Length);
            BigNumber r = new BigNumber(buf);
            BigNumber s = new BigNumber(buf2);

            BigNumber reduced_s = s.ModInverse(_g);
            BigNumber unshiftedS1 = BigNumber.Mod(BigNumber.Multiply(new BigNumber(message), reduced_s), _g);
            BigNumber unshiftedS2 = BigNumber.Mod(BigNumber.Multiply(r, reduced_s), _g);
            BigNumber v = BigNumber.Mod(BigNumber.Mod(BigNumber.Multiply(_q.ModPow(unshiftedS1, _p), _y.ModPow(unshiftedS2, _p)), _p), _g);
            if (BigNumber.NotEquals(v, r))
            {
                throw new PkiException("Failed to verify");
            }
        }

        private readonly BigNumber _p, _q, _g, _y;
    }
}
