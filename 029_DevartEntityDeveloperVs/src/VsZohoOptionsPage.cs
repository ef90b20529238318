/*
 * Zoho options page that defines nothing beyond VsDialogPageEx. It is tagged with its Guid and the
 * FormattingGroup name ZohoOptions.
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
	[Guid("C9FD57D4-43DD-462F-AA1D-861182873B34")]
	[FormattingGroup("ZohoOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsZohoOptionsPage : VsDialogPageEx
	{

		public VsZohoOptionsPage()
		{
		}

	}
}
