/*
 * Carries a primitive kind and an integer provider type code, exposed both publicly and through
 * ColumnMapping, whose DatabaseSpecificType setter writes into the same public property.
 */
namespace Devart.Common.Entity
{
  using System.Data.Common;

  internal class FieldDescriptor : ColumnMapping
  {
    public FieldDescriptor(PrimitiveKind primitiveType, int providerPlaceholder)
    {
      PrimitiveTypeKind = primitiveType;
      DatabaseSpecificType = providerPlaceholder;
    }
    public PrimitiveKind PrimitiveTypeKind { get; set; }
    PrimitiveKind ColumnMapping.PrimitiveTypeKind { get { return PrimitiveTypeKind; } }
    public int DatabaseSpecificType { get; set; }
    int ColumnMapping.DatabaseSpecificType { get { return DatabaseSpecificType; } set { DatabaseSpecificType = value; } }
  }
}
