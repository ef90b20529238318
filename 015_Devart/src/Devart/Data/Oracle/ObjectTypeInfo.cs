namespace Devart.Data.Oracle
{
  /// <summary>
  /// The description of an Oracle object, collection or table type that values and columns carry.
  /// The describing class is ObjectTypeInfo2.
  /// </summary>
  internal abstract class ObjectTypeInfo
  {
    /// <summary>The type's full name, as "SCHEMA.NAME".</summary>
    internal abstract string d();
  }
}
