/*
 * Combines a list of SyntaxPattern objects into a single regular expression, wrapping each pattern
 * in a named group so that a match leads back to its pattern. UpdateKeyWordRegex builds the
 * alternation, SetPattern compiles it with the case setting, and BuildGroupNumberCache maps group
 * numbers to patterns for GetGroupMap. Changing CaseSensitive, replacing the items, attaching an
 * owner or calling Refresh each rebuilds the expression. Several explicit IHighlightRule members
 * return properties that differ from their names.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace VelneNo.Syntax
{
	#region PatternFilter

	public class PatternFilter : IHighlightRule
	{
		private string _caseSensitiveForLookup;
		private string _caseInsensitiveForLookup;
		private bool _caseSensitive;
		private IWordList keyWords;
		private string _word;
		private Regex _keyWordRegex;
		private Hashtable _groupNumberCache;
		private ISyntaxOptions _parent;

		#region construction

		public PatternFilter()
		{
			// Runs before the internal constructor assigns _parent, so the list receives the unset
			// field; AttachOwner later hands the owner to each pattern.
			keyWords = new ChildNodeList(this, _parent);
			_keyWordRegex = new Regex("");
			_groupNumberCache = new Hashtable();
		}

		internal PatternFilter(ISyntaxOptions parent): this()
		{
			_parent = parent;
		}

		#endregion

		/// <summary>
		/// Each non-empty pattern becomes a group named _ plus its ParentIndex, joined with |. For
		/// example, index 0 "if" and index 2 "\d+" give (?&lt;_0&gt;if)|(?&lt;_2&gt;\d+). The
		/// trailing | is removed, and an empty list yields an empty pattern.
		/// </summary>
		private void UpdateKeyWordRegex()
		{
			System.Text.StringBuilder pattern = new System.Text.StringBuilder();
			
			foreach(SyntaxPattern kw in keyWords)
			{
				kw.Enabled = _caseSensitive;
				string kwp = kw.CombinedPattern;
				if ((kwp != null) && (kwp != ""))
					pattern.Append(String.Format("(?<{0}>{1})","_" + kw.ParentIndex.ToString(),kwp) + "|");
			}
			
			if(pattern.Length > 0)
				pattern.Remove(pattern.Length - 1,1);

			SetPattern(pattern.ToString());
		}
	
		/// <summary>
		/// With ExplicitCapture only named groups capture, so the numbers are 0 plus one per
		/// pattern; group 0's name lacks the _ prefix and is skipped.
		/// </summary>
		private void BuildGroupNumberCache()
		{
			_groupNumberCache.Clear();

			int[] groups = _keyWordRegex.GetGroupNumbers();
			
			foreach(int i in groups)
			{
				string s = _keyWordRegex.GroupNameFromNumber(i);
				if ((s != null) && (s.Length > 0) && (s[0] == '_'))
				{
					int id = int.Parse(s.Substring(1));
					_groupNumberCache.Add(i,keyWords.Indexer(id));
				}
			}
		}

		#region protected internal methods

		protected internal void SetPattern(string aPattern)
		{
			// Rebuilding is skipped when neither the text nor the case setting changed.
			if (_word != aPattern || ((_keyWordRegex.Options & RegexOptions.IgnoreCase) != 0) == _caseSensitive)
			{
				_word = aPattern;
				RegexOptions options = RegexOptions.ExplicitCapture
					| RegexOptions.Compiled	| RegexOptions.Singleline
					| RegexOptions.IgnorePatternWhitespace;
				// SetPattern's change test reads back the presence of IgnoreCase from the compiled
				// Regex.
				if (!_caseSensitive)
					options |= RegexOptions.IgnoreCase;
				_keyWordRegex = new Regex(aPattern, options);
				BuildGroupNumberCache();
			}
		}


		#region AttachOwner
		/// <summary>
		/// Hands the owner and case setting to each pattern before rebuilding the expression.
		/// </summary>
		internal void AttachOwner(ISyntaxOptions aParent)
		{
			_parent = aParent;
			foreach(SyntaxPattern kw in keyWords)
			{
				kw.Attach(aParent,keyWords,this.CaseSensitive);		
			}
			UpdateKeyWordRegex();
		}	

		#endregion

		#endregion

		internal IStyleProvider FindItem(string keyWordName)
		{
			foreach(IStyleProvider kw in keyWords)
			{
				if (kw.Name == keyWordName)
					return kw;
			}

			return null;
		}



		#region event handlers
		
		/// <summary>
		/// Rebuilds the expression from the current patterns, keeping the case setting.
		/// </summary>
		public virtual void Refresh()
		{
			UpdateKeyWordRegex();
		}

		void IHighlightRule.Build()
		{
			Refresh();
		}

		#endregion

		protected internal Hashtable GetGroupMap()
		{
			return _groupNumberCache;
		}

		#region properties

		public string Name
		{
			get { return _caseSensitiveForLookup; }
			set { _caseSensitiveForLookup = value; }
		}

		string IHighlightRule.get_Pattern()
		{
			return Name;
		}

		void IHighlightRule.SetPattern(string value)
		{
			Name = value;
		}

		public string Description
		{
			get { return _caseInsensitiveForLookup; }
			set { _caseInsensitiveForLookup = value; }
		}

		string IHighlightRule.Refresh()
		{
			return Description;
		}

		void IHighlightRule.FindItem(string value)
		{
			Description = value;
		}

		public bool CaseSensitive
		{
			get { return _caseSensitive; }
			set
			{
				// A real change makes SetPattern recompile even though the text stays the same,
				// because the IgnoreCase state no longer matches.
				if (_caseSensitive != value)
				{
					_caseSensitive = value;
					UpdateKeyWordRegex();
				}
			}
		}

		bool IHighlightRule.GetGroupMap()
		{
			return CaseSensitive;
		}

		void IHighlightRule.SetCaseSensitive(bool value)
		{
			CaseSensitive = value;
		}

		internal IWordList GetItems()
		{
			return keyWords;
		}

		IWordList IHighlightRule.GetDescription()
		{
			return GetItems();
		}

		internal void SetItems(IWordList value)
		{
			keyWords.Clear();

			foreach(SyntaxPattern kw in value)
				keyWords.Add(kw);

			AttachOwner(_parent);
		}

		public SyntaxPattern[] Items
		{
			get
			{
				SyntaxPattern[] a = new SyntaxPattern[keyWords.Count];
				((ChildNodeList)keyWords).CopyTo(a);
				return a;
			}
			// Replaces the list contents and reattaches the owner, which rebuilds the expression.
			set
			{
				keyWords.Clear();

				foreach(SyntaxPattern kw in value)
					keyWords.Add(kw);

				AttachOwner(_parent);
			}
		}

		public string GetPattern()
		{
			return _word;
		}

		string IHighlightRule.GetName()
		{
			return GetPattern();
		}

		public Regex GetRegex()
		{
			return _keyWordRegex;
		}

		Regex IHighlightRule.get_Regex()
		{
			return GetRegex();
		}

		/// <summary>
		/// Returns -1 without an owner; otherwise returns this filter's position in the owner's
		/// Filters list.
		/// </summary>
		public int GetIndex()
		{
			if (_parent == null)
				return -1;
			else
				return _parent.Filters().IndexOf(this);
		}

		int IHighlightRule.GetItems()
		{
			return GetIndex();
		}

		internal ISyntaxOptions GetOwner()
		{
			return _parent;
		}

		internal void SetOwner(ISyntaxOptions value)
		{
			_parent = value;
		}

		#endregion

	}
	#endregion

	#region ChangeEventArgs

	internal class ChangeEventArgs : EventArgs
	{
		public ISyntaxCollection item;
		public bool handled;

		public ChangeEventArgs(ISyntaxCollection collection)
		{
			item = collection;
			handled = true;
		}
	}
	#endregion
}
