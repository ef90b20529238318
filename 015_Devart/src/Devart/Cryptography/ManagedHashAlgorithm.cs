using System.Security.Cryptography;

namespace Devart.Cryptography
{
	/// <summary>
	/// Base class of the managed hash implementation.
	/// </summary>
	internal abstract class ManagedHashAlgorithm : HashAlgorithm {
		protected ManagedHashAlgorithm() {}

		/// <summary>
		/// Always returns the managed MD5 implementation, regardless of FIPS policy.
		/// </summary>
		public static ManagedHashAlgorithm CreateManaged() {
			return new Md5Hash();
		}

	}
}
