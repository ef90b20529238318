/*
 * Splits SQL text into Token objects, reading either from one whole string or from a TextReader
 * through a sliding window of 8192 characters. Callers step through it with Advance, and
 * PeekNextToken gives one token of lookahead. Each scan starts from the previous token's end
 * offset and line counters, so every token carries absolute offsets and line data. At
 * construction, entries in the symbol table that carry special codes set the quote characters,
 * comment markers, parameter prefix and hint start; setters can change them later, and
 * ParseOptions flags decide whether whitespace and comments are returned, and how values are
 * quoted and cased. MarkValueStart and TakeValue let a caller capture raw text that spans several
 * tokens, even across buffer refills.
 */
using System.IO;
using System;
using System.Text;
using System.Collections;
using System.Globalization;

namespace Devart.Common
{
	/// <summary>
	/// Splits SQL text into tokens.
	/// </summary>
	internal sealed class SqlLexer
	{
		public const int DefaultLookahead = 3;

		/// <summary>
		/// Size of each window read from a TextReader. A full window (bufferLength == BufferSize)
		/// means more input may follow, while a shorter one means the reader is exhausted.
		/// </summary>
		private const int BufferSize = 8192;
		/// <summary>
		/// Sentinel that the peek and read helpers return when no character is available. The same
		/// character could occur in the text, so callers confirm the end with IsAtEnd.
		/// </summary>
		private const char EndOfInput = '\uFFFF';

		/// <summary>
		/// The constructor reads entries with these codes from the symbol table to configure the
		/// lexer. Each entry's key supplies the quote set, a quote character, a comment marker, the
		/// parameter prefix or the hint start.
		/// </summary>
		private const int StringQuotesCode		= 10001;
		private const int StringQuoteCode		= 10002;
		private const int SecondaryQuoteCode	= 10003;
		private const int AltQuoteCode			= 10004;
		private const int LineCommentCode		= 10005;
		private const int BlockCommentStartCode	= 10006;
		private const int BlockCommentEndCode	= 10007;
		private const int ParameterPrefixCode	= 10008;
		private const int HintStartCode			= 10009;

		/// <summary>
		/// In string mode this is the whole input. In reader mode it is the current window, always
		/// BufferSize characters long, of which only the first bufferLength are valid.
		/// </summary>
		private string text;
		/// <summary>
		/// Absolute offset in the whole input, used for token offsets, while bufferPos indexes into
		/// text. The two are equal in string mode and differ by the characters discarded by refills
		/// in reader mode.
		/// </summary>
		private int position;
		private TextReader reader;
		private int bufferLength;
		private int bufferPos;
		/// <summary>
		/// GetValue slices text from valueStart, dropping valueTrim trailing characters (a closing
		/// quote). For 'abc' with quotes removed, valueStart is after the opening quote and
		/// valueTrim is 1, which gives "abc".
		/// </summary>
		private int valueStart;
		private int valueTrim;
		/// <summary>
		/// Buffer index where a caller's capture begins; -1 means no capture is active.
		/// </summary>
		private int markStart;
		/// <summary>
		/// Both builders stay null while a value can still be sliced from text. FillBuffer creates
		/// them when a token or mark crosses a refill, and from then on scanning code appends each
		/// consumed character.
		/// </summary>
		private StringBuilder valueBuilder;
		private StringBuilder markBuilder;
		private ParseOptions options;
		private Hashtable symbols;
		private Hashtable keywords;
		private char parameterPrefix;
		private string hintStart;
		private Token currentToken;
		private Token previousToken;
		private Token peekedToken;
		private VariableResolver resolver;
		/// <summary>
		/// True while a string literal is scanned under NoStringValues, so FillBuffer does not
		/// start a valueBuilder for text that will be discarded.
		/// </summary>
		private bool omitStringValue;
		private PrefixPredicate commentMatcher;
		private char[] quoteChars = new char[] { '\'' };
		private char stringQuote = '"';
		private char secondaryQuote = '"';
		private char altQuote = '"';
		private string[] lineCommentMarkers = new string[] { "--" };
		private string blockCommentStart = "/*";
		private string blockCommentEnd = "*/";
		/// <summary>
		/// Defaults to the current culture's separator. Under a culture that uses ",", the input
		/// "1,5" scans as one numeric token.
		/// </summary>
		private string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
		private char customIdentifierChar1 = '$';
		private char customIdentifierChar2 = '#';
		/// <summary>
		/// Symbol matching starts by trying this many characters and shrinks one at a time.
		/// </summary>
		private int operatorMaxLength = 3;
		private CompareInfo compareInfo = CultureInfo.CurrentCulture.CompareInfo;
		private CultureInfo culture = CultureInfo.CurrentCulture;

