using System;
using System.ComponentModel;
using Devart.Data.Oracle;

namespace Devart.SSIS.Common.Attributes
{
  /// <summary>A property description read by key from the provider's message texts.</summary>
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class ResDescriptionAttribute : DescriptionAttribute
  {
    public ResDescriptionAttribute(string key) : base(ErrorMessages.GetString(key))
    {
    }
  }
}
