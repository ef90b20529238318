/*
 * Options page for general diagram settings that defines nothing beyond VsDialogPageEx. It carries
 * its own Guid and the FormattingGroup name DiagramGeneral.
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
	[Guid("FA0FCAF0-B7DA-4B3C-BE61-1C27D7BA776E")]
	[FormattingGroup("DiagramGeneral", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDiagramGeneralOptionsPage : VsDialogPageEx
	{

		public VsDiagramGeneralOptionsPage()
		{
		}

	}
}
