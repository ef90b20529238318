/*
 * An empty abstract root with only a protected constructor, so it serves purely as a base type.
 */
namespace Devart.Common.Entity
{
	internal abstract class ExpressionBase
	{
		protected ExpressionBase()
		{ }
	}
}
