/*
 * Builds InvalidOperationException objects whose message names an unexpected enum or mapping
 * value. The methods return the exception without throwing it, so the calling code decides where
 * the throw happens.
 */
namespace Devart.Common.Entity
{
  using System;

  internal static class ErrorFactory
  {
    internal static Exception UnexpectedExpressionKindError(ExpressionKind2 kind)
    {
      return new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", kind));
    }
    internal static Exception UnexpectedCommandTreeKindError(ReturnMode kind)
    {
      return new InvalidOperationException(string.Format("Unexpected command tree kind '{0}'.", kind));
    }
    internal static Exception UnexpectedLikeTypeError(StringFunctionKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected like type '{0}'.", kind));
    }
    internal static Exception UnexpectedPrimitiveTypeKindError(PrimitiveKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected primitive type kind '{0}'.", kind));
    }
    /// <summary>
    /// Both properties of the mapping are read while the message is formatted, so a null mapping
    /// fails here with NullReferenceException instead of producing this exception.
    /// </summary>
    internal static Exception UnexpectedTypeUsageError(ColumnMapping typeUsage)
    {
      return new InvalidOperationException(string.Format("Unexpected type usage: PrimitiveTypeKind '{0}', DatabaseSpecificType: '{1}'.", typeUsage.PrimitiveTypeKind, typeUsage.DatabaseSpecificType));
    }
  }
}