		/// <summary>
		/// Hashtable enumeration order is unspecified, so when several LineCommentCode entries
		/// exist, their order in lineCommentMarkers is arbitrary.
		/// </summary>
		private SqlLexer(Hashtable symbols, Hashtable keywords, ParseOptions options)
		{
			this.options = options;
			this.symbols = symbols;
			this.keywords = keywords;
			int lineCommentCount = 0;
			markStart = -1;
			foreach (DictionaryEntry entry in symbols)
			{
				switch ((int)entry.Value)
				{
					case StringQuotesCode:
						quoteChars = ((string)entry.Key).ToCharArray();
						break;
					case ParameterPrefixCode:
						// Only the first character of the key is used.
						parameterPrefix = ((string)entry.Key)[0];
						break;
					case StringQuoteCode:
						stringQuote = ((string)entry.Key)[0];
						break;
					case SecondaryQuoteCode:
						secondaryQuote = ((string)entry.Key)[0];
						break;
					case AltQuoteCode:
						altQuote = ((string)entry.Key)[0];
						break;
					case LineCommentCode:
						lineCommentCount++;
						// The first LineCommentCode entry replaces the default "--" rather than
						// adding to it; each later entry grows the array by one.
						if (lineCommentCount == 1)
						{
							lineCommentMarkers = new string[] { entry.Key.ToString() };
						}
						else
						{
							string[] markers = new string[lineCommentCount];
							lineCommentMarkers.CopyTo(markers, 0);
							markers[lineCommentCount - 1] = entry.Key.ToString();
							lineCommentMarkers = markers;
						}
						break;
					case BlockCommentStartCode:
						blockCommentStart = (string)entry.Key;
						break;
					case BlockCommentEndCode:
						blockCommentEnd = (string)entry.Key;
						break;
					case HintStartCode:
						hintStart = (string)entry.Key;
						break;
				}
			}
		}

		public SqlLexer(TextReader reader, VariableResolver resolver, Hashtable symbols, Hashtable keywords, ParseOptions options)
			: this(symbols, keywords, options)
		{
			this.reader = reader;
			this.resolver = resolver;
			Reset();
		}

		public SqlLexer(string text, ParseOptions options)
			: this(text, LexerDefaults.Symbols, LexerDefaults.Keywords, options)
		{
		}

		public SqlLexer(string text, Hashtable symbols, Hashtable keywords, ParseOptions options)
			: this(symbols, keywords, options)
		{
			this.text = text;
			Reset();
		}

		public SqlLexer(TextReader reader, ParseOptions options)
			: this(reader, LexerDefaults.Symbols, LexerDefaults.Keywords, options)
		{
		}

		public SqlLexer(TextReader reader, Hashtable symbols, Hashtable keywords, ParseOptions options)
			: this(symbols, keywords, options)
		{
			this.reader = reader;
			Reset();
		}

		public CultureInfo GetCulture()
		{
			return culture;
		}

		/// <summary>
		/// compareInfo drives marker matching in TryConsume and LookingAt; culture drives the
		/// casing of identifiers and parameters.
		/// </summary>
		public void SetCulture(CultureInfo value)
		{
			culture = value;
			compareInfo = culture.CompareInfo;
		}

		/// <summary>
		/// Moves the lexer back to the beginning of its input.
		/// </summary>
		public void Reset()
		{
			previousToken = currentToken = Token.Empty;
			peekedToken = null;
			bufferPos = 0;
			position = 0;
			valueStart = 0;
			valueBuilder = null;
			if (reader != null)
			{
				// In reader mode the first block is read only while text is still null, as after
				// construction or SetReader.
				if (text == null)
				{
					bufferLength = 0;
					FillBuffer();
				}
			}
			else
			{
				bufferLength = text == null ? 0 : text.Length;
			}
		}

		public Token GetPreviousToken()
		{
			return previousToken;
		}

		/// <summary>
		/// Moves to the next token and returns it.
		/// </summary>
		public Token Advance()
		{
			// A token cached by PeekNextToken is used instead of being scanned a second time.
			previousToken = currentToken;
			if (peekedToken != null)
			{
				currentToken = peekedToken;
				peekedToken = null;
			}
			else
			{
				currentToken = ScanNext(currentToken);
			}
			return currentToken;
		}

