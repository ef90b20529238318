using System.Collections;
using System.Collections.Generic;
using System.IO;
using Devart.Common;
using Xunit;

namespace Security.Tests.P001
{
	public class SqlLexerTests
	{
		static List<Token> All(SqlLexer lexer)
		{
			var tokens = new List<Token>();
			for (Token t = lexer.Advance(); t.Kind != TokenKind.EOF; t = lexer.Advance())
				tokens.Add(t);
			return tokens;
		}

		static string Show(IEnumerable<Token> tokens)
		{
			var parts = new List<string>();
			foreach (Token t in tokens)
				parts.Add(t.Kind + ":" + t);
			return string.Join("|", parts);
		}

		[Fact]
		public void TokenisesStatementWithDoubledQuoteIdentifierAndLineComment()
		{
			var lexer = new SqlLexer("SELECT 'it''s', name -- note\nFROM t", ParseOptions.SkipWhiteSpace | ParseOptions.DoubledStringQuotes);
			List<Token> tokens = All(lexer);
			Assert.Equal("KEYWORD:SELECT|STRING:it's|SYMBOL:,|IDENTIFIER:name|COMMENT:-- note\n|KEYWORD:FROM|IDENTIFIER:t", Show(tokens));
			Assert.Equal(SqlTokenCodes.Select, tokens[0].ExtraValue);
			Assert.Equal(SqlTokenCodes.Comma, tokens[2].ExtraValue);
			// FROM stands at the start of the second line.
			Assert.Equal(1, tokens[5].EndLine);
			Assert.Equal(0, tokens[5].GetColumn());
		}

		[Fact]
		public void QuotesFollowTheirOptions()
		{
			// Without DoubledStringQuotes the doubled quote ends the string.
			Assert.Equal("STRING:it|STRING:s", Show(All(new SqlLexer("'it''s'", ParseOptions.SkipWhiteSpace))));
			Assert.Equal("STRING:'it's'", Show(All(new SqlLexer("'it''s'", ParseOptions.KeepStringQuotes | ParseOptions.DoubledStringQuotes))));
			Assert.Equal("IDENTIFIER:a \"b\"", Show(All(new SqlLexer("\"a \"\"b\"\"\"", ParseOptions.DoubledIdentifierQuotes))));
			// q'[...]' strings end only at the closing bracket followed by the quote.
			Assert.Equal("IDENTIFIER:q|STRING:[it's]", Show(All(new SqlLexer("q'[it's]'", ParseOptions.AlternativeQuoting))));
			Assert.Equal("STRING:a\\'b", Show(All(new SqlLexer("'a\\'b'", ParseOptions.BackslashEscapes))));
		}

		[Fact]
		public void NumbersWordsAndComments()
		{
			var lexer = new SqlLexer("1.5 2e+10 7. /* c */ Ab_1", ParseOptions.SkipWhiteSpace | ParseOptions.SkipComments | ParseOptions.UpperCase);
			lexer.SetDecimalSeparator(".");
			List<Token> tokens = All(lexer);
			Assert.Equal("NUMERIC:1.5|ALPHANUMERIC:2e+10|NUMERIC:7|SYMBOL:.|IDENTIFIER:AB_1", Show(tokens));
			Assert.Equal(1.5m, tokens[0].Value);
			Assert.Equal("WHITESPACE: |COMMENT:/* c */|WHITESPACE: |CHAR:?", Show(All(new SqlLexer(" /* c */ ?", default(ParseOptions)))));
		}

		[Fact]
		public void SymbolTableEntriesConfigureTheLexer()
		{
			var symbols = new Hashtable { { "<>", 1 }, { "<", 2 }, { ":", 10008 }, { "#", 10005 } };
			var lexer = new SqlLexer("a<>:p1 < b # rest\nc", symbols, new Hashtable(), ParseOptions.SkipWhiteSpace | ParseOptions.SkipComments);
			lexer.SetCustomIdentifierChars(new char[0]);
			Assert.Equal("IDENTIFIER:a|SYMBOL:<>|IDENTIFIER:p1|SYMBOL:<|IDENTIFIER:b|IDENTIFIER:c", Show(All(lexer)));
		}

		[Fact]
		public void ReaderKeepsTokensThatCrossTheBufferWindow()
		{
			string text = new string(' ', 8180) + "'" + new string('x', 30) + "' tail";
			var lexer = new SqlLexer(new StringReader(text), ParseOptions.SkipWhiteSpace);
			List<Token> tokens = All(lexer);
			Assert.Equal("STRING:" + new string('x', 30) + "|IDENTIFIER:tail", Show(tokens));
		}

		[Fact]
		public void TakesTheTextBetweenAMarkAndAToken()
		{
			var lexer = new SqlLexer("BEGIN x := 1; END", ParseOptions.SkipWhiteSpace);
			lexer.Advance();
			lexer.MarkValueStart();
			Token t;
			do t = lexer.Advance(); while (t.ToString() != "END");
			// Whitespace skipped after the mark is left out; the text ends where END begins.
			Assert.Equal("x := 1; ", lexer.ExtractTextBefore(t));
		}
	}
}
