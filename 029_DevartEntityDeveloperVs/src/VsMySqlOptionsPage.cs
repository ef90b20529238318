/*
 * Empty MySQL options page. Its Guid and the FormattingGroup name MySqlOptions are all that set it
 * apart from the other pages.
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
	[Guid("945B26FC-5D4B-40EB-84B6-D071D3D072CE")]
	[FormattingGroup("MySqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMySqlOptionsPage : VsDialogPageEx
	{

		public VsMySqlOptionsPage()
		{
		}

	}
}
