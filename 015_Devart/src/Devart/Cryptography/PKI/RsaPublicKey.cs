using Devart.Common;
using System;

namespace Devart.Cryptography.PKI;

internal class RsaPublicKey : PublicKeyFormat, IPublicKey
{
	private readonly BigNumber modulus;

	private readonly BigNumber exponent;

	public override PublicKeyAlgorithm Algorithm
	{
		get { return PublicKeyAlgorithm.RSA; }
	}

	public BigNumber Modulus()
	{
		return modulus;
	}

	public BigNumber Exponent()
	{
		return exponent;
	}

	public RsaPublicKey(BigNumber exponent, BigNumber modulus)
	{
		this.modulus = modulus;
		this.exponent = exponent;
	}

	public void Verify(byte[] signature, byte[] expected)
	{
		BigNumber expectedNumber = new BigNumber(expected);
		// A true result from k rejects the signature.
		if (BigNumber.k(this.ApplyKey(signature), expectedNumber))
		{
			throw new PkiException("Failed to verify");
		}
	}

	private BigNumber ApplyKey(byte[] data)
	{
		return new BigNumber(data).p(exponent, modulus);
	}

	public void VerifyPadded(byte[] signature, byte[] hash)
	{
		byte[] array = Pkcs1Padding.Unpad(this.ApplyKey(signature), 1).k();
		// The recovered bytes must be exactly the Sha1DigestInfo prefix followed by the hash, so any other
		// length is rejected before comparing.
		if (array.Length != Sha1DigestInfo.Prefix.Length + hash.Length)
		{
			throw new PkiException("result is too short");
		}
		// Expected bytes are built as Sha1DigestInfo.Prefix then hash, matching the recovered layout.
		byte[] array2 = new byte[array.Length];
		Buffer.BlockCopy(Sha1DigestInfo.Prefix, 0, array2, 0, Sha1DigestInfo.Prefix.Length);
		Buffer.BlockCopy(hash, 0, array2, Sha1DigestInfo.Prefix.Length, hash.Length);
		if (ByteUtils.CompareBytes(array2, array) != 0)
		{
			throw new PkiException("failed to verify");
		}
	}

	public override void WriteTo(KeyWriter writer)
	{
		// The exponent is written before the modulus, as in an ssh-rsa key blob.
		writer.WriteMpint(exponent);
		writer.WriteMpint(modulus);
	}
}
