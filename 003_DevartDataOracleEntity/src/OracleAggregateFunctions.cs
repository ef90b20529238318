using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq.Expressions;

namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// OracleAggregateFunctions contains methods that represent Oracle aggregate functions.
	/// </summary>
	public static class OracleAggregateFunctions
	{
		#region AVG

		/// <summary>
		/// AVG returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>AVG returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "AVG")]
		public static decimal? Avg(IEnumerable<decimal> arg)
		{
			// GetCurrentMethod passes this exact overload, so the expression keeps its EdmFunction
			// attribute and its parameter type. If this line moved into a helper, the helper's
			// MethodBase would be passed, and that method carries no mapping.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// AVG returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>AVG returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "AVG")]
		public static decimal? Avg(IEnumerable<decimal?> arg)
		{
			// Nullable elements map to the same store AVG as the non-nullable overload. With no
			// rows the result is null, which is why the return type is decimal? in both overloads.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		#endregion

		#region COUNT

		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<decimal> arg)
		{
			// COUNT is declared once per element type because LINQ needs a matching IEnumerable<T>
			// overload for each column type. All overloads map to the same store COUNT and return
			// decimal?, not int.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<string> arg)
		{
			// For string elements the result is still decimal?, so TResult here stays decimal?
			// rather than following the element type.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<DateTime> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<DateTime?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}
		
		/// <summary>
		/// COUNT returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>COUNT returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "COUNT")]
		public static decimal? Count(IEnumerable<byte[]> arg)
		{
			// Binary columns arrive as byte[] elements. Only COUNT offers this overload, so MIN
			// and MAX cannot be used on such columns.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		#endregion
		
		#region MAX
		
		/// <summary>
		/// MAX returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MAX returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MAX")]
		public static decimal? Max(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MAX returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MAX returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MAX")]
		public static decimal? Max(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MAX returns string value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MAX returns string.</returns>
		[EdmFunction("Devart.Data.Oracle", "MAX")]
		public static string Max(IEnumerable<string> arg)
		{
			// For MAX and MIN the result type follows the element type: decimal?, string or
			// DateTime?. The TResult given here must change together with the return type, or the
			// result of the query executed in ExecuteFunction does not match.
			return ExecuteFunction<string>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MAX returns DateTime value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MAX returns DateTime.</returns>
		[EdmFunction("Devart.Data.Oracle", "MAX")]
		public static DateTime? Max(IEnumerable<DateTime> arg)
		{
			// Non-nullable DateTime input still yields DateTime?, because the aggregate of an
			// empty set is null.
			return ExecuteFunction<DateTime?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MAX returns DateTime value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MAX returns DateTime.</returns>
		[EdmFunction("Devart.Data.Oracle", "MAX")]
		public static DateTime? Max(IEnumerable<DateTime?> arg)
		{
			return ExecuteFunction<DateTime?>(arg, MethodBase.GetCurrentMethod());
		}

		#endregion
		
		#region MIN
		
		/// <summary>
		/// MIN returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MIN returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MIN")]
		public static decimal? Min(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MIN returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MIN returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MIN")]
		public static decimal? Min(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MIN returns string value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MIN returns string.</returns>
		[EdmFunction("Devart.Data.Oracle", "MIN")]
		public static string Min(IEnumerable<string> arg)
		{
			return ExecuteFunction<string>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MIN returns DateTime value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MIN returns DateTime.</returns>
		[EdmFunction("Devart.Data.Oracle", "MIN")]
		public static DateTime? Min(IEnumerable<DateTime> arg)
		{
			return ExecuteFunction<DateTime?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MIN returns DateTime value.
		/// </summary>
		/// <param name="arg">arg1 can be any datatype.</param>
		/// <returns>MIN returns DateTime.</returns>
		[EdmFunction("Devart.Data.Oracle", "MIN")]
		public static DateTime? Min(IEnumerable<DateTime?> arg)
		{
			return ExecuteFunction<DateTime?>(arg, MethodBase.GetCurrentMethod());
		}
		
		#endregion
		
		#region SUM
		
		/// <summary>
		/// SUM returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>SUM returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "SUM")]
		public static decimal? Sum(IEnumerable<decimal> arg)
		{
			// SUM over no rows gives null, not zero, so callers must handle a null result.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// SUM returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>SUM returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "SUM")]
		public static decimal? Sum(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		#endregion
		
		#region STDDEV

		/// <summary>
		/// STDDEV returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV")]
		public static decimal? Stddev(IEnumerable<decimal> arg)
		{
			// STDDEV, STDDEV_SAMP and STDDEV_POP are separate store functions, each with its own
			// EdmFunction name. Merging them into one overload would lose the distinction between
			// them.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// STDDEV returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV")]
		public static decimal? Stddev(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// STDDEV_SAMP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV_SAMP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV_SAMP")]
		public static decimal? StddevSamp(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// STDDEV_SAMP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV_SAMP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV_SAMP")]
		public static decimal? StddevSamp(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// STDDEV_POP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV_POP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV_POP")]
		public static decimal? StddevPop(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// STDDEV_POP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>STDDEV_POP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "STDDEV_POP")]
		public static decimal? StddevPop(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		#endregion
		
		#region VARIANCE

		/// <summary>
		/// VARIANCE returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VARIANCE returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VARIANCE")]
		public static decimal? Variance(IEnumerable<decimal> arg)
		{
			// VARIANCE, VAR_SAMP and VAR_POP follow the same pattern as the standard deviation
			// group, with one mapping per store function name.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// VARIANCE returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VARIANCE returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VARIANCE")]
		public static decimal? Variance(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// VAR_SAMP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VAR_SAMP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VAR_SAMP")]
		public static decimal? VarSamp(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// VAR_SAMP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VAR_SAMP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VAR_SAMP")]
		public static decimal? VarSamp(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// VAR_POP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VAR_POP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VAR_POP")]
		public static decimal? VarPop(IEnumerable<decimal> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// VAR_POP returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>VAR_POP returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "VAR_POP")]
		public static decimal? VarPop(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}
		
		#endregion
		
		#region MEDIAN
		
		/// <summary>
		/// MEDIAN returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>MEDIAN returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MEDIAN")]
		public static decimal? Median(IEnumerable<decimal> arg)
		{
			// MEDIAN follows the same direct-call rule as every other aggregate here: outside an
			// entity query it throws rather than computing a value in memory.
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// MEDIAN returns decimal value.
		/// </summary>
		/// <param name="arg">arg1 can be numeric datatype or of a datatype that can be implicitly converted to numeric datatype.</param>
		/// <returns>MEDIAN returns decimal.</returns>
		[EdmFunction("Devart.Data.Oracle", "MEDIAN")]
		public static decimal? Median(IEnumerable<decimal?> arg)
		{
			return ExecuteFunction<decimal?>(arg, MethodBase.GetCurrentMethod());
		}
		
		#endregion

		/// <summary>
		/// Runs one aggregate as a standalone query. Inside a LINQ to Entities expression tree the
		/// public methods are never called: the provider reads their EdmFunction attribute and
		/// emits the named store aggregate. This path serves only a direct call, whose argument
		/// must already be an entity query. TResult is the public method's return type, such as
		/// decimal?, string or DateTime?, and it must match the type the provider returns for the
		/// aggregate.
		/// </summary>
		static TResult ExecuteFunction<TResult>(object arg, MethodBase method)
		{
			// The argument is accepted only if it is an ObjectQuery, whatever its element type. A
			// null argument or an in-memory list or array fails the cast. All of
			// these lead to the NotSupportedException instead of an aggregate computed on the
			// client.
			ObjectQuery query = arg as ObjectQuery;
			if (query == null)
				throw CreateException();
			// Builds a call to the public method itself, with the query as its single constant
			// argument, and hands it to the query's own provider. The provider then translates the
			// call through the EdmFunction mapping and runs it on the server, so the C# body is
			// not entered again. The cast to MethodInfo holds because every caller is an ordinary
			// static method, never a constructor.
			return ((IQueryable)query).Provider.Execute<TResult>(Expression.Call((MethodInfo)method, Expression.Constant(arg)));
		}

		/// <summary>
		/// Shared by every overload so a misuse always reports the same exception type and message.
		/// </summary>
		static NotSupportedException CreateException()
		{
			return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
		}
	}
}
