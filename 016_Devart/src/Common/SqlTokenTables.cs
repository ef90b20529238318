/*
 * Maps SQL punctuation and keywords to integer token codes through two case-insensitive lookup
 * tables that the static constructor fills once. Each named constant has exactly one table entry
 * holding the same value. Symbols use 1001–1010 and keywords use 2001–2035, so a code read from a
 * table can be compared directly with the constants. A lookup returns the code boxed as an object,
 * or null for text that is neither a listed symbol nor a listed keyword.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security;

namespace Devart.Common
{
    internal class SqlTokenTables
    {
        /// <summary>
        /// Maps single-character punctuation strings to codes 1001–1010; the values are boxed ints,
        /// so a reader must unbox them.
        /// </summary>
        public static Hashtable SymbolTokens;
        /// <summary>
        /// Maps keyword text to codes 2001–2035 regardless of letter case, so "select", "Select"
        /// and "SELECT" all yield 2028. Multi-word clauses are not keys: ORDER BY resolves as ORDER
        /// (2003) followed by BY (2004).
        /// </summary>
        public static Hashtable KeywordTokens;
        /// <summary>
        /// Symbol codes; each must equal the value stored for its character in SymbolTokens.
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
        /// <summary>
        /// Keyword codes start at 2001, apart from the symbol range, and each must equal the value
        /// stored for its word in KeywordTokens.
        /// </summary>
        public const int FromToken = 2001;
        public const int WhereToken = 2002;
        public const int OrderToken = 2003;
        public const int ByToken = 2004;
        public const int GroupToken = 2005;
        public const int UnionToken = 2006;
        public const int AsToken = 2007;
        public const int AllToken = 2008;
        public const int DistinctToken = 2009;
        public const int UniqueToken = 2010;
        public const int OnToken = 2011;
        public const int InnerToken = 2012;
        public const int LeftToken = 2013;
        public const int RightToken = 2014;
        public const int OuterToken = 2015;
        public const int JoinToken = 2016;
        public const int CrossToken = 2017;
        public const int NullToken = 2018;
        public const int OrToken = 2019;
        public const int AndToken = 2020;
        public const int IntoToken = 2021;
        public const int HavingToken = 2022;
        public const int FullToken = 2023;
        public const int UsingToken = 2024;
        public const int AlterToken = 2025;
        public const int CreateToken = 2026;
        public const int DropToken = 2027;
        public const int SelectToken = 2028;
        public const int InsertToken = 2029;
        public const int DeleteToken = 2030;
        public const int UpdateToken = 2031;
        public const int WithToken = 2032;
        public const int TruncateToken = 2033;
        public const int CommitToken = 2034;
        public const int RollbackToken = 2035;

        /// <summary>
        /// Runs once, before the first access to SymbolTokens or KeywordTokens, so both tables are
        /// full by the time a caller reads them.
        /// </summary>
        static SqlTokenTables()
        {
            // An ordinal case-insensitive comparer makes matching independent of the current
            // culture. Add throws on a key that differs from an existing one only in case, so each
            // word can be listed only once.
            SqlTokenTables.SymbolTokens = new Hashtable((IEqualityComparer)StringComparer.OrdinalIgnoreCase);
            SqlTokenTables.KeywordTokens = new Hashtable((IEqualityComparer)StringComparer.OrdinalIgnoreCase);
            SqlTokenTables.SymbolTokens.Add((object)"*", (object)1001);
            SqlTokenTables.SymbolTokens.Add((object)"=", (object)1002);
            SqlTokenTables.SymbolTokens.Add((object)":", (object)1003);
            SqlTokenTables.SymbolTokens.Add((object)",", (object)1004);
            SqlTokenTables.SymbolTokens.Add((object)"-", (object)1005);
            SqlTokenTables.SymbolTokens.Add((object)".", (object)1006);
            SqlTokenTables.SymbolTokens.Add((object)"/", (object)1007);
            // The parentheses are added open-then-close while their codes run 1009 then 1008,
            // matching OpenParenToken and CloseParenToken.
            SqlTokenTables.SymbolTokens.Add((object)"(", (object)1009);
            SqlTokenTables.SymbolTokens.Add((object)")", (object)1008);
            SqlTokenTables.SymbolTokens.Add((object)";", (object)1010);
            // Insertion order has no effect on lookups; what matters is that each value equals its
            // named constant.
            SqlTokenTables.KeywordTokens.Add((object)"SELECT", (object)2028);
            SqlTokenTables.KeywordTokens.Add((object)"INSERT", (object)2029);
            SqlTokenTables.KeywordTokens.Add((object)"DELETE", (object)2030);
            SqlTokenTables.KeywordTokens.Add((object)"UPDATE", (object)2031);
            SqlTokenTables.KeywordTokens.Add((object)"WITH", (object)2032);
            SqlTokenTables.KeywordTokens.Add((object)"TRUNCATE", (object)2033);
            SqlTokenTables.KeywordTokens.Add((object)"COMMIT", (object)2034);
            SqlTokenTables.KeywordTokens.Add((object)"ROLLBACK", (object)2035);
            SqlTokenTables.KeywordTokens.Add((object)"ALTER", (object)2025);
            SqlTokenTables.KeywordTokens.Add((object)"CREATE", (object)2026);
            SqlTokenTables.KeywordTokens.Add((object)"DROP", (object)2027);
            SqlTokenTables.KeywordTokens.Add((object)"FROM", (object)2001);
            SqlTokenTables.KeywordTokens.Add((object)"WHERE", (object)2002);
            SqlTokenTables.KeywordTokens.Add((object)"ORDER", (object)2003);
            SqlTokenTables.KeywordTokens.Add((object)"BY", (object)2004);
            SqlTokenTables.KeywordTokens.Add((object)"GROUP", (object)2005);
            SqlTokenTables.KeywordTokens.Add((object)"UNION", (object)2006);
            SqlTokenTables.KeywordTokens.Add((object)"AS", (object)2007);
            SqlTokenTables.KeywordTokens.Add((object)"ALL", (object)2008);
            SqlTokenTables.KeywordTokens.Add((object)"DISTINCT", (object)2009);
            SqlTokenTables.KeywordTokens.Add((object)"UNIQUE", (object)2010);
            SqlTokenTables.KeywordTokens.Add((object)"INNER", (object)2012);
            SqlTokenTables.KeywordTokens.Add((object)"FULL", (object)2023);
            SqlTokenTables.KeywordTokens.Add((object)"LEFT", (object)2013);
            SqlTokenTables.KeywordTokens.Add((object)"RIGHT", (object)2014);
            SqlTokenTables.KeywordTokens.Add((object)"OUTER", (object)2015);
            SqlTokenTables.KeywordTokens.Add((object)"CROSS", (object)2017);
            SqlTokenTables.KeywordTokens.Add((object)"JOIN", (object)2016);
            SqlTokenTables.KeywordTokens.Add((object)"NULL", (object)2018);
            SqlTokenTables.KeywordTokens.Add((object)"OR", (object)2019);
            SqlTokenTables.KeywordTokens.Add((object)"ON", (object)2011);
            SqlTokenTables.KeywordTokens.Add((object)"AND", (object)2020);
            SqlTokenTables.KeywordTokens.Add((object)"INTO", (object)2021);
            SqlTokenTables.KeywordTokens.Add((object)"HAVING", (object)2022);
            SqlTokenTables.KeywordTokens.Add((object)"USING", (object)2024);
        }
    }
}
