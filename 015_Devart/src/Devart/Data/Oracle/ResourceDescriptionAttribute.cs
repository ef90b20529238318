using System;
using System.ComponentModel;

namespace Devart.Data.Oracle
{
  /// <summary>A component's description, read by key from the provider's message texts.</summary>
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class ResourceDescriptionAttribute : DescriptionAttribute
  {
    public ResourceDescriptionAttribute(string key) : base(ErrorMessages.GetString(key))
    {
    }
  }
}
