/*
 * Builds code refactoring records from model property changes for EF Core models, adding to the
 * name renames that the base converter produces. Extra records cover namespace changes of classes
 * and enums, renames of entity set properties on the context class, and changes to the context's
 * name, ContextNamespace and DefaultNamespace. Every item passes through every branch, so one item
 * may add several records. In each added record, Name comes from item.Value or a name derived from
 * it, and NewName comes from the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EntityDeveloper;
using EntityDeveloper.EntityFrameworkCore;

namespace Devart.EntityDeveloper.Vs
{
	internal class EFCoreModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
	{
		public EFCoreModelObjectsRefactoringConverter()
		{
		}

		public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			// The base class's records stay first, and the records below are appended after them.
			List<RefactoringCodeObject> refactorCodes = base.Convert(modelObjects);

			foreach (RefactoringModelObject item in modelObjects)
			{
				if (item.ModelObject is BaseClass || item.ModelObject is EnumType)
				{
					// A BaseClass or EnumType whose owning model is not an EntityContextModel
					// makes this cast throw.
					EntityContextModel context = item.ModelObject is BaseClass ? (EntityContextModel)((BaseClass)item.ModelObject).Model : (EntityContextModel)((EnumType)item.ModelObject).Model;
					// Setting an empty namespace, or the model's effective default namespace,
					// produces no record.
					if (item.PropertyName == "Namespace" && !String.IsNullOrEmpty((string)item.Value) && (string)item.Value != context.GetDefaultNamespace())
					{
						// An element with an empty namespace was generated into the effective
						// default namespace, which is taken as its namespace in code.
						string oldNamespace = !String.IsNullOrEmpty(((ICodeElement)item.ModelObject).Namespace) ? ((ICodeElement)item.ModelObject).Namespace : context.GetDefaultNamespace();
						refactorCodes.Add(new RefactoringCodeObject(item.ModelObject.Name, (string)item.Value, oldNamespace, RefactoringCodeKind.Namespace));
					}
				}
				if (item.ModelObject is Class)
				{
					Class entity = (Class)item.ModelObject;
					// When EntitySetInternal is empty, the entity set name is derived from the
					// class name, so renaming the class means renaming the entity set property of
					// the context class, named by the context model.
					if (item.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
					{
						refactorCodes.Add(new RefactoringCodeObject(((EntityContextModel)entity.Model).Name, Class.GetValidEntitySetName(entity, (string)item.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
					else if (item.PropertyName == "EntitySet")
					{
						refactorCodes.Add(new RefactoringCodeObject(((EntityContextModel)entity.Model).Name, (string)item.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
				}
				if (item.ModelObject is ContextModel)
				{
					EntityContextModel cm = (EntityContextModel)item.ModelObject;
					if (item.PropertyName == "Name")
					{
						// A context with an empty ContextNamespace is taken to live in a namespace
						// named after the context, so its rename also becomes a namespace record.
						refactorCodes.Add(new RefactoringCodeObject((string)item.Value, item.ModelObject.Name, RefactoringCodeKind.ClassName));
						if (String.IsNullOrEmpty(cm.ContextNamespace))
						{
							refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, cm.Name, RefactoringCodeKind.Namespace));
						}
					}
					if (item.PropertyName == "ContextNamespace" && (string)item.Value != cm.DefaultNamespace)
					{
						// When ContextNamespace is empty, the old namespace falls back to the
						// context name, matching the rule used for renames above.
						refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, !String.IsNullOrEmpty(cm.ContextNamespace) ? cm.ContextNamespace : cm.Name, RefactoringCodeKind.Namespace));
					}
					// Only the first element without its own namespace, taken from classes, then
					// complex types, then enums, gets a record; with none found, the change is
					// dropped.
					if (item.PropertyName == "DefaultNamespace" && !String.IsNullOrEmpty((string)item.Value) && (string)item.Value != cm.ContextNamespace)
					{
						ModelObjectBase found = null;
						found = cm.Classes.FirstOrDefault(c => String.IsNullOrEmpty(c.Namespace));

						if (found == null)
							found = cm.ComplexTypes.FirstOrDefault(c => String.IsNullOrEmpty(c.Namespace));

						if (found == null)
							found = cm.EnumTypes.FirstOrDefault(c => String.IsNullOrEmpty(c.Namespace));

						if (found != null)
						{
							refactorCodes.Add(new RefactoringCodeObject(found.Name, (string)item.Value, cm.GetDefaultNamespace(), RefactoringCodeKind.Namespace));
						}
					}
				}
			}

			return refactorCodes;
		}
	}
}
