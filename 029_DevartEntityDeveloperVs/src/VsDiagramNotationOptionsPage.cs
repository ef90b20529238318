/*
 * Diagram notation options page with no members of its own. Its FormattingGroup name is
 * DiagramDefaultDocument, which does not match the class name; its Guid is its own.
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
	[Guid("FA4E79FC-2D78-42CC-9D08-C0F6FAE9B0AB")]
	[FormattingGroup("DiagramDefaultDocument", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDiagramNotationOptionsPage : VsDialogPageEx
	{

		public VsDiagramNotationOptionsPage()
		{
		}

	}
}
