/*
 * Dynamics options page with no behavior of its own beyond VsDialogPageEx. It is identified by its
 * Guid and the FormattingGroup name DynamicsOptions.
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
	[Guid("48ECEC0C-3D73-4A65-B733-C83A0C94162D")]
	[FormattingGroup("DynamicsOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDynamicsOptionsPage : VsDialogPageEx
	{

		public VsDynamicsOptionsPage()
		{
		}

	}
}
