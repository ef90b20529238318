/*
 * Empty SQL Server options page. Its FormattingGroup name is SqlOptions, and its Guid is its own.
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
	[Guid("E87064A6-B8BA-4225-92ED-C65B0A089B78")]
	[FormattingGroup("SqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsSqlServerOptionsPage : VsDialogPageEx
	{

		public VsSqlServerOptionsPage()
		{
		}

	}
}
