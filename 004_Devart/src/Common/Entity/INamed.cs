#pragma warning disable 1591 // Disable warning CS1591: Missing XML comment for publicly visible type or member

using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Name can be read and written. Columns has only a getter, so callers can edit the list through
  /// this interface but cannot replace it.
  /// </summary>
  internal interface INamed : TypedExpression
  {
    [System.Runtime.CompilerServices.SpecialName]
    string get_Name();

    [System.Runtime.CompilerServices.SpecialName]
    void set_Name(string value);

    [System.Runtime.CompilerServices.SpecialName]
    List<ExpressionNode> get_Columns();
  }
}
#pragma warning restore 1591
