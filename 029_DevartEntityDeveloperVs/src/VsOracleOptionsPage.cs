/*
 * Options page for Oracle that adds nothing to VsDialogPageEx. It carries its own Guid and the
 * FormattingGroup name OracleOptions.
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
	[Guid("40CA1791-020A-463C-8C27-D9C52AC78426")]
	[FormattingGroup("OracleOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsOracleOptionsPage : VsDialogPageEx
	{

		public VsOracleOptionsPage()
		{
		}

	}
}
