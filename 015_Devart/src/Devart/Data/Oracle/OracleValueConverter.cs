namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of the converters that read and write one Oracle type between the wire and .NET
  /// values (OracleValueReader, OracleObjectValueConverter, ArrayListDataReader).
  /// </summary>
  internal abstract class OracleValueConverter
  {
  }
}
