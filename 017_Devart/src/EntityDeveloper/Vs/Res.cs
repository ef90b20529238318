/*
 * Adds resource key names to those inherited from EdRes; each constant's value equals its own
 * name.
 */
namespace Devart.EntityDeveloper.Vs
{
  using Devart.Common;
  
  internal class Res : Devart.Common.EdRes
  {
    internal const string LanguageNotSupported = "LanguageNotSupported";
    internal const string WizardExpectedValidItem = "WizardExpectedValidItem";
    internal const string UnableLocateEntityDeveloper = "UnableLocateEntityDeveloper";
    internal const string GetResourceManagerFailed = "GetResourceManagerFailed";
  }
}
