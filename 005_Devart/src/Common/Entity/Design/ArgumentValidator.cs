using System;

namespace Devart.Common.Entity
{
  /// <summary>Argument checks of the design-time classes.</summary>
  internal static class ArgumentValidator
  {
    public static void NotNull(object argument, string argumentName)
    {
      if (argument == null)
        throw new ArgumentNullException(argumentName);
    }

    public static void NotEmpty(string argument, string argumentName)
    {
      if (string.IsNullOrEmpty(argument))
        throw new ArgumentException(string.Format("The argument '{0}' cannot be null or empty.", argumentName), argumentName);
    }
  }
}
