using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Devart.Data.Design;

namespace Devart.Common.Design
{
	/// <summary>Smart-tag list of a provider component's designer; the designer is at hand for the list's actions.</summary>
	public abstract class DbDesignerActionList : DesignerActionList
	{
		protected readonly ComponentDesigner designer;

		protected DbDesignerActionList(ComponentDesigner designer) : base(designer.Component)
		{
			this.designer = designer;
		}
	}

	/// <summary>A designer handed to the database tools bridge with its provider's tools helper.</summary>
	internal class ComponentTag : DataAccessAdapter
	{
		public ComponentTag(IServiceProvider designer, DbToolsProviderHelper providerHelper) : base(providerHelper, designer)
		{
		}
	}

	/// <summary>Converter of a property that refers to a component: it offers, and takes, only components of the design.</summary>
	public class OnlyComponentDropDownConverter : ReferenceConverter
	{
		public OnlyComponentDropDownConverter(Type type) : base(type)
		{
		}

		protected override bool IsValueAllowed(ITypeDescriptorContext context, object value)
		{
			IComponent component = value as IComponent;
			return component != null && component.Site != null && base.IsValueAllowed(context, value);
		}
	}
}
