using System;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// What the lexer leaves as written. Quoted identifiers keep their quotes unless
  /// FullTokenWithoutQuote is set; the No* flags say that escapes ({fn ...}, braces) and
  /// identifiers are not rewritten, which this lexer never does.
  /// </summary>
  [Flags]
  internal enum LexerBehavior
  {
    None = 0,
    FullTokenWithoutQuote = 1,
    NoFuncTranslate = 2,
    NoBraceReplace = 4,
    NoIdentReplace = 8,
  }

  /// <summary>Invalid is also the type of the token past the end of the text.</summary>
  internal enum TokenType
  {
    Invalid,
    Name,
    String,
    Number,
    Symbol,
  }

  internal class LexerToken
  {
    private readonly TokenType type;
    private readonly string text;

    public LexerToken(TokenType type, string text)
    {
      this.type = type;
      this.text = text;
    }

    public TokenType Type { get { return type; } }

    public object Value { get { return text; } }

    public override string ToString()
    {
      return text;
    }
  }

  /// <summary>
  /// Splits an expression into names (letters, digits, '_', or anything between IdentQuoteBegin
  /// and IdentQuoteEnd), strings between StringQuote marks (a doubled mark stands for one),
  /// numbers and one-character symbols; white space only separates tokens.
  /// </summary>
  internal class Lexer
  {
    private readonly string text;
    private readonly LexerBehavior behavior;
    private int position;
    private LexerToken current = new LexerToken(TokenType.Invalid, string.Empty);

    public Lexer(string text, LexerBehavior behavior)
    {
      this.text = text ?? string.Empty;
      this.behavior = behavior;
    }

    public string IdentQuoteBegin = "\"";
    public string IdentQuoteEnd = "\"";
    public string StringQuote = "'";

    public LexerToken Current { get { return current; } }

    public LexerToken GetNextToken()
    {
      while (position < text.Length && char.IsWhiteSpace(text[position]))
        position++;
      if (position >= text.Length)
        return current = new LexerToken(TokenType.Invalid, string.Empty);
      int start = position;
      char ch = text[position];
      if (IsAt(IdentQuoteBegin))
      {
        int end = text.IndexOf(IdentQuoteEnd, position + IdentQuoteBegin.Length, StringComparison.Ordinal);
        position = end < 0 ? text.Length : end + IdentQuoteEnd.Length;
        string name = (behavior & LexerBehavior.FullTokenWithoutQuote) != 0
          ? text.Substring(start + IdentQuoteBegin.Length, (end < 0 ? text.Length : end) - start - IdentQuoteBegin.Length)
          : text.Substring(start, position - start);
        return current = new LexerToken(TokenType.Name, name);
      }
      if (IsAt(StringQuote))
      {
        StringBuilder value = new StringBuilder();
        position += StringQuote.Length;
        while (position < text.Length)
        {
          if (IsAt(StringQuote))
          {
            position += StringQuote.Length;
            if (!IsAt(StringQuote))
              break;
          }
          value.Append(text[position++]);
        }
        return current = new LexerToken(TokenType.String, value.ToString());
      }
      if (char.IsLetter(ch) || ch == '_')
      {
        while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
          position++;
        return current = new LexerToken(TokenType.Name, text.Substring(start, position - start));
      }
      if (char.IsDigit(ch))
      {
        while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
          position++;
        return current = new LexerToken(TokenType.Number, text.Substring(start, position - start));
      }
      position++;
      return current = new LexerToken(TokenType.Symbol, ch.ToString());
    }

    private bool IsAt(string mark)
    {
      return !string.IsNullOrEmpty(mark) && string.CompareOrdinal(text, position, mark, 0, mark.Length) == 0;
    }
  }
}
