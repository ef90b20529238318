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

  /// <summary>
  /// The collection side of the wrapper classes (the objects wizard's classes fill a VARRAY or nested
  /// table attribute through it): an OracleArray/OracleTable takes the elements of a value and makes
  /// one on a connection.
  /// </summary>
  public interface ICustomOracleArray
  {
    void FromOracleArray(NativeOracleArray array);

    NativeOracleArray ToOracleArray(OracleConnection connection);
  }

  /// <summary>A collection value as ICustomOracleArray takes and gives it.</summary>
  public class NativeOracleArray : OracleArray
  {
    public NativeOracleArray(string typeName, OracleConnection connection)
      : base(typeName, connection)
    {
    }
  }
}
