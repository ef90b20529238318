/*
 * Turns a list of model property changes into code refactoring records for Data Access models. It
 * takes the rename records from the base converter and appends records for namespace changes of
 * classes and enums, entity set renames, and changes to the context's name and namespaces. Each
 * item is tested against every branch in turn, so one item can add more than one record. Every
 * added record takes item.Value, or a name derived from it, as Name and a value read from the
 * model as NewName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EntityDeveloper;
using EntityDeveloper.DataAccess;

namespace Devart.EntityDeveloper.Vs
{
	internal class DataAccessModelObjectsRefactoringConverter : ModelObjectsRefactoringConverter
	{
		public DataAccessModelObjectsRefactoringConverter()
		{
		}

		public override List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			// The base records for class, enum and member renames come first in the result, and
			// this method only appends to that list.
			List<RefactoringCodeObject> refactorCodes = base.Convert(modelObjects);

			foreach (RefactoringModelObject item in modelObjects)
			{
				if (item.ModelObject is BaseClass || item.ModelObject is EnumType)
				{
					// The owning model must be a DataAccessContextModel, or the cast throws.
					DataAccessContextModel context = item.ModelObject is BaseClass ? (DataAccessContextModel)((BaseClass)item.ModelObject).Model : (DataAccessContextModel)((EnumType)item.ModelObject).Model;
					// An empty value, or one equal to the model's effective default namespace,
					// adds no record.
					if (item.PropertyName == "Namespace" && !String.IsNullOrEmpty((string)item.Value) && (string)item.Value != context.GetDefaultNamespace())
					{
						// An element with no namespace of its own was generated into the
						// effective default namespace, so that is taken as the namespace currently in code.
						string oldNamespace = !String.IsNullOrEmpty(((ICodeElement)item.ModelObject).Namespace) ? ((ICodeElement)item.ModelObject).Namespace : context.GetDefaultNamespace();
						refactorCodes.Add(new RefactoringCodeObject(item.ModelObject.Name, (string)item.Value, oldNamespace, RefactoringCodeKind.Namespace));
					}
				}
				if (item.ModelObject is Class)
				{
					Class entity = (Class)item.ModelObject;
					// An entity with no explicit entity set has one derived from its name, so a
					// rename also renames that derived property on the context class; the name
					// derived from item.Value comes from Class.GetValidEntitySetName.
					if (item.PropertyName == "Name" && String.IsNullOrEmpty(entity.EntitySetInternal))
					{
						refactorCodes.Add(new RefactoringCodeObject(((DataAccessContextModel)entity.Model).Name, Class.GetValidEntitySetName(entity, (string)item.Value), entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
					else if (item.PropertyName == "EntitySet")
					{
						refactorCodes.Add(new RefactoringCodeObject(((DataAccessContextModel)entity.Model).Name, (string)item.Value, entity.EntitySet, RefactoringCodeKind.PropertyName));
					}
				}
				if (item.ModelObject is ContextModel)
				{
					DataAccessContextModel cm = (DataAccessContextModel)item.ModelObject;
					if (item.PropertyName == "Name")
					{
						// Besides the class rename, an empty ContextNamespace means the context's
						// name is its namespace, so that namespace is recorded as renamed as well.
						refactorCodes.Add(new RefactoringCodeObject((string)item.Value, item.ModelObject.Name, RefactoringCodeKind.ClassName));
						if (String.IsNullOrEmpty(cm.ContextNamespace))
						{
							refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, cm.Name, RefactoringCodeKind.Namespace));
						}
					}
					if (item.PropertyName == "ContextNamespace" && (string)item.Value != cm.DefaultNamespace)
					{
						refactorCodes.Add(new RefactoringCodeObject(cm.Name, (string)item.Value, !String.IsNullOrEmpty(cm.ContextNamespace) ? cm.ContextNamespace : cm.Name, RefactoringCodeKind.Namespace));
					}
					// Only one record is added, tied to the first element with no namespace of its
					// own, searched in classes, then complex types, then enums; if every element
					// has its own namespace, nothing is added.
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
