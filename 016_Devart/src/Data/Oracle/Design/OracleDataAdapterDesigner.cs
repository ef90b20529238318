using System;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

using Devart.Data.Design;
using Devart.Common.Design;

using EnvDTE;

namespace Devart.Data.Oracle.Design
{
	public class OracleDataAdapterDesigner : DataAdapterDesignerBase
	{
		ComponentEventMonitor monitor;
		#region Protected members
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public OracleDataAdapterDesigner() : base()
		{
		}
	
		/// <summary>
		/// Creates a database specific data adapter editor form.
		/// </summary>
		/// <returns>A database specific data adapter editor form.</returns>
		protected override Form CreateDataAdapterEditorForm()
		{
			return (Form) new OracleDataAdapterEditorForm();
		}
		/// <summary>
		/// Creates a command builder for the data adapter.
		/// </summary>
		/// <returns>A command builder for the data adapter.</returns>
		protected override object CreateCommandBuilder(object dataAdapter)
		{
			return (object) new OracleCommandBuilder((OracleDataAdapter)dataAdapter);
		}
		#endregion

		protected void OnDataSetWizardClicked(Object sender, EventArgs e)
		{
			IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
			// Empty when the designer host has no project item.
			string projectFileName = IdeFactory.CreateProjectItem(host) == null ? string.Empty : IdeFactory.CreateProjectItem(host).Name;
			// The wizard helper is named by an assembly-qualified type string built from the name
			// of this assembly's first file.
			DataSetWizardLauncherService.ActivateDataSetWizard(host, (IIdeProject)null, (IIde)null, projectFileName, this.Component as IDbDataAdapter, (DataSet)null,
				"Devart.Data.Oracle.Design.OracleDswHelperService, " + base.GetType().Assembly.GetFiles()[0].Name);
		}
		#region Protected method overrides
		protected override IDbCommand CreateCommand()
		{
			return new OracleCommand();
		}
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
			// Watches changes to the four command properties declared on OracleDataAdapter itself;
			// inherited properties are not matched.
			this.monitor = ComponentEventMonitor.RegisterEvent(base.ccs, typeof(OracleDataAdapter), false, new PropertyInfo[] { typeof(OracleDataAdapter).GetProperty("SelectCommand", flags),
				   typeof(OracleDataAdapter).GetProperty("InsertCommand", flags),
				   typeof(OracleDataAdapter).GetProperty("UpdateCommand", flags),
				   typeof(OracleDataAdapter).GetProperty("DeleteCommand", flags) });

			// Shared flag set whenever an adapter designer initializes; nothing here clears it.
			Devart.Common.Utils.DesignMode = true;
		}
		/// <summary>
		/// Populates the container with custom verbs.
		/// </summary>
		/// <param name="verbs">The verbs to fill out.</param>
		protected void AddDataSetWizardVerb(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb("DataSet Wizard...", new EventHandler(OnDataSetWizardClicked)));
		}

		protected override string DswHelperServiceFullName {
			get {
				// This name uses the full assembly path, unlike the file name used by
				// OnDataSetWizardClicked.
				return "Devart.Data.Oracle.Design.OracleDswHelperService, " + base.GetType().Assembly.Location;
			}
		}

		protected override DbToolsProviderHelper DbToolsProviderHelper
		{
			get
			{
				return OracleDbToolsProviderHelper.Instance;
			}
		}

		#endregion
	}
}
