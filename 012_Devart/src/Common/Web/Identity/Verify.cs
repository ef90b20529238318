using System;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Argument checks of the stores.
  /// </summary>
  internal static class Verify
  {
    public static void ArgumentNotNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }
  }

  /// <summary>
  /// The name UserStore uses for the same checks.
  /// </summary>
  internal static class Assert
  {
    public static void ArgumentNotNull(object value, string name)
    {
      Verify.ArgumentNotNull(value, name);
    }
  }
}
