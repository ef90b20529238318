/*
 * Supplies this provider's product name to the shared base class through one static instance, with
 * an empty product suffix.
 */
using Devart.Common;

namespace Devart.Data.Oracle
{
	internal class OracleProductInfo : ProviderInfoBase
	{
		public static readonly OracleProductInfo Instance;

		static OracleProductInfo()
		{
			OracleProductInfo.Instance = new OracleProductInfo();
		}
		private OracleProductInfo() : base()
		{
		}
		public override string ProductName()
		{
			return "Devart dotConnect for Oracle";
		}
		public override string ProductSuffix()
		{
			return "";
		}
	}
}
