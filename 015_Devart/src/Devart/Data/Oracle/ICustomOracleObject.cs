namespace Devart.Data.Oracle
{
  /// <summary>
  /// A class that stands for an Oracle object type in application code (as the objects wizard writes
  /// them): it fills itself from an object value and makes one from itself.
  /// </summary>
  public interface ICustomOracleObject
  {
    void FromOracleObject(NativeOracleObject oraObject);

    NativeOracleObject ToOracleObject(OracleConnection connection);
  }

  /// <summary>An object value as the wrapper classes of ICustomOracleObject take and give it.</summary>
  public class NativeOracleObject : OracleObject
  {
    public NativeOracleObject(string typeName, OracleConnection connection)
      : base(typeName, connection)
    {
    }
  }
}
