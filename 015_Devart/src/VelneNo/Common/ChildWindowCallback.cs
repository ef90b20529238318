using System;

namespace VelneNo.Common
{
	/// <summary>
	/// Callback of EnumChildWindows; returning false stops the enumeration.
	/// </summary>
	internal delegate bool ChildWindowCallback(IntPtr handle, IntPtr param);
}
