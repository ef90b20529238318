/*
 * Provides two parts of the syntax layer. SyntaxParser is a base ISyntaxEditor whose resolve and
 * completion hooks return empty results unless a subclass overrides them or handlers answer its
 * two request events. XmlSyntaxHighlighter scans XML text and builds an element tree from the
 * tokens. Its ResetState wires character rules for five lexer states: 0 text, 1 inside a tag, 2
 * after '=', 3 comment and 4 CDATA; each scan method returns a token code and may switch state
 * through SetCurrentOffset. The tree builder pulls accepted tokens through GetCurrentOffset, keeps
 * open elements on the Tokens stack, and closes each node's bounds with lastEndPoint after its
 * children are parsed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Base editor: enabled starts true, strict comes from the constructor and is what IsActive
	/// reports, and registeredNodes is emptied at the start of each Collect and FillCompletion, so
	/// lookups only see nodes created during that pass.
	/// </summary>
	internal class SyntaxParser : ISyntaxEditor
	{
		private bool enabled;
		private bool strict;
		private ISyntaxView context;
		private ArrayList observers;
		private Hashtable suppressions;
		private Hashtable registeredNodes;
		/// <summary>
		/// Single reused argument objects: every raise overwrites their fields, so handlers hold
		/// the values only for the duration of the call.
		/// </summary>
		private NodeEventArgs nodeArgs;
		private NameEventArgs nameArgs;
		private TokenEventHandler nodeRequested;
		private NodeEventHandler textRequested;

		public SyntaxParser(bool A_0, ISyntaxView A_1)
		{
			enabled = true;
			strict = A_0;
			context = A_1;
			observers = new ArrayList();
			registeredNodes = new Hashtable();
			suppressions = new Hashtable();
			nodeArgs = new NodeEventArgs(null, string.Empty);
			nameArgs = new NameEventArgs(null, string.Empty);
		}

		void ISyntaxEditor.SetEnabled(bool A_0)
		{
			this.SetEnabled(A_0);
		}

		bool ISyntaxEditor.IsEnabled()
		{
			return this.GetEnabled();
		}

		bool ISyntaxEditor.IsActive()
		{
			return this.GetStrict();
		}

		ISyntaxView ISyntaxEditor.GetView()
		{
			return this.GetContext();
		}

		IList ISyntaxEditor.GetItems()
		{
			return this.GetObservers();
		}

		/// <summary>
		/// Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls are
		/// serialized and cannot overwrite each other's delegate combination.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddNodeRequested(TokenEventHandler A_0)
		{
			this.nodeRequested += A_0;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveNodeRequested(TokenEventHandler A_0)
		{
			this.nodeRequested -= A_0;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddTextRequested(NodeEventHandler A_0)
		{
			this.textRequested += A_0;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveTextRequested(NodeEventHandler A_0)
		{
			this.textRequested -= A_0;
		}

		/// <summary>
		/// The key is the child index, a bar, then the name: name "item" with index 2 gives
		/// "2|item", so the same name under different indexes is kept separately.
		/// </summary>
		protected virtual object BuildKey(String A_0, int A_1)
		{
			return String.Concat(A_1.ToString(), "|", A_0);
		}

		/// <summary>
		/// Returns true when nothing is registered under the key, and always for a root container,
		/// which never registers. When a node already exists and A_3 is set, the value read through
		/// get_Depth is raised by one through SetPosition (on SyntaxNode this bumps the depth
		/// field), and false tells the caller a node already exists.
		/// </summary>
		protected virtual bool TryRegisterNode(INodeList A_0, String A_1, int A_2, bool A_3)
		{
			if (this.IsRootContainer(A_0))
			{
				return true;
			}
			object found = registeredNodes[this.BuildKey(A_1, A_2)];
			if (found != null)
			{
				if (A_3)
				{
					INode node = (INode)found;
					node.SetPosition(node.get_Depth() + 1);
				}
			}
			return found == null;
		}

		/// <summary>
		/// Asks the list for a new item through CanEdit (SyntaxNodeList appends a fresh
		/// SyntaxNode), names it, and passes A_2 through SetChildIndex and the flag through
		/// GetDisplayText; the flag is forced false for root lists. Only non-root nodes enter the
		/// registry, and a later node with the same key replaces the earlier entry.
		/// </summary>
		protected virtual INode CreateNode(INodeList A_0, String A_1, int A_2, bool A_3)
		{
			INode node = A_0.CanEdit();
			node.set_Name(A_1);
			node.SetChildIndex(A_2);
			node.GetDisplayText(A_3 && this.IsChildContainer(A_0));
			if (!this.IsRootContainer(A_0))
			{
				registeredNodes[this.BuildKey(A_1, A_2)] = node;
			}
			return node;
		}

		protected virtual bool IsRootContainer(INodeList A_0)
		{
			return A_0 is IRootNodeList;
		}

		protected virtual bool IsChildContainer(INodeList A_0)
		{
			return !(A_0 is IRootNodeList);
		}

		protected virtual void SetNodeDepth(INode A_0, int A_1)
		{
			A_0.SetDepth(A_1);
		}

		/// <summary>
		/// Visits only the items of A_0 itself and hands each one A_1 through SetNodeDepth.
		/// </summary>
		protected virtual void SetDepthRecursive(INodeList A_0, int A_1)
		{
			foreach (INode node in A_0)
			{
				this.SetNodeDepth(node, A_1);
			}
		}

		/// <summary>
		/// Empty hook; nothing is added unless a subclass overrides it. A_7 is passed by reference,
		/// so changes made here reach the caller of FillCompletion.
		/// </summary>
		protected virtual void AppendNodes(ISyntaxToken A_0, Point A_1, INodeList A_2, IList A_3, object A_4, String A_5, ParseFlags A_6, ref int A_7)
		{
		}

		protected virtual object ResolveNodeValue(String A_0, ISyntaxToken A_1, Point A_2, int A_3)
		{
			return null;
		}

		object ISyntaxEditor.Resolve(String A_0, ISyntaxToken A_1, Point A_2)
		{
			return this.ResolveValue(A_0, A_1, A_2);
		}

		public virtual object ResolveValue(String A_0, ISyntaxToken A_1, Point A_2)
		{
			return this.ResolveNodeValue(A_0, A_1, A_2, 0);
		}

		public virtual void AddObserver(ISyntaxView A_0)
		{
			observers.Add(A_0);
		}

		public virtual bool RemoveObserver(ISyntaxView A_0)
		{
			// Removes only the first matching entry, so an observer added twice stays registered
			// once; returns false when the observer is absent.
			int index = observers.IndexOf(A_0);
			if (index >= 0)
			{
				observers.RemoveAt(index);
			}
			return index >= 0;
		}

		public virtual void AddSuppression(String A_0, bool A_1)
		{
			// Hashtable.Add throws ArgumentException when the name is already present and
			// ArgumentNullException for a null name, so a name must be removed before it can be
			// added again.
			suppressions.Add(A_0, A_1);
		}

		void ISyntaxEditor.SetState(String A_0, bool A_1)
		{
			this.AddSuppression(A_0, A_1);
		}

		public virtual bool RemoveSuppression(String A_0)
		{
			if (suppressions.Contains(A_0))
			{
				suppressions.Remove(A_0);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// This ISyntaxEditor member removes a suppression; SetState is the one that adds.
		/// </summary>
		bool ISyntaxEditor.Insert(String A_0)
		{
			return this.RemoveSuppression(A_0);
		}

		IStreamableList ISyntaxEditor.GetState(String A_0)
		{
			return null;
		}

		public bool GetEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool A_0)
		{
			enabled = A_0;
		}

		public bool GetStrict()
		{
			return strict;
		}

		public ISyntaxView GetContext()
		{
			return context;
		}

		public IList GetObservers()
		{
			return observers;
		}

		public Hashtable GetSuppressions()
		{
			return suppressions;
		}

		/// <summary>
		/// Clears the registry, lets OnNodeParsed fill A_0 (a no-op here), then applies A_3 to
		/// every item through SetDepth; on SyntaxNode that value lands in childIndex.
		/// </summary>
		void ISyntaxEditor.Collect(INodeList A_0, object A_1, String A_2, int A_3, ParseFlags A_4)
		{
			registeredNodes.Clear();
			this.OnNodeParsed(A_0, A_1, A_2, A_4);
			this.SetDepthRecursive(A_0, A_3);
		}

		void ISyntaxEditor.Collect(ISyntaxToken A_0, Point A_1, INodeList A_2, object A_3, String A_4, ParseFlags A_5, ref int A_6)
		{
			this.FillCompletion(A_0, A_1, A_2, A_3, A_4, A_5, ref A_6);
		}

		/// <summary>
		/// The list built here exists only for the AppendNodes call; A_2 gains nothing unless a
		/// subclass overrides AppendNodes.
		/// </summary>
		public virtual void FillCompletion(ISyntaxToken A_0, Point A_1, INodeList A_2, object A_3, String A_4, ParseFlags A_5, ref int A_6)
		{
			registeredNodes.Clear();
			IList nodes = new ArrayList();
			this.AppendNodes(A_0, A_1, A_2, nodes, A_3, A_4, A_5, ref A_6);
		}

		object ISyntaxEditor.ResolveAt(String A_0, ISyntaxToken A_1, Point A_2)
		{
			return this.ResolveNodeValue(A_0, A_1, A_2, 0);
		}

		String ISyntaxEditor.Format(INodeList A_0, ISyntaxToken A_1, object A_2, String A_3, bool A_4)
		{
			return this.GetMemberDescription(A_0, A_1, A_2, A_3, A_4);
		}

		/// <summary>
		/// With no textRequested handlers the description is empty. Otherwise NewName is reset
		/// before the raise, so a handler that does not set it yields an empty string and never a
		/// value left over from an earlier call.
		/// </summary>
		public virtual String GetMemberDescription(INodeList A_0, ISyntaxToken A_1, object A_2, String A_3, bool A_4)
		{
			if (textRequested != null)
			{
				nameArgs.Sender = A_2;
				nameArgs.Name = A_3;
				nameArgs.NewName = String.Empty;
				textRequested(this, nameArgs);
				return nameArgs.NewName;
			}
			else
			{
				return string.Empty;
			}
		}

		object ISyntaxEditor.Evaluate(ISyntaxToken A_0, Point A_1, object A_2, String A_3, out ParseFlags A_4)
		{
			return this.ResolveMemberKind(A_0, A_1, A_2, A_3, out A_4);
		}

		/// <summary>
		/// A handler answers by setting Value, and only a non-null Value makes the handler's Node
		/// come back through A_4. With no handlers or a null Value, the result is null and A_4 is
		/// ParseFlags.a.
		/// </summary>
		public virtual object ResolveMemberKind(ISyntaxToken A_0, Point A_1, object A_2, String A_3, out ParseFlags A_4)
		{
			if (nodeRequested != null)
			{
				nodeArgs.Sender = A_2;
				nodeArgs.Name = A_3;
				nodeArgs.Value = null;
				nodeArgs.Node = ParseFlags.a;
				nodeRequested(this, nodeArgs);
				if (nodeArgs.Value != null)
				{
					A_4 = nodeArgs.Node;
					return nodeArgs.Value;
				}
			}
			A_4 = ParseFlags.a;
			return null;
		}

		object ISyntaxEditor.ResolveRange(String A_0, ISyntaxToken A_1, ref String A_2, ref Point A_3, ref Point A_4, out ParseFlags A_5)
		{
			return this.ResolveSymbol(A_0, A_1, ref A_2, ref A_3, ref A_4, out A_5);
		}

		public virtual object ResolveSymbol(String A_0, ISyntaxToken A_1, ref String A_2, ref Point A_3, ref Point A_4, out ParseFlags A_5)
		{
			A_5 = ParseFlags.a;
			return null;
		}

		object ISyntaxEditor.ResolveNextRange(String A_0, ISyntaxToken A_1, ref String A_2, ref Point A_3, ref Point A_4, out ParseFlags A_5)
		{
			A_5 = ParseFlags.a;
			return null;
		}

		/// <summary>
		/// Reports no match: the result is null, A_5 is -1 and A_6 is 0.
		/// </summary>
		object ISyntaxEditor.ResolveRange(String A_0, ISyntaxToken A_1, ref String A_2, ref Point A_3, ref Point A_4, out int A_5, out int A_6, out ParseFlags A_7)
		{
			A_5 = -1;
			A_6 = 0;
			A_7 = ParseFlags.a;
			return null;
		}

		/// <summary>
		/// Clears A_1, leaves A_0 as its only item, and returns 0.
		/// </summary>
		int ISyntaxEditor.CollectChildren(ISyntaxToken A_0, ISyntaxItemList2 A_1)
		{
			A_1.Clear();
			A_1.Add(A_0);
			return 0;
		}

		public virtual void OnNodeParsed(INodeList A_0, object A_1, String A_2, ParseFlags A_3)
		{
		}
	}

	/// <summary>
	/// Token codes used throughout: 0 unmatched, 1 whitespace, 2 text, 3 '&lt;', 4 '&gt;', 5
	/// '&lt;/', 6 '/&gt;', 7 '=', 8 tag name, 9 attribute name, 10 value, 11 comment, 12 CDATA
	/// delimiter, 13 CDATA content.
	/// </summary>
	[ToolboxItem(true)]
	internal class XmlSyntaxHighlighter : SyntaxHighlighter
	{
		private ProviderFunc whitespaceFunc;
		private ProviderFunc tagOpenFunc;
		private ProviderFunc equalFunc;
		private ProviderFunc quotedFunc;
		private ProviderFunc nameFunc;
		private ProviderFunc textFunc;
		private ProviderFunc quotedValueFunc;
		private ProviderFunc identValueFunc;
		private ProviderFunc numberValueFunc;
		private ProviderFunc commentStartFunc;
		private ProviderFunc commentFunc;
		private ProviderFunc cdataFunc;
		private ProviderFunc cdataEndFunc;
		/// <summary>
		/// End of the token that was current when GetCurrentOffset last advanced; used to close
		/// node bounds after their content is parsed.
		/// </summary>
		private Point lastEndPoint;

		public XmlSyntaxHighlighter()
		{
		}

		protected override void OnDocumentReset()
		{
			SettingsData.Suffix = "xml";
		}

		protected override void OnInitialize()
		{
			ApplyStyle("idents", Color.Maroon);
			ApplyStyle("numbers", Color.Green);
			ApplyStyle("reswords", Color.Red);
			ApplyStyle("comments", Color.Green, FontStyle.Regular, true);
			ApplyStyle("xml_comments", Color.Gray, FontStyle.Regular, true);
			ApplyStyle("symbol", SystemColors.ControlText);
			ApplyStyle("whitespace", Color.Empty);
			ApplyStyle("strings", Color.Blue);
			ApplyStyle("directives", Color.Blue);
		}

		/// <summary>
		/// Each call creates new delegates and a new rule table. State 0 reads plain text up to
		/// '&lt;'; state 1 handles names, '=', quoted strings and tag punctuation inside a tag;
		/// state 2 reads a quoted, identifier or numeric value and then returns to state 1; state 3
		/// reads the comment body; in state 4, ']' tries the CDATA terminator first. Characters
		/// with no rule go to the state's default scanner.
		/// </summary>
		protected override void ResetState()
		{
			base.ResetState();
			whitespaceFunc = new ProviderFunc(this.ScanWhitespace);
			tagOpenFunc = new ProviderFunc(this.ScanTagOpen);
			equalFunc = new ProviderFunc(this.Comments);
			quotedFunc = new ProviderFunc(this.Delimiters);
			nameFunc = new ProviderFunc(this.NextAcceptedToken);
			textFunc = new ProviderFunc(this.ScanText);
			quotedValueFunc = new ProviderFunc(this.Reset3);
			identValueFunc = new ProviderFunc(this.NextToken);
			numberValueFunc = new ProviderFunc(this.PeekToken);
			commentStartFunc = new ProviderFunc(this.ScanCommentStart);
			commentFunc = new ProviderFunc(this.ScanComment);
			cdataFunc = new ProviderFunc(this.ScanCData);
			cdataEndFunc = new ProviderFunc(this.ScanCDataEnd);
			AddDefaultRule(0, textFunc);
			NewState(0, '<', tagOpenFunc);
			AddDefaultRule(1, whitespaceFunc);
			NewState(1, new char[] { '/', '>', '<' }, tagOpenFunc);
			NewState(1, '=', equalFunc);
			NewState(1, new char[] { '"', '\'' }, quotedFunc);
			NewState(1, 'a', 'z', nameFunc);
			NewState(1, 'A', 'Z', nameFunc);
			AddDefaultRule(2, whitespaceFunc);
			NewState(2, new char[] { '/', '>' }, tagOpenFunc);
			NewState(2, new char[] { '"', '\'' }, quotedValueFunc);
			NewState(2, 'A', 'Z', identValueFunc);
			NewState(2, 'a', 'z', identValueFunc);
			NewState(2, '0', '9', numberValueFunc);
			AddDefaultRule(3, commentFunc);
			NewState(4, ']', cdataEndFunc);
			AddDefaultRule(4, cdataFunc);
		}

		/// <summary>
		/// Maps a token code to a style number. Tag name 8 gives 0, attribute name 9 gives 2, value
		/// 10 gives 8, comment 11 gives 3, text and CDATA content give 5, and tag punctuation and
		/// CDATA markers give 7. Anything else, whitespace included, gives 6.
		/// </summary>
		protected override int AdjustState(int A_0)
		{
			switch (A_0)
			{
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 12:
					return 7;
				case 8:
					return 0;
				case 9:
					return 2;
				case 10:
					return 8;
				case 2:
				case 13:
					return 5;
				case 11:
					return 3;
				default:
					return 6;
			}
		}

		/// <summary>
		/// The first character is taken unchecked; after it, letters, digits, '_', ':' and '-' are
		/// consumed, so "xml:lang" or "data-id" scans as one identifier.
		/// </summary>
		protected override void ScanIdentifier()
		{
			index++;
			int len = range.Length;
			while (index < len)
			{
				char ch = range[index];
				if (((ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z') && (ch < '0' || ch > '9') && ch != '_' && ch != ':' && ch != '-'))
					break;
				index++;
			}
		}

		/// <summary>
		/// Unmatched, comment, CDATA marker and CDATA content codes are rejected, so the tree
		/// builder steps over them; comments still get their own nodes through GetResultCode.
		/// </summary>
		protected override bool AcceptToken(int A_0)
		{
			return A_0 != 0 && !IsCommentState(A_0) && A_0 != 12 && A_0 != 13;
		}

		#region Key Escort

		/// <summary>
		/// Entered from ScanTagOpen with index on '!' right after '&lt;'. For "&lt;!--" it steps
		/// over "!--", switches to the comment state and returns 11; otherwise it has consumed one
		/// character and returns 1.
		/// </summary>
		protected virtual int ScanCommentStart()
		{
			bool afterOpen = index > 0 && range[index - 1] == '<';
			index++;
			if (afterOpen && index < range.Length - 1 && range[index] == '-' && range[index + 1] == '-')
			{
				index += 2;
				SetCurrentOffset(3);
				return 11;
			}
			return 1;
		}

		/// <summary>
		/// Looks for "--&gt;" in the rest of the range. On a match it consumes the terminator and
		/// returns to state 0; otherwise it consumes everything and stays in state 3, so the
		/// comment carries on into the next range. At or past the end it still advances one so
		/// scanning keeps moving.
		/// </summary>
		protected virtual int ScanComment()
		{
			int len = range.Length;
			if (index >= len)
			{
				index++;
			}
			else
				while (index < len)
				{
					if (index < len - 2 && range[index] == '-' && range[index + 1] == '-' && range[index + 2] == '>')
					{
						index += 3;
						SetCurrentOffset(0);
						break;
					}
					index++;
				}
			return 11;
		}

		/// <summary>
		/// Only "]]&gt;" ends the section, giving code 12 and state 0; a lone ']' is scanned as
		/// content.
		/// </summary>
		protected virtual int ScanCDataEnd()
		{
			int len = range.Length;
			if (index < len - 2 && range[index] == ']' && range[index + 1] == ']' && range[index + 2] == '>')
			{
				index += 3;
				SetCurrentOffset(0);
				return 12;
			}
			else
				return ScanCData();
		}

		/// <summary>
		/// Stops in front of "]]&gt;" without consuming it, so the next call lands on ']' and
		/// ScanCDataEnd closes the section; the code is 13 either way.
		/// </summary>
		protected virtual int ScanCData()
		{
			int len = range.Length;
			if (index >= len)
			{
				index++;
			}
			else
				while (index < len)
				{
					if (index < len - 2 && range[index] == ']' && range[index + 1] == ']' && range[index + 2] == '>')
					{
						return 13;
					}
					index++;
				}
			return 13;
		}

		protected virtual int ScanWhitespace()
		{
			SkipWhitespace();
			return 1;
		}

		/// <summary>
		/// Takes the current character unconditionally, then everything up to the next '&lt;',
		/// which is left for ScanTagOpen.
		/// </summary>
		protected virtual int ScanText()
		{
			index++;
			int len = range.Length;
			while (index < len && range[index] != '<')
			{
				index++;
			}
			return 2;
		}

		/// <summary>
		/// Expects index inside the range. For '&lt;' it enters state 1 and looks ahead: "&lt;/"
		/// gives 5, "&lt;![CDATA[" enters state 4 and gives 12, and "&lt;!--" goes to
		/// ScanCommentStart. '&gt;' and "/&gt;" return to state 0. A '/' not followed by '&gt;'
		/// consumes one character and returns 0.
		/// </summary>
		protected virtual int ScanTagOpen()
		{
			int len = range.Length;
			char ch = range[index];
			index++;
			if (ch == '<')
			{
				SetCurrentOffset(1);
				if (index < len)
				{
					ch = range[index];
					if (ch == '/')
					{
						index++;
						return 5; // end tag
					}
					if (ch == '!')
					{
						String rest = range.Substring(index);
						if (rest.StartsWith("![CDATA["))
						{
							SetCurrentOffset(4);
							index += "![CDATA[".Length;
							return 12;
						}
					}
					if (ch == '!' && index < len - 2 && range[index + 1] == '-' && range[index + 2] == '-')
					{
						return ScanCommentStart();
					}
					return 3; // initial tag
				}
				return 3;
			}
			if (ch == '>')
			{
				SetCurrentOffset(0);
				return 4; // close tag
			}
			if (ch == '/' && index < len)
			{
				ch = range[index];
				if (ch == '>')
				{
					index++;
					SetCurrentOffset(0);
					return 6; // close final tag
				}
			}
			return 0;
		}

		/// <summary>
		/// Handles '=' inside a tag: moves to state 2 so the next token is read as a value.
		/// </summary>
		protected virtual int Comments()
		{
			index++;
			SetCurrentOffset(2);
			return 7;
		}

		/// <summary>
		/// Reads up to the next occurrence of the opening quote character, so 'a"b' is one token;
		/// an unterminated string runs to the end of the range. The state is left unchanged.
		/// </summary>
		protected virtual int Delimiters()
		{
			int len = range.Length;
			char ch0;
			char ch1;
			ch0 = range[index];
			index++;
			while (index < len)
			{
				ch1 = range[index];
				if (ch1 == ch0)
				{
					index++;
					break;
				}
				index++;
			}
			return 10;
		}

		/// <summary>
		/// A quoted value after '=': the same scan as Delimiters, then back to state 1 for the next
		/// attribute.
		/// </summary>
		protected virtual int Reset3()
		{
			Delimiters();
			SetCurrentOffset(1);
			return 10;
		}

		/// <summary>
		/// An unquoted identifier value after '='; returns to state 1.
		/// </summary>
		protected virtual int NextToken()
		{
			ScanIdentifier();
			SetCurrentOffset(1);
			return 10;
		}

		/// <summary>
		/// A numeric value read by the base ScanNumber; returns to state 1.
		/// </summary>
		protected virtual int PeekToken()
		{
			ScanNumber();
			SetCurrentOffset(1);
			return 10;
		}

		/// <summary>
		/// Chooses the code from the preceding characters before scanning. In "&lt;a href", a
		/// follows '&lt;' and gives 8, as does a in "&lt;/a"; href, preceded by a space, gives 9.
		/// </summary>
		protected virtual int NextAcceptedToken()
		{
			int token;
			if ((index > 0 && range[index - 1] == '<')
				|| (index > 1 && range[index - 1] == '/' && range[index - 2] == '<'))
			{
				token = 8; // tag name
			}
			else
			{
				token = 9; // var name
			}
			ScanIdentifier();
			return token;
		}
		#endregion

		#region Tree Builder

		/// <summary>
		/// Resets the tokenizer, moves to the first accepted token, and builds the tree from the
		/// root before the base reparse runs.
		/// </summary>
		public override void ReparseDocument()
		{
			((Tokenizer)this).Reset3();
			this.GetCurrentOffset();
			this.GetLinesArray();
			base.ReparseDocument();
		}

		public override void ApplyCommentStyle()
		{
			this.Parser = ScanFlags.Brackets | ScanFlags.Folding;
		}

		/// <summary>
		/// A request whose c is 0 and whose b is '&lt;' gets ListMembers; every other request uses
		/// the base result.
		/// </summary>
		public override ParseStage GetStyleOf(CompletionRequest A_0)
		{
			if ((int)A_0.c == 0)
			{
				char ch = A_0.b;
				if (ch == '<')
				{
					return ParseStage.ListMembers;
				}
			}
			return base.GetStyleOf(A_0);
		}

		protected virtual bool IsCommentState(int A_0)
		{
			return A_0 == 11;
		}

		/// <summary>
		/// Builds one kind 7 node for a run of consecutive comment tokens that starts at the
		/// current one, extending its end to the last of them. Labeled is added only when the run
		/// crossed to another row. The tokenizer is left on the first non-comment token.
		/// </summary>
		protected virtual bool GetResultCode()
		{
			int startLine = m_nRowIndex;
			ISyntaxToken node = new TextNode(((Tokenizer)this).GetStartPoint(), string.Empty, 7, ModifierFlags.a);
			this.PushNode(node);
			Point end = ((Tokenizer)this).GetEndPoint();
			while (this.IsCommentState(((Tokenizer)this).GetResultCode()))
			{
				end = ((Tokenizer)this).GetEndPoint();
				((Tokenizer)this).NextToken();
			}
			if (m_nRowIndex != startLine)
			{
				node.SetOptions(node.GetOptions() | ModifierFlags.Labeled);
			}
			node.GetBounds().b(end);
			return true;
		}

		/// <summary>
		/// Advances to the next token the builder accepts. lastEndPoint keeps the end of the token
		/// being left, taken before any skipping. Each skipped comment run becomes a node under the
		/// current top. Returns the accepted code, or the last code read if the input ends first.
		/// </summary>
		protected virtual int GetCurrentOffset()
		{
			lastEndPoint = ((Tokenizer)this).GetEndPoint();
			int token = ((Tokenizer)this).NextToken();
			while (!((Tokenizer)this).IsAtEnd() && !this.AcceptToken(token))
			{
				if (this.IsCommentState(((Tokenizer)this).GetResultCode()))
				{
					this.GetResultCode();
					token = ((Tokenizer)this).GetResultCode();
				}
				else
				{
					token = ((Tokenizer)this).NextToken();
				}
			}
			return token;
		}

		protected virtual void PushNode(ISyntaxToken A_0)
		{
			Tokens.Top().AddChild(A_0);
		}

		/// <summary>
		/// Skips tokens up to the '&gt;' (code 4) and then one more, so the cursor ends just past
		/// that tag.
		/// </summary>
		protected virtual void GetCurrentText()
		{
			while (!((Tokenizer)this).IsAtEnd())
			{
				if (((Tokenizer)this).GetResultCode() == 4)
				{
					break;
				}
				this.GetCurrentOffset();
			}
			this.GetCurrentOffset();
		}

		/// <summary>
		/// Parses the inside of the tag that belongs to the node on top of Tokens. The first tag
		/// name becomes the node text, attributes go to GetLines, "/&gt;" ends an empty element and
		/// '&gt;' ends the tag. The result turns false when attributes or content fail.
		/// </summary>
		protected virtual bool GetStartPoint()
		{
			bool result = true;
			ISyntaxToken node = Tokens.Top();
			bool isDirective = ((Tokenizer)this).GetCurrentText() == "!";
			while (!((Tokenizer)this).IsAtEnd())
			{
				switch ((XmlLexerToken)((Tokenizer)this).GetResultCode())
				{
					case XmlLexerToken.ParamName:
						if (!this.GetLines())
						{
							result = false;
						}
						break;
					case XmlLexerToken.TagName:
						if (node.GetText() == string.Empty)
						{
							node.SetText(((Tokenizer)this).GetCurrentText());
						}
						this.GetCurrentOffset();
						break;
					case XmlLexerToken.CloseEndTag:
						node.AddToken(new DefaultToken(((Tokenizer)this).GetStartPoint(), XmlLexerToken.CloseEndTag.ToString(), null));
						this.GetCurrentOffset();
						return result;
					case XmlLexerToken.CloseTag:
						node.AddToken(new DefaultToken(((Tokenizer)this).GetStartPoint(), XmlLexerToken.CloseTag.ToString(), null));
						this.GetCurrentOffset();
						// IsAtEnd runs as part of this condition and parses the element's children
						// up to its end tag; a tag whose text was "!" skips it and has no content.
						if (!isDirective && !this.IsAtEnd())
						{
							result = false;
						}
						return result;
					default:
						this.GetCurrentOffset();
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Advances past the opening token, notes whether the next text is "?", and parses the tag
		/// with A_0 pushed on Tokens; the Clear in finally is paired with the Push even if parsing
		/// throws. Afterwards lastEndPoint is passed to the bounds. A node other than a "?"
		/// instruction whose end point's Y differs from that of GetBounds().a() gets Hint and
		/// Labeled plus an extra DefaultToken at lastEndPoint.
		/// </summary>
		protected virtual bool ParseDeclaration(ISyntaxToken A_0)
		{
			bool result = true;
			this.GetCurrentOffset();
			bool isInstruction = ((Tokenizer)this).GetCurrentText() == "?";
			Tokens.Push(A_0);
			try
			{
				if (!this.GetStartPoint())
				{
					result = false;
				}
			}
			finally
			{
				Tokens.Clear();
			}
			A_0.GetBounds().b(lastEndPoint);
			if (!isInstruction)
			{
				Point end = A_0.GetBounds().b();
				if (end.Y != A_0.GetBounds().a().Y)
				{
					A_0.SetOptions(ModifierFlags.Hint | ModifierFlags.Labeled);
					A_0.AddToken(new DefaultToken(lastEndPoint, LexerConstants.x, null));
				}
			}
			return result;
		}

		/// <summary>
		/// Starts a nested element: a kind 2 node added under the current top, then parsed as its
		/// own tag.
		/// </summary>
		protected virtual bool GetEndPoint()
		{
			ISyntaxToken node = new TextNode(((Tokenizer)this).GetStartPoint(), string.Empty, 2);
			this.PushNode(node);
			return this.ParseDeclaration(node);
		}

		/// <summary>
		/// Parses content for the node on top of Tokens until its end tag or the end of input.
		/// Nested tags recurse through GetEndPoint, and other tokens become kind 6 text nodes. On
		/// "&lt;/" it saves state and reads the name; a name matching the parent adds a kind 3
		/// end-tag node, skips past '&gt;' and returns. Any other name adds an "end tag expected"
		/// block naming the parent and returns without skipping the end tag.
		/// </summary>
		protected virtual bool IsAtEnd()
		{
			bool result = true;
			ISyntaxToken parent = Tokens.Top();
			while (!((Tokenizer)this).IsAtEnd())
			{
				XmlLexerToken token = (XmlLexerToken)((Tokenizer)this).GetResultCode();
				switch (token)
				{
					case XmlLexerToken.OpenEndTag:
						ISyntaxToken endTag = new TextNode(((Tokenizer)this).GetStartPoint(), string.Empty, 3, ModifierFlags.Labeled);
						((Tokenizer)this).GetStartPoint();
						this.SaveState();
						try
						{
							this.GetCurrentOffset();
							if (((Tokenizer)this).GetResultCode() == 8 && ((Tokenizer)this).GetCurrentText() == parent.GetText())
							{
								parent.AddChild(endTag);
							}
						}
						finally
						{
							this.RestoreCursorPosition(((Tokenizer)this).GetCurrentText() != parent.GetText());
						}
						if (((Tokenizer)this).GetCurrentText() != parent.GetText())
						{
							parent.AddBlock(new TextToken(((Tokenizer)this).GetStartPoint(), parent.GetText(), String.Format("{0} end tag {1}", parent.GetText(), LocalizedStrings.ExpectedText)));
							return result;
						}
						this.GetCurrentText();
						endTag.GetBounds().b(lastEndPoint);
						return result;
					case XmlLexerToken.OpenTag:
						if (!this.GetEndPoint())
						{
							result = false;
						}
						break;
					case XmlLexerToken.CloseTag:
					default:
						// A stray '>' shares the default branch, so it becomes a text node like
						// any other token.
						this.PushNode(new TextNode(((Tokenizer)this).GetStartPoint(), ((Tokenizer)this).GetCurrentText(), 6));
						this.GetCurrentOffset();
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Collects attributes into a kind 5 list node until '&gt;' or "/&gt;", which are left for
		/// the caller. Each name followed by a value becomes a kind 4 node holding an XmlParameter
		/// token with the value text, and '=' is skipped. A name followed by another name is
		/// dropped: in &lt;a b c="1"&gt; only c is kept. The list is attached only if it has
		/// children, and the result is false when the last name had no value, as in &lt;a b&gt;.
		/// </summary>
		protected virtual bool GetLines()
		{
			String paramName = string.Empty;
			Point paramStart = Point.Empty;
			ISyntaxToken param = null;
			ISyntaxToken paramList = new TextNode(((Tokenizer)this).GetStartPoint(), string.Empty, 5);
			Tokens.Push(paramList);
			try
			{
				bool done = false;
				while (!((Tokenizer)this).IsAtEnd() && !done)
				{
					switch ((XmlLexerToken)((Tokenizer)this).GetResultCode())
					{
						case XmlLexerToken.ParamName:
							paramStart = ((Tokenizer)this).GetStartPoint();
							paramName = ((Tokenizer)this).GetCurrentText();
							this.GetCurrentOffset();
							break;
						case XmlLexerToken.ParamValue:
							if (paramName != string.Empty)
							{
								param = new TextNode(paramStart, paramName, 4);
								param.AddToken(new DefaultToken(((Tokenizer)this).GetStartPoint(), XmlNodeType.XmlParameter.ToString(), ((Tokenizer)this).GetCurrentText()));
								param.GetBounds().b(((Tokenizer)this).GetEndPoint());
								paramList.AddChild(param);
							}
							paramName = string.Empty;
							this.GetCurrentOffset();
							break;
						case XmlLexerToken.Equal:
							this.GetCurrentOffset();
							break;
						case XmlLexerToken.CloseTag:
						case XmlLexerToken.CloseEndTag:
							done = true;
							break;
						default:
							this.GetCurrentOffset();
							break;
					}
				}
			}
			finally
			{
				Tokens.Clear();
			}
			paramList.GetBounds().b(lastEndPoint);
			if (paramList.HasChildren())
			{
				Tokens.Top().AddChild(paramList);
			}
			return paramName == string.Empty;
		}

		/// <summary>
		/// The root gets depth 1 and an empty location, its content is parsed, and lastEndPoint
		/// closes its bounds. Each node still above the root on Tokens was never closed: it gets an
		/// end-of-file block and its bounds, is removed with Clear, and makes the result false.
		/// </summary>
		protected virtual bool GetLinesArray()
		{
			bool result = true;
			ISyntaxToken node = Tokens.Root();
			node.SetDepth(1);
			node.SetLocation(Point.Empty);
			result = this.IsAtEnd();
			Tokens.Root().GetBounds().b(lastEndPoint);
			node = Tokens.Top();
			while (node != Tokens.Root())
			{
				node.AddBlock(new TextToken(node.GetLocation(), node.GetText(), LocalizedStrings.EndOfFileText));
				node.GetBounds().b(lastEndPoint);
				Tokens.Clear();
				node = Tokens.Top();
				result = false;
			}
			return result;
		}
		#endregion
	}
}
