/*
 * MailChimp options page that defines nothing beyond VsDialogPageEx. It is identified by its Guid
 * and the FormattingGroup name MailChimpOptions.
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
	[Guid("452C3932-9CAA-43EC-91D7-D120F3540E38")]
	[FormattingGroup("MailChimpOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMailChimpOptionsPage : VsDialogPageEx
	{

		public VsMailChimpOptionsPage()
		{
		}

	}
}
