namespace Devart.Common.Entity
{
  /// <summary>
  /// Anything that carries the primitive type of a value: result columns, parameters, typed
  /// expression nodes. DatabaseSpecificType is the provider's own type code stored as an int.
  /// </summary>
  internal interface TypedExpression
  {
    PrimitiveTypeKind PrimitiveTypeKind { get; }

    int DatabaseSpecificType { get; }
  }
}
