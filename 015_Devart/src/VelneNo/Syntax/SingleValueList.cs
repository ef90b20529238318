/*
 * A list that holds a single string, created with editing allowed and an empty string as its one
 * item. get_Label returns item 0, or an empty string when the list is empty, and Caption replaces
 * item 0 or adds it. GetKeyAt and GetLabel ignore their index. Persistence goes through
 * QuickInfoSettings.
 */
using System.Collections;
using VelneNo.Syntax;

namespace VelneNo.Syntax
{
	internal class SingleValueList : SerialItemList, IStringNodeList, ISyntaxCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		public SingleValueList()
		{
			this.AllowEdit(true);
			this.Add(string.Empty);
		}

		protected override System.Type ItemType()
		{
			return typeof(QuickInfoSettings);
		}

		public override string GetKeyAt(int index)
		{
			return this.get_Label();
		}

		public override string GetLabel(int index)
		{
			return this.get_Label();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_Label()
		{
			if (this.Count <= 0)
			{
				return string.Empty;
			}
			return (string)this[0];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Caption(string value)
		{
			if (this.Count > 0)
			{
				this[0] = value;
				return;
			}
			this.Add(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override object CreateData()
		{
			return new QuickInfoSettings(this);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void LoadData(object data)
		{
			((QuickInfoSettings)data).SetList(this);
		}
	}
}
