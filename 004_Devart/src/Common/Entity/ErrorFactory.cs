/*
 * Builds InvalidOperationException instances that describe an unexpected enum value or type usage.
 * The exception is returned, not thrown, so callers write throw ErrorFactory.Unexpected(kind), as
 * OrToInConverter.Collect does, and the compiler sees that branch end.
 */
namespace Devart.Common.Entity
{
	using System;

	internal static class ErrorFactory
	{
		internal static Exception Unexpected(DbExpressionKind kind)
		{
			return new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", kind));
		}

		internal static Exception Unexpected(DbCommandTreeKind kind)
		{
			return new InvalidOperationException(string.Format("Unexpected command tree kind '{0}'.", kind));
		}

		internal static Exception Unexpected(LikeType likeType)
		{
			return new InvalidOperationException(string.Format("Unexpected like type '{0}'.", likeType));
		}

		internal static Exception Unexpected(PrimitiveTypeKind typeKind)
		{
			return new InvalidOperationException(string.Format("Unexpected primitive type kind '{0}'.", typeKind));
		}

		/// <summary>
		/// Both properties of the argument are read while the message is formatted, so the argument
		/// must not be null.
		/// </summary>
		internal static Exception Unexpected(TypedExpression typeUsage)
		{
			return new InvalidOperationException(string.Format("Unexpected type usage: PrimitiveTypeKind '{0}', DatabaseSpecificType: '{1}'.", typeUsage.PrimitiveTypeKind, typeUsage.DatabaseSpecificType));
		}
	}
}
