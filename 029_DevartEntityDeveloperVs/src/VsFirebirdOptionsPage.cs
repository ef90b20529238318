/*
 * Firebird options page that adds nothing to VsDialogPageEx. It differs from its sibling pages by
 * its Guid and the FormattingGroup name FirebirdOptions.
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
	[Guid("B2BADDF3-14E3-4E37-ABAF-CC9CC31AEA10")]
	[FormattingGroup("FirebirdOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsFirebirdOptionsPage : VsDialogPageEx
	{

		public VsFirebirdOptionsPage()
		{
		}

	}
}
