/*
 * Holds the product and assembly version strings as compile-time constants.
 */
namespace Devart.Data.Oracle
{
	internal class VersionConstants
	{
		public const string ProductVersion = "10.0.0";

		public const string AssemblyVersion = "10.0.0.0";
	}
}
