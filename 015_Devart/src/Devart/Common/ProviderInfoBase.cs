namespace Devart.Common
{
  /// <summary>
  /// The product a provider belongs to, as its connection reports it (OracleProductInfo).
  /// </summary>
  internal abstract class ProviderInfoBase
  {
    public abstract string ProductName();

    public abstract string ProductSuffix();
  }
}
