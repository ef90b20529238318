#pragma warning disable 1591 // Disable warning CS1591: Missing XML comment for publicly visible type or member

using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A node with a name the rewriters read and replace.
  /// </summary>
  internal interface INamed : TypedExpression
  {
    string Name { get; }

    void SetName(string value);
  }
}
#pragma warning restore 1591
