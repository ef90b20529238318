/*
 * Diagram page options page that adds nothing to VsDialogPageEx. Only its Guid and the
 * FormattingGroup name DiagramPage set it apart.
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
	[Guid("CFAAF05D-599B-4017-BCF4-C9F30963434D")]
	[FormattingGroup("DiagramPage", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDiagramPageOptionsPage : VsDialogPageEx
	{

		public VsDiagramPageOptionsPage()
		{
		}

	}
}
