/*
 * Supports a monitoring component at design time. It offers an IsActive toggle on the smart tag,
 * plus a verb and an action that start an external monitor program. Those two appear only when the
 * component allows it and a path to the program is found in the current user's registry. The
 * registry values are cached in static fields shared by all designer instances.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.Win32;
using System.ComponentModel.Design;
using Devart.Common.Design;

namespace Devart.Data.Linq.Design
{
	public class LinqMonitorDesigner : CRComponentDesigner
	{
		internal class MonitorActionList : DesignerActionList
		{
			LinqMonitorDesigner designer;

			public MonitorActionList(LinqMonitorDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				items.Add(new DesignerActionPropertyItem("IsActive", "IsActive", "Behavior", "Enables or disables monitoring"));

				// The Run item needs both conditions; IsActive is always listed.
				if ((designer.DbMonitorAppAvailable) && (IsDbMonitorInstalled()))
				{
					items.Add(new DesignerActionMethodItem(this, "OnRun", runMenuCaption, "", "Run DbMonitor", false));
				}

				return items;
			}

			public void OnRun()
			{
				try
				{
					designer.OnRun(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public bool IsActive
			{
				// The value is read and written through TypeDescriptor, so it goes through the
				// component's property descriptor. Errors from the setter are shown in a message
				// box instead of propagating.
				get { return (bool)TypeDescriptor.GetProperties(this.Component)["IsActive"].GetValue(this.Component); }
				set
				{
					try
					{
						TypeDescriptor.GetProperties(this.Component)["IsActive"].SetValue(this.Component, value);
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// Defaults to true; Initialize overwrites it from the component's non-public instance
		/// property of the same name, when that property exists.
		/// </summary>
		bool DbMonitorAppAvailable = true;
		private const string SubKey = @"Software\Devart\DBMonitor";
		private const string SelfValue = "Self";
		private const string VersionValue = "Version";
		private const string runMenuCaption = "Run dbMonitor";
		/// <summary>
		/// A null or empty cache counts as not yet read, so a missing registry key or value is
		/// looked up again on every access.
		/// </summary>
		private static string location = null;
		private static string version = string.Empty;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			PropertyInfo prop = Component.GetType().GetProperty("DbMonitorAppAvailable", BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | BindingFlags.GetProperty);
			if (prop != null)
				DbMonitorAppAvailable = (bool)(prop.GetValue(Component, null));

		}

		public static bool IsDbMonitorInstalled()
		{
			return !string.IsNullOrEmpty(MonitorLocation);
		}

		public static string DbMonitorVersion
		{
			get
			{
				if (string.IsNullOrEmpty(version))
				{
					RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey);
					if (key != null)
						version = (string)key.GetValue(VersionValue);
				}
				return version;
			}
		}

		public static string MonitorLocation
		{
			get
			{
				if (string.IsNullOrEmpty(location))
				{
					RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey);
					if (key != null)
						location = (string)key.GetValue(SelfValue);
				}
				return location;
			}
		}

		/// <summary>
		/// CRComponentDesigner.Verbs calls this once and caches the collection, so the conditions
		/// are checked only at first access.
		/// </summary>
		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			if ((DbMonitorAppAvailable) && (IsDbMonitorInstalled()))
				verbs.Add(new DesignerVerb(runMenuCaption, new System.EventHandler(this.OnRun)));
		}

		private void OnRun(object sender, EventArgs e)
		{
			// Starts whatever path the registry holds. Exceptions are not caught here; the action
			// list's OnRun catches them and shows a message box.
			System.Diagnostics.Process.Start(MonitorLocation);
		}

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// The action list is added only while the base collection is empty, so repeated
				// reads don't add duplicates.
				if (base.ActionLists.Count == 0)
					base.ActionLists.Add(new MonitorActionList(this));
				return base.ActionLists;
			}
		}
	}
}
