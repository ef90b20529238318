using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Designer of a provider's connection: verbs open the connection editor, connect through
	/// the provider's login form or disconnect, and show the licence information.
	/// </summary>
	public abstract class DbConnectionDesigner : CRComponentDesigner
	{
		public const string EditorVerbCaption = "Connection Editor...";
		public const string ConnectVerbCaption = "Connect...";
		public const string DisconnectVerbCaption = "Disconnect";
		public const string LicenseVerbCaption = "License Information...";

		protected abstract ConnectionHelperService ConnectionHelperService { get; }

		/// <summary>The provider's login form for the connection.</summary>
		protected abstract Form CreateConnectForm();

		/// <summary>Shows the provider's licence information.</summary>
		protected abstract void OnLicenseInformation(object sender, EventArgs e);

		protected DbConnection Connection
		{
			get { return (DbConnection)Component; }
		}

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(EditorVerbCaption, new EventHandler(OnConnectionEditor)));
			verbs.Add(new DesignerVerb(ConnectVerbCaption, new EventHandler(OnConnect)));
			verbs.Add(new DesignerVerb(DisconnectVerbCaption, new EventHandler(OnDisconnect)));
			verbs.Add(new DesignerVerb(LicenseVerbCaption, new EventHandler(OnLicenseInformation)));
		}

		private PropertyDescriptor ConnectionStringProperty
		{
			get { return TypeDescriptor.GetProperties(Component)["ConnectionString"]; }
		}

		/// <summary>Runs form as a dialog on the IDE's window; a changed connection string is reported to the host.</summary>
		protected DialogResult ShowConnectionDialog(Form form)
		{
			string old = Connection.ConnectionString;
			IUIService ui = (IUIService)GetService(typeof(IUIService));
			DialogResult result = ui != null ? ui.ShowDialog(form) : form.ShowDialog();
			if (Connection.ConnectionString != old && ccs != null)
			{
				ccs.OnComponentChanging(Component, ConnectionStringProperty);
				ccs.OnComponentChanged(Component, ConnectionStringProperty, old, Connection.ConnectionString);
			}
			return result;
		}

		protected virtual void OnConnectionEditor(object sender, EventArgs e)
		{
			using (ConnectionEditorForm form = ConnectionHelperService.CreateEditorForm(this))
			{
				form.IdeProject = IdeFactory.CreateProject(DesignerHost);
				form.Component = Connection;
				ShowConnectionDialog(form);
			}
		}

		protected virtual void OnConnect(object sender, EventArgs e)
		{
			using (Form form = CreateConnectForm())
				ShowConnectionDialog(form);
		}

		protected virtual void OnDisconnect(object sender, EventArgs e)
		{
			if (Connection.State != ConnectionState.Closed)
				Connection.Close();
		}
	}

	/// <summary>Property editor of a connection string: the provider's connection editor on a new connection that holds the value.</summary>
	public abstract class DbConnectionEditor : UITypeEditor
	{
		protected IServiceProvider serviceProvider;
		private IIdeProject project;

		public abstract ConnectionHelperService ConnectionHelperService { get; }

		protected IIdeProject Project
		{
			get { return project; }
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;
			serviceProvider = provider;
			project = IdeFactory.CreateProject((IDesignerHost)provider.GetService(typeof(IDesignerHost)));
			ConnectionHelperService helper = ConnectionHelperService;
			using (DbConnection connection = helper.CreateConnection())
			using (ConnectionEditorForm form = helper.CreateEditorForm(provider))
			{
				connection.ConnectionString = value as string ?? string.Empty;
				form.IdeProject = project;
				form.Component = connection;
				if (edSvc.ShowDialog(form) != DialogResult.OK)
					return value;
				return connection.ConnectionString;
			}
		}
	}
}
