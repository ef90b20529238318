/*
 * Lets LINQ to Entities queries call Oracle aggregate functions. Each static method carries a
 * DbFunction attribute that binds it to a store function of the same name in the
 * "Devart.Data.Oracle" namespace, so inside a query expression the method is translated rather
 * than run. When one is actually invoked in .NET code, it first requires its argument to be an
 * ObjectQuery of the matching element type, and otherwise throws the exception built by the shared
 * private helper. For an ObjectQuery argument it rebuilds a call to itself as an expression tree
 * and has that query's provider execute it, so the aggregate runs on the server and a single
 * scalar comes back.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Data.Entity;
  using System.Data.Entity.Core.Objects;
  using System.Linq;
  using System.Reflection;
  using System.Linq.Expressions;

  /// <summary>
  /// Static holder of the overloads. Every overload repeats the same three steps, so a change to
  /// the check or to the execution call has to be made in each one. Overloads are chosen by the CLR
  /// element type of the argument, which also fixes the return type: decimal? for the numeric
  /// aggregates and for every COUNT, string for MIN and MAX over strings, and DateTime? for MIN and
  /// MAX over dates.
  /// </summary>
  public static class OracleAggregateFunctions
  {
    #region AVG

    /// <summary>
    /// Average of a non-nullable decimal sequence. The result is still nullable because SQL AVG
    /// over zero rows yields NULL, which arrives here as null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "AVG")]
    public static decimal? Avg(IEnumerable<decimal> arg)
    {
      // The `as` cast gives null both for a null argument and for any in-memory sequence such as a
      // List or an array, so both cases fall into the exception branch rather than being averaged
      // locally.
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        // Nothing is computed client-side, because the method has no .NET implementation of the
        // aggregate.
        throw CreateNotSupportedException();
      }
      // GetCurrentMethod returns the MethodInfo of this exact overload, so the built call node
      // carries the DbFunction mapping that the provider translates. The query object is embedded
      // as a constant argument, and the cast to IQueryable is what exposes Provider.
      // Execute<decimal?> then runs the whole expression and returns one value.
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// Nullable-input variant that follows the same path. SQL AVG skips NULL elements, so averaging
    /// 2, null and 4 gives 3, not 2.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "AVG")]
    public static decimal? Avg(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region COUNT

    /// <summary>
    /// All COUNT overloads return decimal? rather than int, whatever the element type, so callers
    /// that need an integer must convert the value themselves.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// SQL COUNT over an expression counts only non-NULL values, so this overload over 5, null and
    /// 7 yields 2.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// String elements, with the same check and execute steps and the count still typed as
    /// decimal?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<string> arg)
    {
      ObjectQuery<string> query = arg as ObjectQuery<string>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<DateTime> arg)
    {
      ObjectQuery<DateTime> query = arg as ObjectQuery<DateTime>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<DateTime?> arg)
    {
      ObjectQuery<DateTime?> query = arg as ObjectQuery<DateTime?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// Binary columns arrive as byte[]. ObjectQuery&lt;T&gt; is a class, so the cast must match the
    /// element type exactly, and a query projecting any other type falls into the exception.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "COUNT")]
    public static decimal? Count(IEnumerable<byte[]> arg)
    {
      ObjectQuery<byte[]> query = arg as ObjectQuery<byte[]>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region MAX

    /// <summary>
    /// MAX over decimals. An empty set gives SQL NULL, so the non-nullable input still yields
    /// decimal?.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MAX")]
    public static decimal? Max(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MAX")]
    public static decimal? Max(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// Strings are reference types, so Execute&lt;string&gt; already lets a NULL result arrive as
    /// null. Which string is largest follows the database's ordering of the column, not .NET string
    /// comparison, because the aggregate runs on the server.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MAX")]
    public static string Max(IEnumerable<string> arg)
    {
      ObjectQuery<string> query = arg as ObjectQuery<string>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<string>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// The date overloads return DateTime?, so an empty set can come back as null even when the
    /// column itself is non-nullable.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MAX")]
    public static DateTime? Max(IEnumerable<DateTime> arg)
    {
      ObjectQuery<DateTime> query = arg as ObjectQuery<DateTime>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<DateTime?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MAX")]
    public static DateTime? Max(IEnumerable<DateTime?> arg)
    {
      ObjectQuery<DateTime?> query = arg as ObjectQuery<DateTime?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<DateTime?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region MIN

    /// <summary>
    /// MIN mirrors the MAX overloads one for one, with the same element types and return types.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MIN")]
    public static decimal? Min(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MIN")]
    public static decimal? Min(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MIN")]
    public static string Min(IEnumerable<string> arg)
    {
      ObjectQuery<string> query = arg as ObjectQuery<string>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<string>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MIN")]
    public static DateTime? Min(IEnumerable<DateTime> arg)
    {
      ObjectQuery<DateTime> query = arg as ObjectQuery<DateTime>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<DateTime?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "MIN")]
    public static DateTime? Min(IEnumerable<DateTime?> arg)
    {
      ObjectQuery<DateTime?> query = arg as ObjectQuery<DateTime?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<DateTime?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region SUM

    /// <summary>
    /// SUM over zero rows is SQL NULL, not 0, so callers expecting zero must coalesce the null.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "SUM")]
    public static decimal? Sum(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "SUM")]
    public static decimal? Sum(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region STDDEV

    /// <summary>
    /// STDDEV and the sample and population forms that follow differ only in their store function
    /// name; their .NET bodies are identical.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "STDDEV")]
    public static decimal? Stddev(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "STDDEV")]
    public static decimal? Stddev(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region STDDEV_SAMP

    /// <summary>
    /// Sample standard deviation divides by n minus one. For 2 and 4 the mean is 3 and the squared
    /// deviations sum to 2, so the variance is 2/1 = 2 and the result is about 1.414.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "STDDEV_SAMP")]
    public static decimal? StddevSamp(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "STDDEV_SAMP")]
    public static decimal? StddevSamp(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region STDDEV_POP

    /// <summary>
    /// Population standard deviation divides by n. For the same 2 and 4 the variance is 2/2 = 1, so
    /// the result is 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "STDDEV_POP")]
    public static decimal? StddevPop(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "STDDEV_POP")]
    public static decimal? StddevPop(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region VARIANCE

    /// <summary>
    /// VARIANCE and its sample and population forms reuse the same two-overload pattern, one for
    /// decimal elements and one for decimal? elements.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "VARIANCE")]
    public static decimal? Variance(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "VARIANCE")]
    public static decimal? Variance(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region VAR_SAMP

    /// <summary>
    /// Sample variance for 2 and 4: the squared deviations from the mean 3 sum to 2, and dividing
    /// by n minus one gives 2.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "VAR_SAMP")]
    public static decimal? VarSamp(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "VAR_SAMP")]
    public static decimal? VarSamp(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region VAR_POP

    /// <summary>
    /// Population variance divides the same sum by n, so 2 and 4 give 1.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "VAR_POP")]
    public static decimal? VarPop(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    [DbFunction("Devart.Data.Oracle", "VAR_POP")]
    public static decimal? VarPop(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    #region MEDIAN

    /// <summary>
    /// MEDIAN takes the middle value after sorting, so 1, 3 and 10 give 3. With an even count the
    /// two middle values are averaged, so 1, 3, 10 and 20 give 6.5.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MEDIAN")]
    public static decimal? Median(IEnumerable<decimal> arg)
    {
      ObjectQuery<decimal> query = arg as ObjectQuery<decimal>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }
    /// <summary>
    /// Nullable variant. NULL elements are left out before the middle is found, so 1, null and 3
    /// give 2.
    /// </summary>
    [DbFunction("Devart.Data.Oracle", "MEDIAN")]
    public static decimal? Median(IEnumerable<decimal?> arg)
    {
      ObjectQuery<decimal?> query = arg as ObjectQuery<decimal?>;
      if (query == null)
      {
        throw CreateNotSupportedException();
      }
      return ((IQueryable)query).Provider.Execute<decimal?>(Expression.Call((MethodInfo)MethodBase.GetCurrentMethod(), Expression.Constant(arg)));
    }

    #endregion

    /// <summary>
    /// Returns the exception instead of throwing it, so each caller can write throw with it and the
    /// compiler sees that branch never reaches the return. A new instance is made on each call.
    /// </summary>
    private static NotSupportedException CreateNotSupportedException()
    {
      // The message text is the only hint a caller gets that the argument was not an ObjectQuery.
      return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }
  }
}