		/// <summary>
		/// Moves the unconsumed tail (from bufferPos) to the front of a fresh BufferSize array and
		/// fills the rest from the reader. For example, with bufferLength 8192 and bufferPos 8190,
		/// 2 characters move to the front, up to 8190 are read after them, and bufferPos becomes 0.
		/// Before the old window is dropped, the partial token value and the marked text are saved
		/// into builders, because their start indices refer to the old window.
		/// </summary>
		private void FillBuffer()
		{
			if (reader == null)
				return;

			if (valueBuilder == null)
			{
				// A builder is started only if characters were consumed since valueStart and
				// values are wanted. Otherwise valueStart becomes 0, the start of the new window.
				if (valueStart < bufferPos && (options & ParseOptions.NoValues) == 0 && !omitStringValue)
					valueBuilder = new StringBuilder(text.Substring(valueStart, bufferPos - valueStart));
				else
					valueStart = 0;
			}

			if (markStart >= 0)
			{
				// An existing mark builder takes the whole consumed part of the old window.
				if (markBuilder != null)
					markBuilder.Append(text, 0, bufferPos);
				else if (markStart < bufferPos)
					markBuilder = new StringBuilder(text.Substring(markStart, bufferPos - markStart));
				else
					markStart = 0;
			}

			char[] buffer = new char[BufferSize];
			if (bufferPos < bufferLength)
			{
				// A refill with nothing consumed would free no room, so this case throws.
				if (bufferPos == 0)
					throw new ArgumentException("'CharBufferCapacity' to small.");
				bufferLength -= bufferPos;
				text.CopyTo(bufferPos, buffer, 0, bufferLength);
			}
			else
			{
				bufferLength = 0;
			}
			bufferLength += reader.ReadBlock(buffer, bufferLength, BufferSize - bufferLength);
			// text is always the full array; bufferLength records how many characters in it are
			// real.
			text = new string(buffer);
			bufferPos = 0;
		}

		/// <summary>
		/// Returns the next character without consuming it. It refills only when the window is
		/// full, because a short window means the reader has nothing more.
		/// </summary>
		private char PeekChar()
		{
			if (bufferPos < bufferLength)
				return text[bufferPos];
			if (bufferLength == BufferSize)
			{
				FillBuffer();
				if (bufferPos < bufferLength)
					return text[bufferPos];
			}
			return EndOfInput;
		}

		private char PeekChar(int offset)
		{
			int index = bufferPos + offset;
			if (index < bufferLength)
				return text[index];
			if (bufferLength == BufferSize)
			{
				FillBuffer();
				// After a refill bufferPos is 0, so the offset indexes from the start of the new
				// window.
				offset += bufferPos;
				if (offset < bufferLength)
					return text[offset];
			}
			return EndOfInput;
		}

		/// <summary>
		/// Returns up to count characters, fewer near the end of input. For example, with count 3
		/// and 2 characters left, it returns those 2.
		/// </summary>
		private string PeekString(int count)
		{
			if (bufferPos + count <= bufferLength)
				return text.Substring(bufferPos, count);
			if (bufferLength == BufferSize)
				FillBuffer();
			int available = bufferLength - bufferPos;
			if (count <= available)
				return text.Substring(bufferPos, count);
			return text.Substring(bufferPos, available);
		}

		/// <summary>
		/// Consumes one character and advances position and bufferPos together, so offsets stay in
		/// step with the window.
		/// </summary>
		private char ReadChar()
		{
			if (bufferPos < bufferLength)
			{
				position++;
				return text[bufferPos++];
			}
			if (bufferLength == BufferSize)
			{
				FillBuffer();
				if (bufferPos < bufferLength)
				{
					position++;
					return text[bufferPos++];
				}
			}
			return EndOfInput;
		}

		private void SkipChar()
		{
			if (bufferPos < bufferLength)
			{
				position++;
				bufferPos++;
				return;
			}
			if (bufferLength == BufferSize)
			{
				FillBuffer();
				position++;
				bufferPos++;
			}
		}

		private bool IsAtEnd()
		{
			if (bufferPos < bufferLength)
				return false;
			if (bufferLength == BufferSize)
			{
				FillBuffer();
				return bufferPos >= bufferLength;
			}
			return true;
		}

		/// <summary>
		/// The ordinal test of the first character rejects most mismatches quickly. The full test
		/// is a culture comparison through compareInfo with CompareOptions.None. Input is consumed
		/// only on a match.
		/// </summary>
		private bool TryConsume(string value)
		{
			int length = value.Length;
			if (bufferLength - bufferPos < length && bufferLength == BufferSize)
				FillBuffer();
			if (bufferLength - bufferPos < length || text[bufferPos] != value[0])
				return false;
			if (compareInfo.Compare(text, bufferPos, length, value, 0, length, CompareOptions.None) == 0)
			{
				position += length;
				bufferPos += length;
				return true;
			}
			return false;
		}

		private bool LookingAt(string value)
		{
			// A null or empty marker, such as an unset hint start, never matches.
			if (value == null || value.Length == 0)
				return false;
			int length = value.Length;
			if (bufferLength - bufferPos < length && bufferLength == BufferSize)
				FillBuffer();
			if (bufferLength - bufferPos < length || text[bufferPos] != value[0])
				return false;
			return compareInfo.Compare(text, bufferPos, length, value, 0, length, CompareOptions.None) == 0;
		}

		private void Skip(int count)
		{
			if (bufferLength - bufferPos < count && bufferLength == BufferSize)
				FillBuffer();
			// Clamps to what is available, so skipping past the end stops at the end.
			int skipped = Math.Min(bufferLength - bufferPos, count);
			position += skipped;
			bufferPos += skipped;
		}

		private string GetValue()
		{
			if (valueBuilder == null)
			{
				// NoValues yields null unless a builder already holds the text.
				if ((options & ParseOptions.NoValues) != 0)
					return null;
				return text.Substring(valueStart, bufferPos - valueStart - valueTrim);
			}
			return valueBuilder.ToString();
		}

