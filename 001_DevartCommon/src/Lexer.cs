using System.Collections;
 
namespace Devart.Common
{
	/// <summary>
	/// Symbol definition.
	/// </summary>
	internal class SqlTokenCodes
	{
		/// <summary>
		/// Symbol codes start at 1001 and keyword codes at 2001, so a code alone tells which table
		/// it came from. A symbol table given to SqlLexer treats values from 10001 up as lexer
		/// settings, so these codes must stay below that.
		/// </summary>
		public const int Asterisk		= 1001;
		public const int Equal			= 1002;
		public const int Colon			= 1003;
		public const int Comma			= 1004;
		public const int Minus			= 1005;
		public const int Dot			= 1006;
		public const int Slash			= 1007;
		public const int CloseParen		= 1008;
		public const int OpenParen		= 1009;
		public const int Semicolon		= 1010;

		public const int From			= 2001;
		public const int Where			= 2002;
		public const int Order			= 2003;
		public const int By				= 2004;
		public const int Group			= 2005;
		public const int Union			= 2006;
		public const int As				= 2007;
		public const int All			= 2008;
		public const int Distinct		= 2009;
		public const int Unique			= 2010;
		public const int On				= 2011;
		public const int Inner			= 2012;
		public const int Left			= 2013;
		public const int Right			= 2014;
		public const int Outer			= 2015;
		public const int Join			= 2016;
		public const int Cross			= 2017;
		public const int Null			= 2018;
		public const int Or				= 2019;
		public const int And			= 2020;
		public const int Into			= 2021;
		public const int Having			= 2022;
		public const int Full			= 2023;
		public const int Using			= 2024;
		public const int Alter			= 2025;
		public const int Create			= 2026;
		public const int Drop			= 2027;
		public const int Select			= 2028;
		public const int Insert			= 2029;
		public const int Delete			= 2030;
		public const int Update			= 2031;
		public const int With			= 2032;
		public const int Truncate		= 2033;
		public const int Commit			= 2034;
		public const int Rollback		= 2035;


		/// <summary>
		/// Both tables compare keys by ordinal and ignore case, so "select" and "SELECT" find the
		/// same entry. Hashtable.Add throws on a duplicate key, so each word may be added only
		/// once.
		/// </summary>
		public static Hashtable SymbolCodes = new Hashtable( System.StringComparer.OrdinalIgnoreCase );
		public static Hashtable KeywordCodes = new Hashtable( System.StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// Runs once, before either table is first used. An exception here, such as a duplicate
		/// key, makes the whole type unusable.
		/// </summary>
		static SqlTokenCodes()
		{
			SymbolCodes.Add( "*", Asterisk	);
			SymbolCodes.Add( "=", Equal		);
			SymbolCodes.Add( ":", Colon		);
			SymbolCodes.Add( ",", Comma		);
			SymbolCodes.Add( "-", Minus		);
			SymbolCodes.Add( ".", Dot		);
			SymbolCodes.Add( "/", Slash		);
			SymbolCodes.Add( "(", OpenParen	);
			SymbolCodes.Add( ")", CloseParen	);
			SymbolCodes.Add( ";", Semicolon	);

			KeywordCodes.Add( "SELECT"		, Select		);
			KeywordCodes.Add( "INSERT"		, Insert		);
			KeywordCodes.Add( "DELETE"		, Delete		);
			KeywordCodes.Add( "UPDATE"		, Update		);
			KeywordCodes.Add( "WITH"		, With			);

			KeywordCodes.Add( "TRUNCATE"	, Truncate		);
			KeywordCodes.Add( "COMMIT"		, Commit		);
			KeywordCodes.Add( "ROLLBACK"	, Rollback		);

			KeywordCodes.Add( "ALTER"		, Alter			);
			KeywordCodes.Add( "CREATE"		, Create		);
			KeywordCodes.Add( "DROP"		, Drop			);

			KeywordCodes.Add( "FROM"		, From			);
			KeywordCodes.Add( "WHERE"		, Where			);
			KeywordCodes.Add( "ORDER"		, Order			);
			KeywordCodes.Add( "BY"			, By			);
			KeywordCodes.Add( "GROUP"		, Group			);
			KeywordCodes.Add( "UNION"		, Union			);
			KeywordCodes.Add( "AS"			, As			);
			KeywordCodes.Add( "ALL"			, All			);
			KeywordCodes.Add( "DISTINCT"	, Distinct		);
			KeywordCodes.Add( "UNIQUE"		, Unique		);
			KeywordCodes.Add( "INNER"		, Inner			);
			KeywordCodes.Add( "FULL"		, Full			);
			KeywordCodes.Add( "LEFT"		, Left			);
			KeywordCodes.Add( "RIGHT"		, Right			);
			KeywordCodes.Add( "OUTER"		, Outer			);
			KeywordCodes.Add( "CROSS"		, Cross			);
			KeywordCodes.Add( "JOIN"		, Join			);
			KeywordCodes.Add( "NULL"		, Null			);
			KeywordCodes.Add( "OR"			, Or			);
			KeywordCodes.Add( "ON"			, On			);
			KeywordCodes.Add( "AND"			, And			);
			KeywordCodes.Add( "INTO"		, Into			);
			KeywordCodes.Add( "HAVING"		, Having		);
			KeywordCodes.Add( "USING"		, Using			);
		}
	}

