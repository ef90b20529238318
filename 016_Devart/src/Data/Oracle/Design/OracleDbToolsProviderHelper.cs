using System;
using System.Data;
using EnvDTE;
using Microsoft.Win32;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  /// <summary>
  /// Design-time provider hooks for the Oracle provider; most values depend on the Visual Studio
  /// version detected once at construction.
  /// </summary>
  public class OracleDbToolsProviderHelper : DbToolsProviderHelper
  {
    /// <summary>
    /// Created eagerly in the static initializer, so IDE version detection runs the first time the
    /// type is touched.
    /// </summary>
    private static OracleDbToolsProviderHelper _instance = new OracleDbToolsProviderHelper();
    private VsVersion ideVs;

    #region Constructors

    private OracleDbToolsProviderHelper() : base()
    {
      // Captured once; every version-dependent property reads this field and never re-detects.
      ideVs = DesignHelpers.DetectIdeVersion();
    }

    #endregion

    #region Public methods & properties

    public override bool ParseTableName(string name, out string schema, out string dbObject)
    {
      // Outputs are set before the try so both are non-null even when parsing throws and false is
      // returned.
      dbObject = schema = string.Empty;
      try
      {
        OracleNameHelper.ParseQualifiedName(name, out schema, out dbObject);
        return true;
      }
      catch
      {
        return false;
      }
    }

    public override void SetProviderSpecificType(IDataParameter param, int value)
    {
      // Only OracleParameter is accepted; value is cast straight to OracleDbType with no range
      // check.
      if (param is OracleParameter)
      {
        ((OracleParameter)param).OracleDbType = (OracleDbType)value;
        return;
      }
      throw new ArgumentException("param");
    }
    public override int GetProviderSpecificType(IDataParameter param)
    {
      if (param is OracleParameter)
      {
        return (int)((OracleParameter)param).OracleDbType;
      }
      throw new ArgumentException("param");
    }

    /// <summary>
    /// Returns provider GUID used in project configs and registry settings.
    /// </summary>
    public override string DbToolsProviderGuid
    {
      get
      {
        // Outside VS 2010–2015 a placeholder GUID is returned, so the provider does not register
        // under the real one.
        if (EnableInCurrentVs)
          return "6244D51C-2431-4929-9BDC-F334C9AFD100";
        else
          return "Fake";
      }
    }
    /// <summary>
    /// Singlton instance.
    /// </summary>
    public static OracleDbToolsProviderHelper Instance
    {
      get { return _instance; }
    }
    /// <summary>
    /// Download url of dbForge for the current Visual Studio version.
    /// </summary>
    public override string DownloadDbToolsUrl
    {
      get
      {
        // The supported version list here must match EnableInCurrentVs, DbToolsCondition and
        // DbToolsDontShowKey.
        if (ideVs == VsVersion.vs2010 || ideVs == VsVersion.vs2012 || ideVs == VsVersion.vs2013 || ideVs == VsVersion.vs2015)
          return @"http://downloads.example/dbforge/oracle/fusion/dbforgeoraclevs10.exe";
        else
          return "fake";
      }
    }
    /// <summary>
    /// Product name shown in download dialog
    /// </summary>
    public override string DbToolsDescription
    {
      get { return "dbForge Fusion for Oracle"; }
    }
    public override string DbToolsCondition
    {
      get
      {
        // Registry path whose existence marks the tools as installed for this IDE version; null
        // for any other version.
        if (ideVs == VsVersion.vs2010)
          return @"SOFTWARE\Devart\Integrated Products\Visual Studio 2010\DatabaseProviders\{A8C9171F-1F52-4698-85D8-8F58F0B59E75}";
        if (ideVs == VsVersion.vs2012)
          return @"SOFTWARE\Devart\Integrated Products\Visual Studio 2012\DatabaseProviders\{A8C9171F-1F52-4698-85D8-8F58F0B59E75}";
        if (ideVs == VsVersion.vs2013)
          return @"SOFTWARE\Devart\Integrated Products\Visual Studio 2013\DatabaseProviders\{A8C9171F-1F52-4698-85D8-8F58F0B59E75}";
        if (ideVs == VsVersion.vs2015)
          return @"SOFTWARE\Devart\Integrated Products\Visual Studio 2015\DatabaseProviders\{A8C9171F-1F52-4698-85D8-8F58F0B59E75}";
        return null;
      }
    }
    /// <summary>
    /// Help url of dbForge.
    /// </summary>
    public override string DbToolsHelpUrl
    {
      get
      {
        return "ms-help://Devart.Data.Oracle/dcOracle/dbForgeFusion.html";
      }
    }
    /// <summary>
    /// Registry key that suppresses the download dialog.
    /// </summary>
    public override string DbToolsDontShowKey
    {
      get
      {
        // One key is shared by all supported versions, so dismissing the dialog in one IDE
        // suppresses it in the others.
        if (ideVs == VsVersion.vs2010 || ideVs == VsVersion.vs2012 || ideVs == VsVersion.vs2013 || ideVs == VsVersion.vs2015)
          return @"Software\Devart\dotConnect\Oracle\DontShowDownloadDbToolsDialogNET4";
        else
          return null;
      }
    }
    /// <summary>
    /// Quotes table or view name.
    /// </summary>
    /// <param name="name">Name to quote</param>
    /// <returns>The quoted name</returns>
    public override string QuoteName(string name)
    {
      // Only names that need it get double quotes; a name already containing quotes is not
      // escaped.
      if (OracleNameHelper.IsIdentifierQuotingRequired(name)) 
        return "\"" + name + "\"";
      else
        return name;
    }

    /// <summary>
    /// Determines procedure name in comand text.
    /// </summary>
    /// <param name="commandText">Current provider command text</param>
    /// <returns>The procedure name</returns>
    public override string GetQuotedRoutineName(string commandText)
    {
      return OracleNameHelper.NormalizeQualifiedName(commandText);
    }

    /// <summary>
    /// The schema of the user the connection logged on as (unquoted user names are upper case).
    /// </summary>
    public override string GetDefaultSchema(IDbConnection connection)
    {
      return ((OracleConnection)connection).UserId.ToUpperInvariant();
    }

    /// <summary>
    ///  Returns provider name with edition
    /// </summary>
    public override string ProviderFullDescription
    {
      get
      {
        string communityVersion = "Trial";
        return string.Format("{0} {1}", "dotConnect for Oracle", communityVersion);
      }
    }

    /// <summary>
    /// True if this is the latest provider for current VS.
    /// </summary>
    public override bool EnableInCurrentVs
    {
      get
      {
        // True only for VS 2010, 2012, 2013 and 2015.
        return 
          ideVs == VsVersion.vs2010 ||
          ideVs == VsVersion.vs2012 ||
          ideVs == VsVersion.vs2013 ||
          ideVs == VsVersion.vs2015;
      }
    }
    #endregion
  }
}
