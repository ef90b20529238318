/*
 * Maps model property changes to code refactoring records for LINQ models, adding to the base
 * converter's rename records. Namespace changes of classes and enums, entity set renames and
 * changes to the context's name and namespaces each add records. Here the namespace for elements
 * without their own is EntityNamespace: it serves as the old namespace of such elements, and
 * ContextNamespace changes are compared against it. One item can match several branches and add
 * several records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EntityDeveloper;
using EntityDeveloper.Linq;

namespace Devart.EntityDeveloper.Vs
{
	internal class LinqModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
	{
		public LinqModelObjectsRefactoringConverter()
		{
		}

		public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			// Records from the base converter come first, and the loop appends to the same list.
			List<RefactoringCodeObject> refactorCodes = base.Convert(modelObjects);

			foreach (RefactoringModelObject item in modelObjects)
			{
				if (item.ModelObject is BaseClass || item.ModelObject is EnumType)
				{
					LinqContextModel context = item.ModelObject is BaseClass ? (LinqContextModel)((BaseClass)item.ModelObject).Model : (LinqContextModel)((EnumType)item.ModelObject).Model;
					// An empty value, or one equal to GetDefaultNamespace(), adds nothing.
					if (item.PropertyName == "Namespace" && !String.IsNullOrEmpty((string)item.Value) && (string)item.Value != context.GetDefaultNamespace())
					{
						// Unlike the check above, the fallback for an element with no namespace of
						// its own is EntityNamespace.
						string oldNamespace = !String.IsNullOrEmpty(((ICodeElement)item.ModelObject).Namespace) ? ((ICodeElement)item.ModelObject).Namespace : context.EntityNamespace;
						refactorCodes.Add(new RefactoringCodeObject(item.ModelObject.Name, (string)item.Value, oldNamespace, RefactoringCodeKind.Namespace));
					}
				}
				if (item.ModelObject is Class)
				{
					Class entity = (Class)item.ModelObject;
					// An entity without an explicit entity set gets one named from the class via
					// Class.GetValidEntitySetName, so a class rename is also recorded as a
					// property rename on the context class.
					if (item.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
					{
						refactorCodes.Add(new RefactoringCodeObject(((LinqContextModel)entity.Model).Name, Class.GetValidEntitySetName(entity, (string)item.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
					else if (item.PropertyName == "EntitySet")
					{
						refactorCodes.Add(new RefactoringCodeObject(((LinqContextModel)entity.Model).Name, (string)item.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
				}
				if (item.ModelObject is ContextModel)
				{
					LinqContextModel cm = (LinqContextModel)item.ModelObject;
					if (item.PropertyName == "Name")
					{
						refactorCodes.Add(new RefactoringCodeObject((string)item.Value, item.ModelObject.Name, RefactoringCodeKind.ClassName));
						// An empty ContextNamespace means the context's name doubles as its
						// namespace, so a second record renames that namespace.
						if (String.IsNullOrEmpty(cm.ContextNamespace))
						{
							refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, cm.Name, RefactoringCodeKind.Namespace));
						}
					}
					if (item.PropertyName == "ContextNamespace" && (string)item.Value != cm.EntityNamespace)
					{
						refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, !String.IsNullOrEmpty(cm.ContextNamespace) ? cm.ContextNamespace : cm.Name, RefactoringCodeKind.Namespace));
					}
					// A new EntityNamespace adds one record, for the first element without its own
					// namespace in classes, then complex types, then enums, with
					// GetDefaultNamespace() as NewName; if there is no such element, nothing is
					// added.
					if (item.PropertyName == "EntityNamespace" && !String.IsNullOrEmpty((string)item.Value) && (string)item.Value != cm.ContextNamespace)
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
