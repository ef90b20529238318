/*
 * Guard helpers that throw standard argument exceptions carrying the argument name;
 * GetNotNullValue returns its input so the check can sit inside an expression.
 */
using System;

namespace Devart.Common.Entity
{
  static class ArgumentValidator
  {
    #region Exceptions

    public static void ThrowIfNull(object argument, string argumentName)
    {
      if (argument == null)
        throw new ArgumentNullException(argumentName);
    }

    public static void ThrowIfNullOrWhiteSpace(string argument, string argumentName)
    {
      // Text made only of whitespace also throws ArgumentNullException.
      if (String.IsNullOrEmpty(argument) || argument.Trim().Length == 0)
        throw new ArgumentNullException(argumentName);
    }

    public static void ThrowIfEmpty(string argument, string argumentName)
    {
      // Null passes this check; only zero-length text throws, and the name becomes the exception
      // message.
      if (argument != null && argument.Length == 0)
        throw new ArgumentException(argumentName);
    }

    public static T GetNotNullValue<T>(T value, string argumentName)
    {
      ThrowIfNull(value, argumentName);
      return value;
    }
    #endregion
  }
}
