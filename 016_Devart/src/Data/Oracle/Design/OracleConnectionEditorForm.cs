/*
 * Oracle connection editor built on the shared editor form. The constructor installs an
 * OracleConnectionStringBuilder as the edited connection string and marks the form modified when
 * its number mappings change. The Test Connection helper is created on first request and reused.
 * BuildConnectionInfo assembles the info text in three sections: the client (direct mode, or the
 * Oracle home with its oci.dll path and file version), the list of registered homes with the
 * default home, and the server version when the connection is open.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Text;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  internal class OracleConnectionEditorForm : Devart.Common.Design.ConnectionEditorForm
  {
    #region Private fields
    private Container components;
    /// <summary>
    /// Kept as object and cast to IServiceProvider only when the connection helper is created.
    /// </summary>
    private object serviceProvider;
    #endregion

    public OracleConnectionEditorForm(object serviceProvider)
    {
      this.serviceProvider = serviceProvider;
      InitializeComponent();
      OracleConnectionStringBuilder connectionStringBuilder = new OracleConnectionStringBuilder();
      // The mappings are a collection, so edits to them raise CollectionChanged; this handler
      // turns that into Modified = true for the form.
      connectionStringBuilder.NumberMappings.CollectionChanged += new EventHandler(OnOptionChanged);
      // The base form edits whatever builder is assigned to connectionString, so this is the
      // builder the user's changes go into.
      connectionString = connectionStringBuilder;
    }

    /// <summary>
    /// Implements service that supports Test Connection function.
    /// </summary>
    /// <returns>TestConnectionService instance.</returns>
    protected override ConnectionHelperService GetConnectionHelper()
    {
      // Created once on first call; every later call returns the same helper instance.
      if (connectionHelper == null)
        connectionHelper = new OracleConnectionHelperService((IServiceProvider)serviceProvider, this.IdeProject);

      return connectionHelper;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
      this.Text = "OracleConnection Editor";
    }

    #region Private methods


    private void OnOptionChanged(object sender, EventArgs e)
    {
      Modified = true;
    }


    /// <summary>
    /// Prepare string to show in the InfoBox field.
    /// </summary>
    /// <param name="con">Connection to evaluate parameters</param>
    /// <returns>String for the InfoBox</returns>
    protected override string BuildConnectionInfo(IDbConnection con)
    {
      // Assumes the base form passes an OracleConnection; any other IDbConnection makes this cast
      // throw.
      OracleConnection conn = (OracleConnection)con;

      StringBuilder sb = new StringBuilder(1024);

      // client information
      if (conn.Direct)
        sb.Append("Client:\n  Direct ");
      else
      {
        try
        {
          // If the connection's Home gives no entry, the default home is used; if that is also
          // null, the section shows Home and Version as n/a and Path as not found.
          OracleHome home = OracleConnection.Homes[((OracleConnection)con).Home];
          if (home == null)
            home = OracleConnection.Homes.DefaultHome;

          string ociPath = "";
          System.Diagnostics.FileVersionInfo ociFileVersion = null;
          if (home != null)
          {
            // Looks for oci.dll under bin first, then in the home root; for a home at C:\ora that
            // is C:\ora\bin\oci.dll, else C:\ora\oci.dll.
            ociPath = System.IO.Path.Combine(home.Path, "bin\\oci.dll");

            if (!System.IO.File.Exists(ociPath))
              ociPath = System.IO.Path.Combine(home.Path, "oci.dll");

            try
            {
              // GetVersionInfo throws when the file does not exist; the catch then clears the
              // path, so Path reads not found and Version stays n/a.
              ociFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(ociPath);
            }
            catch
            {
              ociPath = "";
            }
          }

          sb.Append("Client:\n  Home: ");
          if (home != null)
            sb.Append(home.Name);
          else
            sb.Append("n/a");
          sb.Append("\n  Version: ");
          if (ociFileVersion != null)
            sb.Append(ociFileVersion.FileVersion);
          else
            sb.Append("n/a");
          sb.Append("\n  Path: ");
          if (ociPath != "")
            sb.Append(ociPath);
          else
            sb.Append("not found");
        }
        catch (InvalidOperationException e)
        {
          // An InvalidOperationException from the home lookup replaces the whole client section
          // with its message.
          sb.Append(string.Format("Client:\n  {0} ", e.Message));
        }

      }

      // list of homes (only when not in direct mode)
      if (!conn.Direct)
      {
        OracleHomeCollection homes;
        // Any failure while reading Homes leaves homes null, and the Homes section is then left
        // out.
        try
        {
          homes = OracleConnection.Homes;
        }
        catch
        {
          homes = null;
        }

        if (homes != null)
        {
          sb.Append("\n\nHomes:\n");

          foreach (OracleHome home in OracleConnection.Homes)
          {
            sb.Append("  ");
            // The name prefix is written only when non-empty, so a line reads either "  Name:
            // path" or just "  path".
            if (home.Name != null && home.Name != "")
            {
              sb.Append(home.Name);
              sb.Append(": ");
            }
            sb.Append(home.Path);
            sb.Append("\n");
          }

          OracleHome defHome = OracleConnection.Homes.DefaultHome;
          if (defHome == null)
          {
            sb.Append("Default Home: n/a");
          }
          else
          {
            sb.Append("Default Home");
            if (defHome.Name != null && defHome.Name != "")
            {
              sb.Append(" [");
              sb.Append(defHome.Name);
              sb.Append("]");
            }
            sb.Append(": ");
            sb.Append(defHome.Path);
          }
        }
      }

      // server information
      sb.Append("\n\nServer:\n  ");
      // The server section has content only for an open connection; otherwise it reads "(not
      // connected)".
      if (con.State == ConnectionState.Open)
      {
        try
        {
          // Joins product, release, version and status from the component version view for Oracle
          // products; ExecuteScalar takes the first column of the first row.
          OracleCommand cmd = new OracleCommand("SELECT Product || 'Release ' || Version || ' - ' || Status FROM SYS.PRODUCT_COMPONENT_VERSION WHERE Upper(Product) LIKE '%ORACLE%'", conn);
          sb.Append(cmd.ExecuteScalar());
        }
        catch
        {
          // If the query fails for any reason, ServerVersion is reported instead.
          sb.Append("Version ");
          sb.Append(conn.ServerVersion);
        }
      }
      else
        sb.Append("(not connected)");

      return sb.ToString();
    }
    #endregion

  }
}
