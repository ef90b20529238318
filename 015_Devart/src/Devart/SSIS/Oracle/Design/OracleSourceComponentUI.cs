/*
 * Connects an SSIS pipeline component to its Oracle source designer dialog. Initialize stores the
 * metadata and service provider. Edit opens OracleSourceDesigner with them, the variables and the
 * connections, and returns true only when the dialog ends with OK.
 */
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Oracle.Design
{
	internal class OracleSourceComponentUI : IDtsComponentUI
	{
		private IDTSComponentMetaData100 componentMetadata;

		private System.IServiceProvider sp;

		public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, System.IServiceProvider serviceProvider)
		{
			sp = serviceProvider;
			componentMetadata = dtsComponentMetadata;
		}

		/// <summary>
		/// Help, New and Delete do nothing.
		/// </summary>
		public void Help(IWin32Window parentWindow)
		{
		}

		public void New(IWin32Window parentWindow)
		{
		}

		public void Delete(IWin32Window parentWindow)
		{
		}

		public bool Edit(IWin32Window parentWindow, Variables vars, Connections cons)
		{
			if (new OracleSourceDesigner(sp, componentMetadata, vars, cons, true).ShowDialog(parentWindow) == DialogResult.OK)
			{
				return true;
			}
			return false;
		}
	}
}
