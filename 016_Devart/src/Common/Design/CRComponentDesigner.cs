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
	// Base design-time support class for the provider's components: verbs built once through
	// CreateVerbs, the first enabled verb as default action, a removed connection cleared from
	// the component's Connection property.
	public class CRComponentDesigner : ComponentDesigner, IServiceProvider
	{
		/// <summary>The component change service of the designer host.</summary>
		protected IComponentChangeService ccs;
		private DesignerVerbCollection verbs;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if (ccs != null)
			{
				ccs.ComponentRemoved += new ComponentEventHandler(ComponentRemoved);
				ccs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && ccs != null)
			{
				ccs.ComponentRemoved -= new ComponentEventHandler(ComponentRemoved);
				ccs.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
			}
			base.Dispose(disposing);
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					CreateVerbs(verbs);
				}
				return verbs;
			}
		}

		/// <summary>Runs the first enabled verb; errors are shown, not thrown.</summary>
		public override void DoDefaultAction()
		{
			try
			{
				if (Verbs.Count == 0)
				{
					base.DoDefaultAction();
					return;
				}
				foreach (DesignerVerb verb in Verbs)
					if (verb.Enabled)
					{
						verb.Invoke();
						break;
					}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Override to add the designer's verbs; called once, on the first read of Verbs.</summary>
		protected virtual void CreateVerbs(DesignerVerbCollection verbs)
		{
		}

		/// <summary>Destroys component where its DesignTimeVisible property is false (the hidden commands a component creates for itself).</summary>
		protected void DestroyInvisibleComponent(Component component)
		{
			if (component == null)
				return;
			PropertyDescriptor isVisible = TypeDescriptor.GetProperties(component.GetType()).Find("DesignTimeVisible", false);
			if (isVisible != null && !Convert.ToBoolean(isVisible.GetValue(component)))
				DesignerHost.DestroyComponent(component);
		}

		/// <summary>Tells the host that the whole component changed.</summary>
		public void ComponentChanged()
		{
			if (ccs == null)
				return;
			ccs.OnComponentChanging(Component, null);
			ccs.OnComponentChanged(Component, null, null, null);
		}

		protected virtual void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
		}

		/// <summary>A removed connection is cleared from this component's Connection property.</summary>
		protected virtual void ComponentRemoved(object sender, ComponentEventArgs ce)
		{
			if (ce.Component is IDbConnection && ce.Component != Component)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(Component)["Connection"];
				if (prop != null && !prop.IsReadOnly && prop.GetValue(Component) == ce.Component)
					prop.SetValue(Component, null);
			}
		}

		public IDesignerHost DesignerHost
		{
			get { return (IDesignerHost)GetService(typeof(IDesignerHost)); }
		}
	}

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
