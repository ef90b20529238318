/*
 * Custom editor UI for a pipeline component. Initialize stores the metadata and service provider,
 * and Edit shows a modal LookupEditorForm built from them and the package connections, reporting
 * true only when the dialog closes with OK. Help, New and Delete do nothing.
 */
using System;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using System.ComponentModel.Design;

using Devart.SSIS.Common;


namespace Devart.SSIS.Common.Design
{
	class LookupComponentUI : IDtsComponentUI
	{
		IDTSComponentMetaData100 componentMetadata ;
		IServiceProvider sp ;

		public void Initialize ( IDTSComponentMetaData100 dtsComponentMetadata,  IServiceProvider serviceProvider )
		{
			sp = serviceProvider ;
			componentMetadata = dtsComponentMetadata ;
		}

		public void Help ( IWin32Window parentWindow )
		{
		}

		public void New( IWin32Window parentWindow )
		{
		}

		public void Delete( IWin32Window parentWindow )
		{
		}

		public bool Edit( IWin32Window parentWindow, Variables vars, Connections cons )
		{
			using ( LookupEditorForm dlg = new LookupEditorForm(sp, componentMetadata, cons) )
			{
				DialogResult result = dlg.ShowDialog ( parentWindow ) ; 
				return ( result == DialogResult.OK );
			}
		}
	}

}
