/*
 * Empty options page for diagram printing. It is marked with its own Guid and with the
 * FormattingGroup name DiagramPrint under the shared group GUID.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using Devart.Shell.Vs.ED;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("B5B602DB-C581-4813-B55F-2186A7A7CEEA")]
	[FormattingGroup("DiagramPrint", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDiagramPrintOptionsPage : VsDialogPageEx
	{

		public VsDiagramPrintOptionsPage()
		{
		}

	}
}
