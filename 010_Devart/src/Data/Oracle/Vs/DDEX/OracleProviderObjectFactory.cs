/*
 * Supplies Visual Studio's data tools with the Oracle-specific connection UI control, connection
 * properties and connection support objects, deferring every other requested type to the ADO.NET
 * base factory.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{

  [Guid("E9E1B6A3-544F-49D2-9D15-A29B0B2BD6F5")]
  internal class OracleProviderObjectFactory : AdoDotNetProviderObjectFactory
  {
    public OracleProviderObjectFactory()
      : base()
    {
    }

    /// <summary>
    /// Matches the requested type exactly by reference equality, so subclasses of the three listed
    /// types fall through to the base factory.
    /// </summary>
    public override object CreateObject(Type objType)
    {
      if (objType == typeof(Microsoft.VisualStudio.Data.DataConnectionUIControl))
        return new OracleConnectionUIControl();
      if (objType == typeof(Microsoft.VisualStudio.Data.DataConnectionProperties))
        return new OracleConnectionProperties();
      if (objType == typeof(Microsoft.VisualStudio.Data.DataConnectionSupport))
        return new OracleConnectionSupport();
      else
        return base.CreateObject(objType);
    }

  }

}
