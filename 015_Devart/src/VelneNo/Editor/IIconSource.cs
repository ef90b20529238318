/*
 * Icon-bearing item with a key, a caption, an index into an ImageList, an active flag and a
 * TextAlignment; CopyFrom takes another IIconSource.
 */
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface IIconSource
	{
		void CopyFrom(IIconSource source);

		void set_Key(string value);

		string get_Key();

		void set_Caption(string value);

		void set_Index(int value);

		ImageList get_Icons();

		void set_Icons(ImageList value);

		void set_IsActive(bool value);

		bool get_IsActive();

		VelneNo.Common.TextAlignment GetAlignment();

		void set_Source(TextAlignment value);

		string get_Caption();

		int get_Index();
	}
}
