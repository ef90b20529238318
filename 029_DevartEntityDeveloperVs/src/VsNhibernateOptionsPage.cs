/*
 * NHibernate options page with only an empty constructor. Its Guid and the FormattingGroup name
 * NHibernateOptions give it its identity.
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
	[Guid("D8E0220D-48B2-4F3F-B58C-58A5289A4772")]
	[FormattingGroup("NHibernateOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsNhibernateOptionsPage : VsDialogPageEx
	{

		public VsNhibernateOptionsPage()
		{
		}

	}
}
