/*
 * Adds Reset, which empties a StringBuilder in place. A null builder throws ArgumentNullException,
 * and an empty one is left untouched.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Text;

  internal static class StringBuilderExtensions
  {
    public static void Reset(this StringBuilder builder)
    {
      if (builder == null)
        throw new ArgumentNullException("builder");

      if (builder.Length > 0)
        builder.Remove(0, builder.Length);
    }
  }
}
