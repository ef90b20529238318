/*
 * Abstract base for operation configuration objects. It overrides the Object members only to
 * forward to the base implementations and marks them EditorBrowsable Never, which hides them from
 * IntelliSense while their behaviour stays that of Object.
 */
using System;

namespace Devart.Common.Entity.Migrations
{
	///<exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class OperationConfiguration 
	{
		///<exclude/>
		protected OperationConfiguration()
			: base()
		{
		}

		///<exclude/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		///<exclude/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		///<exclude/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public new Type GetType()
		{
			// The new modifier hides Object.GetType rather than overriding it; the result is still
			// the runtime type.
			return base.GetType();
		}

		///<exclude/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
