/*
 * Provides case-insensitive comparison and prefix lookup, a text-with-offset entry, a token
 * holding key, tag and location, and three typed views over EdgeList. TextComparer compares any
 * objects through ToString, so NamedOffset entries are compared by their text and DefaultToken
 * entries by their key.
 */
namespace VelneNo.Syntax
{
	internal class TextComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			return string.Compare(x.ToString(), y.ToString(), true);
		}

		/// <summary>
		/// Compares only as many characters as the shorter string has, so "sel" and "SELECT"
		/// compare equal, and an empty string matches anything.
		/// </summary>
		public int ComparePrefix(object x, object y)
		{
			string first = x.ToString();
			string second = y.ToString();
			return string.Compare(first, 0, second, 0, System.Math.Min(first.Length, second.Length), true);
		}

		/// <summary>
		/// Succeeds only when the index FindLeftmost reports is inside the list and the entry there
		/// shares a prefix with text.
		/// </summary>
		public bool TryFindIndex(VelneNo.Common.EdgeList list, string text, out int index)
		{
			list.FindLeftmost(text, out index, this);
			return index >= 0 && index < list.Count && ComparePrefix(text, list[index].ToString()) == 0;
		}
	}

	internal class NamedOffset
	{
		public string text;
		public int offset;

		public NamedOffset(string text, int offset)
		{
			this.text = text;
			this.offset = offset;
		}

		public override string ToString()
		{
			return text;
		}
	}

	internal class DefaultToken : ISyntaxPair
	{
		private object tag;
		private string key = string.Empty;
		private System.Drawing.Point location = System.Drawing.Point.Empty;

		public DefaultToken()
		{
		}

		public DefaultToken(System.Drawing.Point location, string key, object tag)
		{
			this.location = location;
			this.key = key;
			this.tag = tag;
		}

		/// <summary>
		/// With no key set, falls back to object.ToString, which gives the type name.
		/// </summary>
		public override string ToString()
		{
			if (key == string.Empty)
			{
				return base.ToString();
			}
			return key;
		}

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// The explicit interface members forward to the public properties, so both views read and
		/// write the same fields; ISyntaxPair.Value maps to Tag.
		/// </summary>
		string ISyntaxPair.Key
		{
			get { return Key; }
			set { Key = value; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		object ISyntaxPair.Value
		{
			get { return Tag; }
			set { Tag = value; }
		}

		public System.Drawing.Point Location
		{
			get { return location; }
			set { location = value; }
		}

		System.Drawing.Point ISyntaxPair.Location
		{
			get { return Location; }
			set { Location = value; }
		}
	}

	internal class NodeCollection : VelneNo.Common.EdgeList, ISyntaxItemList2, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// The as cast yields null for an entry of another type instead of throwing.
		/// </summary>
		public ISyntaxToken GetItem(int index)
		{
			return base[index] as ISyntaxToken;
		}

		public void SetItem(int index, ISyntaxToken value)
		{
			base[index] = value;
		}
	}

	internal class TokenCollection : VelneNo.Common.EdgeList, ISyntaxTokenList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		public ISyntaxPair GetItem(int index)
		{
			return base[index] as ISyntaxPair;
		}

		public void SetItem(int index, ISyntaxPair value)
		{
			base[index] = value;
		}
	}

	internal class BlockCollection : VelneNo.Common.EdgeList, ISyntaxSpanList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		public ISyntaxRange GetItem(int index)
		{
			return base[index] as ISyntaxRange;
		}

		public void SetItem(int index, ISyntaxRange value)
		{
			base[index] = value;
		}
	}
}
