/*
 * Type editor that gives the base a tree view control built with true and names OracleCommand as
 * the parent component type.
 */
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleCommandEditor : ParentTypeEditor
	{
		public OracleCommandEditor() : base(new TreeViewControl(true))
		{
			this.parentComponentType = typeof(OracleCommand);
		}
	}
}
