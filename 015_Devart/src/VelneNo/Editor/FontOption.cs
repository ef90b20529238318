using System.Windows.Forms;

namespace VelneNo.Editor
{
	/// <summary>
	/// One key binding of the editor: the key, the command it runs (fCmd, or fCategory with the
	/// argument fCatEx), the key table it belongs to and the table that the next key is looked up
	/// in.
	/// </summary>
	internal class FontOption
	{
		public Keys fKey;
		public VoidAction fCmd;
		public ObjectAction fCategory;
		public object fCatEx;
		public int fMapSlot;
		public int fNextHandler;

		public FontOption(Keys aKey, VoidAction aCmd, ObjectAction aCat, object aCatEx, int aMapSlot, int aNextHandler)
		{
			fKey = aKey;
			fCmd = aCmd;
			fCategory = aCat;
			fCatEx = aCatEx;
			fMapSlot = aMapSlot;
			fNextHandler = aNextHandler;
		}
	}
}
