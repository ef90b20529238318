/*
 * Holds one GUID string constant, exposed as EditorFactoryGuid.
 */
namespace Devart.EntityDeveloper.Vs
{
  static class GuidList
  {
    public const string EditorFactoryGuid = "D1C89D2C-11E3-450e-89A0-52F033B04DAC";
  }
}
