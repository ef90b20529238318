/*
 * Connection state of PackageWizard: the design connection, set from outside and null until then;
 * a master OracleConnection created with the wizard; the GeneratorSettings helper; and two lists
 * exposed as the primary and secondary items.
 */
using System.Collections;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;
using EnvDTE;

namespace Devart.Data.Oracle.Wizards
{
  partial class PackageWizard : DesignWizard
  {
    private OracleConnection connection = null;
    private GeneratorSettings helper;
    private OracleConnection master = new OracleConnection();
    private ArrayList databaseTables = new ArrayList();
    private ArrayList databaseViews = new ArrayList();

    /// <summary>
    /// Connection to selected Oracle Database Instance. It may be new or existed in Server Explorer.
    /// </summary>
    public OracleConnection GetDesignConnection()
    {
      return connection;
    }

    public void SetDesignConnection(OracleConnection value)
    {
      connection = value;
    }

    public OracleConnection GetConnection()
    {
      return master;
    }

    internal GeneratorSettings GetHelper()
    {
      return helper;
    }
    public ArrayList GetPrimaryItems()
    {
      return databaseTables;
    }
    public ArrayList GetSecondaryItems()
    {
      return databaseViews;
    }

    /// <summary>
    /// Runs only on garbage collection, so the master connection can stay open until the wizard is
    /// collected.
    /// </summary>
    ~PackageWizard()
    {
      master.Close();
    }
  }
}
