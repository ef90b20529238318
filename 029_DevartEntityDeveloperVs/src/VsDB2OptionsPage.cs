/*
 * Empty DB2 options page deriving from VsDialogPageEx. It is told apart from the others only by
 * its Guid and the FormattingGroup name DB2Options.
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
	[Guid("7D8FCCAD-0CE7-49C9-ACFA-BCD1099A2EBB")]
	[FormattingGroup("DB2Options", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDB2OptionsPage : VsDialogPageEx
	{

		public VsDB2OptionsPage()
		{
		}

	}
}
