using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Microsoft.Win32;

namespace Devart.Common.Design
{
	// Base design-time support class for components
	public class CRComponentDesigner : System.ComponentModel.Design.ComponentDesigner, IServiceProvider
	{
		/// <summary>
		/// The component change service of the designer host.
		/// </summary>
		protected IComponentChangeService ccs = null;
		/// <summary>
		/// Built lazily by Verbs and never rebuilt afterwards.
		/// </summary>
		private DesignerVerbCollection verbs = null;
		private ComponentEventHandler componentRemovedHandler;
		private ComponentChangedEventHandler changedHandler;


		/// <summary>
		/// Associates a designer with a component and provides a generic mechanism for the designer to store information about the component it is designing. This method is
		/// typically called immediately after a designer is created.
		/// </summary>
		/// <param name="component">The component for which this designer was designed.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Requires an IComponentChangeService from the host. Without it, the event
			// subscriptions below throw NullReferenceException.
			ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			componentRemovedHandler = new ComponentEventHandler(ComponentRemoved);
			ccs.ComponentRemoved += componentRemovedHandler;
			changedHandler = new ComponentChangedEventHandler(OnComponentChanged);
			ccs.ComponentChanged += changedHandler;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the System.ComponentModel.Design.ComponentDesigner and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Treats disposal like removal of the component itself before unsubscribing.
				ComponentRemoved(this, new ComponentEventArgs(Component));
				ccs.ComponentRemoved -= componentRemovedHandler;
				ccs.ComponentChanged -= changedHandler;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Destroy given component if it is set to invisible.
		/// </summary>
		/// <param name="component">Component to destroy.</param>
		protected void DestroyInvisibleComponent(Component component)
		{
			if (component != null)
			{
				// Remove the component from the designer if it is invisible.
				PropertyDescriptor isVisible = TypeDescriptor.GetProperties(component.GetType()).Find("DesignTimeVisible", false);
				// Components without a DesignTimeVisible property are kept. The value is read
				// through Convert.ToBoolean.
				if (isVisible != null)
				{
					if (!Convert.ToBoolean(isVisible.GetValue(component)))
					{
						((IDesignerHost)(GetService(typeof(IDesignerHost)))).DestroyComponent(component);
					}
				}
			}
		}


		#region IServiceProvider Members

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		#endregion

		/// <summary>
		/// Overrides default verb
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// CreateVerbs runs on the first access only. Any state a subclass's verb list
				// depends on must be ready by then.
				if (null == verbs)
				{
					verbs = new DesignerVerbCollection();
					CreateVerbs(verbs);
				}
				return verbs;
			}
		}

		/// <summary>
		/// Default action is the first enabled verb
		/// </summary>
		public override void DoDefaultAction()
		{
			// Disabled verbs are skipped and only the first enabled one runs. Any exception is
			// shown in a message box instead of propagating.
			try
			{
				// if there are no verbs, call base, else find the first verb that is enabled and fire it 
				if (Verbs.Count == 0)
				{
					base.DoDefaultAction();
				}
				else
				{
					for (int i = 0; i < Verbs.Count; ++i)
					{
						if (Verbs[i].Enabled)
						{
							Verbs[i].Invoke();
							break;
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		/// <summary>
		/// Override this method to create designer verbs
		/// </summary>
		protected virtual void CreateVerbs(DesignerVerbCollection verbs)
		{
		}

		/// <summary>
		/// This property returns a handle of dialog owner window
		/// </summary>
		protected IntPtr DialogOwnerWindow
		{
			get
			{
				IUIService uis = (IUIService)this.GetService(typeof(IUIService));
				if (null != uis)
				{
					return uis.GetDialogOwnerWindow().Handle;
				}
				// Returned when the host offers no IUIService.
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// This method calls OnComponentChanging event of IComponentChangingService
		/// and OnComponentChanged event.
		/// </summary>
		public void ComponentChanged()
		{
			// Changing is raised before Changed with no member, marking the whole component as
			// changed.
			this.ccs.OnComponentChanging(Component, null);
			this.ccs.OnComponentChanged(Component, null, null, null);
		}

		/// <summary>
		/// This method use IDesignerLoaderService to reaload designer
		/// </summary>
		protected void ReloadDesigner()
		{
			// Force the loader to reload the grid
			IDesignerLoaderService ds = (IDesignerLoaderService)GetService(typeof(IDesignerLoaderService));
			if (null != ds)
				ds.Reload();
		}

		/// <summary>
		/// Overrice this method to process OnCamponentChanged events
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="ce">A ComponentChangedEventArgs that contains the event data.</param>
		protected virtual void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
		}

		/// <summary>
		/// Overrice this method to process ComponentRemoved events
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="ce">A ComponentEventArgs that contains the event data.</param>
		protected virtual void ComponentRemoved(object sender, ComponentEventArgs ce)
		{
			// If we get an IDbConnection remove, we must reset the Connection to null if necessary.
			if (ce.Component is IDbConnection)
			{
				// The Connection property is looked up ignoring case. It is cleared only when it
				// refers to the removed component.
				PropertyDescriptor prop = TypeDescriptor.GetProperties(Component).Find("Connection", true);
				if (prop != null)
				{
					if (prop.GetValue(Component) == ce.Component)
					{
						prop.SetValue(Component, null);
					}
				}
			}
		}

		/// <summary>
		/// Iherited property
		/// </summary>
		public new bool Inherited
		{
			get
			{
				// Exposes the protected base Inherited value publicly.
				return base.Inherited;
			}
		}

		/// <summary>
		/// This property returns current IDesignerHost instance
		/// </summary>
		public IDesignerHost DesignerHost
		{
			get
			{
				return (IDesignerHost)GetService(typeof(IDesignerHost));
			}
		}
	}
}
