/*
 * Gives DbLinqDataSource its design-time support by reusing LinqDataSourceDesigner. Initialize
 * swaps the component's site for a DesignSiteWrapper, and Dispose puts the original site back.
 * While the wrapper is in place, requests for type discovery or type resolution are answered by a
 * TypeResolutionWrapper. That wrapper returns DataContext and its direct subclasses as
 * TableTypeDelegator objects, which claim to be generic Table<> types derived from DataContext.
 * Every property looked up on them comes back as a TableProperty whose type is again a
 * TableTypeDelegator. Property filtering runs its own chain of three helpers and then adds the
 * data source's string properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Reflection.Emit;
using System.Resources;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;
using System.Web.Configuration;
using System.Globalization;
using Devart.Data.Linq.Web;
namespace Devart.Data.Linq.Design
{
	/// <summary>
	/// Extends design-time support for DbLinqDataSource.
	/// </summary>
	[System.Obsolete]
	public class DbLinqDataSourceDesigner : LinqDataSourceDesigner
	{
		/// <summary>
		/// Extends design-time support for DbLinqDataSource.
		/// </summary>
		public DbLinqDataSourceDesigner() : base()
		{
		}

		ISite originalSite;

		/// <summary>
		/// base.Initialize must run first, because it sets Component, which is read on the next
		/// line.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			DbLinqDataSource ds = (DbLinqDataSource)Component;
			originalSite = ds.Site;
			// The original site is kept so that Dispose can restore it; the wrapper forwards
			// everything to it except the type services.
			ds.Site = new DesignSiteWrapper(originalSite);
		}

		protected override void Dispose(bool disposing)
		{
			// restore the design-time site.
			((DbLinqDataSource)Component).Site = originalSite;
			// The site is restored before base.Dispose, so the base designer's cleanup sees the
			// original site rather than the wrapper.
			base.Dispose(disposing);
		}

		/// <summary>
		/// base.PreFilterProperties is not called here, so LinqDataSourceDesigner's own filtering
		/// is skipped. The three-level helper chain runs instead, and AddDesignProperties then
		/// overwrites whatever entries the chain left for the ten data properties.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			BasePreFilterProperties(properties);
			AddDesignProperties(properties, GetType());
		}

		/// <summary>
		/// Only components implementing IPersistComponentSettings are touched. Their SettingsKey is
		/// rebuilt with ComponentDesigner as its component type and no extra attributes; a missing
		/// entry is left missing.
		/// </summary>
		protected void BaseBaseBasePreFilterProperties(IDictionary properties)
		{
			if (this.Component is IPersistComponentSettings)
			{
				PropertyDescriptor descriptor1 = (PropertyDescriptor)properties["SettingsKey"];
				if (descriptor1 != null)
				{
					properties["SettingsKey"] = TypeDescriptor.CreateProperty(typeof(ComponentDesigner), descriptor1, new Attribute[0]);
				}
			}
		}//BaseBaseBasePreFilterProperties

		protected void BaseBasePreFilterProperties(IDictionary properties)
		{
			// The innermost step runs first, so its SettingsKey replacement is already in place
			// before Modifiers and Expressions are handled.
			BaseBaseBasePreFilterProperties(properties);
			System.ComponentModel.PropertyDescriptor prop1 = (PropertyDescriptor)properties["Modifiers"];
			if (prop1 != null)
			{
				// Modifiers stays in the dictionary but is marked non-browsable, so it disappears
				// from the property grid.
				properties["Modifiers"] = TypeDescriptor.CreateProperty(prop1.ComponentType, prop1, new Attribute[] { BrowsableAttribute.No });
			}
			// Expressions is added unconditionally and declared on this designer's type. It is
			// hidden from serialization, shown in the Data category with the expressions editor
			// and converter, and is not mergeable across a multi-selection.
			properties["Expressions"] = TypeDescriptor.CreateProperty(GetType(), "Expressions", typeof(ExpressionBindingCollection), new Attribute[] { DesignerSerializationVisibilityAttribute.Hidden, CategoryAttribute.Data, new EditorAttribute(typeof(ExpressionsCollectionEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(ExpressionsCollectionConverter)), new ParenthesizePropertyNameAttribute(true), MergablePropertyAttribute.No, new DescriptionAttribute("Control_Expressions") });
		}//BaseBasePreFilterProperties

		protected void BasePreFilterProperties(IDictionary properties)
		{
			BaseBasePreFilterProperties(properties);
			PropertyDescriptor prop1 = (PropertyDescriptor)properties["ID"];
			if (prop1 != null)
			{
				// ID is re-created with this designer's type as its component type, with no added
				// attributes.
				properties["ID"] = TypeDescriptor.CreateProperty(GetType(), prop1, new Attribute[0]);
			}
			prop1 = (PropertyDescriptor)properties["SkinID"];
			if (prop1 != null)
			{
				properties["SkinID"] = TypeDescriptor.CreateProperty(prop1.ComponentType, prop1, new Attribute[] { new TypeConverterAttribute(typeof(SkinIDTypeConverter)) });
			}
			// In template mode, the other properties may be hidden, and ID always becomes
			// read-only.
			if (InTemplateMode)
			{
				if (HidePropertiesInTemplateMode)
				{
					HideNonIdProperties(properties);
				}
				// ID is fetched again because prop1 currently holds SkinID. HideNonIdProperties
				// leaves ID's own entry unchanged.
				prop1 = (PropertyDescriptor)properties["ID"];
				if (prop1 != null)
				{
					properties[prop1.Name] = TypeDescriptor.CreateProperty(prop1.ComponentType, prop1, new Attribute[] { ReadOnlyAttribute.Yes });
				}
			}
		}//BasePreFilterProperties

		/// <summary>
		/// Writes ten string properties: ContextTypeName, TableName, Where, OrderBy, GroupBy,
		/// OrderGroupsBy, Select, Insert, Update and Delete. Each is declared on the given type and
		/// carries no attributes, and each replaces any existing entry of the same name.
		/// </summary>
		private void AddDesignProperties(IDictionary props, Type type)
		{
			props["ContextTypeName"] = TypeDescriptor.CreateProperty(type, "ContextTypeName", typeof(string), new Attribute[0]);
			props["TableName"] = TypeDescriptor.CreateProperty(type, "TableName", typeof(string), new Attribute[0]);
			props["Where"] = TypeDescriptor.CreateProperty(type, "Where", typeof(string), new Attribute[0]);
			props["OrderBy"] = TypeDescriptor.CreateProperty(type, "OrderBy", typeof(string), new Attribute[0]);

			props["GroupBy"] = TypeDescriptor.CreateProperty(type, "GroupBy", typeof(string), new Attribute[0]);
			props["OrderGroupsBy"] = TypeDescriptor.CreateProperty(type, "OrderGroupsBy", typeof(string), new Attribute[0]);

			props["Select"] = TypeDescriptor.CreateProperty(type, "Select", typeof(string), new Attribute[0]);

			props["Insert"] = TypeDescriptor.CreateProperty(type, "Insert", typeof(string), new Attribute[0]);
			props["Update"] = TypeDescriptor.CreateProperty(type, "Update", typeof(string), new Attribute[0]);
			props["Delete"] = TypeDescriptor.CreateProperty(type, "Delete", typeof(string), new Attribute[0]);
		}

		// Hides every property in the Props dictionary except ID.
		internal void HideNonIdProperties(IDictionary props)
		{
			ICollection vals = props.Values;
			if (vals != null)
			{
				// The values are copied to an array first, because assigning into props while
				// enumerating its live Values collection would invalidate the enumerator.
				object[] objs = new object[vals.Count];
				vals.CopyTo(objs, 0);
				for (int i = 0; i < objs.Length; i++)
				{
					PropertyDescriptor prop = (PropertyDescriptor)objs[i];
					// The comparison ignores case, so an entry named "id" is kept visible too.
					// Null entries are skipped.
					if ((prop != null) && !string.Equals(prop.Name, "ID", StringComparison.OrdinalIgnoreCase))
					{
						props[prop.Name] = TypeDescriptor.CreateProperty(prop.ComponentType, prop, new Attribute[] { BrowsableAttribute.No });
					}
				}
			}
		}
	}

}

namespace Devart.Data.Linq.Web
{
	#region DirtyDataSourceHelper - dirty trick to handle LinqToSql design-time services
	// This class allows to use Devart.Data.Linq across namespace 'System.Data.Linq'
	// inside 'Devart.Data.Linq.Design' assembly
	internal class TableProperty : System.Reflection.PropertyInfo
	{
		public TableProperty() : base()
		{
		}

		public override System.Type PropertyType
		{
			get
			{
				// A new delegator over the open Table<> definition is returned on each access, so
				// the reported property type looks like a generic Table.
				return new TableTypeDelegator(typeof(Table<>));
			}
		}

		public override System.Reflection.PropertyAttributes Attributes
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override System.Reflection.MethodInfo[] GetAccessors(bool nonPublic)
		{
			throw new NotImplementedException();
		}

		public override System.Reflection.MethodInfo GetGetMethod(bool nonPublic)
		{
			throw new NotImplementedException();
		}

		public override System.Reflection.ParameterInfo[] GetIndexParameters()
		{
			throw new NotImplementedException();
		}

		public override System.Reflection.MethodInfo GetSetMethod(bool nonPublic)
		{
			throw new NotImplementedException();
		}

		public override object GetValue(object obj, System.Reflection.BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public override void SetValue(object obj, object value, System.Reflection.BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public override System.Type DeclaringType
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override object[] GetCustomAttributes(System.Type attributeType, bool inherit)
		{
			throw new NotImplementedException();
		}

		public override object[] GetCustomAttributes(bool inherit)
		{
			throw new NotImplementedException();
		}

		public override bool IsDefined(System.Type attributeType, bool inherit)
		{
			throw new NotImplementedException();
		}

		public override string Name
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override System.Type ReflectedType
		{
			get
			{
				throw new NotImplementedException();
			}
		}
	}

	/// <summary>
	/// Makes a wrapped type claim DataContext ancestry and generic Table&lt;&gt; shape. Any
	/// property lookup on it yields a TableProperty.
	/// </summary>
	internal class TableTypeDelegator : System.Reflection.TypeDelegator
	{
		public TableTypeDelegator() : base()
		{
		}

		public TableTypeDelegator(Type t) : base(t)
		{
		}

		/// <summary>
		/// Any wrapped type answers true for DataContext, even DataContext itself; other base types
		/// are checked normally.
		/// </summary>
		public override bool IsSubclassOf(Type c)
		{
			if (c == typeof(DataContext))
				return true;

			return base.IsSubclassOf(c);
		}

		public override Type GetGenericTypeDefinition()
		{
			// The answer is Table<> regardless of which type is wrapped.
			return typeof(Table<>);
		}

		public override FieldInfo GetField(string name, BindingFlags bindingAttr)
		{
			return base.GetField(name, bindingAttr);
		}

		protected override PropertyInfo GetPropertyImpl(string name, System.Reflection.BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
		{
			// The name, binding flags and signature are ignored; every lookup returns a fresh
			// TableProperty.
			return new Devart.Data.Linq.Web.TableProperty();
		}

		public override bool IsGenericParameter
		{
			get
			{
				return false;
			}
		}
		public override Type[] GetGenericArguments()
		{
			// There is exactly one generic argument: a delegator built with the parameterless
			// constructor, so it wraps no type.
			return new Type[1] { new TableTypeDelegator() };
		}

		public override bool IsGenericType
		{
			get
			{
				return true;
			}
		}
	}

	/// <summary>
	/// Sits in place of the component's site. It forwards the ISite members and the
	/// IServiceContainer and IDictionaryService calls to the wrapped site, casting each time. A
	/// wrapped site that lacks one of those interfaces throws InvalidCastException on that call.
	/// </summary>
	internal class DesignSiteWrapper : ISite, IServiceProvider, IServiceContainer, IDictionaryService
	{
		ISite wrappedSite;
		public DesignSiteWrapper(ISite site)
		{
			wrappedSite = site;
		}

		#region ISite Members

		IComponent ISite.Component
		{
			get { return wrappedSite.Component; }
		}

		IContainer ISite.Container
		{
			get { return wrappedSite.Container; }
		}

		bool ISite.DesignMode
		{
			get { return wrappedSite.DesignMode; }
		}

		string ISite.Name
		{
			get
			{
				return wrappedSite.Name;
			}
			set
			{
				wrappedSite.Name = value;
			}
		}

		#endregion

		#region IServiceProvider Members

		object IServiceProvider.GetService(Type serviceType)
		{
			// Both service types get the same kind of object, because TypeResolutionWrapper
			// implements both interfaces. A new wrapper is created on every request, built from
			// the wrapped site's discovery service.
			if (serviceType == typeof(System.ComponentModel.Design.ITypeDiscoveryService) ||
				serviceType == typeof(System.ComponentModel.Design.ITypeResolutionService)
				)
			{
				return new TypeResolutionWrapper((System.ComponentModel.Design.ITypeDiscoveryService)wrappedSite.GetService(typeof(System.ComponentModel.Design.ITypeDiscoveryService)));
			}
			if (wrappedSite == null)
				return null;
			return wrappedSite.GetService(serviceType);
		}

		#endregion

		#region IServiceContainer Members

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
		{
			((IServiceContainer)wrappedSite).AddService(serviceType, callback, promote);
		}

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
		{
			((IServiceContainer)wrappedSite).AddService(serviceType, callback);
		}

		void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
		{
			((IServiceContainer)wrappedSite).AddService(serviceType, serviceInstance, promote);
		}

		void IServiceContainer.AddService(Type serviceType, object serivceInstance)
		{
			((IServiceContainer)wrappedSite).AddService(serviceType, serivceInstance);
		}

		void IServiceContainer.RemoveService(Type serviceType, bool promote)
		{
			((IServiceContainer)wrappedSite).RemoveService(serviceType, promote);
		}

		void IServiceContainer.RemoveService(Type serviceType)
		{
			((IServiceContainer)wrappedSite).RemoveService(serviceType);
		}

		#endregion

		#region IDictionaryService Members

		object IDictionaryService.GetKey(object value)
		{
			return ((IDictionaryService)wrappedSite).GetKey(value);
		}

		object IDictionaryService.GetValue(object key)
		{
			return ((IDictionaryService)wrappedSite).GetValue(key);
		}

		void IDictionaryService.SetValue(object key, object value)
		{
			((IDictionaryService)wrappedSite).SetValue(key, value);
		}

		#endregion
	}

	/// <summary>
	/// Sits in front of the host's type resolution service and substitutes TableTypeDelegator
	/// objects for DataContext types. Everything else is forwarded unchanged.
	/// </summary>
	internal class TypeResolutionWrapper : ITypeDiscoveryService, ITypeResolutionService
	{
		Microsoft.Web.Design.TypeResolutionService wrappedDiscoveryService;
		internal TypeResolutionWrapper(ITypeDiscoveryService discoveryService)
		{
			// The cast throws InvalidCastException if the host supplies any other
			// ITypeDiscoveryService implementation. The concrete type is needed because one object
			// serves both interfaces.
			wrappedDiscoveryService = (Microsoft.Web.Design.TypeResolutionService)discoveryService;
		}

		private Type ReplaceWithWrapper(Type t)
		{
			if (null != t)
			{
				// Only one level of inheritance is checked. Given C : DataContext and D : C,
				// DataContext and C are wrapped, while D, other types and null pass through as
				// they are.
				if (t == typeof(DataContext) || t.BaseType == typeof(DataContext))
				{
					return new Devart.Data.Linq.Web.TableTypeDelegator(t);
				}
			}
			return t;
		}

		#region ITypeDiscoveryService Members

		ICollection ITypeDiscoveryService.GetTypes(Type baseType, bool excludeGlobalTypes)
		{
			// we need to find DataContext type.
			if (baseType == typeof(DataContext))
			{
				// Global types are always excluded here. Every DataContext type found is wrapped,
				// so callers receive delegators instead of the real types.
				ICollection col = ((ITypeDiscoveryService)wrappedDiscoveryService).GetTypes(typeof(DataContext), true);
				ArrayList wrapperCollection = new ArrayList();

				foreach (Type t in col)
				{
					wrapperCollection.Add(new Devart.Data.Linq.Web.TableTypeDelegator(t));
				}
				return wrapperCollection;
			}
			// Other base types are passed through, also with excludeGlobalTypes forced to true
			// whatever the caller asked.
			return ((ITypeDiscoveryService)wrappedDiscoveryService).GetTypes(baseType, true);
		}

		#endregion

		#region ITypeResolutionService Members

		System.Reflection.Assembly ITypeResolutionService.GetAssembly(System.Reflection.AssemblyName name, bool throwOnError)
		{
			return ((ITypeResolutionService)wrappedDiscoveryService).GetAssembly(name, throwOnError);
		}

		System.Reflection.Assembly ITypeResolutionService.GetAssembly(System.Reflection.AssemblyName name)
		{
			return ((ITypeResolutionService)wrappedDiscoveryService).GetAssembly(name);
		}

		string ITypeResolutionService.GetPathOfAssembly(System.Reflection.AssemblyName name)
		{
			return ((ITypeResolutionService)wrappedDiscoveryService).GetPathOfAssembly(name);
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
		{
			// All three GetType overloads route their result through ReplaceWithWrapper, so
			// resolving a DataContext type by name also yields a delegator.
			Type type = ((ITypeResolutionService)wrappedDiscoveryService).GetType(name, throwOnError, ignoreCase);
			return ReplaceWithWrapper(type);
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError)
		{
			Type type = ((ITypeResolutionService)wrappedDiscoveryService).GetType(name, throwOnError);
			return ReplaceWithWrapper(type);
		}

		Type ITypeResolutionService.GetType(string name)
		{
			Type type = ((ITypeResolutionService)wrappedDiscoveryService).GetType(name);
			return ReplaceWithWrapper(type);
		}

		void ITypeResolutionService.ReferenceAssembly(System.Reflection.AssemblyName name)
		{
			((ITypeResolutionService)wrappedDiscoveryService).ReferenceAssembly(name);
		}

		#endregion
	}
	#endregion
}
