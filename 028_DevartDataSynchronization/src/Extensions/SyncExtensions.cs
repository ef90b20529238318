using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Devart.Data.Synchronization.Extensions
{
  /// <summary>
  /// The sequence operators the providers call without System.Linq, and the template filling:
  /// Inject replaces each {Property} of a template with the value of that property of an object.
  /// </summary>
  internal static class SyncExtensions
  {
    public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
      return System.Linq.Enumerable.Where(source, predicate);
    }

    public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second)
    {
      return System.Linq.Enumerable.Union(first, second);
    }

    public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer)
    {
      return System.Linq.Enumerable.Union(first, second, comparer);
    }

    public static int Count<T>(this IEnumerable<T> source)
    {
      return System.Linq.Enumerable.Count(source);
    }

    public static bool Contains<T>(this IEnumerable<T> source, T value, IEqualityComparer<T> comparer)
    {
      return System.Linq.Enumerable.Contains(source, value, comparer);
    }

    /// <summary>Replaces "{key}" in the template with the value; a null value gives an empty string.</summary>
    public static string InjectSingleValue(this string template, string key, object value)
    {
      return template.Replace("{" + key + "}", value == null ? string.Empty : value.ToString());
    }

    /// <summary>Replaces "{Name}" with the value of each public property Name of the object; a null object leaves the template as it is.</summary>
    public static string Inject(this string template, object values)
    {
      if (values == null)
        return template;
      StringBuilder result = new StringBuilder(template);
      foreach (PropertyInfo property in values.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (property.GetIndexParameters().Length == 0)
        {
          object value = property.GetValue(values, null);
          result.Replace("{" + property.Name + "}", value == null ? string.Empty : value.ToString());
        }
      }
      return result.ToString();
    }
  }
}
