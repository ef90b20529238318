/*
 * Locates the Oracle wizard launcher type in the design-time assembly whose version equals this
 * assembly's file version, and exposes the product name and the Oracle DataSet and DataTable
 * types.
 */
using System;
using System.Reflection;
using Devart.Data.Oracle;

namespace Devart.Common.Vs
{
  internal class WizardTypeLoader
  {
    public static Type LoadWizardLauncherType()
    {
      object[] atr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
      // Fallback used when this assembly has no file-version attribute; it then becomes the
      // requested assembly's Version.
      string Version = "10.0.0.0";
      if (atr.Length > 0)
        Version = ((AssemblyFileVersionAttribute)atr[0]).Version;
      Assembly ass = Assembly.Load("Devart.Data.Oracle.Design ,Version=" + Version + ", Culture=neutral, PublicKeyToken=09af7300eec23701");
      if (ass != null)
        return ass.GetType("Devart.Data.Oracle.Wizards.OracleWizardLauncherService");
      else
        throw new TypeLoadException();
    }
    public const string ProductName = "dotConnect for Oracle";
    public static Type DataSetType = typeof(OracleDataSet);
    public static Type DataTableType = typeof(OracleDataTable);
  }
}
