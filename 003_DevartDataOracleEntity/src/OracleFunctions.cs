using System;
using System.Data.Objects.DataClasses;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Holds no fields and no state. The class exists only so its methods can be named inside query
  /// lambdas, where the translator reads each method's attribute rather than its body. Parameters
  /// and results are nullable value types or reference types, so a column holding NULL can be
  /// passed in and a SQL NULL result can be materialized.
  /// </summary>
  public static class OracleFunctions {
    #region OracleProvider_PseudoFunctions
    /// <summary>
    /// This mapped name keeps its mixed case, unlike the upper-case names in the generated block
    /// below, and it is handed over exactly as written. It takes two nullable DateTime values and
    /// is declared to yield a nullable TimeSpan.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "DateInterval")]
    public static TimeSpan? Dateinterval(DateTime? first, DateTime? second) {
      // Outside a translated query this throw is the only behaviour. Because the throw happens
      // here rather than inside Error, the exception's stack trace starts at this public method.
      throw Error();
    }
    
    /// <summary>
    /// Returns bool, so the call can stand as a whole Where predicate. The pattern uses SQL
    /// wildcards, % for any run and _ for exactly one character, not .NET regex syntax. Example:
    /// Like(name, "A_C%") matches "ABCDE" but not "AC", which is too short to supply the required
    /// middle character.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LIKE")]
    public static bool Like(string value, string pattern) {
      throw Error();
    }

    /// <summary>
    /// The third argument names an escape character that makes the following wildcard literal.
    /// Example: pattern "50!%" with escape "!" matches only the text "50%", whereas "50%" without
    /// an escape matches anything starting with 50.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LIKE")]
    public static bool Like(string value, string pattern, string escape) {
      throw Error();
    }

    /// <summary>
    /// The single string is passed unchanged as the argument of the HINTS mapping. The bool result
    /// lets the call sit inside a filter expression like the other predicates here.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "HINTS")]
    public static bool Hints(string value) {
      throw Error();
    }
    #endregion

    #region GeneratedCode
    /// <summary>
    /// INDEX_HINT has fifteen overloads, one for each column CLR type from string through byte[]. A
    /// property of any of these types can therefore be passed directly without a cast. Supporting
    /// another column type means adding another overload with this same attribute.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, string tableColumn) {
      throw Error();
    }
    
    /// <summary>
    /// Small integer columns use their own overloads rather than widening to int. This keeps the
    /// expression tree free of conversion nodes that would wrap the column reference.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, byte? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, sbyte? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, short? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, int? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, long? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, float? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, double? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, decimal? tableColumn) {
      throw Error();
    }
    
    /// <summary>
    /// Date and time columns have three separate overloads, DateTime, DateTimeOffset and TimeSpan,
    /// so each maps to the same hint name with its own parameter type.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, DateTime? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, DateTimeOffset? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, TimeSpan? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, bool? tableColumn) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, Guid? tableColumn) {
      throw Error();
    }
    
    /// <summary>
    /// Binary columns pass as byte[]. Since that is already a reference type, it has no nullable
    /// wrapper, unlike the value-type overloads above.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INDEX_HINT")]
    public static bool IndexHint(string indexName, byte[] tableColumn) {
      throw Error();
    }
    
    /// <summary>
    /// Numeric results throughout this class are declared as nullable decimal. ASCII uses only the
    /// first character of its argument, so Ascii("AB") yields 65 in an ASCII-based database
    /// character set.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ASCII")]
    public static decimal? Ascii(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// INSTR reports a one-based position and returns 0 when the substring is not found. Example:
    /// Instr("banana", "an") is 2.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTR")]
    public static decimal? Instr(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// The third argument is the start position. A negative value counts from the end and searches
    /// backwards: Instr("banana", "a", -1) is 6.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTR")]
    public static decimal? Instr(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    /// <summary>
    /// The fourth argument picks which occurrence to report. Example: Instr("banana", "an", 1, 2)
    /// is 4, because the two matches of "an" begin at 2 and 4.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTR")]
    public static decimal? Instr(string arg0, string arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// INSTRB counts positions in bytes, not characters. In a UTF-8 database character set, a
    /// leading "é" takes two bytes, so searching "éa" for "a" gives 3 here but 2 with Instr.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTRB")]
    public static decimal? Instrb(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTRB")]
    public static decimal? Instrb(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTRB")]
    public static decimal? Instrb(string arg0, string arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// INSTRC counts complete Unicode characters, so a character built from a base letter plus
    /// combining marks counts as one position.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTRC")]
    public static decimal? Instrc(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTRC")]
    public static decimal? Instrc(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTRC")]
    public static decimal? Instrc(string arg0, string arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// INSTR2 counts UCS-2 code units, so a character outside the Basic Multilingual Plane occupies
    /// two positions.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTR2")]
    public static decimal? Instr2(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTR2")]
    public static decimal? Instr2(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTR2")]
    public static decimal? Instr2(string arg0, string arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// INSTR4 counts UCS-4 code points, so every supplementary character occupies a single
    /// position.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INSTR4")]
    public static decimal? Instr4(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTR4")]
    public static decimal? Instr4(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "INSTR4")]
    public static decimal? Instr4(string arg0, string arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// LENGTH counts characters. The B, C, 2 and 4 variants below count in bytes, complete
    /// characters, UCS-2 units and UCS-4 code points, matching the INSTR family.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LENGTH")]
    public static decimal? Length(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// Byte length depends on the database character set. In UTF-8, Lengthb("é") is 2 while
    /// Length("é") is 1.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LENGTHB")]
    public static decimal? Lengthb(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LENGTHC")]
    public static decimal? Lengthc(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LENGTH2")]
    public static decimal? Length2(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LENGTH4")]
    public static decimal? Length4(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// CHR is the inverse of ASCII for single-byte codes, so Chr(65) gives "A" in an ASCII-based
    /// character set.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CHR")]
    public static string Chr(decimal? arg) {
      throw Error();
    }
    
    /// <summary>
    /// CONCAT takes exactly two arguments. Joining three values needs nesting, as in
    /// Concat(Concat(a, b), c).
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CONCAT")]
    public static string Concat(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// INITCAP upper-cases the first letter of each word and lower-cases the rest: "hELLO wORLD"
    /// becomes "Hello World".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "INITCAP")]
    public static string Initcap(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LOWER")]
    public static string Lower(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "UPPER")]
    public static string Upper(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// The NLS_ variants accept a second string holding an NLS parameter such as an NLS_SORT
    /// setting, which selects language-specific casing rules.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NLS_INITCAP")]
    public static string NlsInitcap(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_INITCAP")]
    public static string NlsInitcap(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_LOWER")]
    public static string NlsLower(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_LOWER")]
    public static string NlsLower(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_UPPER")]
    public static string NlsUpper(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_UPPER")]
    public static string NlsUpper(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// NLSSORT returns a byte[] sort key, not text. Comparing two keys byte by byte reproduces the
    /// linguistic order selected by the optional second argument.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NLSSORT")]
    public static byte[] Nlssort(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLSSORT")]
    public static byte[] Nlssort(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// LPAD pads on the left to the given total length, with blanks when no third argument is
    /// supplied. A length shorter than the input truncates it: Lpad("abcd", 2) is "ab".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LPAD")]
    public static string Lpad(string arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Lpad("7", 3, "0") is "007". The pad string repeats as often as needed to reach the
    /// length.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LPAD")]
    public static string Lpad(string arg0, decimal? arg1, string arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "RPAD")]
    public static string Rpad(string arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Rpad("7", 3, "0") is "700". Truncation follows the same rule as LPAD.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "RPAD")]
    public static string Rpad(string arg0, decimal? arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// The single-argument form strips leading blanks only.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LTRIM")]
    public static string Ltrim(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// The second argument is a set of characters, not a sequence. Ltrim("xyxab", "xy") is "ab"
    /// because any mix of x and y is removed from the left.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LTRIM")]
    public static string Ltrim(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "RTRIM")]
    public static string Rtrim(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "RTRIM")]
    public static string Rtrim(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Only the one-argument TRIM is mapped. It removes blanks from both ends.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TRIM")]
    public static string Trim(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// The two-argument form deletes every occurrence: Replace("banana", "an") is "ba".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REPLACE")]
    public static string Replace(string arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Replace("banana", "an", "AN") is "bANANa". All non-overlapping occurrences are
    /// replaced, scanning left to right.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REPLACE")]
    public static string Replace(string arg0, string arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// SUBSTR positions are one-based, and a position of 0 is treated as 1. A negative position
    /// counts from the end, so Substr("banana", -3) is "ana".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SUBSTR")]
    public static string Substr(string arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// The third argument is a length in characters. Example: Substr("banana", 2, 3) is "ana".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SUBSTR")]
    public static string Substr(string arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    /// <summary>
    /// The SUBSTRB, SUBSTRC, SUBSTR2 and SUBSTR4 variants measure position and length in bytes,
    /// complete characters, UCS-2 units and UCS-4 code points respectively, as the INSTR variants
    /// do.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SUBSTRB")]
    public static string Substrb(string arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTRB")]
    public static string Substrb(string arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTRC")]
    public static string Substrc(string arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTRC")]
    public static string Substrc(string arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTR2")]
    public static string Substr2(string arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTR2")]
    public static string Substr2(string arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTR4")]
    public static string Substr4(string arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SUBSTR4")]
    public static string Substr4(string arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    /// <summary>
    /// SOUNDEX encodes how a word sounds as a letter and three digits. "Robert" and "Rupert" both
    /// give "R163", so comparing codes matches similar-sounding names.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SOUNDEX")]
    public static string Soundex(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// Most numeric functions come in a decimal overload and a double overload that share one
    /// function name. Both overloads declare a nullable decimal result.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ABS")]
    public static decimal? Abs(decimal? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The double overload exists so a double-typed property can be passed without an explicit cast
    /// in the query. Its result is still declared as nullable decimal.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ABS")]
    public static decimal? Abs(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// ACOS expects an argument between -1 and 1 and returns radians, so Acos(1) is 0.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ACOS")]
    public static decimal? Acos(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ACOS")]
    public static decimal? Acos(double? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ASIN")]
    public static decimal? Asin(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ASIN")]
    public static decimal? Asin(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// Angles here are in radians. Atan(1) is about 0.785398, a quarter of pi.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ATAN")]
    public static decimal? Atan(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ATAN")]
    public static decimal? Atan(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// ATAN2 takes two operands; of one, y, the result is ATAN2(y, 1), which is ATAN(y).
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ATAN")]
    public static decimal? Atan2(decimal? arg) {
      throw Error();
    }
    
    /// <summary>
    /// This double overload has the same single-operand mapping to ATAN as the decimal overload
    /// above it.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ATAN")]
    public static decimal? Atan2(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The first argument is the y coordinate and the second is x, and the quadrant follows their
    /// signs. Atan2(1, -1) is about 2.356194, whereas Atan(-1) would give about -0.785398.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ATAN2")]
    public static decimal? Atan2(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ATAN2")]
    public static decimal? Atan2(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Cos(0) is 1. The SIN and TAN mappings below take radians in the same way.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "COS")]
    public static decimal? Cos(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "COS")]
    public static decimal? Cos(double? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SIN")]
    public static decimal? Sin(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SIN")]
    public static decimal? Sin(double? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TAN")]
    public static decimal? Tan(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TAN")]
    public static decimal? Tan(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The hyperbolic functions take plain numbers, not angles. Cosh(0) is 1 and Sinh(0) is 0.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "COSH")]
    public static decimal? Cosh(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "COSH")]
    public static decimal? Cosh(double? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SINH")]
    public static decimal? Sinh(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SINH")]
    public static decimal? Sinh(double? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TANH")]
    public static decimal? Tanh(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TANH")]
    public static decimal? Tanh(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// BITAND combines the binary forms of two non-negative integers. Example: Bitand(12, 10) is 8,
    /// since 1100 AND 1010 is 1000.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "BITAND")]
    public static decimal? Bitand(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// The int overload lets integer columns be passed without conversion. Its result is still
    /// declared as nullable decimal.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "BITAND")]
    public static decimal? Bitand(int? arg0, int? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// CEIL rounds toward positive infinity: Ceil(2.1) is 3 and Ceil(-2.1) is -2.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CEIL")]
    public static decimal? Ceil(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "CEIL")]
    public static decimal? Ceil(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// FLOOR rounds toward negative infinity: Floor(2.9) is 2 and Floor(-2.1) is -3.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "FLOOR")]
    public static decimal? Floor(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "FLOOR")]
    public static decimal? Floor(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Mod(11, 4) is 3. A divisor of zero does not raise a database error; Mod(x, 0)
    /// returns x.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "MOD")]
    public static decimal? Mod(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "MOD")]
    public static decimal? Mod(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// REMAINDER subtracts the divisor times the rounded quotient, so Remainder(11, 4) is 11 - 4 *
    /// 3 = -1, where Mod gives 3.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REMAINDER")]
    public static decimal? Remainder(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REMAINDER")]
    public static decimal? Remainder(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// LN is the natural logarithm, so Ln(1) is 0. Arguments at or below zero are outside its
    /// domain.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LN")]
    public static decimal? Ln(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LN")]
    public static decimal? Ln(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The first argument is the base and the second is the value: Log(2, 8) is 3, and swapping
    /// them gives 1/3.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LOG")]
    public static decimal? Log(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LOG")]
    public static decimal? Log(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// Exp(1) is about 2.71828, so Ln(Exp(x)) returns x.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "EXP")]
    public static decimal? Exp(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "EXP")]
    public static decimal? Exp(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Power(2, 10) is 1024. A negative base needs an integer exponent.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "POWER")]
    public static decimal? Power(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "POWER")]
    public static decimal? Power(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// With no places argument the value rounds to an integer. For decimal input, Round(2.5) is 3
    /// and Round(-2.5) is -3.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static decimal? Round(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static decimal? Round(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The second argument gives decimal places and may be negative: Round(2.567, 2) is 2.57, while
    /// Round(1234, -2) is 1200.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static decimal? Round(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static decimal? Round(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// TRUNC drops the fraction toward zero: Trunc(2.9) is 2 and Trunc(-2.9) is -2.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static decimal? Trunc(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static decimal? Trunc(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Trunc(2.567, 2) is 2.56 where Round gives 2.57. A negative place count zeroes
    /// digits left of the point.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static decimal? Trunc(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static decimal? Trunc(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// NANVL returns the second argument when the first is not-a-number, and otherwise returns the
    /// first. It only matters for binary floating-point values, since a decimal cannot hold NaN.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NANVL")]
    public static decimal? Nanvl(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NANVL")]
    public static decimal? Nanvl(double? arg0, double? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// SIGN yields -1, 0 or 1. Sign(-7.5) is -1.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SIGN")]
    public static decimal? Sign(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SIGN")]
    public static decimal? Sign(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// Example: Sqrt(16) is 4. Negative decimal input is outside the function's domain.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SQRT")]
    public static decimal? Sqrt(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SQRT")]
    public static decimal? Sqrt(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The arguments are the value, the range low and high ends, and the bucket count.
    /// WidthBucket(25, 0, 100, 4) is 2, since buckets are 25 wide. A value below the low end gives
    /// 0, and a value at or above the high end gives 5.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "WIDTH_BUCKET")]
    public static decimal? WidthBucket(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "WIDTH_BUCKET")]
    public static decimal? WidthBucket(double? arg0, double? arg1, double? arg2, double? arg3) {
      throw Error();
    }
    
    /// <summary>
    /// ADD_MONTHS adds a month count, which may be negative. Starting from the last day of a month,
    /// it lands on the last day of the target month even when that month is shorter.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ADD_MONTHS")]
    public static DateTime? AddMonths(DateTime? arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// CURRENT_DATE reads the clock in the session time zone, whereas SYSDATE below reads the
    /// database server's operating system clock. The two can differ.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CURRENT_DATE")]
    public static DateTime? CurrentDate() {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SYSDATE")]
    public static DateTime? Sysdate() {
      throw Error();
    }
    
    /// <summary>
    /// The timestamp functions that carry a time zone return nullable DateTimeOffset. The local and
    /// date-only ones return nullable DateTime.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CURRENT_TIMESTAMP")]
    public static DateTimeOffset? CurrentTimestamp() {
      throw Error();
    }
    
    /// <summary>
    /// The integer argument sets fractional-second precision, from 0 to 9 digits.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CURRENT_TIMESTAMP")]
    public static DateTimeOffset? CurrentTimestamp(int? arg) {
      throw Error();
    }
    
    /// <summary>
    /// LOCALTIMESTAMP is the session-time-zone timestamp without an offset, so its result is a
    /// DateTime rather than a DateTimeOffset.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LOCALTIMESTAMP")]
    public static DateTime? Localtimestamp() {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "LOCALTIMESTAMP")]
    public static DateTime? Localtimestamp(int? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SYSTIMESTAMP")]
    public static DateTimeOffset? Systimestamp() {
      throw Error();
    }
    
    /// <summary>
    /// The time zone comes back as text, either an offset such as "+00:00" or a region name, so the
    /// result is a string rather than a numeric offset.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "DBTIMEZONE")]
    public static string Dbtimezone() {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SESSIONTIMEZONE")]
    public static string Sessiontimezone() {
      throw Error();
    }
    
    /// <summary>
    /// FROM_TZ attaches the zone named by the second argument to a timestamp without converting the
    /// clock value. For example, "+02:00" keeps the same wall time and adds that offset.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "FROM_TZ")]
    public static DateTimeOffset? FromTz(DateTime? arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// LAST_DAY returns the last day of the month containing the argument, keeping its time-of-day
    /// part.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "LAST_DAY")]
    public static DateTime? LastDay(DateTime? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The result is positive when the first date is later and may be fractional. It is a whole
    /// number when both dates share a day of month or are both month ends.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "MONTHS_BETWEEN")]
    public static decimal? MonthsBetween(DateTime? arg0, DateTime? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// NEW_TIME converts between two zones given by abbreviation, such as "EST" to "PST". The
    /// second and third arguments are the source and target zones.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NEW_TIME")]
    public static DateTime? NewTime(DateTime? arg0, string arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// NEXT_DAY returns the first date strictly after the argument that falls on the named weekday.
    /// The day name is read in the session's date language.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NEXT_DAY")]
    public static DateTime? NextDay(DateTime? arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// With no format argument, a date rounds to the nearest day, so times from noon onward move to
    /// the following midnight.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static DateTime? Round(DateTime? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The format string chooses the unit, for example "MM" to round to a month or "YYYY" to round
    /// to a year.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ROUND")]
    public static DateTime? Round(DateTime? arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// With no format argument, TRUNC drops the time of day and yields midnight of the same date.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static DateTime? Trunc(DateTime? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TRUNC")]
    public static DateTime? Trunc(DateTime? arg0, string arg1) {
      throw Error();
    }
    
    /// <summary>
    /// SYS_EXTRACT_UTC converts to UTC. The DateTime overload's argument is taken as being in the
    /// session time zone, while the DateTimeOffset overload uses the offset it carries.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SYS_EXTRACT_UTC")]
    public static DateTime? SysExtractUtc(DateTime? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SYS_EXTRACT_UTC")]
    public static DateTimeOffset? SysExtractUtc(DateTimeOffset? arg) {
      throw Error();
    }
    
    /// <summary>
    /// TO_CHAR and TO_NCHAR each come in one-, two- and three-argument forms for DateTime, decimal
    /// and double values. The format string shapes the text, for example "YYYY-MM-DD HH24:MI". The
    /// third argument is an NLS settings string, such as a date-language setting.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(DateTime? value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// TO_NCHAR returns text in the national character set, where TO_CHAR uses the database
    /// character set. Both arrive here as string.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(DateTime? value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// Numeric format models reserve a leading position for the sign. ToChar(1234.5m, "9999.99")
    /// gives " 1234.50", with a blank in front.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(decimal? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(decimal? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(decimal? value, string format, string nlsparam) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(decimal? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(decimal? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(decimal? value, string format, string nlsparam) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(double? value, string format, string nlsparam) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(double? value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// Only the one-argument form is mapped for string input. It converts national-character or
    /// large-text data into the database character set.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_CHAR")]
    public static string ToChar(string value) {
      throw Error();
    }
    
    /// <summary>
    /// Unlike TO_CHAR, TO_NCHAR also maps two- and three-argument forms for string input.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCHAR")]
    public static string ToNchar(string value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// Parsing uses the format when given, for example "YYYY-MM-DD HH24:MI:SS.FF". Without one, the
    /// session's default timestamp format must match the text.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP")]
    public static DateTime? ToTimestamp(string value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// TO_TIMESTAMP_TZ also parses a zone part, such as the "TZH:TZM" elements, and so returns a
    /// nullable DateTimeOffset.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value, string format) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_TIMESTAMP_TZ")]
    public static DateTimeOffset? ToTimestampTz(string value, string format, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// The text is a day-to-second interval. "1 02:03:04" gives one day, two hours, three minutes
    /// and four seconds.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_DSINTERVAL")]
    public static TimeSpan? ToDsinterval(string value) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_DSINTERVAL")]
    public static TimeSpan? ToDsinterval(string value, string nlsparam) {
      throw Error();
    }
    
    /// <summary>
    /// The year-to-month interval comes back as a string, for example "+01-06" for one year and six
    /// months. A TimeSpan counts fixed ticks and cannot hold a month count.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_YMINTERVAL")]
    public static string ToYminterval(string value) {
      throw Error();
    }
    
    /// <summary>
    /// The number is passed as a string, and the unit is "DAY", "HOUR", "MINUTE" or "SECOND".
    /// NumToDsinterval("90", "MINUTE") gives one hour thirty minutes.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NUMTODSINTERVAL")]
    public static TimeSpan? NumToDsinterval(string value, string intervalUnit) {
      throw Error();
    }
    
    /// <summary>
    /// The unit is "YEAR" or "MONTH". Eighteen months normalizes to one year six months and, like
    /// TO_YMINTERVAL, arrives as a string.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NUMTOYMINTERVAL")]
    public static string NumToYminterval(string value, string intervalUnit) {
      throw Error();
    }
    
    /// <summary>
    /// ASCIISTR keeps ASCII characters and writes every other character as a backslash followed by
    /// four hex digits of its UTF-16 code unit, so "é" becomes "\00E9". UNISTR below reverses that
    /// form.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ASCIISTR")]
    public static string Asciistr(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "UNISTR")]
    public static string Unistr(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// Row identifiers travel as strings in both directions, so these three mappings all take and
    /// return string.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "ROWIDTOCHAR")]
    public static string RowidToChar(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "ROWIDTONCHAR")]
    public static string RowidToNchar(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "CHARTOROWID")]
    public static string CharToRowid(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// Each byte becomes two hex digits, so the bytes 255 and 0 give "FF00". HexToRaw below
    /// performs the reverse conversion.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "RAWTOHEX")]
    public static string RawToHex(byte[] arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "RAWTONHEX")]
    public static string RawToNhex(byte[] arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "HEXTORAW")]
    public static byte[] HexToRaw(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// BIN_TO_NUM reads its arguments as bits, with the first as most significant. BinToNum(1, 0,
    /// 1, 1) is 11. There is one overload for each bit count from 1 to 32, and every argument
    /// should be 0 or 1.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4) {
      throw Error();
    }
    
    /// <summary>
    /// Each added argument doubles the possible range. Six bits reach at most 63, which is
    /// BinToNum(1, 1, 1, 1, 1, 1).
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26, decimal? arg27) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26, decimal? arg27, decimal? arg28) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26, decimal? arg27, decimal? arg28, decimal? arg29) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26, decimal? arg27, decimal? arg28, decimal? arg29, decimal? arg30) {
      throw Error();
    }
    
    /// <summary>
    /// This widest overload takes 32 bits. With all ones it yields 4294967295. There is no overload
    /// for more arguments, so a longer bit list needs splitting and arithmetic.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "BIN_TO_NUM")]
    public static decimal? BinToNum(decimal? arg0, decimal? arg1, decimal? arg2, decimal? arg3, decimal? arg4, decimal? arg5, decimal? arg6, decimal? arg7, decimal? arg8, decimal? arg9, decimal? arg10, decimal? arg11, decimal? arg12, decimal? arg13, decimal? arg14, decimal? arg15, decimal? arg16, decimal? arg17, decimal? arg18, decimal? arg19, decimal? arg20, decimal? arg21, decimal? arg22, decimal? arg23, decimal? arg24, decimal? arg25, decimal? arg26, decimal? arg27, decimal? arg28, decimal? arg29, decimal? arg30, decimal? arg31) {
      throw Error();
    }
    
    /// <summary>
    /// SCN_TO_TIMESTAMP and TIMESTAMP_TO_SCN convert between a system change number and the
    /// approximate time it was recorded. Values too old for the database to have retained cannot be
    /// mapped.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SCN_TO_TIMESTAMP")]
    public static DateTime? ScnToTimestamp(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TIMESTAMP_TO_SCN")]
    public static decimal? TimestampToScn(DateTime? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The second argument is the target character set and the optional third is the source.
    /// Without a source, the database character set is assumed.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "CONVERT")]
    public static string Convert(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "CONVERT")]
    public static string Convert(string arg0, string arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// COMPOSE returns the composed Unicode form, joining a base letter and its combining mark into
    /// one character. DECOMPOSE below splits it again.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "COMPOSE")]
    public static string Compose(string arg0) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "DECOMPOSE")]
    public static string Decompose(string arg0) {
      throw Error();
    }
    
    /// <summary>
    /// The decimal overload passes a number through unchanged. The string overloads parse text.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static decimal? ToNumber(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static decimal? ToNumber(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// The second argument is a number format: ToNumber("1,234.50", "9,999.99") is 1234.5. The
    /// third is an NLS settings string that sets decimal and group characters.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static decimal? ToNumber(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NUMBER")]
    public static decimal? ToNumber(string arg0, string arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// TO_LOB maps two overloads, string to character large object and byte[] to binary large
    /// object, chosen by the argument's CLR type.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_LOB")]
    public static string ToLob(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_LOB")]
    public static byte[] ToLob(byte[] arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_CLOB")]
    public static string ToClob(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_NCLOB")]
    public static string ToNclob(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// TO_SINGLE_BYTE and TO_MULTI_BYTE swap characters between their single-byte and multi-byte
    /// forms where the character set has both, for example full-width Latin letters.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_SINGLE_BYTE")]
    public static string ToSingleByte(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_MULTI_BYTE")]
    public static string ToMultiByte(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// Without a format, the text must match the session's default date format. The second argument
    /// gives an explicit format such as "YYYY-MM-DD", and the third an NLS language setting.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "TO_DATE")]
    public static DateTime? ToDate(string arg0, string arg1, string arg2) {
      throw Error();
    }
    
    /// <summary>
    /// UID and USER take no arguments and describe the session's current user, as a number and a
    /// name respectively.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "UID")]
    public static decimal? Uid() {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "USER")]
    public static string User() {
      throw Error();
    }
    
    /// <summary>
    /// The first argument is a context namespace such as "USERENV" and the second is an attribute
    /// name within it. The three-argument form limits the length of the returned value.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SYS_CONTEXT")]
    public static string SysContext(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "SYS_CONTEXT")]
    public static string SysContext(string arg0, string arg1, decimal? arg2) {
      throw Error();
    }
    
    /// <summary>
    /// USERENV returns one named session property, for example "LANGUAGE". It covers a subset of
    /// what SYS_CONTEXT with "USERENV" exposes.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "USERENV")]
    public static string Userenv(string arg) {
      throw Error();
    }
    
    /// <summary>
    /// VSIZE reports how many bytes the database's internal representation of the value takes, not
    /// its character count.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "VSIZE")]
    public static decimal? Vsize(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "VSIZE")]
    public static decimal? Vsize(decimal? arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "VSIZE")]
    public static decimal? Vsize(double? arg) {
      throw Error();
    }
    
    /// <summary>
    /// NVL returns the first argument unless it is NULL, in which case it returns the second. There
    /// are overloads for string, decimal, double and DateTime, and the double overload still
    /// declares a nullable decimal result.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NVL")]
    public static string Nvl(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL")]
    public static decimal? Nvl(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL")]
    public static decimal? Nvl(double? arg0, double? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL")]
    public static DateTime? Nvl(DateTime? arg0, DateTime? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// NULLIF returns NULL when its two arguments are equal and the first argument otherwise.
    /// Nullif(5, 5) is null and Nullif(5, 3) is 5.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NULLIF")]
    public static string Nullif(string arg0, string arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NULLIF")]
    public static decimal? Nullif(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NULLIF")]
    public static decimal? Nullif(double? arg0, double? arg1) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NULLIF")]
    public static DateTime? Nullif(DateTime? arg0, DateTime? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// NVL2 returns the second argument when the first is not NULL and the third when it is.
    /// Nvl2(x, "set", "empty") tests x without returning it.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NVL2")]
    public static string Nvl2(string arg0, string arg1, string arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL2")]
    public static decimal? Nvl2(decimal? arg0, decimal? arg1, decimal? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL2")]
    public static decimal? Nvl2(double? arg0, double? arg1, double? arg2) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NVL2")]
    public static DateTime? Nvl2(DateTime? arg0, DateTime? arg1, DateTime? arg2) {
      throw Error();
    }
    
    /// <summary>
    /// NLS_CHARSET_ID turns a character set name into its numeric id, and NLS_CHARSET_NAME below
    /// reverses the mapping. An unknown name or id yields NULL.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NLS_CHARSET_ID")]
    public static decimal? NlsCharsetId(string arg) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "NLS_CHARSET_NAME")]
    public static string NlsCharsetName(decimal? arg) {
      throw Error();
    }
    
    /// <summary>
    /// The arguments are a byte length and a character set id. The result is how many characters of
    /// that set fit in that many bytes.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "NLS_CHARSET_DECL_LEN")]
    public static decimal? NlsCharsetDeclLen(decimal? arg0, decimal? arg1) {
      throw Error();
    }
    
    /// <summary>
    /// SYS_GUID produces a new 16-byte globally unique identifier for each call. It arrives as
    /// byte[], not Guid, so converting it needs code outside the query.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "SYS_GUID")]
    public static byte[] SysGuid() {
      throw Error();
    }
    
    /// <summary>
    /// Patterns are evaluated by the database's POSIX-style regular expression engine, not .NET
    /// Regex, so constructs such as lookahead are unavailable. The optional match parameter holds
    /// flags such as "i" for case-insensitive or "c" for case-sensitive matching.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_LIKE")]
    public static bool RegexpLike(string value, string pattern) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_LIKE")]
    public static bool RegexpLike(string value, string pattern, string match_parameter) {
      throw Error();
    }
    
    /// <summary>
    /// REGEXP_COUNT counts non-overlapping matches: RegexpCount("banana", "an") is 2. The optional
    /// position sets where counting starts.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern, int? position) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_COUNT")]
    public static int? RegexpCount(string value, string pattern, int? position, string match_parameter) {
      throw Error();
    }
    
    /// <summary>
    /// REGEXP_INSTR gives the one-based start of a match, or 0 when there is none. The regex
    /// variants here return nullable int rather than decimal.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence) {
      throw Error();
    }
    
    /// <summary>
    /// The return option selects the start of the match (0) or the position just after it (1).
    /// RegexpInstr("banana", "an", 1, 1, 1) is 4, because the first match covers positions 2 and 3.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence, int? return_option) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_INSTR")]
    public static int? RegexpInstr(string value, string pattern, int? position, int? occurrence, int? return_option, string match_parameter) {
      throw Error();
    }
    
    /// <summary>
    /// REGEXP_SUBSTR returns the matched text, or null when nothing matches. The position and
    /// occurrence arguments work as in REGEXP_INSTR.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position, int? occurrence) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_SUBSTR")]
    public static string RegexpSubstr(string value, string pattern, int? position, int? occurrence, string match_parameter) {
      throw Error();
    }
    
    /// <summary>
    /// With no replacement string, every match is deleted: RegexpReplace("banana", "an") is "ba".
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string) {
      throw Error();
    }
    
    /// <summary>
    /// In REGEXP_REPLACE the replacement may refer back to groups, such as \1. An occurrence
    /// argument of 0 replaces every match, while n replaces only the nth.
    /// </summary>
    [EdmFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position, int? occurrence) {
      throw Error();
    }
    
    [EdmFunction("Devart.Data.Oracle", "REGEXP_REPLACE")]
    public static string RegexpReplace(string value, string pattern, string replace_string, int? position, int? occurrence, string match_parameter) {
      throw Error();
    }
    #endregion

    /// <summary>
    /// Builds the exception without throwing it. Each stub writes "throw Error()", which satisfies
    /// the compiler's need for a return path in non-void methods and keeps the public method at the
    /// top of the stack trace. Every stub shares this one message.
    /// </summary>
    private static NotSupportedException Error() {
      return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }
  }
}
