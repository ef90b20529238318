/*
 * Options page for Magento with no members of its own. It is tagged with its Guid and the
 * FormattingGroup name MagentoOptions under the shared group GUID.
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
	[Guid("1B92CE0A-32FD-4636-90A4-58A751C755A4")]
	[FormattingGroup("MagentoOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMagentoOptionsPage : VsDialogPageEx
	{

		public VsMagentoOptionsPage()
		{
		}

	}
}
