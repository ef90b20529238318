/*
 * Options page for Bigcommerce with no members of its own. Its identity comes from its Guid and
 * from the FormattingGroup entry BigcommerceOptions.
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
	[Guid("C0476411-37E2-49DC-AFC4-721955493058")]
	[FormattingGroup("BigcommerceOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsBigcommerceOptionsPage : VsDialogPageEx
	{

		public VsBigcommerceOptionsPage()
		{
		}

	}
}
