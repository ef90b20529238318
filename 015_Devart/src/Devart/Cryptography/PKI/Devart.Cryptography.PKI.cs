/*
 * Declares the DSA, RSA and Ed25519 key algorithm choices and small interfaces for transforming
 * bytes, verifying signatures and writing key data.
 */
namespace Devart.Cryptography.PKI
{
	internal enum PublicKeyAlgorithm
	{
		DSA = 0,
		RSA = 1,
		ED25519 = 2,
	}
	internal interface IKeyTransform
	{
		byte[] Transform(byte[] data);
	}
	internal interface IPublicKey
	{
		void Verify(byte[] signature, byte[] message);
	}
	internal interface KeyWriter
	{
		void WriteMpint(BigNumber value);
		void Put(byte[] data);
	}
}
