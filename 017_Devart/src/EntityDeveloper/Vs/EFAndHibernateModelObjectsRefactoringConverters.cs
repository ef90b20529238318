/*
 * Turns Entity Framework model edits into code rename requests. It adds these to the list built by
 * the base converter. Each edited model object is checked against three independent cases: a
 * namespace change on a class or enum, a name or entity-set change on an entity class, and a
 * container-name or namespace change on the context model. A single edit can match more than one
 * case, and each match appends its own request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;

namespace Devart.EntityDeveloper.Vs
{
	internal class EFModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
	{
		public EFModelObjectsRefactoringConverter() { }

		public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			List<RefactoringCodeObject> list = base.Convert(modelObjects);

			foreach (RefactoringModelObject modelObject in modelObjects)
			{
				// Namespace refactoring
				if ((modelObject.ModelObject is BaseClass || modelObject.ModelObject is EnumType))
				{
					// The owning model is read through whichever of the two types the object is.
					// The cast to EntityContextModel assumes every model reached here is an Entity
					// Framework model.
					EntityContextModel model = modelObject.ModelObject is BaseClass ? (EntityContextModel)((BaseClass)modelObject.ModelObject).Model : (EntityContextModel)((EnumType)modelObject.ModelObject).Model;
					// A request is added only for a non-empty namespace that differs from the
					// default. For example, a Value of "Sales" against a default of "Model" adds
					// one; setting it back to "Model" adds nothing.
					if (modelObject.PropertyName == "Namespace" && !string.IsNullOrEmpty((string)modelObject.Value) && (string)modelObject.Value != model.GetDefaultNamespace())
					{
						EntityContextModel entityContextModel = (EntityContextModel)model;
						// An element with no namespace of its own lives in the model's namespace,
						// so that namespace is used as the old one.
						string oldNamespace = !string.IsNullOrEmpty(((ICodeElement)modelObject.ModelObject).Namespace) ? ((ICodeElement)modelObject.ModelObject).Namespace : entityContextModel.Namespace;
						list.Add(new RefactoringCodeObject(modelObject.ModelObject.Name, (string)modelObject.Value, oldNamespace, RefactoringCodeKind.Namespace));
					}
				}

				// Entity refactoring
				Class entity = modelObject.ModelObject as Class;
				if (entity != null)
				{
					// When no explicit entity set is stored, the set name is derived from the
					// class name, so renaming the class also renames the container's set property
					// to the name derived from the new value.
					if (modelObject.PropertyName == "Name" && string.IsNullOrEmpty(entity.EntitySetInternal))
						list.Add(new RefactoringCodeObject(((EntityContextModel)entity.Model).EntityContainerName, Class.GetValidEntitySetName(entity, (string)modelObject.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
					else if (modelObject.PropertyName == "EntitySet")
						list.Add(new RefactoringCodeObject(((EntityContextModel)entity.Model).EntityContainerName, (string)modelObject.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
				}

				// Context refactoring
				ContextModel context = modelObject.ModelObject as ContextModel;
				if (context != null)
				{
					EntityContextModel entityModel = (EntityContextModel)context;
					// Value holds the old container name and the model already carries the new one,
					// so the old name is passed as the name and the current one as the new name.
					if (modelObject.PropertyName == "EntityContainerName")
						list.Add(new RefactoringCodeObject((string)modelObject.Value, entityModel.EntityContainerName, RefactoringCodeKind.ClassName));
					else if (modelObject.PropertyName == "Namespace")
					{
						// When the container shares the model namespace, the container class
						// itself locates the namespace to rename.
						if (string.IsNullOrEmpty(entityModel.EntityContainerNamespace) || entityModel.EntityContainerNamespace == entityModel.Namespace)
							list.Add(new RefactoringCodeObject(entityModel.EntityContainerName, (string)modelObject.Value, entityModel.Namespace, RefactoringCodeKind.Namespace));
						else
						{
							// Otherwise a class, complex type or enum with no namespace of its own
							// is searched for, in that order, to locate the default namespace. If
							// none exists, no request is added.
							ModelObjectBase refactorObject = null;

							refactorObject = context.Classes.FirstOrDefault(a => string.IsNullOrEmpty(((ICodeElement)a).Namespace));
							if (refactorObject == null)
								refactorObject = context.ComplexTypes.FirstOrDefault(a => string.IsNullOrEmpty(((ICodeElement)a).Namespace));
							if (refactorObject == null)
								refactorObject = context.EnumTypes.FirstOrDefault(a => string.IsNullOrEmpty(((ICodeElement)a).Namespace));

							if (refactorObject != null)
								list.Add(new RefactoringCodeObject(refactorObject.Name, (string)modelObject.Value, context.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
						}
					}
					else if (modelObject.PropertyName == "ContextNamespace" && (string)modelObject.Value != entityModel.Namespace)
					{
						// The old namespace is the container's own namespace when set, otherwise
						// the model namespace.
						list.Add(new RefactoringCodeObject(entityModel.EntityContainerName, (string)modelObject.Value, !string.IsNullOrEmpty(entityModel.EntityContainerNamespace) ? entityModel.EntityContainerNamespace : entityModel.Namespace, RefactoringCodeKind.Namespace));
					}
				}
			}
			return list;
		}
	}

	/// <summary>
	/// Adds nothing to the base conversion.
	/// </summary>
	internal class HibernateModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
	{
		public HibernateModelObjectsRefactoringConverter() { }
	}
}