		/// <summary>
		/// Remembers the end of the current token as the start of a text to be taken later.
		/// </summary>
		public void MarkValueStart()
		{
			// position minus currentToken.endOffset is how far scanning has run past the current
			// token, so this gives the buffer index of the token's end. Example: position 40,
			// endOffset 35, bufferPos 100 gives a markStart of 95.
			markStart = bufferPos - (position - currentToken.endOffset);
			if (peekedToken != null)
			{
				// If a token was peeked, capture starts at that token instead. A negative index
				// means it began in an earlier window, so its value seeds markBuilder with the
				// first -markStart characters.
				markStart = bufferPos - (position - peekedToken.startOffset);
				if (markStart < 0)
				{
					markBuilder = new StringBuilder(peekedToken.ToString(), 0, -markStart, text.Length);
					markStart = 0;
				}
			}
		}

		public void ClearValueBuilder()
		{
			// When a builder is in use, capture restarts at the start of the current window and
			// the text gathered so far is dropped.
			if (markBuilder != null)
			{
				markBuilder = new StringBuilder(text.Length);
				markStart = 0;
			}
		}

		/// <summary>
		/// Returns the text read since the mark, without the given number of trailing characters.
		/// </summary>
		public string TakeValue(int trim)
		{
			string result;
			if (markBuilder == null)
			{
				// Without a builder, the capture is a slice from markStart to bufferPos, minus
				// trim characters.
				result = text.Substring(markStart, bufferPos - markStart - trim);
			}
			else
			{
				// With a builder, the consumed part of the current window is appended before
				// trimming.
				if (bufferPos != 0)
					markBuilder.Append(text.Substring(0, bufferPos));
				result = markBuilder.ToString(0, markBuilder.Length - trim);
				markBuilder = null;
			}
			// Clears the mark so FillBuffer stops preserving text for it.
			markStart = -1;
			return result;
		}

		public string ExtractTextBefore(Token token)
		{
			// trim is the number of characters consumed since the token started, so the result
			// ends just before the token. Example: position 50 and a token start of 42 drop the
			// last 8 characters.
			return TakeValue(position - token.startOffset);
		}

