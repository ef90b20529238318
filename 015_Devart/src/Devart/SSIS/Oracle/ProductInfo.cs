/*
 * Compile-time constants describing the component assembly and its product. The class holds no
 * state, and its constructor does nothing.
 */
namespace Devart.SSIS.Oracle
{
  using System;
  using System.Data.Common;
  using System.Drawing.Design;
  using System.Reflection;
  using System.Security;
  using System.Windows.Forms;

  using Devart.Data.Oracle;
  using Devart.SSIS.Common;
  using Devart.SSIS.Common.Attributes;
  using Devart.SSIS.Oracle.Design;

  using Microsoft.SqlServer.Dts.Runtime;
  using Microsoft.SqlServer.Dts.Runtime.Design;
  using Microsoft.SqlServer.Dts.Runtime.Wrapper;

  public class ProductInfo
  {
    internal const string VersionSuffix = ".150";
    internal const string SsisVersionName = "SSIS 2019";
    /// <summary>
    /// Public constants are copied into the code of the assemblies that use them, so changing one
    /// requires rebuilding those assemblies.
    /// </summary>
    public const string VersionBase = "1.0.0";
    public const string Version = "1.0.0.0";
    /// <summary>
    /// VersionSuffix is the tail of this name, so the two have to change together.
    /// </summary>
    internal const string AssemblyName = "Devart.SSIS.Oracle.150";
    internal const string AssemblyVersion = "1.0.0.0";
    internal const string MinimumVersion = "0.0.0";
    internal const string ProductName = "dotConnect for Oracle";
    internal const string FullProductName = "dotConnect for Oracle  SSIS 2019";
    internal const string Copyright = "Copyright © Devart 2013-2022. All rights reserved.";

    public ProductInfo()
    {
    }
  }
}
