using System;
using System.Security;
using System.Security.Permissions;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Code access permission to use the provider, made from OracleAccessPermissionAttribute: either
  /// unrestricted or none.
  /// </summary>
  [Serializable]
  internal sealed class OracleAccessPermission : CodeAccessPermission, IUnrestrictedPermission
  {
    private bool unrestricted;

    public OracleAccessPermission(PermissionState state)
    {
      unrestricted = state == PermissionState.Unrestricted;
    }

    internal OracleAccessPermission(OracleAccessPermissionAttribute attribute)
    {
      unrestricted = attribute.Unrestricted || attribute.UnrestrictedAccess;
    }

    public bool IsUnrestricted()
    {
      return unrestricted;
    }

    public override IPermission Copy()
    {
      return new OracleAccessPermission(unrestricted ? PermissionState.Unrestricted : PermissionState.None);
    }

    public override IPermission Intersect(IPermission target)
    {
      if (target == null)
        return null;
      OracleAccessPermission other = Check(target);
      return unrestricted && other.unrestricted ? Copy() : null;
    }

    public override bool IsSubsetOf(IPermission target)
    {
      if (target == null)
        return !unrestricted;
      return !unrestricted || Check(target).unrestricted;
    }

    public override void FromXml(SecurityElement element)
    {
      if (element == null)
        throw new ArgumentNullException("element");
      unrestricted = string.Equals(element.Attribute("Unrestricted"), "true", StringComparison.OrdinalIgnoreCase);
    }

    public override SecurityElement ToXml()
    {
      SecurityElement element = new SecurityElement("IPermission");
      element.AddAttribute("class", GetType().AssemblyQualifiedName.Replace('"', '\''));
      element.AddAttribute("version", "1");
      if (unrestricted)
        element.AddAttribute("Unrestricted", "true");
      return element;
    }

    private static OracleAccessPermission Check(IPermission target)
    {
      OracleAccessPermission other = target as OracleAccessPermission;
      if (other == null)
        throw new ArgumentException("The permission is not an OracleAccessPermission.", "target");
      return other;
    }
  }
}
