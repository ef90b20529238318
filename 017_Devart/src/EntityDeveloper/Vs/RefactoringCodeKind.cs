/*
 * Defines five kinds of code element, namely class, enum, property and enum member names plus
 * namespaces, as an internal enum with default values 0 through 4.
 */
using Devart.ObjectModel;

namespace Devart.EntityDeveloper.Vs
{
  using Common;

  using DiffMatchPatch;

  using global::EntityDeveloper;
  using global::EntityDeveloper.BatchBinding;
  using global::EntityDeveloper.CustomCode;
  using global::EntityDeveloper.Lib;
  using global::EntityDeveloper.Model;
  using global::EntityDeveloper.Project;
  using global::EntityDeveloper.Templation;
  using global::EntityDeveloper.Templation.Dom;

  using VsWebSite90;

  internal enum RefactoringCodeKind
  {
    ClassName,
    EnumName,
    PropertyName,
    EnumMemberName,
    Namespace
  }
}
