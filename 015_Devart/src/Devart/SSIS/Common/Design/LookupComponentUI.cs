/*
 * Connects an SSIS pipeline component to its editing dialog. Initialize stores the component
 * metadata and the service provider. Edit opens a LookupEditorForm with them and the package
 * connections, disposes it afterwards, and reports whether the user confirmed.
 */
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
	internal class LookupComponentUI : IDtsComponentUI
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
			using (LookupEditorForm lookupEditorForm = new LookupEditorForm(sp, componentMetadata, cons))
			{
				// Only OK counts as a change; any other dialog result gives false.
				return lookupEditorForm.ShowDialog(parentWindow) == DialogResult.OK;
			}
		}
	}
}
