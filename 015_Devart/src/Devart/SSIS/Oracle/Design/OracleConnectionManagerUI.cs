/*
 * Connects the SSIS designer to the Oracle connection editor form. Initialize stores the
 * connection manager and service provider. New and Edit both open ConnectionManagerEditor modally
 * and report whether it closed with OK, while Delete does nothing.
 */
#region >> Using Directives

using System;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.Windows.Forms;

#endregion

namespace Devart.SSIS.Oracle.Design
{
	/// <summary>
	/// Summary description for OracleConnectionManagerUI.
	/// </summary>
	internal class OracleConnectionManagerUI : IDtsConnectionManagerUI
	{
		#region Members

		private Microsoft.SqlServer.Dts.Runtime.ConnectionManager connectionManager;
		private IServiceProvider serviceProvider;

		#endregion

		#region IDtsConnectionManagerUI implementation

		/// <summary>
		/// Must run before New or Edit, which rely on both stored fields.
		/// </summary>
		public void Initialize(Microsoft.SqlServer.Dts.Runtime.ConnectionManager connectionManager, IServiceProvider serviceProvider)
		{
			this.connectionManager = connectionManager;
			this.serviceProvider = serviceProvider;
		}

		public bool New(IWin32Window parentWindow, Microsoft.SqlServer.Dts.Runtime.Connections connections, ConnectionManagerUIArgs connectionUIArgs)
		{
			Microsoft.SqlServer.Dts.Design.IDtsClipboardService clip = (Microsoft.SqlServer.Dts.Design.IDtsClipboardService)serviceProvider.GetService(typeof(Microsoft.SqlServer.Dts.Design.IDtsClipboardService));
			// During a paste, New returns true without showing the dialog, so a pasted connection
			// manager is accepted as is.
			if (clip != null && clip.IsPasteActive)
				return true;

			return EditSqlConnection(parentWindow);
		}

		public bool Edit(IWin32Window parentWindow, Microsoft.SqlServer.Dts.Runtime.Connections connections, ConnectionManagerUIArgs connectionUIArg)
		{
			return EditSqlConnection(parentWindow);
		}

		public void Delete(IWin32Window parentWindow)
		{
		}

		private bool EditSqlConnection(IWin32Window parentWindow)
		{
			// The editor writes its values into the connection manager when OK is clicked, so this
			// method only turns the dialog result into a bool.
			ConnectionManagerEditor oracleConnectionManagerFrom = new ConnectionManagerEditor(connectionManager, ConnectionManagerOptions.ConnectionHelper);
			if (oracleConnectionManagerFrom.ShowDialog(parentWindow) == DialogResult.OK)							
				return true;
							
			return false;
		}

		#endregion
	}
}
