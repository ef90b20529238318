/*
 * Defines the records that carry renames from the model to code. A RefactoringModelObject holds a
 * model element, the name of its changed property and a value. A RefactoringCodeObject describes
 * one code rename of a given kind, with an optional parent type. The abstract converter maps each
 * "Name" change of a class, enum, property, relation property or enum member to one code record.
 * Subclasses for specific ORMs call it first and then append their own records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Fields are public and mutable; ParentName is empty for top-level types and holds the owning
	/// type for members.
	/// </summary>
	internal sealed class RefactoringCodeObject
	{
		public string ParentName;
		public string Name;
		public string NewName;
		public RefactoringCodeKind Kind;

		/// <summary>
		/// Gives empty strings and the ClassName kind.
		/// </summary>
		public RefactoringCodeObject()
			: this("", "", "", RefactoringCodeKind.ClassName)
		{
		}

		/// <summary>
		/// For records with no parent type: ParentName is set to an empty string.
		/// </summary>
		public RefactoringCodeObject(string name, string newName, RefactoringCodeKind kind)
			: this("", name, newName, kind)
		{
		}

		public RefactoringCodeObject(string parentName, string name, string newName, RefactoringCodeKind kind)
		{
			this.ParentName = parentName;
			this.Name = name;
			this.NewName = newName;
			this.Kind = kind;
		}
	}

	internal class RefactoringModelObject
	{
		public ModelObjectBase ModelObject;
		public string PropertyName;
		public object Value;

		public RefactoringModelObject(ModelObjectBase modelObject, string propertyName, object value)
		{
			this.ModelObject = modelObject;
			this.PropertyName = propertyName;
			this.Value = value;
		}
	}

	internal abstract class ModelObjectsRefactoringConverter
	{
		public ModelObjectsRefactoringConverter()
		{
		}

		/// <summary>
		/// Only items with PropertyName "Name" are read; other element kinds are skipped, and an
		/// empty input gives an empty list.
		/// </summary>
		public virtual List<RefactoringCodeObject> Convert(List<RefactoringModelObject> modelObjects)
		{
			List<RefactoringCodeObject> refactorCodes = new List<RefactoringCodeObject>();

			foreach (RefactoringModelObject item in modelObjects.Where(x => x.PropertyName == "Name"))
			{
				// The else-if chain adds at most one record per item.
				if (item.ModelObject is BaseClass)
				{
					refactorCodes.Add(new RefactoringCodeObject((string)item.Value, item.ModelObject.Name, RefactoringCodeKind.ClassName));
				}
				else if (item.ModelObject is EnumType)
				{
					refactorCodes.Add(new RefactoringCodeObject((string)item.Value, item.ModelObject.Name, RefactoringCodeKind.EnumName));
				}
				else if (item.ModelObject is Property)
				{
					// Member records carry the owning class or enum name as ParentName so the
					// member can be found within that type; a Value that is not a string makes the
					// cast throw.
					refactorCodes.Add(new RefactoringCodeObject(((Property)item.ModelObject).ParentClass.Name, (string)item.Value, item.ModelObject.Name, RefactoringCodeKind.PropertyName));
				}
				else if (item.ModelObject is RelationProperty)
				{
					refactorCodes.Add(new RefactoringCodeObject(((RelationProperty)item.ModelObject).ParentClass.Name, (string)item.Value, item.ModelObject.Name, RefactoringCodeKind.PropertyName));
				}
				else if (item.ModelObject is EnumTypeMember)
				{
					refactorCodes.Add(new RefactoringCodeObject(((EnumTypeMember)item.ModelObject).ParentEnum.Name, (string)item.Value, item.ModelObject.Name, RefactoringCodeKind.EnumMemberName));
				}
			}

			return refactorCodes;
		}
	}
}
