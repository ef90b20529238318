/*
 * Applies rename requests to Visual Studio C# and VB source files through the EnvDTE code model.
 * Refactoring first groups the requests with PrepareRefactoringObjects: member and namespace
 * requests go under the class or enum request whose new name matches their parent name. For each
 * group it scans the project items, looks up the target element with recursive searches over the
 * file's code-element tree, and renames it with RenameSymbol. It moves on to the next group after
 * the first file where the main rename succeeds. Names are escaped for the file's language before
 * matching and renaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom;
using System.CodeDom.Compiler;
using EnvDTE;
using EnvDTE80;
using EntityDeveloper;

using CodeDomProvider = System.CodeDom.Compiler.CodeDomProvider;
using CodeNamespace = EnvDTE.CodeNamespace;

namespace Devart.EntityDeveloper.Vs
{
	internal static class VsModelRefactoringHelper
	{
		public static void Refactoring(List<ProjectItem> projectItems, List<RefactoringCodeObject> refactoringObjects)
		{
			Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dict = PrepareRefactoringObjects(refactoringObjects);

			// Grouping runs before this check, so an empty item list still builds the dictionary
			// and then does nothing.
			if (projectItems.Count <= 0)
				return;

			foreach (KeyValuePair<RefactoringCodeObject, List<RefactoringCodeObject>> obj in dict)
			{
				foreach (ProjectItem item in projectItems)
				{
					// Items whose names end in neither extension are skipped and never get a
					// provider.
					if (!item.Name.EndsWith(".cs") && !item.Name.EndsWith(".vb"))
						continue;

					// The provider is used only to escape names that are keywords in the file's
					// language.
					CodeDomProvider provider = item.Name.EndsWith(".cs")
						? CodeDomProvider.CreateProvider("C#")
						: CodeDomProvider.CreateProvider("VB");

					bool changed = false;

					switch (obj.Key.Kind)
					{
						case RefactoringCodeKind.ClassName:
							{
								// The class is renamed before its children are handled. The child
								// requests are therefore resolved against the renamed class, and
								// the namespace lookup uses the class's new name.
								CodeElement2 element = FindClass(item, ModelUtils.GetEscapedString(obj.Key.Name, provider));
								changed = RenameElement(element, ModelUtils.GetEscapedString(obj.Key.NewName, provider));
								if (changed)
								{
									foreach (RefactoringCodeObject childObj in obj.Value)
									{
										if (childObj.Kind == RefactoringCodeKind.PropertyName)
											RenameElement(FindMember(element.Children, vsCMElement.vsCMElementProperty, childObj.Name) as CodeElement2, ModelUtils.GetEscapedString(childObj.NewName, provider));
										if (childObj.Kind == RefactoringCodeKind.Namespace)
											RenameElement(FindNamespace(item, ModelUtils.GetEscapedString(obj.Key.NewName, provider)), ModelUtils.GetEscapedString(childObj.NewName, provider));
									}
								}
								break;
							}
						// Any child of an enum that is not a namespace request is treated as an
						// enum member (a variable element).
						case RefactoringCodeKind.EnumName:
							{
								CodeElement2 element = FindEnum(item, ModelUtils.GetEscapedString(obj.Key.Name, provider));
								changed = RenameElement(element, ModelUtils.GetEscapedString(obj.Key.NewName, provider));
								if (changed)
								{
									foreach (RefactoringCodeObject childObj in obj.Value)
									{
										if (childObj.Kind == RefactoringCodeKind.Namespace)
											RenameElement(FindNamespace(item, ModelUtils.GetEscapedString(obj.Key.NewName, provider)), ModelUtils.GetEscapedString(childObj.NewName, provider));
										else
											RenameElement(FindMember(element.Children, vsCMElement.vsCMElementVariable, childObj.Name) as CodeElement2, ModelUtils.GetEscapedString(childObj.NewName, provider));
									}
								}
								break;
							}
						case RefactoringCodeKind.PropertyName:
							{
								// A standalone property request finds its class by ParentName and
								// then finds the property inside that class.
								changed = RenameElement(FindClassProperty(item, ModelUtils.GetEscapedString(obj.Key.ParentName, provider), ModelUtils.GetEscapedString(obj.Key.Name, provider)), ModelUtils.GetEscapedString(obj.Key.NewName, provider));
								break;
							}
						case RefactoringCodeKind.EnumMemberName:
							{
								changed = RenameElement(FindEnumMember(item, ModelUtils.GetEscapedString(obj.Key.ParentName, provider), ModelUtils.GetEscapedString(obj.Key.Name, provider)), ModelUtils.GetEscapedString(obj.Key.NewName, provider));
								break;
							}
						case RefactoringCodeKind.Namespace:
							{
								// ParentName here names a class or enum; the namespace that
								// contains it is the one renamed.
								changed = RenameElement(FindNamespace(item, ModelUtils.GetEscapedString(obj.Key.ParentName, provider)), ModelUtils.GetEscapedString(obj.Key.NewName, provider));
							}
							break;
					}

					// Once the main rename succeeds in one file, the remaining files are not
					// searched for this request.
					if (changed)
						break;
				}
			}
		}

		/// <summary>
		/// Returns false both for a null element and when RenameSymbol throws. The exception is
		/// swallowed, so callers see only the flag.
		/// </summary>
		public static bool RenameElement(CodeElement2 element, string newName)
		{
			try
			{
				if (element != null)
				{
					element.RenameSymbol(newName);
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Child requests are matched on the parent's NewName because parents are renamed first.
		/// For example, a ClassName request renaming to "Order" collects a PropertyName request
		/// whose ParentName is "Order". A request whose parent has no match becomes a key of its
		/// own with an empty list.
		/// </summary>
		private static Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> PrepareRefactoringObjects(List<RefactoringCodeObject> baseObjects)
		{
			Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>> dict = new Dictionary<RefactoringCodeObject, List<RefactoringCodeObject>>();

			// Class and enum requests are added as keys first, so children find their parent
			// whatever their order in the input.
			foreach (RefactoringCodeObject obj in from obj in baseObjects where obj.Kind == RefactoringCodeKind.ClassName || obj.Kind == RefactoringCodeKind.EnumName select obj)
				dict.Add(obj, new List<RefactoringCodeObject>());

			foreach (RefactoringCodeObject obj in from obj in baseObjects where obj.Kind == RefactoringCodeKind.PropertyName || obj.Kind == RefactoringCodeKind.EnumMemberName || obj.Kind == RefactoringCodeKind.Namespace select obj)
			{
				RefactoringCodeObject parObj = dict.Keys.FirstOrDefault(r => r.NewName == obj.ParentName);
				if (parObj != null)
					dict[parObj].Add(obj);
				else
					dict.Add(obj, new List<RefactoringCodeObject>());
			}

			return dict;
		}

		/// <summary>
		/// Returns null when the item has no code model, for example a file not opened as code.
		/// </summary>
		public static CodeElement2 FindClass(ProjectItem projectItem, string name)
		{
			if (projectItem.FileCodeModel != null)
				return FindElement(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementClass, name) as CodeElement2;
			return null;
		}

		public static CodeElement2 FindEnum(ProjectItem projectItem, string name)
		{
			if (projectItem.FileCodeModel != null)
				return FindElement(projectItem.FileCodeModel.CodeElements, vsCMElement.vsCMElementEnum, name) as CodeElement2;
			return null;
		}

		/// <summary>
		/// The element found is the namespace holding a class or enum named parentName, not a
		/// namespace with that name.
		/// </summary>
		public static CodeElement2 FindNamespace(ProjectItem projectItem, string parentName)
		{
			if (projectItem.FileCodeModel != null)
				return FindNamespace(projectItem.FileCodeModel.CodeElements, parentName) as CodeElement2;
			return null;
		}

		public static CodeElement2 FindClassProperty(ProjectItem projectItem, string className, string name)
		{
			CodeElement2 cl = FindClass(projectItem, className);
			if (cl != null)
				return FindMember(cl.Children, vsCMElement.vsCMElementProperty, name) as CodeElement2;
			return null;
		}

		public static CodeElement2 FindEnumMember(ProjectItem projectItem, string enumName, string name)
		{
			CodeElement2 cl = FindEnum(projectItem, enumName);
			if (cl != null)
				return FindMember(cl.Children, vsCMElement.vsCMElementVariable, name) as CodeElement2;
			return null;
		}

		public static CodeElement2 FindClassMethod(ProjectItem projectItem, string className, string name)
		{
			CodeElement2 cl = FindClass(projectItem, className);
			if (cl != null)
				return FindMember(cl.Children, vsCMElement.vsCMElementFunction, name) as CodeElement2;
			return null;
		}

		/// <summary>
		/// Searches depth-first and returns the first match. An element of the requested kind with
		/// another name is not searched inside; other elements are searched through
		/// GetCodeElements.
		/// </summary>
		static CodeElement FindMember(CodeElements codeElements, vsCMElement element, string name)
		{
			if (codeElements != null)
			{
				foreach (CodeElement codeElement in codeElements)
				{
					if (codeElement.Kind == element)
					{
						if ((codeElement as CodeElement2).Name == name)
							return codeElement;
					}
					else
					{
						CodeElement ret = FindMember(GetCodeElements(codeElement), element, name);
						if (ret != null)
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the outermost namespace whose subtree holds the class or enum. For namespace A {
		/// namespace B { class C } }, a search for "C" returns A, because the inner search already
		/// finds C from A. Elements that are not namespaces, such as top-level types, are searched
		/// inside for namespaces.
		/// </summary>
		static CodeElement FindNamespace(CodeElements codeElements, string name)
		{
			if (codeElements != null)
			{
				foreach (CodeElement codeElement in codeElements)
				{
					if (codeElement.Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (codeElement.Kind == vsCMElement.vsCMElementNamespace)
					{
						if (FindClassOrEnum(GetCodeElements(codeElement), name) != null)
							return codeElement;
					}
					else
					{
						CodeElement ret = FindNamespace(GetCodeElements(codeElement), name);
						if (ret != null)
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Works like FindMember but also skips import statements.
		/// </summary>
		static CodeElement FindElement(CodeElements codeElements, vsCMElement element, string name)
		{
			if (codeElements != null)
			{
				foreach (CodeElement codeElement in codeElements)
				{
					if (codeElement.Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (codeElement.Kind == element)
					{
						if ((codeElement as CodeElement2).Name == name)
							return codeElement;
					}
					else
					{
						CodeElement ret = FindElement(GetCodeElements(codeElement), element, name);
						if (ret != null)
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A class or enum with another name is not searched inside, so types nested in other types
		/// are never found.
		/// </summary>
		static CodeElement FindClassOrEnum(CodeElements codeElements, string name)
		{
			if (codeElements != null)
			{
				foreach (CodeElement codeElement in codeElements)
				{
					if (codeElement.Kind == vsCMElement.vsCMElementImportStmt)
						continue;
					if (codeElement.Kind == vsCMElement.vsCMElementClass || codeElement.Kind == vsCMElement.vsCMElementEnum)
					{
						if ((codeElement as CodeElement2).Name == name)
							return codeElement;
					}
					else
					{
						CodeElement ret = FindClassOrEnum(GetCodeElements(codeElement), name);
						if (ret != null)
							return ret;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only namespaces and types have members; for any other element this returns null, which
		/// every search treats as having no children.
		/// </summary>
		static CodeElements GetCodeElements(CodeElement element)
		{
			CodeElements elements = null;
			if (element is CodeNamespace)
				elements = (element as CodeNamespace).Members;
			else if (element is CodeType)
				elements = (element as CodeType).Members;
			return elements;
		}
	}
}
