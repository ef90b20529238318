using System;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Watches one component type on a design surface: when a component that instances of the
	/// type hold in the given properties is removed, the property is cleared. With
	/// includeDerived, instances of derived types (typed data sets and tables) are watched too.
	/// One monitor serves each change service and type.
	/// </summary>
	public class ComponentEventMonitor
	{
		private static readonly Hashtable monitors = new Hashtable();
		private readonly IComponentChangeService ccs;
		private readonly IDesignerHost host;
		private readonly Type componentType;
		private readonly bool includeDerived;
		private readonly PropertyInfo[] properties;

		private ComponentEventMonitor(IComponentChangeService ccs, IDesignerHost host, Type componentType, bool includeDerived, PropertyInfo[] properties)
		{
			this.ccs = ccs;
			this.host = host;
			this.componentType = componentType;
			this.includeDerived = includeDerived;
			this.properties = properties;
			ccs.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
		}

		public static ComponentEventMonitor RegisterEvent(IComponentChangeService ccs, Type componentType, bool includeDerived, params PropertyInfo[] properties)
		{
			return Register(ccs, ccs as IDesignerHost, componentType, includeDerived, properties);
		}

		public static ComponentEventMonitor RegisterEvent(IDesignerHost host, Type componentType, bool includeDerived, params PropertyInfo[] properties)
		{
			return Register((IComponentChangeService)host.GetService(typeof(IComponentChangeService)), host, componentType, includeDerived, properties);
		}

		private static ComponentEventMonitor Register(IComponentChangeService ccs, IDesignerHost host, Type componentType, bool includeDerived, PropertyInfo[] properties)
		{
			if (ccs == null)
				return null;
			lock (monitors)
			{
				Hashtable byType = (Hashtable)monitors[ccs];
				if (byType == null)
					monitors[ccs] = byType = new Hashtable();
				ComponentEventMonitor monitor = (ComponentEventMonitor)byType[componentType];
				if (monitor == null)
					byType[componentType] = monitor = new ComponentEventMonitor(ccs, host, componentType, includeDerived, properties);
				return monitor;
			}
		}

		private bool Watches(IComponent component)
		{
			return includeDerived ? componentType.IsInstanceOfType(component) : component.GetType() == componentType;
		}

		private void OnComponentRemoving(object sender, ComponentEventArgs e)
		{
			IContainer container = host != null ? host.Container : e.Component.Site == null ? null : e.Component.Site.Container;
			if (container == null)
				return;
			foreach (IComponent component in container.Components)
			{
				if (component == e.Component || !Watches(component))
					continue;
				foreach (PropertyInfo prop in properties)
				{
					if (prop == null || !prop.CanWrite || prop.GetValue(component, null) != e.Component)
						continue;
					PropertyDescriptor pd = TypeDescriptor.GetProperties(component)[prop.Name];
					ccs.OnComponentChanging(component, pd);
					prop.SetValue(component, null, null);
					ccs.OnComponentChanged(component, pd, e.Component, null);
				}
			}
		}
	}
}
