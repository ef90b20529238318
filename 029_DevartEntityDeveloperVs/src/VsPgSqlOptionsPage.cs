/*
 * Empty PostgreSQL options page. It is identified only by its Guid and the FormattingGroup name
 * PgSqlOptions under the shared group GUID.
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
	[Guid("446FF4FD-A57B-4234-8557-DEC925EF1634")]
	[FormattingGroup("PgSqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsPgSqlOptionsPage : VsDialogPageEx
	{

		public VsPgSqlOptionsPage()
		{
		}

	}
}
