/*
 * Holds two values in an immutable pair with value equality and a matching hash, so a pair can
 * serve as a dictionary or set key.
 */
using System;

using System.Collections.Generic;

using System.Diagnostics;

internal sealed class Pair<T0, T1>

{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]

private readonly T0 itemValue;

	

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]

private readonly T1 schemaValue;

	

	public T0 Item

	{

		get

		{

			return this.itemValue;

		}

	}

	

	public T1 schema

	{

		get

		{

			return this.schemaValue;

		}

	}

	

	[DebuggerHidden]

	public Pair(T0 item, T1 schema)

	{

		this.itemValue = item;

		this.schemaValue = schema;

	}

	

	[DebuggerHidden]

	public override bool Equals(object obj)

	{

		bool result;

		// A null or differently typed argument is unequal. Otherwise both values are compared with
		// their types' default equality comparers, which accept nulls.
		if (!(obj is Pair<T0, T1>))

		{

			result = false;

		}

		else

		{

			Pair<T0, T1> other = (Pair<T0, T1>)obj;

			result = (EqualityComparer<T0>.Default.Equals(this.itemValue, other.itemValue) && EqualityComparer<T1>.Default.Equals(this.schemaValue, other.schemaValue));

		}

		return result;

	}

	

	[DebuggerHidden]

	public override int GetHashCode()

	{

		// Combines both hashes with a fixed seed and multiplier, using the same comparers as
		// Equals so that equal pairs hash alike. Unchecked lets the products wrap instead of
		// throwing.
		return unchecked((1460606084 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(this.itemValue)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.schemaValue));

	}

	

	[DebuggerHidden]

	public override string ToString()

	{

		// A null provider formats the values with the current culture, and doubled braces print
		// literal braces.
		return string.Format((IFormatProvider)null, "{{ item = {0}, schema = {1} }}", new object[]

		{

			this.itemValue,

			this.schemaValue

		});

	}

}
