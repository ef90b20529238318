namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Kind of a themed color.
	/// </summary>
	public enum __THEMEDCOLORTYPE
	{
		/// <summary>
		/// The numbering must match the interop enum of the same name in the shell that receives
		/// these values.
		/// </summary>
		TCT_Background = 0,
		TCT_Foreground = 1
	}
}
