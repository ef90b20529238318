namespace Devart.Data.Oracle
{
  internal abstract partial class IConnectionInfo
  {
    private readonly OracleValueConverter2 converter;

    protected IConnectionInfo(OracleValueConverter2 converter)
    {
      this.converter = converter;
    }

    /// <summary>The converter the session was made with (readers, writers and typed values).</summary>
    public OracleValueConverter2 GetConverter()
    {
      return converter;
    }
  }
}
