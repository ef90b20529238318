/*
 * Lexes lines with per-style character tables: each style number has a CharRuleTable that maps a
 * first character to a rule delegate. A rule advances the shared index past its token and returns
 * the token number. When IsReadOnly is set, both parse entry points defer to the base class's
 * versions instead. Beyond lexing, it loads text into a line collection and then announces a
 * reparse, and it builds outline and labeled-region lists from a token tree. It also answers
 * completion, parameter and quick-info requests through a provider created on first use. Many
 * explicit interface members only forward to public virtual members that derived highlighters can
 * override.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	[ToolboxItem(false)]
	internal partial class SyntaxHighlighter : Tokenizer, ISyntaxDocument, ISyntaxState, IParseContext, ITextSource
	{
		/// <summary>
		/// Rule tables keyed by style number, created on demand by GetParsingTable and emptied by
		/// ResetState.
		/// </summary>
		private Hashtable syntax;
		/// <summary>
		/// The table of the current style, consulted by both parse entry points.
		/// </summary>
		private CharRuleTable categories;
		private bool readOnly;
		private ScanFlags scanFlags;
		/// <summary>
		/// Token tree used for outlines, labeled regions, indent hints and point lookups; starts as
		/// a TreeStack.
		/// </summary>
		private ISyntaxView tokens;
		/// <summary>
		/// Character sets reset to empty arrays by the constructor's hooks; the Has methods report
		/// whether each is non-empty.
		/// </summary>
		private char[] keywords;
		private char[] operators;
		private char[] delimiters;
		private char[] comments;
		/// <summary>
		/// Built by CreateDocumentProvider on the first read of Provider.
		/// </summary>
		private ISyntaxEditor provider;
		// Comparers for finding a node by line, by point, and for ordering nodes by position.
		protected IComparer startComparer;
		protected IComparer pointComparer;
		protected IComparer orderComparer;
		/// <summary>
		/// Sorts completion lists by name, case-sensitively only when IsCaseSensitive returns true.
		/// </summary>
		private CaseSensitivityComparer caseComparer;
		// The line being scanned, its language, and the scan position the character rules move
		// (startIndex is where the current token began).
		protected string range;
		protected int nLanguage;
		protected int index;
		protected int startIndex;

		public event EventHandler Changed;

		///////////////////////////////////////////
		// Constructor


		#region Constructor

		public SyntaxHighlighter()
		{
			syntax = new Hashtable();
			tokens = new TreeStack();
			startComparer = new StartOffsetComparer();
			pointComparer = new PointRangeComparer();
			caseComparer = new CaseSensitivityComparer(this);
			orderComparer = new TokenOrderComparer();

			// These virtual hooks run during construction, so overrides execute before a derived
			// class's constructor body; ResetState runs last, clearing the rule tables before
			// OnInitialize and reselecting the current table after it.
			ApplyCommentStyle();
			AddOpenDelimiters();
			AddCloseDelimiters();
			((ISyntaxDocument) this).ClearComments();
			AddSeparators();
			ResetState();
		}

		#endregion


		///////////////////////////////////////////
		// Initialization


		#region Initialization

		private CharRuleTable GetParsingTable(int nStyleNum)
		{
			// Returns the table for a style, storing an empty one on first use; an empty table
			// without a default rule yields no rule for any character.
			CharRuleTable oParsingTable = (CharRuleTable) syntax[nStyleNum];
			if (oParsingTable == null)
			{
				oParsingTable = new CharRuleTable();
				syntax[nStyleNum] = oParsingTable;			
			}
			return oParsingTable;		
		}


		protected char CurrentChar()
		{
			// Past the line end a '\0' is returned, so rules can peek without checking bounds.
			if (index >= range.Length)
			{
				return '\0';
			}

			return range[index];
		}


		/// <summary>
		/// Consumes the current character unconditionally, then every following character whose
		/// code is at most that of the space.
		/// </summary>
		protected virtual void SkipWhitespace()
		{
			index++;
			int nLength = range.Length;
			while (index < nLength)
			{
				char ch = range[index];
				if (ch < '\0' || ch > ' ')
				{
					break;
				}
				index++;
			}
		}


		/// <summary>
		/// Consumes the current character, then ASCII letters, digits and underscores: from index 0
		/// in "ab_1+" it stops at 4.
		/// </summary>
		protected virtual void ScanIdentifier()
		{
			index++;
			int nLength = range.Length;
			while (index < nLength)
			{
				char ch = range[index];
				if ((ch < 'a' || ch > 'z') &&
					(ch < 'A' || ch > 'Z') && 
					(ch < '0' || ch > '9') && ch != '_')
				{
					break;
				}
				index++;
			}
		}


		/// <summary>
		/// Consumes the current character, then ASCII digits: from index 0 in "12.5" it stops at 2,
		/// leaving the dot for the next rule.
		/// </summary>
		protected virtual void ScanNumber()
		{
			index++;
			int nLength = range.Length;
			while (index < nLength)
			{
				char ch = range[index];
				if (ch < '0' || ch > '9')
				{
					break;
				}
				index++;
			}
		}


		/// <summary>
		/// Clears every rule table, rewrites the scheme's Prefix and Terminator, runs the reset and
		/// initialize hooks, then reselects the current style's table so it reflects whatever
		/// OnInitialize registered.
		/// </summary>
		protected virtual void ResetState()
		{
			syntax.Clear();
			SetCopyrightInfo();
			OnDocumentReset();
			OnInitialize();
			OnPositionChanged();
		}

		#endregion


		///////////////////////////////////////////
		// Preview


		#region Preview


		protected void ApplyStyle(string name, Color foregroundColor, Color backgroundColor, FontStyle style, bool allowBackground)
		{
			// Adds a named style to the scheme; an empty foreground or background color leaves
			// that color as the new style has it.
			IStyle newStyle = Settings.Styles.New();
			newStyle.Name = name;
			newStyle.FontStyle = style;

			if (foregroundColor != Color.Empty)
			{
				newStyle.ForeColor = foregroundColor;
			}

			if (backgroundColor != Color.Empty)
			{
				newStyle.BackColor = backgroundColor;
			}

			newStyle.AllowBackground = allowBackground;
		}


		protected void ApplyStyle(string name, Color foregroundColor, FontStyle style, bool allowBackground)
		{
			ApplyStyle(name, foregroundColor, Color.Empty, style, allowBackground);
		}


		protected void ApplyStyle(string name, Color foregroundColor, FontStyle style)
		{
			ApplyStyle(name, foregroundColor, Color.Empty, style, false);
		}


		protected void ApplyStyle(string name, Color foregroundColor)
		{
			ApplyStyle(name, foregroundColor, Color.Empty, FontStyle.Regular, false);
		}


		/// <summary>
		/// Writes fixed strings into the scheme's Prefix and Terminator on every reset.
		/// </summary>
		protected virtual void SetCopyrightInfo()
		{
			SettingsData.Prefix = "Example Software Ltd.";
			SettingsData.Terminator = "Copyright (c) 2004, 2005 Example Software Ltd.";
		}


		/// <summary>
		/// Hook run by ResetState and after Text is set; empty here.
		/// </summary>
		protected virtual void OnDocumentReset()
		{
		}


		protected virtual void OnInitialize()
		{
		}

		#endregion


		///////////////////////////////////////////
		// Source parsing


		#region Source parsing

		protected override void OnPositionChanged()
		{
			// Points categories at the table of the style GetCurrentOffset reports, creating it if
			// needed.
			categories = GetParsingTable(GetCurrentOffset());
		}


		/// <summary>
		/// Rule used for any character without its own entry in that style's table.
		/// </summary>
		protected void AddDefaultRule(int category, ProviderFunc set)
		{
			GetParsingTable(category).DefaultRule = set;
		}


		/// <summary>
		/// Binds each character to the rule; a character bound again keeps only the later rule.
		/// </summary>
		protected void NewState(int category, char[] _set, ProviderFunc set)
		{
			GetParsingTable(category).Add(_set, set);
		}


		protected void NewState(int category, char _set, ProviderFunc set)
		{
			this.NewState(category, new char[] {_set}, set);
		}


		/// <summary>
		/// Binds the inclusive range, e.g. 'a' to 'z' gives 26 characters; a reversed range makes
		/// the array size negative and throws.
		/// </summary>
		protected void NewState(int category, char _set1, char _set2, ProviderFunc set)
		{
			char[] _set = new char[_set2 - _set1 + 1];
			for (char ch = _set1; ch <= _set2; ch++)
			{
				_set[ch - _set1] = ch;
			}

			this.NewState(category, _set, set);
		}


		/// <summary>
		/// Maps a rule's result before the line parser stores it; identity here, and the
		/// single-token parser doesn't call it.
		/// </summary>
		protected virtual int AdjustState(int nToken)
		{
			return nToken;
		}


		/// <summary>
		/// Skips characters with no rule, then runs the first rule found: index and startIndex
		/// point at its first character, and length becomes how far the rule moved the scan. If no
		/// character has a rule, index ends at the line length while length and token keep the
		/// caller's values.
		/// </summary>
		public override int BeginParsing(int nStyle, int nLanguage, string range, ref int index, ref int length, ref int token)
		{
			if (readOnly)
			{
				return base.BeginParsing(nStyle, nLanguage, range, ref index, ref length, ref token);
			}

			SetCurrentOffset(nStyle);

			this.nLanguage = nLanguage;
			this.range = range;
			int nLength = range.Length;

			ProviderFunc oSetType = null;
			while (index < nLength)
			{
				oSetType = categories.Get(range[index]);
				if (oSetType != null)
				{
					break;
				}
				index++;
			}

			if (oSetType != null)
			{
				this.index = index;
				this.startIndex = index;
				token = oSetType();
				length = this.index - index;
			}

			return GetCurrentOffset();
		}


		/// <summary>
		/// Fills aToken, which must hold at least range.Length entries: characters without a rule
		/// get 0, and each rule's characters get its adjusted token + 1. Unlike the base parser, an
		/// empty line still raises Parsed.
		/// </summary>
		public override int BeginParsing(int nStyle, int nLanguage, string range, ref short[] aToken)
		{
			if (readOnly)
			{
				return base.BeginParsing(nStyle, nLanguage, range, ref aToken);
			}
			
			SetCurrentOffset(nStyle);

			this.nLanguage = nLanguage;
			this.range = range;
			int nLength = range.Length;

			int index = 0;
			while (index < nLength)
			{
				ProviderFunc oSetType = categories.Get(range[index]);
				if (oSetType == null)
				{
					aToken[index] = 0;
					index++;
				}
				else
				{
					this.index = index;
					this.startIndex = index;
					int nToken = AdjustState(oSetType());
					// The end is clamped because a rule may move past the line end; a rule
					// starting at 3 that ends at 7 with token 4 stores 5 at positions 3 to 6.
					for (int i = index; i < System.Math.Min(this.index, nLength); i++)
					{
						aToken[i] = (byte)(nToken + 1);
					}
					// Parsing resumes where the rule stopped, so every rule must move the scan
					// position forward or this loop revisits the same character.
					index = this.index;
				}
			}

			LexicalTokenProcess(range, ref aToken);
			return GetCurrentOffset();
		}

		#endregion
		
		
		#region Document

		/// <summary>
		/// Creates a LineCollection on first use so the load methods have lines to fill.
		/// </summary>
		protected virtual void EnsureHost()
		{
			if (GetLines() == null)
			{
				SetLines(new LineCollection());
			}
		}


		/// <summary>
		/// Called from the load methods' finally blocks, so listeners hear of a reparse even when
		/// loading fails or throws.
		/// </summary>
		protected virtual void ReleaseHost()
		{
			ReparseDocument();
		}


		public bool LoadText(string file)
		{
			return LoadText(file, null);
		}


		bool ITextSource.ReadLine(string file)
		{
			return LoadText(file);
		}


		public bool LoadText(string file, System.Text.Encoding encoding)
		{
			EnsureHost();
			try
			{
				return ((ITextSource) GetLines()).Load(file, encoding);
			}
			finally
			{
				ReleaseHost();
			}
		}


		bool ITextSource.Load(string file, System.Text.Encoding encoding)
		{
			return LoadText(file, encoding);
		}


		public bool LoadFromReader(TextReader text)
		{
			EnsureHost();
			try
			{
				return ((ITextSource) GetLines()).LoadFromReader(text);
			}
			finally
			{
				ReleaseHost();
			}
		}


		public bool LoadFromStream(Stream stream)
		{
			return LoadFromStream(stream, null);
		}


		bool ITextSource.Load(Stream stream)
		{
			return LoadFromStream(stream);
		}


		public bool LoadFromStream(Stream stream, System.Text.Encoding encoding)
		{
			EnsureHost();
			try
			{
				return ((ITextSource) GetLines()).Load(stream, encoding);
			}
			finally
			{
				ReleaseHost();
			}
		}


		bool ITextSource.Load(Stream stream, System.Text.Encoding encoding)
		{
			return LoadFromStream(stream, encoding);
		}

		#endregion


		#region Autocomplete

		/// <summary>
		/// Walks the tree depth first and adds a LabeledRegion for each node flagged Labeled,
		/// running from its start, or the PositionKey property's location, to its end. The caption
		/// comes from the CaptionKey property or is "...". Depth grows only below labeled nodes: a
		/// labeled node under one labeled ancestor gets depth 1 however many unlabeled nodes sit
		/// between.
		/// </summary>
		protected virtual void MakeFilteredNodes(IList list, ISyntaxToken node, int depth)
		{
			if ((node.GetOptions() & ModifierFlags.Labeled) != 0)
			{
				Point p = node.GetBounds().a();

				ISyntaxPair property = node.FindToken(LexerConstants.PositionKey);
				if (property != null)
				{
					p = property.Location;
				}

				property = node.FindToken(LexerConstants.CaptionKey);
				list.Add(new LabeledRegion(p, node.GetBounds().b(), depth, (property != null ? (string) property.Value : "...")));
								
				depth++;
			}

			if (node.HasChildren())
			{
				foreach (ISyntaxToken child in node.GetChildList())
				{
					MakeFilteredNodes(list, child, depth);
				}
			}			
		}


		/// <summary>
		/// Returns the index of the item whose name most closely matches the input string.
		/// </summary>
		/// <param name="input">A string containing the characters typed by the user.</param>
		/// <param name="items">List to search for the matching string.</param>
		/// <param name="index">The zero-based index of the item found.</param>
		/// <returns>True if a match was found, false otherwise.</returns>
		protected virtual bool FindMatch(string input, INodeList items, out int index)
		{
			index = -1;

			if (input == string.Empty)
			{
				return false;
			}

			// Pairs each name with its position in items so, after sorting, a hit can still be
			// reported as an index into items.
			EdgeList map = new EdgeList();
			for (int i = 0; i < ((ICollection) items).Count; i++)
			{
				map.Add(new MatchPosition(items.GetLevelAt(i).get_Name(), i));
			}

			MatchPositionComparer comparer = new MatchPositionComparer();

			map.Sort(comparer);

			if (comparer.Find(map, input, out index))
			{
				// A hit counts as exact only when the next sorted name doesn't also start with the
				// input: with Add, Alpha and Beta, "Be" returns true, while "A" finds Add but
				// returns false.
				bool ret = index == map.Count - 1 || comparer.Match(input, map[index + 1]) != 0;

				index = ((MatchPosition) map[index]).Index;

				return ret;
			}

			// With no name starting with the input, the last character is dropped until a shorter
			// prefix matches, and that position is reported with false: with Add, Alpha and Beta,
			// "Alx" becomes "Al" and finds Alpha.
			while (true)
			{
				input = input.Substring(0, input.Length - 1);
				if (input != string.Empty)
				{
					if (comparer.Find(map, input, out index))
					{
						index = ((MatchPosition) map[index]).Index;
						return false;
					}
				}

				if (input == string.Empty)
				{
					index = -1;
					return false;
				}
			}
		}


		/// <summary>
		/// Collects blocks depth first, a node's own blocks before those of its children.
		/// </summary>
		protected virtual void MakeList(IList list, ISyntaxToken node)
		{
			if (node.HasBlocks())
			{
				foreach (ISyntaxRange block in node.GetBlockList())
				{
					list.Add(block);
				}
			}

			if (node.HasChildren())
			{
				foreach (ISyntaxToken child in node.GetChildList())
				{
					MakeList(list, child);
				}
			}
		}


		/// <summary>
		/// True when both arrays have the same length and equal characters at every position.
		/// </summary>
		protected internal bool CharArray(char[] left, char[] right)
		{
			bool result = left.Length == right.Length;
			if (result)
			{
				for (int i = 0; i < left.Length; i++)
				{
					result = left[i] == right[i];
					if (!result)
					{
						break;
					}					
				}
			}

			return result;
		}


		/// <summary>
		/// Editable list used for tooltip and parameter results, as opposed to the read-only
		/// collection from CreateTokenCollection.
		/// </summary>
		protected virtual IRootNodeList CreateTokenList()
		{
			return new RootSyntaxNodeList();
		}


		protected virtual INodeList CreateTokenCollection()
		{
			return new SyntaxNodeList();
		}


		/// <summary>
		/// Sorts the shown list in place; FindMatch keeps its own sorted copy and reports positions
		/// in this list.
		/// </summary>
		protected virtual void SortKeyList(INodeList list)
		{
			((ISyntaxCollection) list).Sort(this.caseComparer);
		}


		/// <summary>
		/// Returns the list's count afterwards, which includes any entries it already held.
		/// </summary>
		public virtual int MakeInputHintList(IList list)
		{
			MakeFilteredNodes(list, tokens.Root(), 0);
			return list.Count;
		}


		/// <summary>
		/// Walks from the root down the child covering line i, counting nodes flagged Hint but
		/// neither Token nor Active; every node with any of these flags becomes fnode, the last one
		/// reached. The walk stops at a non-root node starting on line i. An unflagged root over
		/// two Hint nodes covering the line gives 2, and -1 means no node was counted; when first
		/// is false, fnode's AdjustLength may change the value.
		/// </summary>
		public virtual int NextInputHint(int i, bool first)
		{
			int nDepth = -1;
			ISyntaxToken node = tokens.Root();
			ISyntaxToken fnode = null;
			while (node != null)
			{
				if ((node.GetOptions() & (ModifierFlags.Hint | ModifierFlags.Token | ModifierFlags.Active)) != 0)
				{
					if ((node.GetOptions() & (ModifierFlags.Token | ModifierFlags.Active)) == 0)
					{
						nDepth = nDepth < 0 ? 1 : nDepth + 1;
					}
					fnode = node;
				}

				if (node.GetLocation().Y == i && node != tokens.Root())
				{
					break;
				}

				node = node.FindChild(i, startComparer);
			}


			if (!first && nDepth >= 0 && fnode != null)
			{
				nDepth = fnode.AdjustLength(i, nDepth);
			}

			return nDepth;
		}
		

		#endregion

		
		#region Information Screen

		string ISyntaxDocument.Format(int nIndex, string strText, short[] aToken)
		{
			return strText;
		}


		/// <summary>
		/// Built from the case setting and the token tree current at the first Provider read.
		/// </summary>
		public virtual ISyntaxEditor CreateDocumentProvider()
		{
			return new SyntaxParser(IsCaseSensitive(), Tokens);
		}


		public virtual ParseStage GetStyleOf(CompletionRequest request)
		{
			return request.Stage;
		}


		bool ISyntaxDocument.GetWordAt(Point point, out string text)
		{
			text = string.Empty;
			return false;
		}


		/// <summary>
		/// Fills the completion request for its stage: list stages resolve the node at the point
		/// into a list, QuickInfo into one captioned text, and ListSnippets into DefaultStyle. For
		/// stage None, only Delay and HasItems are set and Items keeps what the request held.
		/// </summary>
		public virtual void ListHint(string strBuffer, Point point, CompletionRequest request)
		{
			ParseStage stage = GetStyleOf(request);
			if (stage != ParseStage.None)
			{
				switch (stage)
				{
					case ParseStage.CompleteWord:
					case ParseStage.ListMembers:
					case ParseStage.ParameterInfo:
					case ParseStage.ListAlternatives:
					{
						Point oPrevPoint = point;
						ISyntaxToken node;
						// A listing request goes through FindNode, which runs ApplyEditAt before
						// the lookup; otherwise the nearest item is used.
						if (request.Listing)
						{
							FindNode(point, out node, stage);
						}
						else
						{
							node = GetItemNear(point);
						}

						if (node != null)
						{
							INodeList list = null;
							ParseFlags flags = ParseFlags.None;
							Point endPoint = new Point(-1, -1);
							string text = string.Empty;
							if (stage == ParseStage.ParameterInfo)
							{
								int paramIndex, paramCount;
								// Resolution may move point and set endPoint through the ref
								// parameters; both end up in the request.
								object info = Provider.ResolveRange(strBuffer, node, ref text, ref point, ref endPoint, out paramIndex, out paramCount, out flags);
								if (info != null)
								{
									list = CreateTokenList();
									list.AllowEdit(true);
									list.SetCanInsert(false);
									Provider.Collect(list, info, text, paramIndex, flags);
								}
								// Parameter info is always marked as a tooltip, even when nothing
								// resolved and Items ends up null.
								request.IsTooltip = true;
							}
							else
							{
								object members = stage == ParseStage.ListAlternatives
									? Provider.ResolveNextRange(strBuffer, node, ref text, ref point, ref endPoint, out flags)
									: Provider.ResolveRange(strBuffer, node, ref text, ref point, ref endPoint, out flags);
								bool bTooltip = false;
								if (members != null)
								{
									// The Tooltip flag chooses an editable list; otherwise a
									// read-only collection without a header is filled.
									bTooltip = (flags & ParseFlags.Tooltip) != 0;
									if (bTooltip)
									{
										list = CreateTokenList();
										list.AllowEdit(true);
										list.SetCanInsert(false);
									}
									else
									{
										list = CreateTokenCollection();
										((ISyntaxCollection) list).IsReadOnly(true);
										list.ShowHeader(false);
										list.SetCanInsert(false);
									}

									int nSelected = -1;
									Provider.Collect(node, point, list, members, text, flags, ref nSelected);
									SortKeyList(list);
									if (!bTooltip && ((ICollection) list).Count > 0)
									{
										int nItemIndex = 0;
										// The provider's own selection wins; otherwise FindMatch
										// looks up the typed text, and its index is used even for
										// a partial match or -1.
										if (nSelected >= 0 || FindMatch(text, list, out nItemIndex))
										{
											if (stage == ParseStage.CompleteWord)
											{
												// For word completion an item is preselected only if
												// the provider chose one or resolution moved the
												// point.
												if (nSelected >= 0 || !point.Equals(oPrevPoint))
												{
													request.SelectedIndex = nSelected >= 0 ? nSelected : nItemIndex;
												}
											}
										}
										((ISyntaxCollection) list).Capacity(nSelected >= 0 ? nSelected : nItemIndex);
									}
								}
								request.IsTooltip = bTooltip;
							}

							request.StartPosition = point;
							request.Position = point;
							request.EndPosition = endPoint;
							request.Items = list;
						}
						break;
					}

					case ParseStage.QuickInfo:
					{
						ISyntaxToken node;
						if (request.Listing)
						{
							FindNode(point, out node, stage);
						}
						else
						{
							node = GetItemNear(point);
						}

						if (node != null)
						{
							object value = Provider.Resolve(strBuffer, node, point);
							if (value != null)
							{
								// The node is passed for formatting only when the resolved value
								// is itself a token.
								string strText = Provider.Format(CreateTokenCollection(), value is ISyntaxToken ? node : null, value, LexerConstants.OutputKey, true);

								// A null or empty text leaves Items as it was.
								if (strText != null && strText != string.Empty)
								{
									request.Items = new SingleValueList();
									request.IsTooltip = true;
									((SingleValueList) request.Items).Caption(strText);
								}
							}
						}
						break;
					}

					case ParseStage.ListSnippets:
						request.Items = DefaultStyle;
						break;
				}

				request.Stage = stage;
			}

			// Set for every stage; HasItems is false when Items is null or empty.
			request.Delay = LexerConstants.DefaultDelay;
			request.HasItems = request.Items != null && ((ICollection) request.Items).Count > 0;
		}


		public virtual int MakeBlockList(IList list)
		{
			MakeList(list, tokens.Root());
			return list.Count;
		}


		int ISyntaxDocument.GetOutlineRanges(IList list)
		{
			return MakeBlockList(list);
		}


		string ISyntaxDocument.get_Title()
		{
			return string.Empty;
		}


		public override void ClearState()
		{
			base.Reset3();
			tokens.Refresh();
		}


		public virtual ISyntaxToken GetNodeAt(Point point, out Point location)
		{
			location = Point.Empty;
			return null;
		}


		ISyntaxToken ISyntaxDocument.GetNodeAt(Point point, out Point location)
		{
			return GetNodeAt(point, out location);
		}


		public virtual bool IsValidNode(ISyntaxToken node)
		{
			return false;
		}


		bool ISyntaxDocument.ShiftBlock(ISyntaxToken node)
		{
			return IsValidNode(node);
		}


		/// <summary>
		/// Finds the token whose extent contains the point, both ends included, through
		/// PointRangeComparer.
		/// </summary>
		public virtual ISyntaxToken GetItemAt(Point point)
		{
			return Tokens.Find(point, pointComparer);
		}


		ISyntaxToken ISyntaxDocument.GetTokenAt(Point point)
		{
			return GetItemAt(point);
		}


		/// <summary>
		/// Null when no token contains the point; otherwise the provider resolves the text there.
		/// </summary>
		public object GetValueAt(string text, Point point)
		{
			ISyntaxToken node = GetItemAt(point);
			if (node == null)
			{
				return null;
			}

			return Provider.Resolve(text, node, point);
		}


		public virtual int FillItems(ISyntaxToken node, ISyntaxItemList2 items)
		{
			return Provider.CollectChildren(node, items);
		}


		public virtual bool ApplyEditAt(Point point)
		{
			return false;
		}


		bool ISyntaxDocument.ApplyEditAt(Point point)
		{
			return ApplyEditAt(point);
		}


		/// <summary>
		/// ApplyEditAt runs before the lookup, and its answer is returned, not whether a node was
		/// found, so callers test node.
		/// </summary>
		public virtual bool FindNode(Point point, out ISyntaxToken node, ParseStage stage)
		{
			bool result = ApplyEditAt(point);
			node = GetItemAt(point);
			return result;
		}


		/// <summary>
		/// Parses the document again; a plain highlighter keeps no tree, so it only tells the
		/// listeners that the document changed.
		/// </summary>
		public virtual void ReparseDocument()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}


		void ISyntaxDocument.Load()
		{
			ReparseDocument();
		}


		public virtual ISyntaxToken GetItemNear(Point point)
		{
			return GetItemAt(point);
		}


		public virtual bool HasNodeOnLine(int line)
		{
			return false;
		}


		bool ISyntaxDocument.IsSeparatorLine(int line)
		{
			return HasNodeOnLine(line);
		}


		/// <summary>
		/// Constructor hook that resets the scan flags; the similar hooks below reset the character
		/// arrays to empty.
		/// </summary>
		public virtual void ApplyCommentStyle()
		{
			Parser = ScanFlags.None;
		}


		void ISyntaxDocument.ResetParser()
		{
			ApplyCommentStyle();
		}


		public virtual void AddOpenDelimiters()
		{
			Keywords = new char[0];
		}


		void ISyntaxDocument.ClearKeywords()
		{
			AddOpenDelimiters();
		}


		public virtual void AddCloseDelimiters()
		{
			Operators = new char[0];
		}


		void ISyntaxDocument.LoadReservedWords()
		{
			AddCloseDelimiters();
		}


		void ISyntaxDocument.ClearComments()
		{
			Comments = new char[0];
		}


		public virtual void AddSeparators()
		{
			Delimiters = new char[0];
		}


		void ISyntaxDocument.ClearDelimiters()
		{
			AddSeparators();
		}


		public virtual bool HasKeywords()
		{
			return keywords.Length != 0;
		}


		public virtual bool HasOperators()
		{
			return operators.Length != 0;
		}


		public virtual bool HasDelimiters()
		{
			return delimiters.Length != 0;
		}


		public virtual bool HasComments()
		{
			return comments.Length != 0;
		}

		#endregion


		///////////////////////////////////////////
		// Properties

		
		#region Properties

		public virtual ScanFlags Parser
		{
			get
			{
				return scanFlags;
			}
			set
			{
				scanFlags = value;
			}
		}


		ScanFlags ISyntaxDocument.ScanOptions()
		{
			return Parser;
		}


		public ISyntaxView Tokens
		{
			get
			{
				return tokens;
			}
			set
			{
				tokens = value;
			}
		}


		ISyntaxView ISyntaxDocument.ScanCommentStart()
		{
			return Tokens;
		}


		/// <summary>
		/// Whether names compare case-sensitively, as in the sorting of completion lists.
		/// </summary>
		public virtual bool IsCaseSensitive()
		{
			return false;
		}


		bool ISyntaxDocument.ScanCData()
		{
			return IsCaseSensitive();
		}


		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				// This flag decides whether both parse entry points defer to the base class; only
				// a real change calls NotifyChanged.
				if (readOnly != value)
				{
					readOnly = value;
					NotifyChanged();
				}
			}
		}


		bool ISyntaxDocument.ScanWhitespace()
		{
			return IsReadOnly;
		}


		void ISyntaxDocument.SetEnabled(bool value)
		{
			IsReadOnly = value;
		}


		public virtual ISyntaxEditor Provider
		{
			get
			{
				// Created on first read; setting null makes the next read build a new one.
				if (provider == null)
				{
					provider = CreateDocumentProvider();
				}
				return provider;
			}
			set
			{
				provider = value;
			}
		}


		ISyntaxEditor ISyntaxDocument.ScanComment()
		{
			return Provider;
		}


		public IStreamableList DefaultStyle
		{
			get
			{
				// Asks the provider for the list keyed by the scheme's BlockCommentStart;
				// ListSnippets requests use it.
				return Provider.GetState(Settings.BlockCommentStart);
			}
		}


		IStreamableList ISyntaxDocument.ScanCDataEnd()
		{
			return DefaultStyle;
		}


		public char[] Keywords
		{
			get
			{
				return keywords;
			}
			set
			{
				keywords = value;
			}
		}


		char[] ISyntaxDocument.ScanText()
		{
			return Keywords;
		}


		public char[] Operators
		{
			get
			{
				return operators;
			}
			set
			{
				operators = value;
			}
		}


		char[] ISyntaxDocument.ScanTagOpen()
		{
			return Operators;
		}


		public char[] Delimiters
		{
			get
			{
				return delimiters;
			}
			set
			{
				delimiters = value;
			}
		}


		void ISyntaxDocument.IsItemAt(char[] value)
		{
			Delimiters = value;
		}


		public char[] Comments
		{
			get
			{
				return comments;
			}
			set
			{
				comments = value;
			}
		}


		void ISyntaxDocument.SetComments(char[] value)
		{
			Comments = value;
		}


		char[] ISyntaxDocument.Comments()
		{
			return Comments;
		}


		char[] ISyntaxDocument.Delimiters()
		{
			return Delimiters;
		}


		void ISyntaxDocument.SetTextChars(char[] value)
		{
			Keywords = value;
		}


		void ISyntaxDocument.SetTagChars(char[] value)
		{
			Operators = value;
		}


		void ISyntaxDocument.SetFlags(ScanFlags value)
		{
			Parser = value;
		}


		void ISyntaxDocument.SetView(ISyntaxView value)
		{
			Tokens = value;
		}


		void ISyntaxDocument.SetEditor(ISyntaxEditor value)
		{
			Provider = value;
		}


		void ISyntaxDocument.Attach(string text, Point position, CompletionRequest request)
		{
			ListHint(text, position, request);
		}


		int ISyntaxDocument.CollectChildren(ISyntaxToken token, ISyntaxItemList2 items)
		{
			return FillItems(token, items);
		}


		object ISyntaxDocument.Evaluate(string text, Point position)
		{
			return GetValueAt(text, position);
		}


		bool ISyntaxDocument.TryGetToken(Point position, out ISyntaxToken token, ParseStage stage)
		{
			return FindNode(position, out token, stage);
		}


		int ISyntaxDocument.GetSmartIndent(int index, bool first)
		{
			return NextInputHint(index, first);
		}


		void ISyntaxDocument.AddChanged(EventHandler handler)
		{
			Changed += handler;
		}


		void ISyntaxDocument.RemoveChanged(EventHandler handler)
		{
			Changed -= handler;
		}


		public override string Text
		{
			get
			{
				return base.Source;
			}
			set
			{
				// The scheme is reloaded through the base class before the OnDocumentReset hook
				// runs.
				base.SetSource(value);
				OnDocumentReset();
			}
		}

		#endregion


		#region Inner class - CharRuleTable

		/// <summary>
		/// Maps characters to rule delegates for one style; characters without an entry fall back
		/// to DefaultRule, which may be null.
		/// </summary>
		private class CharRuleTable
		{
			private Hashtable rules;
			private ProviderFunc defaultRule;

			public CharRuleTable()
			{
				rules = new Hashtable();
			}


			public void Add(char[] chars, ProviderFunc rule)
			{
				foreach (char ch in chars)
				{
					rules[ch] = rule;
				}
			}


			public ProviderFunc Get(char ch)
			{
				ProviderFunc rule = (ProviderFunc) rules[ch];
				if (rule == null)
				{
					rule = defaultRule;
				}
				return rule;
			}


			/// <summary>
			/// Removes the character entries but keeps DefaultRule.
			/// </summary>
			public void Clear()
			{
				rules.Clear();
			}


			public Hashtable Rules
			{
				get
				{
					return rules;
				}
			}


			public ProviderFunc DefaultRule
			{
				get
				{
					return defaultRule;
				}
				set
				{
					defaultRule = value;
				}
			}
		}

		#endregion


		#region Inner class - StartOffsetComparer

		private class StartOffsetComparer : IComparer 
		{
			public int Compare(object left, object right)
			{
				Extent range = ((ISyntaxToken) left).GetBounds();
				int y = (int) right;
				if (y <= range.a().Y || y > range.b().Y)
				{
					return range.a().Y - y;
				}

				return 0;
			}
		}

		#endregion


		#region Inner class - PointRangeComparer

		private class PointRangeComparer : IComparer 
		{
			public int Compare(object left, object right)
			{
				Extent range = ((ISyntaxToken) left).GetBounds();
				Point right_range = (Point) right;
				if (right_range.Y <= range.a().Y &&
					(right_range.Y != range.a().Y || right_range.X < range.a().X) || 
					right_range.Y >= range.b().Y && 
					(right_range.Y != range.b().Y || right_range.X > range.b().X))
				{
					return !right_range.Equals(range.a()) ? (range.a().Y != right_range.Y ? range.a().Y - right_range.Y : range.a().X - right_range.X) : 1;
				}

				return 0;
			}
		}

		#endregion


		/// <summary>
		/// Orders nodes by start line, start column, end line and end column in turn.
		/// </summary>
		private class TokenOrderComparer : IComparer 
		{
			public int Compare(object left, object right)
			{
				Extent oLeftRange = ((ISyntaxToken) left).GetBounds();
				Extent oRightRange = ((ISyntaxToken) right).GetBounds();

				int nCompare = oLeftRange.a().Y - oRightRange.a().Y;
				if (nCompare == 0)
				{
					nCompare = oLeftRange.a().X - oRightRange.a().X;
				}

				if (nCompare == 0)
				{
					nCompare = oLeftRange.b().Y - oRightRange.b().Y;
				}

				if (nCompare == 0)
				{
					nCompare = oLeftRange.b().X - oRightRange.b().X;
				}

				return nCompare;
			}
		}

		#region Inner class - MatchPosition

		/// <summary>
		/// A completion list name with its place in the unsorted list.
		/// </summary>
		private class MatchPosition
		{
			public readonly string Name;
			public readonly int Index;

			public MatchPosition(string name, int index)
			{
				// A null name becomes empty so the string comparisons never see null.
				Name = name ?? string.Empty;
				Index = index;
			}
		}


		/// <summary>
		/// Orders names without regard to case and finds the first name that starts with the
		/// typed text.
		/// </summary>
		private class MatchPositionComparer : IComparer
		{
			public int Compare(object left, object right)
			{
				// Case-insensitive, giving the order Find's binary search expects.
				return string.Compare(((MatchPosition) left).Name, ((MatchPosition) right).Name, true);
			}


			/// <summary>
			/// Zero when the item's name starts with the input, otherwise the order of the input
			/// against the name.
			/// </summary>
			public int Match(string input, object item)
			{
				string name = ((MatchPosition) item).Name;
				return string.Compare(input, 0, name, 0, input.Length, true);
			}


			/// <summary>
			/// Returns the lowest sorted position whose name starts with the input; a hit keeps
			/// searching to the left, which relies on all such names forming one run in the sorted
			/// list.
			/// </summary>
			public bool Find(IList map, string input, out int index)
			{
				// Binary search for the first sorted name that starts with the input.
				int lo = 0, hi = map.Count - 1;
				index = -1;
				while (lo <= hi)
				{
					int mid = (lo + hi) / 2;
					int cmp = Match(input, map[mid]);
					if (cmp == 0)
					{
						index = mid;
						hi = mid - 1;
					}
					else if (cmp < 0)
					{
						hi = mid - 1;
					}
					else
					{
						lo = mid + 1;
					}
				}
				return index >= 0;
			}
		}

		#endregion

		#region Inner class - CaseSensitivityComparer

		private class CaseSensitivityComparer : IComparer 
		{
			private ISyntaxDocument provider;

			public CaseSensitivityComparer(ISyntaxDocument provider)
			{
				this.provider = provider;
			}


			public int Compare(object left, object right)
			{
			    // Ignores case unless the document's ScanCData, which forwards to IsCaseSensitive,
			    // returns true.
			    return string.Compare(((INode) left).get_Name(), ((INode) right).get_Name(), !provider.ScanCData());
			}
		}

		#endregion

	}
}
