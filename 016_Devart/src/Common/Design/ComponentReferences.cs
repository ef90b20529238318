using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common.Design
{
	/// <summary>
	/// A reference of a component's property to a component that is not in the designer yet: the
	/// key (GlobalComponentsCache.GetKeyString) of the component the property is to take.
	/// </summary>
	public class Link
	{
		private readonly object component;
		private readonly PropertyInfo property;
		private readonly string parentKey;

		public Link(object component, PropertyInfo property, string parentKey)
		{
			this.component = component;
			this.property = property;
			this.parentKey = parentKey;
		}

		public object Component { get { return component; } }

		public PropertyInfo Property { get { return property; } }

		public string ParentKey { get { return parentKey; } }
	}

	/// <summary>
	/// The links recorded at design time, by component and property name (the property may be taken
	/// from another type that declares one of the same name); a component's links go with it.
	/// </summary>
	public class ComponentReferences
	{
		public static readonly ComponentReferences SingletonInstance = new ComponentReferences();

		private readonly ConditionalWeakTable<object, Dictionary<string, Link>> links = new ConditionalWeakTable<object, Dictionary<string, Link>>();

		public void SetLink(object component, PropertyInfo property, string parentKey)
		{
			links.GetOrCreateValue(component)[property.Name] = new Link(component, property, parentKey);
		}

		/// <summary>The link of the component's property, or null.</summary>
		public Link GetLink(object component, PropertyInfo property)
		{
			Dictionary<string, Link> componentLinks;
			Link link;
			return component != null && links.TryGetValue(component, out componentLinks) && componentLinks.TryGetValue(property.Name, out link) ? link : null;
		}
	}
}
