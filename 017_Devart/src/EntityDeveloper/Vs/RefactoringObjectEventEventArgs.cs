/*
 * Event data that wraps an owner object, property name and value into one RefactoringModelObject,
 * built in the constructor and exposed as a public field.
 */
using System;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  internal class RefactoringObjectEventEventArgs : EventArgs
  {
    public RefactoringModelObject RefactoringObject;
    public RefactoringObjectEventEventArgs(ModelObjectBase owner, string propertyName, object value)
    {
      RefactoringObject = new RefactoringModelObject(owner, propertyName, value);
    }
  }
}
