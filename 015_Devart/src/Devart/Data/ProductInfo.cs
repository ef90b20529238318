/*
 * Carries the product version as a compile-time string constant.
 */
namespace Devart.Data
{
    internal class ProductInfo
    {
        public const string Version = "5.0.2938.0";

        public ProductInfo()
        {
        }
    }
}
