/*
 * Options page for Sugar with no members of its own. It is distinguished only by its Guid and the
 * FormattingGroup name SugarOptions.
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
	[Guid("1A5E476A-D506-4256-ACD8-32CFBF82F2C9")]
	[FormattingGroup("SugarOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsSugarOptionsPage : VsDialogPageEx
	{

		public VsSugarOptionsPage()
		{
		}

	}
}
