/*
 * Designer for OracleLoader. Initialize watches the loader's Connection property and sets the
 * design-mode flag. A single Create Columns verb fills the loader's columns from the server, and
 * GetTables and the ConnectionHelperService lookup give the base designer Oracle table names and
 * connection help. Any error during column creation is shown in a message box instead of reaching
 * the IDE.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;
using Devart.Common;
using System.Data.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleLoaderDesigner : DbLoaderDesigner
  {
    private ComponentEventMonitor monitor;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // ccs comes from base.Initialize, so this call has to follow it.
      monitor = ComponentEventMonitor.RegisterEvent(ccs, 
                typeof(OracleLoader),
                false,
                typeof(OracleLoader).GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
      Devart.Common.Utils.DesignMode = true;
    }

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb("Create Columns", new EventHandler(OnCreateColumns)));
    }

    protected override void OnCreateColumns(object sender, EventArgs e)
    {
      try
      {
        // A null Connection is turned into an exception here, so the catch below reports it in the
        // same message box as server errors.
        OracleLoader loader = (OracleLoader)Component;

        if (loader.Connection != null)
        {
          // The connection is opened before the prompt, so an open that fails goes straight to the
          // catch and no question is asked.
          loader.Connection.Open();
          // The condition short-circuits: a loader with no columns creates them without asking,
          // and otherwise only a Yes answer goes on.
          if (loader.Columns.Count == 0 || MessageBox.Show(
            String.Format("There are already defined columns in {0}.\nContinue with columns creation?", loader.Site.Name),
            "Confirmation",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question) == DialogResult.Yes)
          {
            loader.CreateColumns();
            // Reports the change to the designer after the columns are created.
            ComponentChanged();
          }
        }
        else
          throw new Exception("Connection property has not been initialized.");
      }
      catch (Exception e1)
      {
        MessageBox.Show(e1.Message, "dotConnect for Oracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    public override ArrayList GetTables(Boolean allSchemas)
    {
      // GetTableNames builds an ArrayList, so this cast holds; with allSchemas false only the
      // current user's tables come back, without an owner.
      return (ArrayList)OracleNameHelper.GetTableNames(((OracleLoader)Component).Connection, allSchemas);
    }

    protected override object GetService(Type serviceType)
    {
      // Each request for ConnectionHelperService gets a new Oracle helper with no project, and all
      // other services go to the base designer.
      if (serviceType == typeof(ConnectionHelperService))
        return new OracleConnectionHelperService(this, (IIdeProject)null);
      else
        return base.GetService(serviceType);
    }
  }
}
