using System.Security.Cryptography;

namespace Devart.Cryptography
{
	/// <summary>
	/// Creates an MD5 hash algorithm suited to the system's FIPS policy.
	/// </summary>
	internal class HashFactory {
		public static HashAlgorithm CreateHashAlgorithm() {
			// Any mode other than 1, including the -1 result on Mono, selects the system MD5
			// provider.
			if (FipsPolicy.GetFipsMode() == 1)
				return new Md5Hash();
			return new MD5CryptoServiceProvider();
		}
	}
}
