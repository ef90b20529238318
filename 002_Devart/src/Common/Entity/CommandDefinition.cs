/*
 * Abstract result of command translation, reporting its ReturnMode kind and IsReadOnly, which is
 * false unless overridden.
 */
namespace Devart.Common.Entity
{
    internal abstract class CommandDefinition
	{
		public abstract ReturnMode Kind { get; }
		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
	}
}
