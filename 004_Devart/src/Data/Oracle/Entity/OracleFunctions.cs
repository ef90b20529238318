/*
 * Exposes Oracle SQL functions to LINQ to Entities queries. Each public static method carries a
 * DbFunction attribute naming a store function, and the query translator replaces any call it
 * finds in an expression tree with that function in the generated SQL, so the C# body never runs
 * there. Called directly in ordinary C#, every method throws a NotSupportedException built by the
 * one private helper at the end. Overloads differ by argument count or CLR type, so the C#
 * compiler picks a signature that the translator then matches to a store function of the same
 * name. The class holds no state, so no call order matters.
 */
using System;
using System.Data.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Static and stateless: every public method only marks a call for the translator. Adding a
  /// function means adding a method whose DbFunction name and parameter types match a store
  /// function, with a body that throws like the others.
  /// </summary>
  public static class OracleFunctions
  {
    /// <summary>
    /// The attribute pairs the shared store namespace with a function name, and the translator
    /// resolves that name together with the argument types. The CLR method name plays no part, so
    /// Dateinterval can differ in case from DateInterval without affecting translation.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "DateInterval")]
    public static TimeSpan? Dateinterval(DateTime? first, DateTime? second)
    {
      // This body runs only when the method is called outside a translated query, for example
      // after AsEnumerable has moved evaluation to the client, or in a unit test. It then throws
      // instead of computing a value.
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The two-argument form maps to LIKE. Its bool result lets a call stand alone as a Where
    /// predicate: Like(c.Name, "A%") keeps names beginning with A, since % matches any run of
    /// characters and _ matches exactly one.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LIKE")]
    public static bool Like(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// This three-argument overload shares the LIKE name, and the translator tells the two apart by
    /// argument count. The escape string marks the next pattern character as literal, so with
    /// escape "\" the pattern "50\%" matches only the text 50%.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LIKE")]
    public static bool Like(string value, string pattern, string escape)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// HINTS takes one string and returns bool, so like LIKE it can only be used where a bool
    /// expression is accepted, such as a Where clause.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "HINTS")]
    public static bool Hints(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// INDEX_HINT takes an index name plus a column. The fifteen overloads from here to the byte[]
    /// one differ only in the CLR type of that column, so a property of any of these types can be
    /// passed without a cast.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, string tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Each numeric width has its own overload, so the C# compiler binds the exact type. If one
    /// were removed, a column of that type would bind through implicit widening to the next wider
    /// overload (an sbyte? column would reach the short? one), and the expression tree would then
    /// carry a Convert node around the column.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, byte? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, sbyte? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, short? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, int? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, long? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, float? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, double? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, Decimal? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The date and time column types get separate overloads for DateTime?, DateTimeOffset? and
    /// TimeSpan?, because none of them converts implicitly to another.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, DateTime? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, DateTimeOffset? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, TimeSpan? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, bool? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, Guid? tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// byte[] and string are the two reference-type column overloads and accept null directly.
    /// Value-type columns go through their nullable forms.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, byte[] tableColumn)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ASCII returns the code of the first character of its argument: Ascii("Abc") gives 65. Like
    /// the other numeric results in this class it is typed Decimal?, so a NULL result arrives as
    /// null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ASCII")]
    public static Decimal? Ascii(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// INSTR gives the 1-based position of arg1 inside arg0, or 0 when arg1 is absent:
    /// Instr("banana", "an") is 2.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INSTR")]
    public static Decimal? Instr(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// arg2 is the start position. Instr("banana", "an", 3) skips the match at 2 and returns 4, and
    /// a negative start searches backwards from the end of the string.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INSTR")]
    public static Decimal? Instr(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// arg3 chooses which occurrence to report. Instr("banana", "an", 1, 2) is 4, while asking for
    /// occurrence 3 gives 0 because "an" appears only twice.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INSTR")]
    public static Decimal? Instr(string arg0, string arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The INSTRB, INSTRC, INSTR2 and INSTR4 families take the same three arities as INSTR. They
    /// count positions in bytes, complete Unicode characters, UCS-2 code units and UCS-4 code
    /// points respectively, so for multibyte text their results can differ from Instr on the same
    /// inputs.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INSTRB")]
    public static Decimal? Instrb(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTRB")]
    public static Decimal? Instrb(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTRB")]
    public static Decimal? Instrb(string arg0, string arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTRC")]
    public static Decimal? Instrc(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTRC")]
    public static Decimal? Instrc(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTRC")]
    public static Decimal? Instrc(string arg0, string arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR2")]
    public static Decimal? Instr2(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR2")]
    public static Decimal? Instr2(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR2")]
    public static Decimal? Instr2(string arg0, string arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR4")]
    public static Decimal? Instr4(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR4")]
    public static Decimal? Instr4(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "INSTR4")]
    public static Decimal? Instr4(string arg0, string arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// LENGTH counts characters, so Length("abc") gives 3. LENGTHB counts bytes, so in a multibyte
    /// character set Lengthb can exceed Length for the same value. LENGTHC, LENGTH2 and LENGTH4
    /// count in the same units as the matching INSTR variants.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LENGTH")]
    public static Decimal? Length(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LENGTHB")]
    public static Decimal? Lengthb(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LENGTHC")]
    public static Decimal? Lengthc(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LENGTH2")]
    public static Decimal? Length2(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LENGTH4")]
    public static Decimal? Length4(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CHR turns a code back into a character, so for single-byte codes it undoes ASCII: Chr(65)
    /// gives "A". The Decimal? parameter lets a numeric column or literal bind without conversion.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CHR")]
    public static string Chr(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CONCAT takes exactly two strings, so joining three needs nesting: Concat(Concat(a, b), c).
    /// Oracle treats a NULL operand here as empty, so Concat(a, null) yields a.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CONCAT")]
    public static string Concat(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// INITCAP capitalizes the first letter of each word and lowercases the rest: Initcap("hELLO
    /// world") gives "Hello World".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "INITCAP")]
    public static string Initcap(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LOWER")]
    public static string Lower(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "UPPER")]
    public static string Upper(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The NLS_ variants take an optional second string holding an NLS setting such as "NLS_SORT =
    /// ...", which governs language-specific case rules. The one-argument overloads use the
    /// session's settings.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NLS_INITCAP")]
    public static string NlsInitcap(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_INITCAP")]
    public static string NlsInitcap(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_LOWER")]
    public static string NlsLower(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_LOWER")]
    public static string NlsLower(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_UPPER")]
    public static string NlsUpper(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_UPPER")]
    public static string NlsUpper(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NLSSORT returns a collation key as raw bytes, hence byte[]. Comparing two keys orders
    /// strings by the linguistic sort named in the optional second argument rather than by binary
    /// character codes.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NLSSORT")]
    public static byte[] Nlssort(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLSSORT")]
    public static byte[] Nlssort(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// LPAD pads arg0 on the left to a total length of arg1, using blanks or, when given, the arg2
    /// string: Lpad("7", 3, "0") gives "007". If arg1 is shorter than the value, the result is cut
    /// to arg1 characters, so Lpad("abcd", 2) gives "ab".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LPAD")]
    public static string Lpad(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LPAD")]
    public static string Lpad(string arg0, Decimal? arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// RPAD mirrors LPAD on the right, repeating the pad string and cutting it off at the target
    /// length: Rpad("ab", 5, "xy") gives "abxyx".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "RPAD")]
    public static string Rpad(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "RPAD")]
    public static string Rpad(string arg0, Decimal? arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// With one argument LTRIM removes leading blanks. The second argument is a set of characters,
    /// not a substring: Ltrim("xyxzab", "xy") strips x and y in any order until it reaches z,
    /// giving "zab".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LTRIM")]
    public static string Ltrim(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LTRIM")]
    public static string Ltrim(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// RTRIM works the same way from the right: Rtrim("abxxy", "xy") gives "ab".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "RTRIM")]
    public static string Rtrim(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "RTRIM")]
    public static string Rtrim(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Only the one-argument TRIM is mapped, and it removes blanks at both ends. Trimming a
    /// character set at both ends can be done by nesting Ltrim and Rtrim with the same set.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TRIM")]
    public static string Trim(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Two-argument REPLACE deletes every occurrence of arg1: Replace("a-b-c", "-") gives "abc".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REPLACE")]
    public static string Replace(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// With arg2, each occurrence is replaced instead of deleted: Replace("a-b-c", "-", "+") gives
    /// "a+b+c".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REPLACE")]
    public static string Replace(string arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SUBSTR positions start at 1, and a position of 0 is treated as 1. A negative position counts
    /// from the end, so Substr("abcdef", -2) gives "ef".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SUBSTR")]
    public static string Substr(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// arg2 is a length, not an end index: Substr("abcdef", 2, 3) gives "bcd". A length below 1
    /// gives NULL, which arrives as null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SUBSTR")]
    public static string Substr(string arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SUBSTRB, SUBSTRC, SUBSTR2 and SUBSTR4 measure position and length in the same units as the
    /// matching INSTR and LENGTH variants. A position found by Instrb therefore belongs with
    /// Substrb rather than Substr.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SUBSTRB")]
    public static string Substrb(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTRB")]
    public static string Substrb(string arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTRC")]
    public static string Substrc(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTRC")]
    public static string Substrc(string arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTR2")]
    public static string Substr2(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTR2")]
    public static string Substr2(string arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTR4")]
    public static string Substr4(string arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SUBSTR4")]
    public static string Substr4(string arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SOUNDEX returns a four-character phonetic code, a letter plus three digits, so names that
    /// sound alike compare equal: "Robert" and "Rupert" both give "R163".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SOUNDEX")]
    public static string Soundex(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Most numeric functions from here to WIDTH_BUCKET come in pairs of Decimal? and double?
    /// overloads; BITAND pairs Decimal? with int?. Either kind of property therefore binds
    /// directly, and in every pair the declared return type is Decimal?, so a double? input yields
    /// a Decimal? in C#.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ABS")]
    public static Decimal? Abs(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ABS")]
    public static Decimal? Abs(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ACOS and ASIN return radians and accept arguments only from -1 to 1. For NUMBER arguments
    /// outside that range the database raises an error when the query runs. Acos(0) is about
    /// 1.5708.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ACOS")]
    public static Decimal? Acos(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ACOS")]
    public static Decimal? Acos(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ASIN")]
    public static Decimal? Asin(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ASIN")]
    public static Decimal? Asin(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ATAN")]
    public static Decimal? Atan(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ATAN")]
    public static Decimal? Atan(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ATAN2 takes two operands; of one, y, the result is ATAN2(y, 1), which is ATAN(y).
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ATAN")]
    public static Decimal? Atan2(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ATAN")]
    public static Decimal? Atan2(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ATAN2 takes y first and x second and uses both signs to choose the quadrant. Atan2(1, 1) is
    /// about 0.785 and Atan2(1, -1) about 2.356, where Atan(1 / -1) would give -0.785.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ATAN2")]
    public static Decimal? Atan2(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ATAN2")]
    public static Decimal? Atan2(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// COS, SIN and TAN take radians, so degrees must first be multiplied by pi / 180. Cos(0) is 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COS")]
    public static Decimal? Cos(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "COS")]
    public static Decimal? Cos(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SIN")]
    public static Decimal? Sin(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SIN")]
    public static Decimal? Sin(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TAN")]
    public static Decimal? Tan(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TAN")]
    public static Decimal? Tan(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// COSH, SINH and TANH are the hyperbolic forms. Cosh(0) is 1, and Tanh of any argument lies
    /// strictly between -1 and 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COSH")]
    public static Decimal? Cosh(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "COSH")]
    public static Decimal? Cosh(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SINH")]
    public static Decimal? Sinh(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SINH")]
    public static Decimal? Sinh(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TANH")]
    public static Decimal? Tanh(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TANH")]
    public static Decimal? Tanh(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// BITAND ANDs the bits of two integers: Bitand(12, 10) is 8, because binary 1100 and 1010
    /// share only the 1000 bit.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "BITAND")]
    public static Decimal? Bitand(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BITAND")]
    public static Decimal? Bitand(int? arg0, int? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CEIL rounds up and FLOOR rounds down to an integer, negatives included: Ceil(-2.5) is -2 and
    /// Floor(-2.5) is -3.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CEIL")]
    public static Decimal? Ceil(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "CEIL")]
    public static Decimal? Ceil(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "FLOOR")]
    public static Decimal? Floor(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "FLOOR")]
    public static Decimal? Floor(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// MOD keeps the sign of the dividend and returns arg0 unchanged when arg1 is 0: Mod(-11, 4) is
    /// -3 and Mod(7, 0) is 7.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MOD")]
    public static Decimal? Mod(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "MOD")]
    public static Decimal? Mod(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// REMAINDER rounds the quotient to the nearest integer instead of truncating it, so a result
    /// can be negative even for positive inputs. Remainder(11, 4) is 11 - 4 * 3 = -1, while Mod(11,
    /// 4) is 3.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REMAINDER")]
    public static Decimal? Remainder(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REMAINDER")]
    public static Decimal? Remainder(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// LN needs a positive argument, and it is the inverse of EXP: Ln(1) is 0.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LN")]
    public static Decimal? Ln(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LN")]
    public static Decimal? Ln(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// For LOG, arg0 is the base and arg1 the number, whereas .NET Math.Log takes the base second.
    /// Log(10, 100) is 2 and Log(2, 8) is 3.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LOG")]
    public static Decimal? Log(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LOG")]
    public static Decimal? Log(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// EXP raises e to the argument: Exp(1) is about 2.71828.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "EXP")]
    public static Decimal? Exp(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "EXP")]
    public static Decimal? Exp(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// POWER raises arg0 to arg1: Power(2, 10) is 1024. A negative base needs an integer exponent.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "POWER")]
    public static Decimal? Power(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "POWER")]
    public static Decimal? Power(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The Decimal? overload rounds to an integer with halves going away from zero, so Round(2.5)
    /// is 3 and Round(-2.5) is -3, unlike the default half-to-even mode of .NET Math.Round.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static Decimal? Round(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static Decimal? Round(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// arg1 is the number of decimal places and may be negative: Round(123.456, 1) is 123.5 and
    /// Round(123.456, -1) is 120.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static Decimal? Round(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static Decimal? Round(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TRUNC drops digits without rounding: Trunc(-2.7) is -2 and Trunc(123.456, 1) is 123.4. A
    /// negative arg1 zeroes integer digits, so Trunc(1789, -2) gives 1700.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static Decimal? Trunc(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static Decimal? Trunc(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static Decimal? Trunc(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static Decimal? Trunc(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NANVL returns arg1 when arg0 is NaN and arg0 otherwise. This lets a query replace NaN values
    /// from binary floating-point columns before they reach C#.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NANVL")]
    public static Decimal? Nanvl(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NANVL")]
    public static Decimal? Nanvl(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SIGN returns -1, 0 or 1 according to the sign of the argument: Sign(-4.2) is -1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SIGN")]
    public static Decimal? Sign(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SIGN")]
    public static Decimal? Sign(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SQRT of a negative NUMBER argument raises a database error rather than returning null.
    /// Sqrt(16) is 4.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SQRT")]
    public static Decimal? Sqrt(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SQRT")]
    public static Decimal? Sqrt(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// WIDTH_BUCKET splits the range arg1 to arg2 into arg3 equal buckets and returns the 1-based
    /// bucket of arg0. WidthBucket(25, 0, 100, 4) is 2, because each bucket is 25 wide and 25
    /// starts the second one. Values below arg1 give 0, and values at or above arg2 give arg3 + 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "WIDTH_BUCKET")]
    public static Decimal? WidthBucket(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "WIDTH_BUCKET")]
    public static Decimal? WidthBucket(double? arg0, double? arg1, double? arg2, double? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ADD_MONTHS adds arg1 months, or goes back for a negative arg1. If the start is the last day
    /// of its month, or the target month is too short, the result is the target month's last day,
    /// so the last day of January plus one month is the last day of February.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ADD_MONTHS")]
    public static DateTime? AddMonths(DateTime? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CURRENT_DATE reads the clock in the session time zone. SYSDATE below reads the database
    /// server's operating-system clock. Both return a DATE with no zone, hence DateTime?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CURRENT_DATE")]
    public static DateTime? CurrentDate()
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SYSDATE")]
    public static DateTime? Sysdate()
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CURRENT_TIMESTAMP carries the session's time zone offset and so maps to DateTimeOffset?. The
    /// optional int argument sets fractional-second precision from 0 to 9.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CURRENT_TIMESTAMP")]
    public static DateTimeOffset? CurrentTimestamp()
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "CURRENT_TIMESTAMP")]
    public static DateTimeOffset? CurrentTimestamp(int? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// LOCALTIMESTAMP is the session's current time without the offset, so it comes back as
    /// DateTime?. Its optional argument is the same precision as CurrentTimestamp's.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LOCALTIMESTAMP")]
    public static DateTime? Localtimestamp()
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "LOCALTIMESTAMP")]
    public static DateTime? Localtimestamp(int? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SYSTIMESTAMP uses the server clock together with the server's time zone offset, hence
    /// DateTimeOffset?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SYSTIMESTAMP")]
    public static DateTimeOffset? Systimestamp()
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// DBTIMEZONE and SESSIONTIMEZONE return text, either an offset such as "+02:00" or a region
    /// name, so both are typed string.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "DBTIMEZONE")]
    public static string Dbtimezone()
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SESSIONTIMEZONE")]
    public static string Sessiontimezone()
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// FROM_TZ attaches the zone in arg1, such as "+02:00", to a timestamp that has none. It turns
    /// a DateTime? into a DateTimeOffset? without shifting the clock time.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "FROM_TZ")]
    public static DateTimeOffset? FromTz(DateTime? arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// LAST_DAY moves the date to the final day of its month and keeps the time of day.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "LAST_DAY")]
    public static DateTime? LastDay(DateTime? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// MONTHS_BETWEEN is positive when arg0 is later than arg1. The result is a whole number when
    /// both dates fall on the same day of month or are both month ends; otherwise a fraction based
    /// on a 31-day month is added.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MONTHS_BETWEEN")]
    public static Decimal? MonthsBetween(DateTime? arg0, DateTime? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NEW_TIME converts arg0 from the zone named in arg1 to the zone named in arg2, using the zone
    /// abbreviations the database accepts for this function.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NEW_TIME")]
    public static DateTime? NewTime(DateTime? arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NEXT_DAY returns the first date strictly after arg0 that falls on the weekday named in arg1,
    /// in the session's date language. A date already on that weekday moves a full week ahead.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NEXT_DAY")]
    public static DateTime? NextDay(DateTime? arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The DateTime? overloads of ROUND and TRUNC share their names with the numeric ones and are
    /// told apart by argument type. Without a format, TRUNC cuts to midnight, and ROUND moves to
    /// the nearest midnight with noon rounding up to the next day.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static DateTime? Round(DateTime? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The string argument is a format model naming the unit. Trunc(d, "MM") gives midnight on the
    /// first day of d's month, and Trunc(d, "YYYY") the first day of its year.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ROUND")]
    public static DateTime? Round(DateTime? arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static DateTime? Trunc(DateTime? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TRUNC")]
    public static DateTime? Trunc(DateTime? arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SYS_EXTRACT_UTC converts a time to UTC. The two overloads each return the same CLR type they
    /// take, DateTime? or DateTimeOffset?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SYS_EXTRACT_UTC")]
    public static DateTime? SysExtractUtc(DateTime? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SYS_EXTRACT_UTC")]
    public static DateTimeOffset? SysExtractUtc(DateTimeOffset? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Date TO_CHAR takes an optional format model and an NLS parameter string, so ToChar(d,
    /// "YYYY-MM-DD") gives an ISO-style date. Without a format the session's default date format
    /// applies, so the text can vary between sessions.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_NCHAR produces the same text in the national character set. On the C# side both functions
    /// return string, since a .NET string can hold either.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Numeric TO_CHAR uses number format models. With "FM9990.00", 1234.5 becomes "1234.50"; the
    /// FM prefix drops the leading space that otherwise reserves room for a sign.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(Decimal? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(Decimal? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(Decimal? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(Decimal? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(Decimal? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(Decimal? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The double? overloads of TO_CHAR and TO_NCHAR accept the same format and NLS arguments as
    /// the Decimal? ones, so a floating-point property can be formatted without a cast.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_CHAR on a string converts national-character data into the database character set. Only
    /// the one-argument form is declared for string input.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_TIMESTAMP parses text into a timestamp without a zone, hence DateTime?. The format model,
    /// for example "YYYY-MM-DD HH24:MI:SS.FF", must match the text, and a mismatch raises an error
    /// when the query runs instead of yielding null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_TIMESTAMP_TZ also reads a zone from the text, using format elements such as TZH:TZM, and
    /// returns DateTimeOffset?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value, string format)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value, string format, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_DSINTERVAL parses a day-to-second interval: ToDsinterval("1 02:00:00") gives one day and
    /// two hours, the TimeSpan 1.02:00:00.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_DSINTERVAL")]
    public static TimeSpan? ToDsinterval(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_DSINTERVAL")]
    public static TimeSpan? ToDsinterval(string value, string nlsparam)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_YMINTERVAL parses a year-to-month interval such as "1-6", one year and six months. A
    /// year-month span has no fixed length in days, and the result is typed string here.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_YMINTERVAL")]
    public static string ToYminterval(string value)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NUMTODSINTERVAL turns a number into an interval in the unit named by intervalUnit: DAY,
    /// HOUR, MINUTE or SECOND. With "36" and "HOUR" it gives one day and twelve hours; the string
    /// value is converted to a number by the database.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NUMTODSINTERVAL")]
    public static TimeSpan? NumToDsinterval(string value, string intervalUnit)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NUMTOYMINTERVAL takes YEAR or MONTH as its unit, so "18" with "MONTH" gives one year and six
    /// months. Like ToYminterval, the result is typed string.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NUMTOYMINTERVAL")]
    public static string NumToYminterval(string value, string intervalUnit)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ASCIISTR leaves ASCII characters as they are and writes every other character as a backslash
    /// followed by the four hex digits of its UTF-16 code unit. UNISTR below reads such escapes
    /// back into characters.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ASCIISTR")]
    public static string Asciistr(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "UNISTR")]
    public static string Unistr(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// ROWIDTOCHAR and ROWIDTONCHAR render a ROWID as text, and CHARTOROWID parses text into one.
    /// All three are typed string, so a row id passes through C# only in its text form.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "ROWIDTOCHAR")]
    public static string RowidToChar(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "ROWIDTONCHAR")]
    public static string RowidToNchar(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "CHARTOROWID")]
    public static string CharToRowid(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// RAWTOHEX writes each byte as two uppercase hex digits, so bytes 0x0A and 0xFF give "0AFF".
    /// RAWTONHEX does the same in the national character set, and HEXTORAW reverses the conversion
    /// into byte[].
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "RAWTOHEX")]
    public static string RawToHex(byte[] arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "RAWTONHEX")]
    public static string RawToNhex(byte[] arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "HEXTORAW")]
    public static byte[] HexToRaw(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// BIN_TO_NUM reads its arguments as bits, most significant first: BinToNum(1, 0, 1) is 5 and
    /// BinToNum(1, 1, 0, 1) is 13. Each argument must be 0 or 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// There is one overload for each argument count from 1 to 32, and the translator maps each C#
    /// argument to one SQL argument. A single call therefore builds a value of at most 32 bits.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Overloads keep the same pattern throughout, each adding one Decimal? bit after the last; a
    /// caller with fewer bits leaves out the high-order ones rather than padding with zeros, since
    /// leading zeros do not change the value.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26, Decimal? arg27)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26, Decimal? arg27, Decimal? arg28)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26, Decimal? arg27, Decimal? arg28, Decimal? arg29)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26, Decimal? arg27, Decimal? arg28, Decimal? arg29, Decimal? arg30)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// The widest form: all 32 arguments set to 1 give 2^32 - 1, which is 4294967295.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static Decimal? BinToNum(Decimal? arg0, Decimal? arg1, Decimal? arg2, Decimal? arg3, Decimal? arg4, Decimal? arg5, Decimal? arg6, Decimal? arg7, Decimal? arg8, Decimal? arg9, Decimal? arg10, Decimal? arg11, Decimal? arg12, Decimal? arg13, Decimal? arg14, Decimal? arg15, Decimal? arg16, Decimal? arg17, Decimal? arg18, Decimal? arg19, Decimal? arg20, Decimal? arg21, Decimal? arg22, Decimal? arg23, Decimal? arg24, Decimal? arg25, Decimal? arg26, Decimal? arg27, Decimal? arg28, Decimal? arg29, Decimal? arg30, Decimal? arg31)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SCN_TO_TIMESTAMP maps a system change number to the approximate time it was recorded, and
    /// TIMESTAMP_TO_SCN maps the other way. The database keeps this mapping only for a limited
    /// period, and an SCN outside it raises an error.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SCN_TO_TIMESTAMP")]
    public static DateTime? ScnToTimestamp(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TIMESTAMP_TO_SCN")]
    public static Decimal? TimestampToScn(DateTime? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// CONVERT re-encodes arg0 into the character set named by arg1. It takes arg2 as the source
    /// set when given and the database character set otherwise.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "CONVERT")]
    public static string Convert(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "CONVERT")]
    public static string Convert(string arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// COMPOSE merges a base letter and the combining marks after it into a precomposed character,
    /// so "e" followed by a combining acute becomes "é". DECOMPOSE splits such characters back
    /// apart.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COMPOSE")]
    public static string Compose(string arg0)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "DECOMPOSE")]
    public static string Decompose(string arg0)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_NUMBER on a Decimal? passes the number through. The string overloads parse text, with
    /// arg1 a format model and arg2 NLS settings such as the decimal and group separators, so
    /// ToNumber("1,234.5", "9G999D9") reads 1234.5 when the session uses comma and period for
    /// those.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static Decimal? ToNumber(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static Decimal? ToNumber(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static Decimal? ToNumber(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static Decimal? ToNumber(string arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_LOB has a string overload and a byte[] overload, each returning the type it takes, so
    /// character and binary data keep their CLR types. TO_CLOB and TO_NCLOB convert to character
    /// LOBs in the database and national character sets.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_LOB")]
    public static string ToLob(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_LOB")]
    public static byte[] ToLob(byte[] arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_CLOB")]
    public static string ToClob(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_NCLOB")]
    public static string ToNclob(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_SINGLE_BYTE and TO_MULTI_BYTE swap multibyte characters for their single-byte equivalents
    /// and back, leaving characters with no equivalent unchanged.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_SINGLE_BYTE")]
    public static string ToSingleByte(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_MULTI_BYTE")]
    public static string ToMultiByte(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// TO_DATE parses text with an optional format model and NLS string, using the session's
    /// default date format when arg1 is absent. A DATE holds no fractional seconds, so they are
    /// lost, unlike with ToTimestamp.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// UID and USER describe the session's user, as a number and as a name. They take no arguments,
    /// so they can appear in a projection or filter without reference to any entity.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "UID")]
    public static Decimal? Uid()
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "USER")]
    public static string User()
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SYS_CONTEXT reads parameter arg1 of namespace arg0, for example "USERENV" and
    /// "SESSION_USER", and arg2 sets the maximum length of the returned text. USERENV below reads
    /// some of the same values by a single parameter name.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SYS_CONTEXT")]
    public static string SysContext(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "SYS_CONTEXT")]
    public static string SysContext(string arg0, string arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "USERENV")]
    public static string Userenv(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// VSIZE returns the number of bytes a value takes in the database's internal representation,
    /// so for a number it depends on the digits stored rather than on the CLR type.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "VSIZE")]
    public static Decimal? Vsize(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "VSIZE")]
    public static Decimal? Vsize(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "VSIZE")]
    public static Decimal? Vsize(double? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NVL returns arg1 when arg0 is NULL and arg0 otherwise, like the C# ?? operator: Nvl(null,
    /// "x") gives "x". Overloads cover string, Decimal?, double? and DateTime?, and the double? one
    /// is declared to return Decimal?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NVL")]
    public static string Nvl(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL")]
    public static Decimal? Nvl(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL")]
    public static Decimal? Nvl(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL")]
    public static DateTime? Nvl(DateTime? arg0, DateTime? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NULLIF returns NULL when both arguments are equal and arg0 otherwise. So x / Nullif(y, 0)
    /// yields null instead of a division error when y is 0.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NULLIF")]
    public static string Nullif(string arg0, string arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NULLIF")]
    public static Decimal? Nullif(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NULLIF")]
    public static Decimal? Nullif(double? arg0, double? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NULLIF")]
    public static DateTime? Nullif(DateTime? arg0, DateTime? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NVL2 decides on whether arg0 is NULL, not on its value: it returns arg1 when arg0 is not
    /// NULL and arg2 when it is. Nvl2(x, "set", "missing") therefore labels each row.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NVL2")]
    public static string Nvl2(string arg0, string arg1, string arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL2")]
    public static Decimal? Nvl2(Decimal? arg0, Decimal? arg1, Decimal? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL2")]
    public static Decimal? Nvl2(double? arg0, double? arg1, double? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NVL2")]
    public static DateTime? Nvl2(DateTime? arg0, DateTime? arg1, DateTime? arg2)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NLS_CHARSET_ID and NLS_CHARSET_NAME convert between a character-set name and its numeric id.
    /// An unknown name or id yields NULL, which arrives as null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NLS_CHARSET_ID")]
    public static Decimal? NlsCharsetId(string arg)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "NLS_CHARSET_NAME")]
    public static string NlsCharsetName(Decimal? arg)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// NLS_CHARSET_DECL_LEN takes a byte length in arg0 and a character-set id in arg1. It returns
    /// how many characters an NCHAR column of that byte width can hold.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "NLS_CHARSET_DECL_LEN")]
    public static Decimal? NlsCharsetDeclLen(Decimal? arg0, Decimal? arg1)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// SYS_GUID returns a 16-byte RAW, typed byte[]. Each evaluation yields a new value, so in a
    /// projection every row gets its own.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SYS_GUID")]
    public static byte[] SysGuid()
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// REGEXP_LIKE tests the value against a POSIX-style regular expression. match_parameter holds
    /// flags such as "i" for case-insensitive, "c" for case-sensitive, "n" to let the dot match
    /// newlines, "m" for multiline anchors and "x" to ignore whitespace in the pattern.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_LIKE")]
    public static bool RegexpLike(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_LIKE")]
    public static bool RegexpLike(string value, string pattern, string match_parameter)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// REGEXP_COUNT counts non-overlapping matches: RegexpCount("banana", "an") is 2. Starting at
    /// position 3 gives 1, since only the match at 4 remains. Unlike the numeric functions above,
    /// the regex functions return int?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern, int? position)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern, int? position, string match_parameter)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// REGEXP_INSTR returns a 1-based position, or 0 when there is no match: RegexpInstr("banana",
    /// "an") is 2, and occurrence 2 gives 4.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// return_option 0 reports where the match starts, and 1 reports the position just after it, so
    /// RegexpInstr("banana", "an", 1, 1, 1) is 4.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence, int? return_option)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence, int? return_option, string match_parameter)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// REGEXP_SUBSTR returns the matched text, or NULL when nothing matches: RegexpSubstr("ab12cd",
    /// "[0-9]+") gives "12".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position, int? occurrence)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position, int? occurrence, string match_parameter)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Without replace_string, REGEXP_REPLACE deletes each match: RegexpReplace("a1b22c", "[0-9]+")
    /// gives "abc".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// occurrence 0, the default, replaces every match, while a positive value replaces only that
    /// one: RegexpReplace("a1b2", "[0-9]", "#", 1, 2) gives "a1b#".
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position, int? occurrence)
    {
      throw OracleFunctions.NotSupported();
    }

    [DbFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position, int? occurrence, string match_parameter)
    {
      throw OracleFunctions.NotSupported();
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so each body can write throw NotSupported().
    /// That throw statement tells the compiler the body never completes normally, which satisfies
    /// the non-void return types without a dummy value.
    /// </summary>
    private static NotSupportedException NotSupported()
    {
      // Creates a new exception on each call, always with the same message, which tells callers
      // that the method only works inside a LINQ to Entities query.
      return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }
  }
}
