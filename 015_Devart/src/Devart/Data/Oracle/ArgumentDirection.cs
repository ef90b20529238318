namespace Devart.Data.Oracle
{
  /// <summary>The kind of schema object an OracleError names; Unknown when the error names none.</summary>
  public enum ArgumentDirection
  {
    Unknown = 0,
  }
}
