/*
 * BigQuery options page that adds nothing to VsDialogPageEx. It differs from its sibling pages
 * only in its Guid and in the FormattingGroup name BigQueryOptions.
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
	[Guid("B281F71C-EBAE-44FD-958D-B5ED5436C19A")]
	[FormattingGroup("BigQueryOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsBigQueryOptionsPage : VsDialogPageEx
	{

		public VsBigQueryOptionsPage()
		{
		}

	}
}
