namespace Devart.Common.Entity
{
  /// <summary>
  /// Anything that carries the primitive type of a value: result columns, parameters, typed
  /// expression nodes. DatabaseSpecificType is the provider's own type code stored as an int (a typed
  /// node keeps it as its size). Rewriters set both through this interface.
  /// </summary>
  internal interface TypedExpression
  {
    PrimitiveTypeKind PrimitiveTypeKind { get; set; }

    int DatabaseSpecificType { get; set; }
  }
}
