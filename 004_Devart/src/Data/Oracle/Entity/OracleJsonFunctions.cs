using System;
using System.Data.Entity;

namespace Devart.Data.Oracle.Entity
{
    /// <summary>
    /// Contains JSON_DOCUMENT type methods.
    /// </summary>
    public class OracleJsonFunctions
    {
        /// <summary>
        /// <para>
        /// The IS_JSON function checks if the value for a column is a well-formed JSON document. 
        /// If you specify this function in a CHECK constraint then the constraint guarantees that the column contains JSON data.
        /// </para>
        /// <para>
        /// IS_JSON is a boolean operator that returns TRUE if the value for which it is invoked is a well-formed JSON document; otherwise it returns FALSE. 
        /// It makes sense to use IS JSON as the condition of a SQL CHECK constraint, to enforce that the column is successfully parsed by a JSON parser.
        /// </para>
        /// </summary>
        /// <param name="value">The column for which to test.</param>
        [DbFunction("Devart.Data.Oracle", "IS_JSON")]
        public static bool IsJson(string value)
        {
            // Runs only when the call is executed outside a translated query. Inside a query, the
            // DbFunction mapping replaces the body.
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_EXISTS SQL/JSON function checks for the existence if a JSON value matches a path expression.
        /// You typically use this function to check for the existence of an attribute/value pair in the data being queried.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_EXISTS")]
        public static bool Exists(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_TEXTCONTAINS function checks for the existence of a text string within a JSON value that matches a path expression.
        /// The text search only looks for a text value, not an attribute name within the value.
        /// </para>
        /// <para>
        /// Note: To use this SQL operator, you must create a text index for the tables and columns that you use in the query. Each JSON_TEXTCONTAINS operator in the
        /// query must be associated with a corresponding text index.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="value">The text value for which to search.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_TEXTCONTAINS")]
        public static bool TextContains(string json, string path, string value)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE")]
        public static string Value(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Byte value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_BYTE")]
        public static byte ValueAsByte(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Byte value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_BYTE")]
        public static byte ValueAsByte(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a SByte value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_SBYTE")]
        public static sbyte ValueAsSByte(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a SByte value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_SBYTE")]
        public static sbyte ValueAsSByte(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int16 value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT16")]
        public static short ValueAsInt16(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int16 value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT16")]
        public static short ValueAsInt16(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int32 value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT32")]
        public static int ValueAsInt32(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int32 value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT32")]
        public static int ValueAsInt32(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int64 value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT64")]
        public static long ValueAsInt64(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Int64 value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_INT64")]
        public static long ValueAsInt64(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Single value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_SINGLE")]
        public static float ValueAsSingle(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Single value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_SINGLE")]
        public static float ValueAsSingle(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Double value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DOUBLE")]
        public static double ValueAsDouble(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Double value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DOUBLE")]
        public static double ValueAsDouble(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Decimal value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DECIMAL")]
        public static decimal ValueAsDecimal(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a Decimal value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DECIMAL")]
        public static decimal ValueAsDecimal(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a DateTime value.
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DATETIME")]
        public static DateTime ValueAsDateTime(string json, string path)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// The JSON_VALUE SQL/JSON function selects a scalar SQL value in a JSON document. The function returns a DateTime value.
        /// </para>
        /// <para>
        /// The NOWARNING clause causes the function to suppress any error or warning message and instead return a NULL value
        /// if an error occurs in evaluating the input.
        /// </para>
        /// </summary>
        /// <param name="json">The JSON data to be searched.</param>
        /// <param name="path">The path to be evaluated.</param>
        /// <param name="suppressReturning">Indicates whether returning error or warning message is suppressed.</param>
        [DbFunction("Devart.Data.Oracle", "JSON_VALUE_AS_DATETIME")]
        public static DateTime ValueAsDateTime(string json, string path, bool suppressReturning)
        {
            throw ThrowException();
        }

        /// <summary>
        /// Returns the exception rather than throwing it, so that each caller can write "throw
        /// ThrowException()". That form lets the compiler see that no value is returned.
        /// </summary>
        private static NotSupportedException ThrowException()
        {
            // The same message is used for every stub in this class.
            return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
        }
    }
}
