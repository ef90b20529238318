/*
 * Maps SQL symbol and keyword text to integer token codes. The static constructor fills two
 * Hashtables that compare keys with StringComparer.OrdinalIgnoreCase, so "select", "Select" and
 * "SELECT" all find 2028. Symbols use 1001–1010 and keywords use 2001–2035, so the range of a code
 * shows which table it came from. Every constant declared here is registered in exactly one table.
 */
using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  #region SqlTokenCodes
  internal class SqlTokenCodes
  {
    #region Fields
    /// <summary>
    /// Values are boxed ints. Looking up unregistered text returns null rather than throwing, so
    /// callers must test for null before unboxing.
    /// </summary>
    public static Hashtable SymbolTokens;
    /// <summary>
    /// Only the listed keywords are present. Any other word, such as a table name, looks up as
    /// null.
    /// </summary>
    public static Hashtable KeywordTokens;
    #endregion

    #region Constructors & Destructors

    /// <summary>
    /// Runs once before the class is first used. Hashtable.Add throws on a key already present
    /// (case-insensitively), so a repeated entry would stop the type from initializing.
    /// </summary>
    static SqlTokenCodes()
    {
      SymbolTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
      KeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);

      SymbolTokens.Add("*", AsteriskToken);
      SymbolTokens.Add("=", EqualsToken);
      SymbolTokens.Add(":", ColonToken);
      SymbolTokens.Add(",", CommaToken);
      SymbolTokens.Add("-", MinusToken);
      SymbolTokens.Add(".", DotToken);
      SymbolTokens.Add("/", SlashToken);
      // The open parenthesis has code 1009 and the close parenthesis 1008, the reverse of their
      // textual order, so compare against the named constants rather than neighbouring values.
      SymbolTokens.Add("(", OpenParenToken);

      SymbolTokens.Add(")", CloseParenToken);
      SymbolTokens.Add(";", SemicolonToken);

      // Statement keywords are added first, but insertion order has no effect on Hashtable lookup.
      KeywordTokens.Add("SELECT", SelectKeyword);
      KeywordTokens.Add("INSERT", InsertKeyword);
      KeywordTokens.Add("DELETE", DeleteKeyword);
      KeywordTokens.Add("UPDATE", UpdateKeyword);
      KeywordTokens.Add("WITH", WithKeyword);
      KeywordTokens.Add("TRUNCATE", TruncateKeyword);
      KeywordTokens.Add("COMMIT", CommitKeyword);
      KeywordTokens.Add("ROLLBACK", RollbackKeyword);

      KeywordTokens.Add("ALTER", AlterKeyword);
      KeywordTokens.Add("CREATE", CreateKeyword);
      KeywordTokens.Add("DROP", DropKeyword);

      KeywordTokens.Add("FROM", FromKeyword);
      KeywordTokens.Add("WHERE", WhereKeyword);
      KeywordTokens.Add("ORDER", OrderKeyword);
      KeywordTokens.Add("BY", ByKeyword);
      KeywordTokens.Add("GROUP", GroupKeyword);

      KeywordTokens.Add("UNION", UnionKeyword);
      KeywordTokens.Add("AS", AsKeyword);

      KeywordTokens.Add("ALL", AllKeyword);
      KeywordTokens.Add("DISTINCT", DistinctKeyword);
      KeywordTokens.Add("UNIQUE", UniqueKeyword);

      KeywordTokens.Add("INNER", InnerKeyword);
      KeywordTokens.Add("FULL", FullKeyword);
      KeywordTokens.Add("LEFT", LeftKeyword);
      KeywordTokens.Add("RIGHT", RightKeyword);
      KeywordTokens.Add("OUTER", OuterKeyword);
      KeywordTokens.Add("CROSS", CrossKeyword);
      KeywordTokens.Add("JOIN", JoinKeyword);

      KeywordTokens.Add("NULL", NullKeyword);
      KeywordTokens.Add("OR", OrKeyword);
      KeywordTokens.Add("ON", OnKeyword);
      KeywordTokens.Add("AND", AndKeyword);
      KeywordTokens.Add("INTO", IntoKeyword);
      KeywordTokens.Add("HAVING", HavingKeyword);
      KeywordTokens.Add("USING", UsingKeyword);
    }

    #endregion

    #region Constants

    /// <summary>Symbols</summary>
    public const int AsteriskToken = 1001;
    public const int EqualsToken = 1002;
    public const int ColonToken = 1003;
    public const int CommaToken = 1004;
    public const int MinusToken = 1005;
    public const int DotToken = 1006;
    public const int SlashToken = 1007;
    public const int CloseParenToken = 1008;
    public const int OpenParenToken = 1009;
    public const int SemicolonToken = 1010;

    /// <summary>Keywords</summary>
    public const int FromKeyword = 2001;
    public const int WhereKeyword = 2002;
    public const int OrderKeyword = 2003;
    public const int ByKeyword = 2004;
    public const int GroupKeyword = 2005;
    public const int UnionKeyword = 2006;
    public const int AsKeyword = 2007;
    public const int AllKeyword = 2008;
    public const int DistinctKeyword = 2009;
    public const int UniqueKeyword = 2010;
    public const int InnerKeyword = 2012;
    public const int LeftKeyword = 2013;
    public const int RightKeyword = 2014;
    public const int OuterKeyword = 2015;
    public const int JoinKeyword = 2016;
    /// <summary>
    /// 2011 is declared here out of sequence. With it, keyword codes run from 2001 to 2035 with
    /// none skipped or reused.
    /// </summary>
    public const int OnKeyword = 2011;

    public const int CrossKeyword = 2017;
    /// <summary>
    /// FullKeyword is 2023, not the number after Cross, so codes follow neither declaration order
    /// nor keyword grouping.
    /// </summary>
    public const int FullKeyword = 2023;
    public const int NullKeyword = 2018;

    public const int OrKeyword = 2019;
    public const int AndKeyword = 2020;
    public const int IntoKeyword = 2021;
    public const int HavingKeyword = 2022;
    public const int UsingKeyword = 2024;

    public const int AlterKeyword = 2025;
    public const int CreateKeyword = 2026;
    public const int DropKeyword = 2027;

    public const int SelectKeyword = 2028;
    public const int InsertKeyword = 2029;
    public const int DeleteKeyword = 2030;
    public const int UpdateKeyword = 2031;
    public const int WithKeyword = 2032;

    public const int TruncateKeyword = 2033;
    public const int CommitKeyword = 2034;
    public const int RollbackKeyword = 2035;
    #endregion
  }
  #endregion
}