	/// <summary>
	/// Basic Lexeme class.
	/// </summary>
	internal class Token
	{
		/// <summary>
		/// Indicates type of lexeme.
		/// </summary>
		public readonly TokenKind	Kind;
        /// <summary>
        /// Indicates type of castomized type of lexem.
        /// </summary>
        public readonly int ExtraValue;
		/// <summary>
		/// Value of lexeme.
		/// </summary>
		public readonly object Value;
		/// <summary>
		/// Strart position of lexeme.
		/// </summary>
		public readonly int startOffset;
		/// <summary>
		/// End position of lexeme.
		/// </summary>
		public readonly int endOffset;
		/// <summary>
		/// Position at which the line of the token begins.
		/// </summary>
		public readonly int StartLine;
		/// <summary>
		/// Line index of the token.
		/// </summary>
		public readonly int EndLine;

		/// <summary>
		/// Initialize a new instance of the <see cref="Token"/> class from the
		/// specified lexeme type, actual value, customized type, start position,
		/// end position, line start position and line index.
		/// </summary>
		public Token(TokenKind kind, object value, int extraValue, int startOffset, int endOffset, int startLine, int endLine)
		{
			this.Kind		= kind;
			this.Value		= value;
			this.ExtraValue = extraValue;
			this.startOffset	= startOffset;
			this.endOffset	= endOffset;
			this.StartLine	= startLine;
			this.EndLine	= endLine;
		}

		/// <summary>
		/// Returns a string representation of Lexeme.
		/// </summary>
		public override string ToString() 
		{
			// A null value, as on the end-of-file token, gives an empty string, so any token can
			// be printed.
			if(Value == null)
				return string.Empty;
			return Value.ToString();
		}

		/// <summary>
		///	Returns the column index of the first character of the token.
		/// </summary>
		public int GetColumn() { return startOffset - StartLine; }
		/// <summary>
		///	Returns the position at which the line of the token begins.
		/// </summary>
		public virtual int GetStartLine() { return StartLine; }
		/// <summary>
		///	Returns the line index of the token.
		/// </summary>
		public virtual int GetEndLine() { return EndLine; }
		/// <summary>
		///	Returns the text length from the start of the line to the end of the token.
		/// </summary>
		public virtual int GetLength() { return endOffset - StartLine; }

		public static Token Empty		= new Token( TokenKind.UNKNOWN, "", 0, 0, 0, 0, 0 );
		/// <summary>
		/// Value is null here, so ToString gives an empty string.
		/// </summary>
		public static Token EndOfFileToken		= new Token( TokenKind.EOF, null, 0, 0, 0, 0, 0 );
	}
}
