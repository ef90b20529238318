/*
 * Options page for ExactTarget that declares only an empty constructor. Its Guid and the
 * FormattingGroup name ExactTargetOptions carry its identity.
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
	[Guid("46B63049-3382-4D7A-91E4-9633769E4506")]
	[FormattingGroup("ExactTargetOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsExactTargetOptionsPage : VsDialogPageEx
	{

		public VsExactTargetOptionsPage()
		{
		}

	}
}
