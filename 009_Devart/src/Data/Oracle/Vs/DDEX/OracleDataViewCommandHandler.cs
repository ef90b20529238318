#if !NET_4_0 && !NET_3_5 && !NET_2_0
#undef CODE_CONTRACTS
#endif

using System;
using System.Data;
using System.Diagnostics.Contracts;
using System.Windows.Forms;

using System.Windows.Forms.Design;

using Microsoft.VisualStudio.Data;

using Devart.Common.Vs.DDEX;
using Devart.Data.Oracle.Design;

namespace Devart.Data.Oracle.Vs.DDEX
{
	internal class OracleDataViewCommandHandler : DataViewCommandHandler
	{
		private const string MessageTitle = "dotConnect for Oracle";

		public override OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command, OleCommandTextType textType, OleCommandStatus status)
		{
			if (command.GroupGuid == OracleDataViewCommands.guidDataCmdSet)
			{
				switch (command.CommandId)
				{
					case OracleDataViewCommands.cmdidBrowseData:
					case OracleDataViewCommands.cmdidExecute:
					case OracleDataViewCommands.cmdidNewQuery:
						status.Supported = true;
						status.Visible = true;
						status.Enabled = true;
						break;

					default:
						base.GetCommandStatus(itemIds, command, textType, status);
						break;
				}
			}
			else
				base.GetCommandStatus(itemIds, command, textType, status);

			return status;
		}

		public override object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments)
		{
			object result = null;

			if (command.GroupGuid == OracleDataViewCommands.guidDataCmdSet)
			{
				switch (command.CommandId)
				{
					case OracleDataViewCommands.cmdidExecute:
						RunProcedure(itemId);
						break;

					case OracleDataViewCommands.cmdidNewQuery:
						NewQuery();
						result = base.ExecuteCommand(itemId, command, executionOption, arguments);
						break;

					default:
						result = base.ExecuteCommand(itemId, command, executionOption, arguments);
						break;
				}
			}
			else
				result = base.ExecuteCommand(itemId, command, executionOption, arguments);

			return result;
		}

		private void NewQuery()
		{
			IUIService uiService = base.DataViewHierarchyAccessor.ServiceProvider.GetService(typeof(IUIService)) as IUIService;
		}

		private void RunProcedure(int itemId)
		{
			if (base.DataViewHierarchyAccessor.ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService)
			{
				DataViewHierarchyAccessor dataViewHierarchyAccessor = base.DataViewHierarchyAccessor;
				OracleConnection connection = dataViewHierarchyAccessor.Connection.GetLockedProviderObject() as OracleConnection;
				string procName = dataViewHierarchyAccessor.GetNodeName(itemId);
				try
				{
				int overload = OracleDataObjectEnumerator.GetOverload(ref procName);
				string package = "";

				if (dataViewHierarchyAccessor.GetObjectType(itemId).ToUpper() == "PACKAGEPROCEDURES")
					package = (string)dataViewHierarchyAccessor.GetObjectProperty(itemId, "Package");

				string owner = connection.UserId;
				string commandText;
				if (string.IsNullOrEmpty(package))
				{
					if (owner.Length > 0 && (owner[0] != '\"' || owner[owner.Length - 1] != '\"'))
						owner = owner.ToUpper();
					else
						owner = OracleDataObjectEnumerator.QuoteIfNeed(owner);

					commandText = owner + "." + OracleDataObjectEnumerator.QuoteIfNeed(procName) + (overload > 0 ? ":" + overload.ToString() : "");
				}
				else
					commandText = OracleDataObjectEnumerator.QuoteIfNeed(package) + "." + OracleDataObjectEnumerator.QuoteIfNeed(procName) + (overload > 0 ? ":" + overload.ToString() : "");

				using (OracleCommand command = new OracleCommand(commandText, connection))
				{
					command.CommandType = CommandType.StoredProcedure;
					OracleCommandBuilder.DeriveParameters(command);
					ParametersForm editor = new ParametersForm(new OracleParametersFrame() { Command = command });
					editor.Text = MessageTitle;
					if (editor.ShowDialog() == DialogResult.Cancel)
						return;

					command.ExecuteNonQuery();
				}
				}
				finally
				{
					dataViewHierarchyAccessor.Connection.UnlockProviderObject();
				}

				MessageBox.Show(string.Format("Procedure '{0}' executed successfully.", procName), "Successfully executed.", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
