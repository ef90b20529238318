/*
 * Declares CLR stubs that LINQ to Entities maps, through their DbFunction attributes, to the store
 * functions CATSEARCH, CONTAINS, SCORE, MATCHES and MATCH_SCORE in the Devart.Data.Oracle
 * namespace. The query translator uses the attribute and the signature, not the body. The bodies
 * therefore run only when a stub is called directly from ordinary code, and there every one throws
 * NotSupportedException. Overloads taking string or byte[] columns, with or without an int? label,
 * map to the same store function name.
 */
using System;
using System.Data.Entity;

namespace Devart.Data.Oracle.Entity
{
  public static class OracleTextFunctions
  {
    [DbFunction("Devart.Data.Oracle", "CATSEARCH")]
    public static double? Catsearch(string column, string text_query, string structured_query)
    {
      // Reached only on direct invocation. Inside a LINQ to Entities query the call is translated,
      // not executed.
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "CONTAINS")]
    public static double? Contains(string column, string text_query)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "CONTAINS")]
    public static double? Contains(string column, string text_query, int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "CONTAINS")]
    public static double? Contains(byte[] column, string text_query)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "CONTAINS")]
    public static double? Contains(byte[] column, string text_query, int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    /// <summary>
    /// Takes only a label and no column, so it has meaning only alongside a labelled CONTAINS
    /// overload in the same query.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SCORE")]
    public static double? Score(int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "MATCHES")]
    public static double? Matches(string column, string document)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "MATCHES")]
    public static double? Matches(string column, string document, int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "MATCHES")]
    public static double? Matches(byte[] column, string document)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    [DbFunction("Devart.Data.Oracle", "MATCHES")]
    public static double? Matches(byte[] column, string document, int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }

    /// <summary>
    /// Like Score, this takes just a label and no column. Here the label pairs it with a labelled
    /// MATCHES overload.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MATCH_SCORE")]
    public static double? MatchScore(int? label)
    {
      throw new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }
  }
}
