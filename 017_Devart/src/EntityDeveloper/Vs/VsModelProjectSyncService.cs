/*
 * Watches property edits on one model project. Before a refactorable element's name, namespace,
 * container name or entity set changes, it reads the current value and raises ChangingObject with
 * it. For a diagram rename, the changing callback stores the old name, and the changed callback
 * then renames the matching view file item in the project hierarchy; this works only if the two
 * callbacks arrive in that order.
 */
using System;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.ObjectModel;
using EnvDTE;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  using Project = global::EntityDeveloper.Project.ModelProject;
  using Property = global::EntityDeveloper.Property;

  internal class VsModelProjectSyncService : SyncServiceBase
  {
    public VsModelProjectSyncService(Project modelProject, NotificationMediator notificationMediator)
      : base(notificationMediator)
    {
      this.ModelProject = modelProject;
    }

    public Project ModelProject { get; private set; }

    /// <summary>
    /// Old diagram name carried from OnPropertyChanging to OnPropertyChanged; empty means there is
    /// no pending diagram rename.
    /// </summary>
    private string oldName = string.Empty;

    protected override void OnPropertyChanging(Devart.ObjectModel.DomModelPropertyChangingEventArgs e)
    {
      // Cleared on every changing event, so a name left over from an earlier edit is never used.
      oldName = string.Empty;

      if (e.EventArgs.PropertyName == "Name" && e.Owner is ModelDiagram)
        oldName = ((ModelDiagram)e.Owner).Name;

      // Only these property and owner pairs count. Namespace on a Property owner fails every test
      // and is skipped, while Name on a ModelDiagram passes here but fails the owner check below,
      // so for a diagram only oldName is recorded.
      if (e.EventArgs.PropertyName == "Name"
        || e.Owner is ContextModel && (
          e.EventArgs.PropertyName == ("Namespace") || e.EventArgs.PropertyName == ("EntityContainerName"))
        || e.Owner is ContextModel && (
          e.EventArgs.PropertyName == ("ContextNamespace") || e.EventArgs.PropertyName == ("EntityNamespace"))
        || e.Owner is ContextModel && (
          e.EventArgs.PropertyName == "DefaultNamespace")
        || ((e.Owner is BaseClass || e.Owner is EnumType) && e.EventArgs.PropertyName == "Namespace")
        || (e.Owner is Class && e.EventArgs.PropertyName == "EntitySet")
      )
      {
        if (e.Owner is ContextModel
          || e.Owner is BaseClass
          || e.Owner is EnumType
          || e.Owner is Property
          || e.Owner is RelationProperty
          || e.Owner is EnumTypeMember
        )
        {
          // With no subscriber, the old value is never read.
          if (ChangingObject != null)
          {
            object oldValue = null;
            if (e.EventArgs.PropertyName == "Name")
              oldValue = ((ModelObjectBase)e.Owner).Name;
            else
            {
              // For properties other than Name, the owner's public instance property is read by
              // reflection; if none exists, the event is dropped without being raised.
              var prop = e.Owner.GetType().GetProperty(e.EventArgs.PropertyName, BindingFlags.Instance | BindingFlags.Public);
              if (prop == null)
                return;
              oldValue = prop.GetValue(e.Owner, null);
            }
            ChangingObject(this, new RefactoringObjectEventEventArgs((ModelObjectBase)e.Owner, e.EventArgs.PropertyName, oldValue));
          }
        }
      }
    }

    protected override void OnPropertyChanged(Devart.ObjectModel.DomModelPropertyChangedEventArgs e)
    {
      if (e.EventArgs.PropertyName == "Name" && e.Owner is ModelDiagram && !string.IsNullOrEmpty(oldName))
      {
        var diagram = (ModelDiagram)e.Owner;

        // A case-only rename, such as Main to main, is ignored because the comparison ignores
        // case.
        if (!string.Equals(oldName, diagram.Name, StringComparison.CurrentCultureIgnoreCase))
        {
          // Rebuilds the old view file path, maps it under the project folder and finds the
          // hierarchy item. The item is renamed to the new ViewFile only when both lookups return
          // S_OK; otherwise nothing happens.
          var moniker = ModelDiagram.GetViewFilePath(ModelProject.Model.FileName, oldName);
          string canonicalPath = global::EntityDeveloper.FileUtils.MapPath(ModelProject.FullPath, moniker);
          var hierarchy = VsModelProjectManager.Current.GetHierarchy(ModelProject);
          uint itemId;
          object prop;
          if (hierarchy.ParseCanonicalName(canonicalPath, out itemId) == VSConstants.S_OK
            && hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out prop) == VSConstants.S_OK)
          {
            ProjectItem item = (ProjectItem)prop;
            item.Name = diagram.ViewFile;
          }
        }
      }
    }

    public delegate void RefactoringObjectEventHandler(object sender, RefactoringObjectEventEventArgs e);

    /// <summary>
    /// Carries the owner, the property name and the value before the change.
    /// </summary>
    public event RefactoringObjectEventHandler ChangingObject;
  }
}
