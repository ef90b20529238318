using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// The MS SQL highlighter and parser that the query editors attach: it colours keywords,
	/// identifiers, numbers, strings and comments line by line, and builds a tree of the
	/// statements (queries, their clauses, tables and aliases) that outlining and the
	/// SqlCompletionSource read.
	/// </summary>
	[ToolboxItem(true)]
	internal class SqlImageResources : SyntaxHighlighter
	{
		// Token codes; each is also the index of its style in the scheme (see OnInitialize).
		public const int IdentToken = 0;
		public const int NumberToken = 1;
		public const int KeywordToken = 2;
		public const int CommentToken = 3;
		public const int SymbolToken = 4;
		public const int WhitespaceToken = 5;
		public const int StringToken = 6;

		// Scanner states carried from line to line.
		private const int NormalState = 0;
		private const int BlockCommentState = 1;
		private const int StringState = 2;

		private static Hashtable keywords;

		private int parens;

		public SqlImageResources()
		{
		}

		public SqlImageResources(IContainer container) : this()
		{
			container.Add(this);
		}

		/// <summary>
		/// Reserved words and type names: the MsSqlLexerToken names before the operators.
		/// </summary>
		protected static Hashtable Keywords
		{
			get
			{
				if (keywords == null)
				{
					Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
					foreach (MsSqlLexerToken token in Enum.GetValues(typeof(MsSqlLexerToken)))
					{
						if (token >= MsSqlLexerToken.Open_parens)
						{
							break;
						}
						table[token.ToString()] = token;
					}
					keywords = table;
				}
				return keywords;
			}
		}

		public static bool IsKeyword(string word)
		{
			return Keywords.ContainsKey(word);
		}

		#region Highlighting

		protected override void OnInitialize()
		{
			// The styles are made once; a dialect change (SetSyntaxType) rebuilds only the rules.
			if (Settings.Styles.Count != 0)
			{
				return;
			}
			ApplyStyle("idents", SystemColors.WindowText);
			ApplyStyle("numbers", Color.Maroon);
			ApplyStyle("reswords", Color.Blue);
			ApplyStyle("comments", Color.Green, FontStyle.Italic, true);
			ApplyStyle("symbol", Color.Gray);
			ApplyStyle("whitespace", Color.Empty);
			ApplyStyle("strings", Color.Red);
			// Brackets in comments and strings are not matched.
			Settings.Styles.GetStyle(CommentToken).IsBlock = true;
			Settings.Styles.GetStyle(StringToken).IsBlock = true;
		}

		protected override void ResetState()
		{
			base.ResetState();
			ProviderFunc ident = new ProviderFunc(ScanWord);
			AddDefaultRule(NormalState, new ProviderFunc(ScanSymbol));
			NewState(NormalState, new char[] { ' ', '\t' }, new ProviderFunc(ScanBlank));
			NewState(NormalState, 'a', 'z', ident);
			NewState(NormalState, 'A', 'Z', ident);
			NewState(NormalState, syntaxType == TransactSql ? new char[] { '_', '@', '#' } : new char[] { '_' }, ident);
			NewState(NormalState, '0', '9', new ProviderFunc(ScanDigits));
			NewState(NormalState, '\'', new ProviderFunc(ScanString));
			NewState(NormalState, syntaxType == TransactSql ? new char[] { '"', '[' } : new char[] { '"' }, new ProviderFunc(ScanQuotedName));
			NewState(NormalState, '-', new ProviderFunc(ScanDash));
			NewState(NormalState, '/', new ProviderFunc(ScanSlash));
			AddDefaultRule(BlockCommentState, new ProviderFunc(ScanBlockComment));
			AddDefaultRule(StringState, new ProviderFunc(ScanStringRest));
		}

		public override void ApplyCommentStyle()
		{
			Parser = ScanFlags.AutoIndent | ScanFlags.Brackets | ScanFlags.Highlight | ScanFlags.Completion | ScanFlags.Outline;
		}

		protected virtual int ScanBlank()
		{
			index--;
			SkipWhitespace();
			return WhitespaceToken;
		}

		protected virtual int ScanSymbol()
		{
			index++;
			return SymbolToken;
		}

		protected virtual int ScanWord()
		{
			index++;
			while (index < range.Length && (char.IsLetterOrDigit(range[index]) || range[index] == '_' || range[index] == '@' || range[index] == '#' || range[index] == '$'))
			{
				index++;
			}
			return IsKeyword(range.Substring(startIndex, index - startIndex)) ? KeywordToken : IdentToken;
		}

		protected virtual int ScanDigits()
		{
			ScanNumber();
			if (index < range.Length - 1 && range[index] == '.' && char.IsDigit(range[index + 1]))
			{
				ScanNumber();
			}
			return NumberToken;
		}

		protected virtual int ScanQuotedName()
		{
			char close = range[index] == '[' ? ']' : '"';
			int end = range.IndexOf(close, index + 1);
			index = end < 0 ? range.Length : end + 1;
			return IdentToken;
		}

		protected virtual int ScanString()
		{
			index++;
			return ScanStringRest();
		}

		/// <summary>
		/// Reads up to the closing quote ('' stands for a quote); a string left open at the end of
		/// the line goes on in the next one.
		/// </summary>
		protected virtual int ScanStringRest()
		{
			while (index < range.Length)
			{
				if (range[index] == '\'')
				{
					if (index + 1 < range.Length && range[index + 1] == '\'')
					{
						index += 2;
						continue;
					}
					index++;
					SetCurrentOffset(NormalState);
					return StringToken;
				}
				index++;
			}
			SetCurrentOffset(StringState);
			return StringToken;
		}

		protected virtual int ScanDash()
		{
			if (index + 1 < range.Length && range[index + 1] == '-')
			{
				index = range.Length;
				return CommentToken;
			}
			return ScanSymbol();
		}

		protected virtual int ScanSlash()
		{
			if (index + 1 < range.Length && range[index + 1] == '*')
			{
				index += 2;
				return ScanBlockComment();
			}
			return ScanSymbol();
		}

		protected virtual int ScanBlockComment()
		{
			int end = range.IndexOf("*/", index, StringComparison.Ordinal);
			if (end < 0)
			{
				index = range.Length;
				SetCurrentOffset(BlockCommentState);
			}
			else
			{
				index = end + 2;
				SetCurrentOffset(NormalState);
			}
			return CommentToken;
		}

		#endregion

		#region Parsing

		public override bool IsCaseSensitive()
		{
			return false;
		}

		public override ISyntaxEditor CreateDocumentProvider()
		{
			return new SqlCompletionSource(IsCaseSensitive(), Tokens);
		}

		/// <summary>
		/// A typed '.' lists the columns of the table or alias before it.
		/// </summary>
		public override ParseStage GetStyleOf(CompletionRequest request)
		{
			if (request.c == 0 && request.b == '.')
			{
				return ParseStage.ListMembers;
			}
			return base.GetStyleOf(request);
		}

		protected override bool AcceptToken(int token)
		{
			return token != WhitespaceToken && token != CommentToken;
		}

		public override ISyntaxToken GetItemAt(Point point)
		{
			return Tokens.Find(point, new NodeRangeComparer());
		}

		public override bool HasNodeOnLine(int line)
		{
			return Tokens.Root().HasChildren() && Tokens.Root().FindChild(new Point(0, line), new NodeLineComparer()) != null;
		}

		public override void ReparseDocument()
		{
			Tokens.Refresh();
			ISyntaxToken root = Tokens.Root();
			root.SetDepth((int)MsSqlNodeType.Unit);
			root.SetLocation(Point.Empty);
			Reset3();
			parens = 0;
			int token = NextAcceptedToken();
			while (!IsAtEnd())
			{
				token = ParseStatement(root, token);
			}
			Point end = Point.Empty;
			if (GetLines() != null && GetLines().Count > 0)
			{
				end = new Point(GetLines().NameAt(GetLines().Count - 1).Length, GetLines().Count - 1);
			}
			root.GetBounds().b(end);
			base.ReparseDocument();
		}

		protected bool IsWord(string word)
		{
			return string.Compare(GetCurrentText(), word, true) == 0;
		}

		/// <summary>
		/// Parses one statement from the current token and returns the token after it.
		/// </summary>
		protected virtual int ParseStatement(ISyntaxToken parent, int token)
		{
			if (token == KeywordToken)
			{
				if (IsWord("select"))
				{
					return ParseQuery(parent);
				}
				MsSqlNodeType kind = IsWord("insert") ? MsSqlNodeType.Insert : IsWord("update") ? MsSqlNodeType.Update : IsWord("delete") ? MsSqlNodeType.Delete : MsSqlNodeType.None;
				if (kind != MsSqlNodeType.None)
				{
					return ParseDml(parent, kind);
				}
			}
			return NextAcceptedToken();
		}

		/// <summary>
		/// SELECT items [FROM tables] [WHERE ...] [GROUP BY ...] [HAVING ...] [ORDER BY ...]; the
		/// select list holds one SelectItem per comma-separated item, and a query in parentheses
		/// nests under the clause (or item) that holds it.
		/// </summary>
		protected virtual int ParseQuery(ISyntaxToken parent)
		{
			ISyntaxToken query = new TextNode(GetStartPoint(), GetCurrentText(), (int)MsSqlNodeType.SelectQuery);
			parent.AddChild(query);
			ISyntaxToken clause = AddClause(query, MsSqlNodeType.SelectList);
			int depth = parens;
			bool expectTable = false;
			ISyntaxToken item = null;
			Point last = GetEndPoint();
			int token = NextAcceptedToken();
			while (!IsAtEnd())
			{
				string text = GetCurrentText();
				bool inList = clause.GetDepth() == (int)MsSqlNodeType.SelectList && parens == depth;
				if (inList && item == null && text != "," && text != ";" && !(token == KeywordToken && ClauseKind(text) != MsSqlNodeType.None))
				{
					item = new TextNode(GetStartPoint(), text, (int)MsSqlNodeType.SelectItem);
					clause.AddChild(item);
				}
				else if (inList && item != null && token == SymbolToken && text == ",")
				{
					CloseNode(item, last);
					item = null;
				}
				if (token == SymbolToken && text == ";" && parens == depth)
				{
					last = GetEndPoint();
					token = NextAcceptedToken();
					break;
				}
				if (token == SymbolToken && text == ")" && parens == depth && depth > 0)
				{
					break;
				}
				if (token == KeywordToken)
				{
					if (IsWord("select"))
					{
						// At the query's own level a SELECT starts the next statement (also after
						// UNION); inside parentheses it is a subquery.
						if (parens == depth)
						{
							break;
						}
						last = GetEndPoint();
						token = ParseQuery(item != null && parens == depth + 1 ? item : clause);
						continue;
					}
					MsSqlNodeType kind = ClauseKind(text);
					if (kind != MsSqlNodeType.None && parens == depth)
					{
						if (item != null)
						{
							CloseNode(item, last);
							item = null;
						}
						CloseNode(clause, last);
						clause = AddClause(query, kind);
						expectTable = kind == MsSqlNodeType.FromStatement;
					}
					else if (IsWord("insert") || IsWord("update") || IsWord("delete"))
					{
						if (parens == depth)
						{
							break;
						}
					}
					else if (IsWord("join") && clause.GetDepth() == (int)MsSqlNodeType.FromStatement)
					{
						expectTable = true;
					}
					else if (IsWord("on") || IsWord("union"))
					{
						expectTable = false;
					}
					last = GetEndPoint();
					token = NextAcceptedToken();
					continue;
				}
				if (token == SymbolToken)
				{
					if (text == "(")
					{
						parens++;
					}
					else if (text == ")")
					{
						parens--;
					}
					else if (text == "," && clause.GetDepth() == (int)MsSqlNodeType.FromStatement && parens == depth)
					{
						expectTable = true;
					}
					last = GetEndPoint();
					token = NextAcceptedToken();
					continue;
				}
				if (token == IdentToken && expectTable)
				{
					expectTable = false;
					token = ParseTable(clause, ref last);
					continue;
				}
				last = GetEndPoint();
				token = NextAcceptedToken();
			}
			if (item != null)
			{
				CloseNode(item, last);
			}
			CloseNode(clause, last);
			CloseNode(query, last);
			return token;
		}

		/// <summary>
		/// INSERT [INTO] table, UPDATE table, DELETE [FROM] table: the statement with its table.
		/// </summary>
		protected virtual int ParseDml(ISyntaxToken parent, MsSqlNodeType kind)
		{
			ISyntaxToken statement = new TextNode(GetStartPoint(), GetCurrentText(), (int)kind);
			parent.AddChild(statement);
			Point last = GetEndPoint();
			int token = NextAcceptedToken();
			bool tableRead = false;
			while (!IsAtEnd())
			{
				string text = GetCurrentText();
				if (token == SymbolToken && text == ";" && parens == 0)
				{
					last = GetEndPoint();
					token = NextAcceptedToken();
					break;
				}
				if (token == KeywordToken && (IsWord("insert") || IsWord("update") || IsWord("delete")) && parens == 0)
				{
					break;
				}
				if (token == KeywordToken && IsWord("select"))
				{
					token = ParseQuery(statement);
					continue;
				}
				if (token == IdentToken && !tableRead)
				{
					tableRead = true;
					token = ParseTable(statement, ref last);
					continue;
				}
				if (token == SymbolToken)
				{
					if (text == "(")
					{
						parens++;
					}
					else if (text == ")")
					{
						parens--;
					}
				}
				last = GetEndPoint();
				token = NextAcceptedToken();
			}
			CloseNode(statement, last);
			return token;
		}

		/// <summary>
		/// A table name (parts joined by dots) and the alias after it, with or without AS.
		/// </summary>
		protected virtual int ParseTable(ISyntaxToken parent, ref Point last)
		{
			Point start = GetStartPoint();
			string name = GetCurrentText();
			last = GetEndPoint();
			int token = NextAcceptedToken();
			while (!IsAtEnd() && token == SymbolToken && GetCurrentText() == ".")
			{
				token = NextAcceptedToken();
				if (token != IdentToken)
				{
					break;
				}
				name += "." + GetCurrentText();
				last = GetEndPoint();
				token = NextAcceptedToken();
			}
			ISyntaxToken table = new TextNode(start, Unquote(name), (int)MsSqlNodeType.TableName);
			parent.AddChild(table);
			if (token == KeywordToken && IsWord("as"))
			{
				last = GetEndPoint();
				token = NextAcceptedToken();
			}
			if (token == IdentToken && !IsAtEnd())
			{
				ISyntaxToken alias = new TextNode(GetStartPoint(), GetCurrentText(), (int)MsSqlNodeType.TableAlias);
				alias.AddChild(new TextNode(GetStartPoint(), Unquote(GetCurrentText()), (int)MsSqlNodeType.PrimaryExpression));
				table.AddChild(alias);
				last = GetEndPoint();
				token = NextAcceptedToken();
			}
			table.GetBounds().b(last);
			return token;
		}

		private static string Unquote(string name)
		{
			return name.Replace("[", string.Empty).Replace("]", string.Empty).Replace("\"", string.Empty);
		}

		private static MsSqlNodeType ClauseKind(string word)
		{
			switch (word.ToLowerInvariant())
			{
				case "from":
					return MsSqlNodeType.FromStatement;
				case "where":
					return MsSqlNodeType.WhereStatement;
				case "group":
					return MsSqlNodeType.GroupbyStatement;
				case "having":
					return MsSqlNodeType.HavingStatement;
				case "order":
					return MsSqlNodeType.OrderbyStatement;
				case "into":
					return MsSqlNodeType.IntoStatement;
			}
			return MsSqlNodeType.None;
		}

		private ISyntaxToken AddClause(ISyntaxToken query, MsSqlNodeType kind)
		{
			ISyntaxToken clause = new TextNode(GetStartPoint(), GetCurrentText(), (int)kind);
			query.AddChild(clause);
			return clause;
		}

		/// <summary>
		/// Ends a node at the given point; one that spans lines becomes an outlining region.
		/// </summary>
		private static void CloseNode(ISyntaxToken node, Point end)
		{
			if (end.Y > node.GetLocation().Y || (end.Y == node.GetLocation().Y && end.X > node.GetLocation().X))
			{
				node.GetBounds().b(end);
			}
			if (node.GetBounds().b().Y > node.GetLocation().Y && node.GetDepth() == (int)MsSqlNodeType.SelectQuery)
			{
				node.SetOptions(node.GetOptions() | ModifierFlags.Labeled);
			}
		}

		/// <summary>
		/// Zero when the point lies within the node (ends included), else the node's order to it.
		/// </summary>
		private class NodeRangeComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				VelneNo.Common.Extent bounds = ((ISyntaxToken)x).GetBounds();
				Point p = (Point)y;
				if (p.Y < bounds.a().Y || (p.Y == bounds.a().Y && p.X < bounds.a().X))
				{
					return 1;
				}
				if (p.Y > bounds.b().Y || (p.Y == bounds.b().Y && p.X > bounds.b().X))
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Zero when the node spans the point's line.
		/// </summary>
		private class NodeLineComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				VelneNo.Common.Extent bounds = ((ISyntaxToken)x).GetBounds();
				int line = ((Point)y).Y;
				if (line < bounds.a().Y)
				{
					return 1;
				}
				return line > bounds.b().Y ? -1 : 0;
			}
		}

		#endregion

		// Added by the view helper: the SSIS source editor (SourceEditorForm) sets the dialect.

		/// <summary>The dialect read by the lexer: Transact-SQL unless set otherwise.</summary>
		public const int TransactSql = 0;

		private int syntaxType = TransactSql;

		/// <summary>
		/// Sets the SQL dialect: TransactSql (0) reads [bracketed] names and names starting with
		/// @ or # (variables, temporary tables); any other value reads plain SQL, where only
		/// double quotes delimit names. The lexer rules are rebuilt when the dialect changes.
		/// </summary>
		public void SetSyntaxType(int type)
		{
			if (syntaxType != type)
			{
				syntaxType = type;
				ResetState();
			}
		}
	}
}
