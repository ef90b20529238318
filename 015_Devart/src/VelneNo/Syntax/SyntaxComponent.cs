/*
 * Lexes text with regular expressions taken from a SyntaxScheme and keeps that scheme as the
 * component's settings. Each parse step looks up the line rule for the current style number and
 * matches its expression. ApplyMatch then maps the first successful group to a pattern that may
 * switch the style and sets the token. The line parser fills a per-character token array and
 * raises Parsed. The scheme is read and written as XML through files, readers and strings, and an
 * update depth counter holds back change notices until it returns to zero.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using VelneNo.Common;

namespace VelneNo.Syntax 
{
	[ToolboxItem(false)]
	internal class SyntaxComponent : Component, IParseContext, IParseEvents
	{
		private Container components;
		/// <summary>
		/// Update depth: get_TokenCount raises it, EndUpdate lowers it, and change notices go out
		/// only while it is zero.
		/// </summary>
		private int m_iRef;
		/// <summary>
		/// Change listeners, each wrapping an IParseListener's OnEvent; raised by RaiseChanged.
		/// </summary>
		private EventHandler OnChanged;
		private SyntaxScheme scheme;
		private int revision;
		/// <summary>
		/// One argument object reused for every Parsed raise, so a handler that keeps it sees Text
		/// and Styles overwritten by the next parse.
		/// </summary>
		private StyledTextEventArgs parseArgs;

		public event ParseEventHandler Parsed;

		#region Constructor

		public SyntaxComponent(System.ComponentModel.IContainer container) : this()
		{
			container.Add(this);
		}


		public SyntaxComponent()
		{
			InitializeComponent();

			parseArgs = new StyledTextEventArgs();

			// A virtual call during construction: an override runs before a derived class's
			// constructor body, so it can't depend on fields that body sets.
			scheme = CreateSettingsData();

			ThemeLoader.Initialize();
		}

		#endregion
		

		#region Implememtation

		protected override void Dispose(bool disposing)
		{
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		virtual protected SyntaxScheme CreateSettingsData()
		{
			return new SyntaxScheme();
		}


		#region Class Generated Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion



		#region Lifetime Manager

		/// <summary>
		/// Raises the update depth by one and returns the new depth; each call needs a matching
		/// EndUpdate, or NotifyChanged stays silent.
		/// </summary>
		public int get_TokenCount()
		{
			m_iRef++;
			return m_iRef;
		}


		/// <summary>
		/// Lowers the depth and raises the change event only on the step that reaches zero: from 2
		/// to 1 nothing is raised, from 1 to 0 it is; an extra call leaves the depth negative and
		/// silent.
		/// </summary>
		public int EndUpdate()
		{
			m_iRef--;
			if (m_iRef == 0)
			{
				RaiseChanged();
			}
			return m_iRef;
		}


		/// <summary>
		/// Wraps OnEvent in a fresh delegate; RemoveChanged can undo it because delegates with the
		/// same target and method compare equal.
		/// </summary>
		public void AddChanged(IParseListener listener)
		{
			OnChanged += new EventHandler(listener.OnEvent);
		}


		public void RemoveChanged(IParseListener listener)
		{
			OnChanged -= new EventHandler(listener.OnEvent);
		}


		/// <summary>
		/// Raises the event whatever the update depth; NotifyChanged is the variant that respects
		/// it.
		/// </summary>
		public void RaiseChanged()
		{
			if (OnChanged != null)
			{
				OnChanged(this, EventArgs.Empty);
			}
		}


		public int UpdateDepth
		{
			get
			{
				return m_iRef;
			}
		}

		#endregion


		/// <summary>
		/// Applies the pattern behind a match: state receives the pattern's line-rule value, and
		/// style the token index, or -1 when no group maps to a pattern or the pattern has no token
		/// rule.
		/// </summary>
		private void ApplyMatch(Match match, string text, Hashtable groups, ref int state, ref int style)
		{
			style = -1;
			SyntaxPattern pattern = null;
			// Groups are tried from 0 upward and the first successful one with an entry in the
			// group map wins; a missing Hashtable key gives null, so unmapped groups are passed
			// over.
			for (int i = 0; i < match.Groups.Count; i++)
			{
				if (match.Groups[i].Success)
				{
					pattern = (SyntaxPattern) groups[i];
					if (pattern != null)
					{
						break;
					}
				}
			}

			if (pattern != null)
			{
				if (pattern.LineRule != null)
				{
					state = pattern.LineRule.GetItems();
				}

				if (pattern.TokenRule != null)
				{
					style = pattern.TokenRule.Index;
				}

				// If the matched text is one of the pattern's sub-patterns, that sub-pattern's
				// style replaces the token index.
				int index = pattern.IndexOfSubPattern(text);
				if (index >= 0)
				{
					IStyle subStyle = pattern.SubPatterns.Indexer(index).IsCaseSensitive();
					if (subStyle != null)
					{
						style = subStyle.Index;
					}
				}
			}
		}


		/// <summary>
		/// Inside an update the notice is left to the EndUpdate call that brings the depth back to
		/// zero.
		/// </summary>
		protected void NotifyChanged()
		{
			if (m_iRef == 0)
			{
				RaiseChanged();
			}
		}


		protected void LexicalTokenProcess(string text, ref short[] aToken)
		{
			if (Parsed != null)
			{
				parseArgs.Text = text;
				parseArgs.Styles = aToken;
				Parsed(this, parseArgs);
			}
		}


		int IParseContext.Parse(int nStyle, int nLanguage, string range, ref int index, ref int length, ref int token)
		{
			return BeginParsing(nStyle, nLanguage, range, ref index, ref length, ref token);
		}


		/// <summary>
		/// Finds the next token at or after index: on a match, index and length describe it, token
		/// holds its style index, and the return value is the style in effect afterwards. A null
		/// range returns nStyle with length 0; any other miss reports length 1 so the caller still
		/// moves forward.
		/// </summary>
		public virtual int BeginParsing(int nStyle, int nLanguage, string range, ref int index, ref int length, ref int token)
		{
			length = 0;
			token = 0;
			if (range == null)
			{
				return nStyle;
			}

			PatternFilter filter = (PatternFilter) scheme.GetLineRule(nStyle);
			Match match = filter.GetRegex().Match(range, index);
			if (match.Success)
			{
				index = match.Index;
				length = match.Length;
				int nNewStyle = nStyle;
				int nNextToken = 0;
				ApplyMatch(match, range.Substring(index, length), filter.GetGroupMap(), ref nNewStyle, ref token);
				// When the token reaches the line end, the loop below keeps applying later matches
				// only to carry style changes past it, without changing the reported token.
				bool bAtEnd = index + match.Length >= range.Length;
				int nStart = bAtEnd ? index + match.Length : index;
				// The loop also runs for an empty match, continuing until a non-empty match is
				// found or none remains.
				while (match.Length == 0 || bAtEnd)
				{
					if (nStyle != nNewStyle)
					{
						nStyle = nNewStyle;
						// After a style switch, the new rule's expression restarts at the token's
						// start, or at the line end when the token reached it.
						filter = (PatternFilter) scheme.GetLineRule(nStyle);
						match = filter.GetRegex().Match(range, nStart);
					}
					else
					{
						match = match.NextMatch();
					}

					if (!match.Success)
					{
						break;
					}

					if (!bAtEnd)
					{
						index = match.Index;
						length = match.Length;
					}

					// Later matches are applied with empty text; their token goes to nNextToken
					// and replaces token only when the first match was not at the line end.
					ApplyMatch(match, string.Empty, filter.GetGroupMap(), ref nNewStyle, ref nNextToken);
					if (!bAtEnd)
					{
						token = nNextToken;
					}
				}
				nStyle = nNewStyle;
			}

			if (length == 0)
			{
				length = 1;
			}

			return nStyle;
		}


		int IParseContext.ParseLine(int nStyle, int nLanguage, string range, ref short[] aToken)
		{
			return BeginParsing(nStyle, nLanguage, range, ref aToken);
		}


		/// <summary>
		/// Tokenizes a whole line into aToken, which must hold at least range.Length entries:
		/// matched characters get token index + 1, all others 0, then Parsed is raised. An empty or
		/// null line returns nStyle without touching the array or raising Parsed.
		/// </summary>
		public virtual int BeginParsing(int nStyle, int nLanguage, string range, ref short[] aToken)
		{
			if (range == null || range == string.Empty)
			{
				return nStyle;
			}

			int nLength = range.Length;
			int i;
			if (scheme.LineRules.Count == 0)
			{
				for (i = 0; i < nLength; i++)
				{
					aToken[i] = 0;
				}
				LexicalTokenProcess(range, ref aToken);
				return nStyle;
			}

			PatternFilter filter = (PatternFilter) scheme.GetLineRule(nStyle);
			Match match = filter.GetRegex().Match(range);
			int nPos = 0;
			// The style starts at nStyle; a match whose pattern sets no line rule therefore
			// keeps the current style.
			int nNewStyle = nStyle;
			int nToken = 0;
			while (match.Success)
			{
				if (match.Index > nPos)
				{
					for (i = nPos; i < match.Index; i++)
					{
						aToken[i] = 0;
					}
				}

				nPos = match.Index;
				ApplyMatch(match, range.Substring(nPos, match.Length), filter.GetGroupMap(), ref nNewStyle, ref nToken);
				// A token index of -1 is stored as 0 and token 4 as 5; an empty match writes
				// nothing and NextMatch moves past it.
				if (match.Length > 0)
				{
					for (i = nPos; i < nPos + match.Length; i++)
					{
						aToken[i] = (byte)(nToken + 1);
					}
				}

				nPos += match.Length;
				// A style change restarts matching at nPos with the new style's expression, so the
				// rest of the line follows the new rules.
				if (nNewStyle != nStyle)
				{
					nStyle = nNewStyle;
					filter = (PatternFilter) scheme.GetLineRule(nNewStyle);
					match = filter.GetRegex().Match(range, nPos);
				}
				else
				{
					match = match.NextMatch();
				}
			}

			// The tail after the last match is unstyled; the returned style is the one in effect
			// at the line end.
			for (i = nPos; i < nLength; i++)
			{
				aToken[i] = 0;
			}

			LexicalTokenProcess(range, ref aToken);
			return nStyle;
		}


		public virtual bool AllowsEmptyText()
		{
			return true;
		}


		/// <summary>
		/// Creates or overwrites the file; failures while opening or closing are logged instead of
		/// thrown, and serialization errors are already logged by SaveToWriter.
		/// </summary>
		public void SaveToFile(string fileName)
		{
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter writer = new StreamWriter(stream);
					try
					{
						SaveToWriter(writer);
					}
					finally
					{
						writer.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception e)
			{
				ErrorLog.Write(e);
			}
		}


		void IParseContext.DefineSymbol(string fileName)
		{
			SaveToFile(fileName);
		}


		/// <summary>
		/// Open or read failures are logged and leave the current scheme in place.
		/// </summary>
		public void LoadFromFile(string fileName)
		{
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					StreamReader reader = new StreamReader(stream);
					try
					{
						LoadFromReader2(reader);
					}
					finally
					{
						reader.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception e)
			{
				ErrorLog.Write(e);
			}
		}


		void IParseContext.AddSymbol(string fileName)
		{
			LoadFromFile(fileName);
		}


		public void SaveToWriter(TextWriter writer)
		{
			SaveToWriter(writer, scheme);
		}


		/// <summary>
		/// On failure the writer is flushed, so it may hold partial XML, and the error is logged.
		/// </summary>
		public void SaveToWriter(TextWriter writer, SyntaxScheme data)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(SyntaxScheme));
			try
			{
				serializer.Serialize(writer, data);
			}
			catch (Exception e)
			{
				writer.Flush();
				ErrorLog.Write(e);
			}
		}


		public void LoadFromReader2(TextReader reader)
		{
			try
			{
				// The scheme is replaced only after deserialization succeeds; a failed load keeps
				// the old scheme. A serializer that can't be built for the scheme's type fails the
				// load the same way.
				XmlSerializer serializer = new XmlSerializer(typeof(SyntaxScheme));
				scheme = (SyntaxScheme) serializer.Deserialize(reader);
				// Listeners hear of the new scheme only if no update is in progress.
				NotifyChanged();
			}
			catch (Exception e)
			{
				ErrorLog.Write(e);
			}
		}


		void IParseContext.LoadFromReader(TextReader reader)
		{
			LoadFromReader2(reader);
		}


		/// <summary>
		/// Zeroing Revision notifies only when it was non-zero.
		/// </summary>
		public virtual void Reset()
		{
			Revision = 0;
		}

		#endregion
		

		#region Properties

		public virtual string Source
		{
			get
			{
				try
				{
					StringWriter writer = new StringWriter();
					SaveToWriter(writer);
					return writer.ToString();
				}
				catch
				{
					return string.Empty;
				}
			}
		}


		/// <summary>The scheme as text: reading saves it, writing loads it.</summary>
		public virtual string Text
		{
			get { return Source; }
			set { SetSource(value); }
		}

		/// <summary>
		/// A null text makes StringReader throw, which is swallowed, so the scheme stays unchanged.
		/// </summary>
		protected void SetSource(string text)
		{
			try
			{
				StringReader reader = new StringReader(text);
				LoadFromReader2(reader);
			}
			catch
			{
			}
		}

		void IParseContext.ContainsSymbol(string text)
		{
			SetSource(text);
		}


		/// <summary>
		/// The getter returns the live scheme; the setter stores a copy made by writing the value
		/// as XML and reading it back, so later changes to the passed object don't reach the
		/// component.
		/// </summary>
		public virtual ISyntaxOptions Settings
		{
			get 
			{
				return scheme;
			}
			set 
			{
				StringWriter writer = new StringWriter();
				SaveToWriter(writer, (SyntaxScheme) value);
				StringReader reader = new StringReader(writer.ToString());
				LoadFromReader2(reader);
			}
		}


		public virtual SyntaxScheme SettingsData
		{
			get 
			{
				return (SyntaxScheme) Settings;
			}
			set 
			{
				Settings = value;
			}
		}


		public int Revision
		{
			get 
			{
				return revision;
			}
			set 
			{
				if (revision != value)
				{
					revision = value;
					NotifyChanged();
				}
			}
		}


		void IParseContext.SetRevision(int value)
		{
			Revision = value;
		}


		int IParseContext.Revision()
		{
			return Revision;
		}


		ISyntaxOptions IParseContext.Settings()
		{
			return Settings;
		}


		void IParseContext.SetSettings(ISyntaxOptions value)
		{
			Settings = value;
		}


		void IParseContext.AddParseHandler(ParseEventHandler value)
		{
			Parsed += value;
		}


		void IParseContext.RemoveParseHandler(ParseEventHandler value)
		{
			Parsed -= value;
		}


		int IParseEvents.UpdateDepth()
		{
			return UpdateDepth;
		}


		/// <summary>
		/// The getter builds a new ComponentState from this component; the setter gives a
		/// previously obtained ComponentState back to its Restore.
		/// </summary>
		public virtual object CreateState
		{
			get
			{
				return new ComponentState(this);
			}
			set
			{
				((ComponentState) value).Restore(this);
			}
		}

		#endregion
	}
}
