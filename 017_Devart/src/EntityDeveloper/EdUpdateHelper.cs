/*
 * Runs a check for a newer product version at startup unless the last check is under seven days
 * old, and shows a dialog when the reported version is higher than the running one.
 * CheckUpdatesStartup reads the stored last-check date and calls CheckUpdates, which stores
 * today's date and starts a BackgroundWorker. The worker's DoWork gathers product, license, locale
 * and edition details, including the bitmask from GetInstalledEditions, and asks an HttpHandler
 * for the latest version string. RunWorkerCompleted then compares that string with the product
 * version or reports the failure. The GeneralOptions/LastCheckUpdates option value is the only
 * state carried between runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
using Devart;
using Devart.Shell;
using Devart.Shell.Utils;
using EntityDeveloper.Dialogs;
using Devart.Shell.Dialogs;
using Devart.Shell.Controls;

namespace EntityDeveloper {
  internal class EdUpdateHelper {

    /// <summary>
    /// Decides whether to check. It checks when no date is stored, when the stored text does not
    /// parse as a date, or when the parsed date is at least seven days before now. Example: a date
    /// five days back gives 5 &lt; 7, so it skips, while seven days or more runs CheckUpdates. A
    /// stored date later than now gives a negative difference and also skips.
    /// </summary>
    public static void CheckUpdatesStartup(IProductInfo productInfo) {
      bool checkUpdate = true;

      string lastCheckUpdates = (string)ServiceManager.Options.GetValue("GeneralOptions", "LastCheckUpdates");
      if (!String.IsNullOrEmpty(lastCheckUpdates)) {
        DateTime? lastCheck = null;
        try {
          // A FormatException leaves lastCheck null, so an unreadable value counts as no previous
          // check.
          lastCheck = DateTime.Parse(lastCheckUpdates);
        }
        catch (FormatException) {
        }

        // CheckUpdates stores only the short date, so the parsed value is midnight of that day and
        // the seven days count from then, not from the hour of the last check.
        if (lastCheck != null && DateTime.Now - (DateTime)lastCheck < TimeSpan.FromDays(7.0d)) {
          checkUpdate = false;
        }
      }
      if (checkUpdate) {
        CheckUpdates();
      }
    }

    /// <summary>
    /// Records today's date before the worker starts, so the seven-day wait applies whether or not
    /// the check succeeds, as the warning in RunWorkerCompleted tells the user.
    /// </summary>
    private static void CheckUpdates() {
      ServiceManager.Options.SetValue("GeneralOptions", "LastCheckUpdates", DateTime.Now.ToShortDateString());
      // DoWork runs on a thread-pool thread. RunWorkerCompleted is raised through the
      // synchronization context captured by RunWorkerAsync, so when this is started on the UI
      // thread the handler can open dialogs and use the error list.
      BackgroundWorker wrkThread = new BackgroundWorker();
      wrkThread.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
      wrkThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
      wrkThread.RunWorkerAsync();
    }

    /// <summary>
    /// Handles the worker's outcome. Nothing is done while the shell is unloading, a failure is
    /// reported, and a success opens the new-version dialog only for a strictly higher version.
    /// </summary>
    static void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      if (e.Cancelled || ServiceManager.IsUnloading)
        return;
      if (e.Error != null) {
        // With an error list available, the failure becomes a warning entry that carries the
        // seven-day note. Otherwise it is shown in a modal error box captioned with the product
        // short name.
        if (ServiceManager.ErrorList != null) {
          StringBuilder message = new StringBuilder(e.Error.Message);
          message.AppendLine();
          message.AppendLine("The next update check will be done in 7 days.");
          Error error = new Error(null, ErrorCategory.Warning, message.ToString(), string.Empty, new TextSpan());
          ServiceManager.ErrorList.Add(error);
        } else {
          ServiceManager.Messages.ShowError(ServiceManager.MainWindow, e.Error.Message, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductShortName));
        }
      }
      else {
        // e.Result is the string DoWork stored. Version parses it into numeric components, so
        // "2.10" compares higher than "2.9" rather than being compared as text.
        Version latestVersion = new Version((string)e.Result);
        // An equal or older version does nothing; only a newer one shows the dialog, owned by the
        // main window.
        if (latestVersion > ServiceManager.Shell.ProductInfo.Version) {
          Form newVersionForm = new CheckProductVersionsForm();
          newVersionForm.ShowDialog(ServiceManager.MainWindow);
        }
      }
    }

    /// <summary>
    /// Collects what the version request needs from the shell and puts the reply in e.Result. An
    /// exception thrown here reaches RunWorkerCompleted as e.Error instead of ending the worker
    /// thread.
    /// </summary>
    static void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
      ShellBase shellBase = ServiceManager.Shell as ShellBase;
      ILaysenseInfo laysenseInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
      // Counts as registered only when the product info implements ILaysenseInfo and reports a
      // status other than Unknown.
      bool registered = laysenseInfo != null && laysenseInfo.LaysenseStatus != LaysenseStatus.Unknown;
      string subdir = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.InstallerRelativeUrl);
      HttpHandler http = new HttpHandler();
      // The editions bitmask is sent as its decimal string. For example, Professional plus
      // EntityFramework gives 0x05 and "5". StandaloneIde occupies the sign bit, so a standalone
      // run with no editions sends "-9223372036854775808". ProductID goes as null when the shell
      // is not a ShellBase.
      e.Result = http.GetLatestVersion(subdir, ServiceManager.Shell.ProductInfo.BuildType,
        ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CheckUpdatesServer),
        ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CheckUpdatesProxy),
        registered, ServiceManager.Shell.LocaleInfo, ServiceManager.Shell.ProductInfo.Version.ToString(),
        shellBase == null ? null : shellBase.ProductID, EdUpdateHelper.GetInstalledEditions().ToString());
    }

    /// <summary>
    /// Each member holds its own bit of a long, so installed editions combine with bitwise OR. Bits
    /// 0 to 47 stand for editions found by registry subkey name, and bit 63 is set when
    /// StartupInfo.IsUnderVs is false.
    /// </summary>
    [Flags]
    internal enum EntityDeveloperEditions : long {
      Professional = 0x01,
      NHibernate = 0x02,
      EntityFramework = 0x04,
      LINQtoSQL = 0x08,
      Trial = 0x10,
      Express = 0x20,
      LinqConnectProfessional = 0x40,
      LinqConnectTrial = 0x80,
      LinqConnectStandard = 0x100,
      LinqConnectExpress = 0x200,
      LinqConnectWindowsPhone = 0x400,
      LinqConnectWindowsPhoneTrial = 0x800,
      LinqConnectSilverlight = 0x1000,
      LinqConnectSilverlightTrial = 0x2000,
      LinqConnectMetro = 0x4000,
      LinqConnectMetroTrial = 0x8000,
      dcMySQLProfessional = 0x10000,
      dcMySQLTrial = 0x20000,
      dcOracleProfessional = 0x40000,
      dcOracleTrial = 0x80000,
      dcPostgreSQLProfessional = 0x100000,
      dcPostgreSQLTrial = 0x200000,
      dcSQLiteProfessional = 0x400000,
      dcSQLiteTrial = 0x800000,
      dcSalesforceProfessional = 0x1000000,
      dcSalesforceTrial = 0x2000000,
      dcDB2Professional = 0x4000000,
      dcDB2Trial = 0x8000000,
      dcZohoProfessional = 0x10000000,
      dcZohoTrial = 0x20000000,
      dcSugarProfessional = 0x40000000,
      dcSugarTrial = 0x80000000,
      dcDynamicsProfessional = 0x100000000,
      dcDynamicsTrial = 0x200000000,
      dcMailChimpProfessional = 0x400000000,
      dcMailChimpTrial = 0x800000000,
      dcMagentoProfessional = 0x1000000000,
      dcMagentoTrial = 0x2000000000,
      dcExactTargetProfessional = 0x4000000000,
      dcExactTargetTrial = 0x8000000000,
      dcFreshBooksProfessional = 0x10000000000,
      dcFreshBooksTrial = 0x20000000000,
      dcQuickBooksProfessional = 0x40000000000,
      dcQuickBooksTrial = 0x80000000000,
      dcBigcommerceProfessional = 0x100000000000,
      dcBigcommerceTrial = 0x200000000000,
      dcBigQueryProfessional = 0x400000000000,
      dcBigQueryTrial = 0x800000000000,
      /// <summary>
      /// 0x8000000000000000 exceeds long.MaxValue, so the unchecked cast is needed to place this
      /// flag in the sign bit.
      /// </summary>
      StandaloneIde = unchecked((long)0x8000000000000000)
    }

    /// <summary>
    /// Builds the editions bitmask from the subkey names under the installed-products registry key.
    /// It starts from StandaloneIde when StartupInfo.IsUnderVs is false. Matching is
    /// case-insensitive through ToLowerInvariant, and a name seen twice only sets its bit again.
    /// Unrecognized names are ignored.
    /// </summary>
    public static long GetInstalledEditions() {
      RegistryKey keyProdInfo = null;
      // A missing key leaves only this starting value as the result.
      EntityDeveloperEditions editions = (StartupInfo.IsUnderVs ? 0 : EntityDeveloperEditions.StandaloneIde);

      // Any exception while reading the registry returns 0, which drops the StandaloneIde bit as
      // well.
      try {
        // Opened read-only under HKEY_LOCAL_MACHINE; OpenSubKey returns null rather than throwing
        // when the key is absent.
        keyProdInfo = Registry.LocalMachine.OpenSubKey(ProductInfo.InstalledProductsNet2RegKey + "EntityDeveloper", false);
        if (keyProdInfo != null) {
          // Determine installed editions
          string[] editionNames = keyProdInfo.GetSubKeyNames();
          if (editionNames != null && editionNames.Length > 0) {
            foreach (string name in editionNames) {
              switch (name.ToLowerInvariant()) {
                case "professional":
                  editions |= EntityDeveloperEditions.Professional;
                  break;
                case "nhibernate":
                  editions |= EntityDeveloperEditions.NHibernate;
                  break;
                // Both entity framework subkey names map to the same EntityFramework bit.
                case "entity framework":
                case "entity framework core":
                  editions |= EntityDeveloperEditions.EntityFramework;
                  break;
                case "linq to sql":
                  editions |= EntityDeveloperEditions.LINQtoSQL;
                  break;
                case "trial":
                  editions |= EntityDeveloperEditions.Trial;
                  break;
                case "express":
                  editions |= EntityDeveloperEditions.Express;
                  break;
                case "linqconnect professional":
                  editions |= EntityDeveloperEditions.LinqConnectProfessional;
                  break;
                case "linqconnect trial":
                  editions |= EntityDeveloperEditions.LinqConnectTrial;
                  break;
                case "linqconnect standard":
                  editions |= EntityDeveloperEditions.LinqConnectStandard;
                  break;
                case "linqconnect express":
                  editions |= EntityDeveloperEditions.LinqConnectExpress;
                  break;
                case "linqconnect windows phone":
                  editions |= EntityDeveloperEditions.LinqConnectWindowsPhone;
                  break;
                case "linqconnect windows phone trial":
                  editions |= EntityDeveloperEditions.LinqConnectWindowsPhoneTrial;
                  break;
                case "linqconnect silverlight":
                  editions |= EntityDeveloperEditions.LinqConnectSilverlight;
                  break;
                case "linqconnect silverlight trial":
                  editions |= EntityDeveloperEditions.LinqConnectSilverlightTrial;
                  break;
                case "linqconnect metro":
                  editions |= EntityDeveloperEditions.LinqConnectMetro;
                  break;
                case "linqconnect metro trial":
                  editions |= EntityDeveloperEditions.LinqConnectMetroTrial;
                  break;
                case "dotconnect for mysql professional":
                  editions |= EntityDeveloperEditions.dcMySQLProfessional;
                  break;
                case "dotconnect for mysql trial":
                  editions |= EntityDeveloperEditions.dcMySQLTrial;
                  break;
                case "dotconnect for oracle professional":
                  editions |= EntityDeveloperEditions.dcOracleProfessional;
                  break;
                case "dotconnect for oracle trial":
                  editions |= EntityDeveloperEditions.dcOracleTrial;
                  break;
                case "dotconnect for postgresql professional":
                  editions |= EntityDeveloperEditions.dcPostgreSQLProfessional;
                  break;
                case "dotconnect for postgresql trial":
                  editions |= EntityDeveloperEditions.dcPostgreSQLTrial;
                  break;
                case "dotconnect for sqlite professional":
                  editions |= EntityDeveloperEditions.dcSQLiteProfessional;
                  break;
                case "dotconnect for sqlite trial":
                  editions |= EntityDeveloperEditions.dcSQLiteTrial;
                  break;
                case "dotconnect for db2 professional":
                  editions |= EntityDeveloperEditions.dcDB2Professional;
                  break;
                case "dotconnect for db2 trial":
                  editions |= EntityDeveloperEditions.dcDB2Trial;
                  break;
                case "dotconnect for salesforce professional":
                  editions |= EntityDeveloperEditions.dcSalesforceProfessional;
                  break;
                case "dotconnect for salesforce trial":
                  editions |= EntityDeveloperEditions.dcSalesforceTrial;
                  break;
                case "dotconnect for zoho professional":
                  editions |= EntityDeveloperEditions.dcZohoProfessional;
                  break;
                case "dotconnect for zoho trial":
                  editions |= EntityDeveloperEditions.dcZohoTrial;
                  break;
                case "dotconnect for sugar professional":
                  editions |= EntityDeveloperEditions.dcSugarProfessional;
                  break;
                case "dotconnect for sugar trial":
                  editions |= EntityDeveloperEditions.dcSugarTrial;
                  break;
                case "dotconnect for dynamics professional":
                  editions |= EntityDeveloperEditions.dcDynamicsProfessional;
                  break;
                case "dotconnect for dynamics trial":
                  editions |= EntityDeveloperEditions.dcDynamicsTrial;
                  break;
                case "dotconnect for mailchimp professional":
                  editions |= EntityDeveloperEditions.dcMailChimpProfessional;
                  break;
                case "dotconnect for mailchimp trial":
                  editions |= EntityDeveloperEditions.dcMailChimpTrial;
                  break;
                case "dotconnect for magento professional":
                  editions |= EntityDeveloperEditions.dcMagentoProfessional;
                  break;
                case "dotconnect for magento trial":
                  editions |= EntityDeveloperEditions.dcMagentoTrial;
                  break;
                case "dotconnect for exacttarget professional":
                  editions |= EntityDeveloperEditions.dcExactTargetProfessional;
                  break;
                case "dotconnect for exacttarget trial":
                  editions |= EntityDeveloperEditions.dcExactTargetTrial;
                  break;
                case "dotconnect for freshbooks professional":
                  editions |= EntityDeveloperEditions.dcFreshBooksProfessional;
                  break;
                case "dotconnect for freshbooks trial":
                  editions |= EntityDeveloperEditions.dcFreshBooksTrial;
                  break;
                case "dotconnect for quickbooks professional":
                  editions |= EntityDeveloperEditions.dcQuickBooksProfessional;
                  break;
                case "dotconnect for quickbooks trial":
                  editions |= EntityDeveloperEditions.dcQuickBooksTrial;
                  break;
                case "dotconnect for bigcommerce professional":
                  editions |= EntityDeveloperEditions.dcBigcommerceProfessional;
                  break;
                case "dotconnect for bigcommerce trial":
                  editions |= EntityDeveloperEditions.dcBigcommerceTrial;
                  break;
                case "dotconnect for bigquery professional":
                  editions |= EntityDeveloperEditions.dcBigQueryProfessional;
                  break;
                case "dotconnect for bigquery trial":
                  editions |= EntityDeveloperEditions.dcBigQueryTrial;
                  break;
                default:
                  // unknown edition
                  break;
              }
            }
          }
        }
      } catch {
        // avoid any issues with registry
        return 0;
      } finally {
        // Runs on every path, including the return from the catch, so an opened key handle is
        // always closed.
        if (keyProdInfo != null)
          keyProdInfo.Close();
      }

      // Returned as a long; DoWork sends it to the server as its decimal text.
      return (long)editions;
    }
  }
}
