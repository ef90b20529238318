/*
 * Designer for OracleAlerter that, after the base initialization, registers a
 * ComponentEventMonitor for the alerter's Connection property and sets Utils.DesignMode.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Web.UI.Design;
using Microsoft.Win32;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	public class OracleAlerterDesigner : CRComponentDesigner
	{
		private ComponentEventMonitor Monitor;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// DeclaredOnly means only a public Connection declared on OracleAlerter itself is
			// found, not an inherited one.
			Monitor = ComponentEventMonitor.RegisterEvent(ccs, typeof(OracleAlerter), false, new PropertyInfo[] { typeof(OracleAlerter).GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public) });
			Utils.DesignMode = true;
		}
	}
}
