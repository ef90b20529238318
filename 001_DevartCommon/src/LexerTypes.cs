using System.Collections;

namespace Devart.Common
{
	/// <summary>
	/// Kind of a token that SqlLexer returns.
	/// </summary>
	internal enum TokenKind
	{
		UNKNOWN,
		EOF,
		WHITESPACE,
		COMMENT,
		STRING,
		IDENTIFIER,
		KEYWORD,
		NUMERIC,
		ALPHANUMERIC,
		SYMBOL,
		CHAR
	}

	/// <summary>
	/// Switches that change how SqlLexer splits and returns text.
	/// </summary>
	[System.Flags]
	internal enum ParseOptions
	{
		SkipWhiteSpace					= 0x0001,
		SkipComments					= 0x0002,
		SplitLines						= 0x0004,
		NoValues						= 0x0008,
		NoStringValues					= 0x0010,
		KeepStringQuotes				= 0x0020,
		KeepIdentifierQuotes			= 0x0040,
		DoubledStringQuotes				= 0x0080,
		DoubledIdentifierQuotes			= 0x0100,
		BackslashEscapes				= 0x0200,
		AlternativeQuoting				= 0x0400,
		UpperCase						= 0x0800,
		LowerCase						= 0x1000,
		HyphenInIdentifiers				= 0x2000,
		SuffixedNumbersAsIdentifiers	= 0x4000
	}

	/// <summary>
	/// Looks a symbol up in place of the lexer's symbol table: returns its code as a boxed int, or
	/// null when the text is no symbol.
	/// </summary>
	internal delegate object VariableResolver(string symbol);

	/// <summary>
	/// Decides whether a line comment marker, followed by the given char, starts a comment.
	/// </summary>
	internal delegate bool PrefixPredicate(string marker, char next);

	/// <summary>
	/// The symbol and keyword tables a lexer uses when none are given.
	/// </summary>
	internal static class LexerDefaults
	{
		public static readonly Hashtable Symbols = SqlTokenCodes.SymbolCodes;
		public static readonly Hashtable Keywords = SqlTokenCodes.KeywordCodes;
	}

	/// <summary>
	/// A token read by SqlLexer. Besides the line where it begins, it keeps the line where reading
	/// stopped after it, so the scan of the next token goes on counting lines from there.
	/// </summary>
	internal class ScannedToken : Token
	{
		private readonly int nextLineStart;
		private readonly int nextLine;

		public ScannedToken(TokenKind kind, object value, int extraValue, int startOffset, int endOffset, int startLine, int endLine, int nextLineStart, int nextLine)
			: base(kind, value, extraValue, startOffset, endOffset, startLine, endLine)
		{
			this.nextLineStart = nextLineStart;
			this.nextLine = nextLine;
		}

		/// <summary>
		///	Returns the position at which the line where the token ends begins.
		/// </summary>
		public override int GetStartLine() { return nextLineStart; }
		/// <summary>
		///	Returns the index of the line where the token ends.
		/// </summary>
		public override int GetEndLine() { return nextLine; }
	}
}
