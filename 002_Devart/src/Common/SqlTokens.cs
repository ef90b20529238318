/*
 * Maps SQL punctuation and keyword text to integer token codes through two static Hashtables,
 * which the static constructor fills once before first use. Both tables compare keys with
 * OrdinalIgnoreCase, so "select", "Select" and "SELECT" all find 2028. Punctuation codes run from
 * 1001 to 1010 and keyword codes from 2001 to 2035, and every constant declared here is registered
 * exactly once.
 */
using System;
using System.Collections;

namespace Devart.Common
{
	internal class SqlTokens
	{
		/// <summary>
		/// Values are boxed ints, so a lookup needs a cast, and a missing key returns null rather
		/// than throwing. Only single-character punctuation is present, so texts such as "--" or
		/// "&lt;=" are not found.
		/// </summary>
		public static Hashtable PunctuationTokens;
		public static Hashtable KeywordTokens;
		/// <summary>
		/// Punctuation codes start at 1001 and keyword codes at 2001, so the two ranges never
		/// overlap and a code alone tells which table it came from.
		/// </summary>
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
		public const int OnKeyword = 2011;
		public const int InnerKeyword = 2012;
		public const int LeftKeyword = 2013;
		public const int RightKeyword = 2014;
		public const int OuterKeyword = 2015;
		public const int JoinKeyword = 2016;
		public const int CrossKeyword = 2017;
		public const int NullKeyword = 2018;
		public const int OrKeyword = 2019;
		public const int AndKeyword = 2020;
		public const int IntoKeyword = 2021;
		public const int HavingKeyword = 2022;
		public const int FullKeyword = 2023;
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

		/// <summary>
		/// Hashtable.Add throws on a repeated key, and under the case-insensitive comparer keys
		/// that differ only in case also collide, so adding a second spelling of an existing word
		/// would make type initialization fail. Insertion order does not matter, because each code
		/// comes from its constant.
		/// </summary>
		static SqlTokens()
		{
			PunctuationTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
			KeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);

			PunctuationTokens.Add("*", AsteriskToken);
			PunctuationTokens.Add("=", EqualsToken);
			PunctuationTokens.Add(":", ColonToken);
			PunctuationTokens.Add(",", CommaToken);
			PunctuationTokens.Add("-", MinusToken);
			PunctuationTokens.Add(".", DotToken);
			PunctuationTokens.Add("/", SlashToken);
			PunctuationTokens.Add("(", OpenParenToken);
			PunctuationTokens.Add(")", CloseParenToken);
			PunctuationTokens.Add(";", SemicolonToken);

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
	}
}