		/// <summary>
		/// Scans one token starting where previous ended. lineStart and line describe where the
		/// token starts, and nextLineStart and nextLine describe where it ends.
		/// </summary>
		private Token ScanNext(Token previous)
		{
			if (text == null)
				return Token.EndOfFileToken;

			int lineStart = previous.GetStartLine();
			int line = previous.GetEndLine();
			int nextLineStart = lineStart;
			int nextLine = line;
			bool splitLines = (options & ParseOptions.SplitLines) != 0;
			// In string mode the scan rewinds to previous.endOffset, which lets PeekNextToken and
			// ScanFrom rescan from any token. In reader mode it continues from the current
			// position.
			if (reader == null)
				bufferPos = position = previous.endOffset;
			int tokenStart = position;
			valueStart = bufferPos;
			valueTrim = 0;
			valueBuilder = null;
			// If a mark sits exactly at the token start, it is moved past whitespace skipped under
			// SkipWhiteSpace, so the captured text does not begin with that whitespace.
			bool markAtStart = markBuilder == null && markStart == bufferPos;
			char ch = PeekChar();
			bool hasTrivia;

			do
			{
				hasTrivia = false;
				if (ch == EndOfInput && IsAtEnd())
				{
					// At the end of input the reader is closed and a zero-length EOF token is
					// returned at tokenStart.
					if (reader != null)
						reader.Close();
					return new ScannedToken(TokenKind.EOF, "", 0, tokenStart, tokenStart, lineStart, line, nextLineStart, nextLine);
				}

				// Every control character and the space count as whitespace.
				if (ch <= ' ')
				{
					bool skipWhiteSpace = (options & ParseOptions.SkipWhiteSpace) != 0;
					do
					{
						SkipChar();
						if (IsNewLine(ref ch))
						{
							nextLine++;
							nextLineStart = position;
							// Under SplitLines, whitespace is returned up to and including a line
							// break whenever the next character is whitespace too.
							if (splitLines && PeekChar() <= ' ')
								return new ScannedToken(TokenKind.WHITESPACE, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
						}
						if (skipWhiteSpace)
						{
							valueStart = bufferPos;
							if (markAtStart)
								markStart = bufferPos;
						}
						else if (valueBuilder != null)
						{
							valueBuilder.Append(ch);
						}
						ch = PeekChar();
						if (ch == EndOfInput && IsAtEnd())
							break;
					}
					while (ch <= ' ');
					if (skipWhiteSpace)
						valueBuilder = null;
				}

				// If position moved, whitespace was consumed. Without SkipWhiteSpace it becomes
				// its own token; with it, the token start moves past it.
				if (position > tokenStart)
				{
					if ((options & ParseOptions.SkipWhiteSpace) == 0)
						return new ScannedToken(TokenKind.WHITESPACE, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
					hasTrivia = true;
					tokenStart = position;
				}

				for (int k = 0; k < lineCommentMarkers.Length; k++)
				{
					string marker = lineCommentMarkers[k];
					bool found;
					// A comment matcher, if set, gets the marker and the character after it and
					// can reject the match.
					if (GetCommentMatcher() != null && LookingAt(marker))
						found = GetCommentMatcher()(marker, PeekChar(marker.Length)) && TryConsume(marker);
					else
						found = TryConsume(marker);

					if (!found)
						continue;

					bool skipComments = (options & ParseOptions.SkipComments) != 0;
					hasTrivia = true;
					if (skipComments)
						valueStart = bufferPos;
					else if (valueBuilder != null)
						valueBuilder.Append(marker);

					// Reads to the end of the line. The line break is consumed and counted, but it
					// is not part of the comment value.
					ch = ReadChar();
					while (true)
					{
						if (IsNewLine(ref ch))
						{
							nextLine++;
							nextLineStart = position;
							if (skipComments)
								valueStart = bufferPos;
							ch = PeekChar();
							break;
						}
						ch = ReadChar();
						if (ch == EndOfInput && IsAtEnd())
							break;
						if (skipComments)
							valueStart = bufferPos;
						else if (valueBuilder != null)
							valueBuilder.Append(ch);
					}

					// The break leaves the marker loop; hasTrivia makes the outer loop look for
					// more trivia.
					if (skipComments)
					{
						tokenStart = position;
						valueBuilder = null;
						break;
					}
					return new ScannedToken(TokenKind.COMMENT, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
				}

				// The hint check runs before the block-comment check. A matched hint opener is put
				// back, so it is not skipped as a comment and is scanned by the branches below.
				if (hintStart != null && TryConsume(hintStart))
				{
					position -= hintStart.Length;
					bufferPos -= hintStart.Length;
				}
				else if (TryConsume(blockCommentStart))
				{
					bool skipComments = (options & ParseOptions.SkipComments) != 0;
					hasTrivia = true;
					if (skipComments)
						valueStart = bufferPos;
					else if (valueBuilder != null)
						valueBuilder.Append(blockCommentStart);

					// An unterminated block comment runs to the end of input.
					while (true)
					{
						if (TryConsume(blockCommentEnd))
						{
							ch = PeekChar();
							if (skipComments)
								valueStart = bufferPos;
							else if (valueBuilder != null)
								valueBuilder.Append(blockCommentEnd);
							break;
						}
						ch = ReadChar();
						if (IsNewLine(ref ch))
						{
							nextLine++;
							nextLineStart = position;
						}
						else if (ch == EndOfInput && IsAtEnd())
						{
							break;
						}
						if (skipComments)
							valueStart = bufferPos;
						else if (valueBuilder != null)
							valueBuilder.Append(ch);
					}

					if (skipComments)
						tokenStart = position;
					else
						return new ScannedToken(TokenKind.COMMENT, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
				}

				// After trivia, the token's starting line becomes the line reached.
				line = nextLine;
				lineStart = nextLineStart;
			}
			while (hasTrivia);

			// string literals
			for (int q = 0; q < quoteChars.Length; q++)
			{
				char quote = quoteChars[q];
				if (ch != quote)
					continue;

				// Under NoStringValues the literal is still consumed but its value is null.
				omitStringValue = (options & ParseOptions.NoStringValues) != 0;
				SkipChar();
				// Unless KeepStringQuotes is set, the value starts after the opening quote.
				if ((options & ParseOptions.KeepStringQuotes) == 0)
					valueStart = bufferPos;

				bool alternative = false;
				char closing = '\0';
				// Alternative quoting applies when the previous token is the identifier q. The
				// character after the quote is the delimiter, and an opening bracket maps to its
				// partner. For q'[it's]' the inner quote does not end the literal; only "]"
				// followed by a quote does, and the value is "[it's]".
				if ((options & ParseOptions.AlternativeQuoting) != 0 && currentToken.Kind == TokenKind.IDENTIFIER && currentToken.ToString().ToLower(CultureInfo.InvariantCulture) == "q")
				{
					alternative = true;
					closing = PeekChar();
					if (closing == quote || closing == ' ' || closing == '\t' || closing == '\r')
						alternative = false;
					else if (closing == '(')
						closing = ')';
					else if (closing == '[')
						closing = ']';
					else if (closing == '{')
						closing = '}';
					else if (closing == '<')
						closing = '>';
				}

				while (true)
				{
					ch = ReadChar();
					if (IsNewLine(ref ch))
					{
						nextLine++;
						nextLineStart = position;
					}
					else if (ch == '\\' && (options & ParseOptions.BackslashEscapes) != 0)
					{
						if (valueBuilder != null)
							valueBuilder.Append(ch);
						ch = ReadChar();
					}
					else if (ch == quote)
					{
						if ((options & ParseOptions.DoubledStringQuotes) != 0 && PeekChar() == quote)
						{
							if (valueBuilder != null)
								valueBuilder.Append(ch);
							ch = ReadChar();
						}
						else
						{
							if ((options & ParseOptions.KeepStringQuotes) != 0)
							{
								if (valueBuilder != null)
									valueBuilder.Append(ch);
							}
							else
							{
								valueTrim = 1;
							}
							// In alternative mode, a quote ends the literal only after the closing
							// delimiter was seen; continue also skips the append below.
							if (!alternative)
								break;
							continue;
						}
					}
					else if (alternative && ch == closing && PeekChar() == quote)
					{
						alternative = false;
					}
					else if (ch == EndOfInput && IsAtEnd())
					{
						break;
					}

					if (valueBuilder != null)
						valueBuilder.Append(ch);
				}

				string value = null;
				if (!omitStringValue)
				{
					value = GetValue();
					if (value != null && (options & ParseOptions.DoubledStringQuotes) != 0)
						value = value.Replace(new string(quote, 2), quote.ToString());
				}
				else
				{
					omitStringValue = false;
				}
				return new ScannedToken(TokenKind.STRING, value, 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			}

			// quoted identifiers
			if (ch == stringQuote || ch == secondaryQuote)
			{
				// An identifier opened by stringQuote closes with stringQuote. One opened by
				// secondaryQuote closes with altQuote, for example "[" paired with "]".
				char closing = ch == stringQuote ? stringQuote : altQuote;
				SkipChar();
				bool keepQuotes = (options & ParseOptions.KeepIdentifierQuotes) != 0;
				if (!keepQuotes)
					valueStart = bufferPos;

				bool doubled = false;
				while (true)
				{
					ch = ReadChar();
					if (ch == closing)
					{
						if ((options & ParseOptions.DoubledIdentifierQuotes) != 0 && PeekChar() == closing)
						{
							doubled = true;
							if (valueBuilder != null)
								valueBuilder.Append(ch);
							ch = ReadChar();
						}
						else
						{
							if (keepQuotes)
							{
								if (valueBuilder != null)
									valueBuilder.Append(ch);
							}
							else
							{
								valueTrim = 1;
							}
							break;
						}
					}
					if (IsNewLine(ref ch))
					{
						nextLine++;
						nextLineStart = position;
					}
					else if (ch == EndOfInput && IsAtEnd())
					{
						break;
					}
					if (valueBuilder != null)
						valueBuilder.Append(ch);
				}

				string value = GetValue();
				// Doubled closing quotes collapse to one, but only if a pair was actually seen.
				if ((options & ParseOptions.DoubledIdentifierQuotes) != 0 && doubled)
					value = value.Replace(new string(closing, 2), closing.ToString());
				return new ScannedToken(TokenKind.IDENTIFIER, value, 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			}

			// parameters
			if (ch == parameterPrefix)
			{
				SkipChar();
				if ((options & ParseOptions.KeepIdentifierQuotes) == 0)
					valueStart = bufferPos;
				ch = PeekChar();
				while (char.IsLetterOrDigit(ch) || ch == '_' || ch == customIdentifierChar1 || ch == customIdentifierChar2)
				{
					SkipChar();
					if (valueBuilder != null)
						valueBuilder.Append(ch);
					ch = PeekChar();
				}

				string name = GetValue();
				if ((options & ParseOptions.UpperCase) != 0)
					name = name.ToUpper(culture);
				else if ((options & ParseOptions.LowerCase) != 0)
					name = name.ToLower(culture);
				return new ScannedToken(TokenKind.IDENTIFIER, name, 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			}

			// numbers
			if (ch >= '0' && ch <= '9')
			{
				do
				{
					SkipChar();
					if (valueBuilder != null)
						valueBuilder.Append(ch);
					ch = PeekChar();
				}
				while (ch >= '0' && ch <= '9');

				if (LookingAt(decimalSeparator))
				{
					int separatorLength = decimalSeparator.Length;
					char next = PeekChar(separatorLength);
					if (next >= '0' && next <= '9')
					{
						if (valueBuilder != null)
							valueBuilder.Append(decimalSeparator);
						Skip(separatorLength);
						ch = next;
						do
						{
							SkipChar();
							if (valueBuilder != null)
								valueBuilder.Append(ch);
							ch = PeekChar();
						}
						while (ch >= '0' && ch <= '9');
					}
				}

				// Letters after the digits make an alphanumeric token that may also contain
				// digits, "-" and "+". For example, "1e-5" is one token rather than a number.
				if (char.IsLetter(ch))
				{
					do
					{
						SkipChar();
						if (valueBuilder != null)
							valueBuilder.Append(ch);
						ch = PeekChar();
					}
					while ((ch >= '0' && ch <= '9') || ch == '-' || ch == '+' || char.IsLetter(ch));

					TokenKind kind = TokenKind.ALPHANUMERIC;
					if ((options & ParseOptions.SuffixedNumbersAsIdentifiers) == ParseOptions.SuffixedNumbersAsIdentifiers)
						kind = TokenKind.IDENTIFIER;
					return new ScannedToken(kind, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
				}

				// The value is converted to decimal with invariant rules when the separator is
				// ".", and with the current culture otherwise. If conversion fails, for example
				// for a value too large for decimal, the token keeps the string.
				object number = GetValue();
				try
				{
					if (number != null)
					{
						if (GetDecimalSeparator() == NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
							number = Convert.ToDecimal(number, NumberFormatInfo.InvariantInfo);
						else
							number = Convert.ToDecimal(number, NumberFormatInfo.CurrentInfo);
					}
				}
				catch
				{
				}
				return new ScannedToken(TokenKind.NUMERIC, number, 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			}

			// identifiers and keywords
			if (char.IsLetter(ch) || ch == '_' || ch == customIdentifierChar1 || ch == customIdentifierChar2)
			{
				// Options are cleared during the scan so that FillBuffer and GetValue produce the
				// word even under NoValues, because the keyword lookup needs it. The finally block
				// restores them.
				ParseOptions savedOptions = options;
				options = default(ParseOptions);
				string word;
				try
				{
					do
					{
						SkipChar();
						if (valueBuilder != null)
							valueBuilder.Append(ch);
						ch = PeekChar();
					}
					while (char.IsLetterOrDigit(ch) || ch == '_' || ch == customIdentifierChar1 || ch == customIdentifierChar2
						|| (ch == '-' && (savedOptions & ParseOptions.HyphenInIdentifiers) == ParseOptions.HyphenInIdentifiers));
					word = GetValue();
				}
				finally
				{
					options = savedOptions;
				}

				object keywordCode;
				// The lookup always uses the upper-cased word. Case options change only the
				// returned text.
				if ((options & ParseOptions.UpperCase) != 0)
				{
					word = word.ToUpper(culture);
					keywordCode = keywords[word];
				}
				else
				{
					keywordCode = keywords[word.ToUpper(culture)];
					if ((options & ParseOptions.LowerCase) != 0)
						word = word.ToLower(culture);
				}

				// ExtraValue carries the keyword code, or 0 for a plain identifier.
				TokenKind kind = TokenKind.KEYWORD;
				if (keywordCode == null)
				{
					keywordCode = 0;
					kind = TokenKind.IDENTIFIER;
				}
				return new ScannedToken(kind, word, (int)keywordCode, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			}

			// symbols, longest match first
			string symbol = PeekString(operatorMaxLength);
			int symbolLength = symbol.Length;
			while (symbolLength > 0)
			{
				object symbolCode = resolver == null ? symbols[symbol] : resolver(symbol);
				if (symbolCode != null)
				{
					Skip(symbolLength);
					return new ScannedToken(TokenKind.SYMBOL, symbol, (int)symbolCode, tokenStart, position, lineStart, line, nextLineStart, nextLine);
				}
				symbolLength--;
				symbol = symbol.Substring(0, symbolLength);
			}

			// If no symbol matches, the single character becomes a CHAR token.
			return new ScannedToken(TokenKind.CHAR, ReadChar(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
		}

		/// <summary>
		/// A "\r\n" pair counts as one break: the "\n" is consumed and ch becomes the character
		/// after it. A lone "\r" also counts as a break.
		/// </summary>
		private bool IsNewLine(ref char ch)
		{
			if (ch == '\n')
				return true;
			if (ch == '\r')
			{
				if (PeekChar() == '\n')
				{
					Skip(1);
					ch = PeekChar();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the text up to the first of the given terminators and returns it as one token.
		/// </summary>
		public Token ReadUntilAny(params string[] terminators)
		{
			if (text == null)
				return Token.EndOfFileToken;

			previousToken = currentToken;
			// A cached peek would begin at the wrong place after this read, so it is dropped.
			peekedToken = null;
			int lineStart = currentToken.GetStartLine();
			int line = currentToken.GetEndLine();
			int nextLineStart = lineStart;
			int nextLine = line;
			if (reader == null)
				bufferPos = position = currentToken.endOffset;
			int tokenStart = position;
			valueStart = bufferPos;
			valueTrim = 0;
			valueBuilder = null;

			char ch = PeekChar();
			if (ch == EndOfInput && IsAtEnd())
			{
				if (reader != null)
					reader.Close();
				return new ScannedToken(TokenKind.EOF, "", 0, tokenStart, tokenStart, lineStart, line, nextLineStart, nextLine);
			}

			while (true)
			{
				bool found = false;
				foreach (string terminator in terminators)
				{
					if (LookingAt(terminator))
					{
						found = true;
						break;
					}
				}
				if (found)
					break;

				ch = ReadChar();
				if (IsNewLine(ref ch))
				{
					nextLine++;
					nextLineStart = position;
				}
				else if (ch == EndOfInput && IsAtEnd())
				{
					break;
				}
				if (valueBuilder != null)
					valueBuilder.Append(ch);
			}

			currentToken = new ScannedToken(TokenKind.SYMBOL, GetValue(), 0, tokenStart, position, lineStart, line, nextLineStart, nextLine);
			return currentToken;
		}

		public Token PeekNextToken()
		{
			// The result is cached, so repeated peeks scan only once and the next Advance returns
			// it.
			if (peekedToken == null)
				peekedToken = ScanNext(currentToken);
			return peekedToken;
		}

		/// <summary>
		/// Leaves currentToken and peekedToken unchanged. In string mode, a later Advance rewinds
		/// to the current token's end anyway.
		/// </summary>
		public Token ScanFrom(Token token)
		{
			return ScanNext(token);
		}

		public Token GetCurrentToken()
		{
			return currentToken;
		}

		public bool IsEmpty()
		{
			return text == null;
		}

		public string GetText()
		{
			// In reader mode text holds only a window, so an empty string is returned.
			if (reader != null)
				return "";
			return text;
		}

		/// <summary>
		/// Switches to string mode; SetReader switches back and triggers a fresh first read.
		/// </summary>
		public void SetText(string value)
		{
			text = value;
			reader = null;
			Reset();
		}

		public TextReader GetReader()
		{
			return reader;
		}

		public void SetReader(TextReader value)
		{
			reader = value;
			text = null;
			Reset();
		}

		public string GetQuoteChars()
		{
			return new string(quoteChars);
		}

		public void SetQuoteChars(string value)
		{
			quoteChars = value.ToCharArray();
		}

		public int GetOperatorMaxLength()
		{
			return operatorMaxLength;
		}

		public void SetOperatorMaxLength(int value)
		{
			operatorMaxLength = value;
		}

		public Hashtable GetKeywordTable()
		{
			return keywords;
		}

		public Hashtable GetSymbolTable()
		{
			return symbols;
		}

		public VariableResolver GetVariableResolver()
		{
			return resolver;
		}

		public void SetVariableResolver(VariableResolver value)
		{
			resolver = value;
		}

		public PrefixPredicate GetCommentMatcher()
		{
			return commentMatcher;
		}

		public void SetCommentMatcher(PrefixPredicate value)
		{
			commentMatcher = value;
		}

		public char[] GetCustomIdentifierChars()
		{
			// '\0' marks an unused slot, so the returned array lists only the characters that are
			// set.
			if (customIdentifierChar1 == 0 && customIdentifierChar2 == 0)
				return new char[0];
			if (customIdentifierChar2 == 0)
				return new char[] { customIdentifierChar1 };
			return new char[] { customIdentifierChar1, customIdentifierChar2 };
		}

		public void SetCustomIdentifierChars(char[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			// Up to two characters are accepted; an empty array clears both slots.
			switch (value.Length)
			{
				case 0:
					customIdentifierChar1 = '\0';
					customIdentifierChar2 = '\0';
					return;
				case 1:
					customIdentifierChar1 = value[0];
					customIdentifierChar2 = '\0';
					return;
				case 2:
					customIdentifierChar1 = value[0];
					customIdentifierChar2 = value[1];
					return;
				default:
					throw new ArgumentException("Lexer does not support more than two custom identifier chars.", "value");
			}
		}

		public string GetStringQuote()
		{
			return stringQuote.ToString();
		}

		public void SetStringQuote(string value)
		{
			if (value == null || value == string.Empty)
			{
				stringQuote = EndOfInput;
				return;
			}
			stringQuote = value[0];
		}

		public string GetSecondaryQuote()
		{
			return secondaryQuote.ToString();
		}

		public void SetSecondaryQuote(string value)
		{
			if (value == null || value == string.Empty)
			{
				secondaryQuote = EndOfInput;
				return;
			}
			secondaryQuote = value[0];
		}

		public string GetAltQuote()
		{
			return altQuote.ToString();
		}

		public void SetAltQuote(string value)
		{
			if (value == null || value == string.Empty)
			{
				altQuote = EndOfInput;
				return;
			}
			altQuote = value[0];
		}

		public string[] GetLineCommentMarkers()
		{
			return lineCommentMarkers;
		}

		public void SetLineCommentMarkers(string[] value)
		{
			// The array replaces the current markers, and each entry is tried in array order.
			lineCommentMarkers = value;
		}

		public string GetBlockCommentStart()
		{
			return blockCommentStart;
		}

		public void SetBlockCommentStart(string value)
		{
			blockCommentStart = value;
		}

		public string GetBlockCommentEnd()
		{
			return blockCommentEnd;
		}

		public void SetBlockCommentEnd(string value)
		{
			blockCommentEnd = value;
		}

		public string GetDecimalSeparator()
		{
			return decimalSeparator;
		}

		public void SetDecimalSeparator(string value)
		{
			// Also decides whether numbers are converted with invariant or current-culture rules.
			decimalSeparator = value;
		}
	}
}
