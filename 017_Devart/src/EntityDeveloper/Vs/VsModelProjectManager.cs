/*
 * Keeps each Visual Studio model project linked to its hierarchy, its model file item and a model
 * change subscription. Projects are registered through the two AddModelProject overloads, and
 * Initialize hooks the shared ModelProjectManager events. On close, the per-project entries are
 * dropped; on save, recorded renames are refactored and then the item's custom tool is run. The
 * model file's extension picks both the custom tool name and the code generation service class.
 * Private helpers search EnvDTE code element trees by kind and name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio.Shell.Interop;
using EntityDeveloper.Project;
using EntityDeveloper;
using EnvDTE;
using System.IO;
using Devart.EntityDeveloper.Vs;
using EnvDTE80;
using VSLangProj;
using Microsoft.VisualStudio;
using ErrorList = EntityDeveloper.ErrorList;

namespace Devart.EntityDeveloper.Vs
{
  internal sealed class VsModelProjectManager
  {
    /// <summary>
    /// Created on the first read of Current and reused after that.
    /// </summary>
    static VsModelProjectManager current;

    internal static VsModelProjectManager Current
    {
      get
      {
        if (current == null)
        {
          current = new VsModelProjectManager();
        }
        return current;
      }
    }
    
    private VsModelProjectManager()
    {
      // These maps are keyed by ModelProject and are filled at registration and emptied when the
      // project closes.
      this.loadedProjects = new Dictionary<ModelProject, IVsHierarchy>();
      this.generatedItems = new Dictionary<ModelProject, ProjectItem>();
      this.modelSubscriptions = new Dictionary<ModelProject, Subscription>();

      this.renamedObjectsMap = new Dictionary<ModelProject, List<RefactoringModelObject>>();
      // Keys are stored lowercase, so every lookup must lowercase the extension first, as
      // GetGenerator and the ProjectItem overload do.
      this.extensionToGenerator = new Dictionary<string, string>();
      this.extensionToGenerator.Add(".lqml".ToLowerInvariant(), "DevartLinqToSqlGenerator");
      this.extensionToGenerator.Add(".edml".ToLowerInvariant(), "DevartEfGenerator");
      this.extensionToGenerator.Add(".hbml".ToLowerInvariant(), "DevartHibernateGenerator");
      this.extensionToGenerator.Add(".daml".ToLowerInvariant(), "DevartDataAccessGenerator");
      this.extensionToGenerator.Add(".efml".ToLowerInvariant(), "DevartEFCoreGenerator");
    }

    private Dictionary<ModelProject, IVsHierarchy> loadedProjects;
    private Dictionary<ModelProject, Subscription> modelSubscriptions;

    private Dictionary<ModelProject, List<RefactoringModelObject>> renamedObjectsMap;
    private Dictionary<ModelProject, ProjectItem> generatedItems;
    private Dictionary<string, string> extensionToGenerator;

    /// <summary>
    /// Each call adds the handlers again, so calling this twice would run every handler twice per
    /// event.
    /// </summary>
    internal void Initialize()
    {
      ModelProjectManager.Current.OnProjectLoadedEvent += new ModelProjectEventHandler(Current_OnProjectLoaded);
      ModelProjectManager.Current.OnProjectClosedEvent += new ModelProjectEventHandler(Current_OnProjectClosed);
      ModelProjectManager.Current.OnProjectSavedEvent += new ModelProjectEventHandler(Current_OnProjectSavedEvent);
    }

    /// <summary>
    /// Dictionary.Add throws if the same project is registered twice. The empty rename list must
    /// exist here because ChangingObjectEvent and the save handler index it without checking.
    /// </summary>
    internal void AddModelProject(ModelProject modelProject, IVsHierarchy hierarchy)
    {
      this.loadedProjects.Add(modelProject, hierarchy);
      this.renamedObjectsMap.Add(modelProject, new List<RefactoringModelObject>());

      
      // The sync service raises ChangingObject for renamed model objects, which is routed to
      // ChangingObjectEvent.
      var modelService = new VsModelProjectSyncService(modelProject, Services.GetNotificationMediator(modelProject.Model));
      modelService.ChangingObject += new VsModelProjectSyncService.RefactoringObjectEventHandler(ChangingObjectEvent);

      var mSubscription = new global::EntityDeveloper.ModelServices.NotificationSubscription(modelService);
      // Passing true starts the subscription; the close handler passes false before discarding it.
      mSubscription.Subscribe(modelProject.Model, true);
      this.modelSubscriptions.Add(modelProject, mSubscription);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for a project that was never registered with a
    /// hierarchy.
    /// </summary>
    internal IVsHierarchy GetHierarchy(ModelProject modelProject)
    {
      return this.loadedProjects[modelProject];
    }

    /// <summary>
    /// The indexer throws for a project never registered with a ProjectItem.
    /// </summary>
    internal ProjectItem GetGeneratedItem(ModelProject modelProject)
    {
      return this.generatedItems[modelProject];
    }

    /// <summary>
    /// For example, a file named Orders.EDML lowercases to ".edml" and gets DevartEfGenerator as
    /// its CustomTool. The property is written only when it differs, and an unknown extension
    /// leaves it untouched. The item is registered either way.
    /// </summary>
    internal void AddModelProject(ModelProject modelProject, ProjectItem projectItem, bool setModelSourceContent)
    {
      if (setModelSourceContent)
      {
        string extension = Path.GetExtension(projectItem.FileNames[0]).ToLowerInvariant();
        string generator;

        if (this.extensionToGenerator.TryGetValue(extension, out generator))
        {
          var customToolProp = projectItem.Properties.Item("CustomTool");
          if (customToolProp != null && !String.Equals(customToolProp.Value as string, generator))
          {
            customToolProp.Value = generator;
          }
        }
      }

      this.generatedItems.Add(modelProject, projectItem);
    }

    /// <summary>The custom tool of a model file by its extension; null where no generator handles it.</summary>
    internal string GetGenerator(string fileName)
    {
      string generator;
      return this.extensionToGenerator.TryGetValue(Path.GetExtension(fileName).ToLowerInvariant(), out generator) ? generator : null;
    }

    /// <summary>
    /// The file change suspender is built from the running document table and file change services
    /// before the service class is chosen by extension. Any extension other than the five known
    /// ones returns null.
    /// </summary>
    internal VsCodeGenerationService GetSystemService(ModelProject modelProject)
    {
      IServiceProvider sp = EntityDeveloperPackage.DefaultServiceProvider;
      FileChangesSuspender fileSuspender = new FileChangesSuspender((sp.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable), (sp.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx));

      ProjectItem modelItem = this.generatedItems[modelProject];
      string extension = Path.GetExtension(modelItem.FileNames[0]).ToLowerInvariant();
      if (String.Equals(extension, ".lqml", StringComparison.CurrentCultureIgnoreCase))
      {
        return new LinqVsCodeGenerationService(modelItem, modelProject.Model, fileSuspender);
      } 
      else if (String.Equals(extension, ".edml", StringComparison.CurrentCultureIgnoreCase))
      {
        return new EntityVsCodeGenerationService(modelItem, modelProject.Model, fileSuspender);
      }
      else if (String.Equals(extension, ".efml", StringComparison.CurrentCultureIgnoreCase))
      {
        return new EFCoreVsCodeGenerationService(modelItem, modelProject.Model, fileSuspender);
      }
      else if (String.Equals(extension, ".hbml", StringComparison.CurrentCultureIgnoreCase))
      {
        return new HibernateVsCodeGenerationService(modelItem, modelProject.Model, fileSuspender);
      }
      else if (String.Equals(extension, ".daml", StringComparison.CurrentCultureIgnoreCase))
      {
        return new DataAccessVsCodeGenerationService(modelItem, modelProject.Model, fileSuspender);
      }

      return null;
    }

    /// <summary>
    /// Remove ignores missing keys, but the subscription indexer throws if the project was never
    /// registered with a hierarchy. The subscription is switched off before its entry is removed.
    /// </summary>
    private void Current_OnProjectClosed(ModelProject modelProject)
    {
      this.loadedProjects.Remove(modelProject);
      this.generatedItems.Remove(modelProject);
      this.renamedObjectsMap.Remove(modelProject);

      this.modelSubscriptions[modelProject].Subscribe(modelProject.Model, false);
      this.modelSubscriptions[modelProject] = null;
      this.modelSubscriptions.Remove(modelProject);
    }

    /// <summary>
    /// Only projects registered with a ProjectItem are handled. IsProjectDirty is forced to true
    /// for the duration and restored in the finally block, even when the custom tool throws.
    /// </summary>
    private void Current_OnProjectSavedEvent(ModelProject modelProject)
    {
      ProjectItem modelItem;
      if (this.generatedItems.TryGetValue(modelProject, out modelItem))
      {
        bool savedProjectDirty = modelProject.IsProjectDirty;
        modelProject.IsProjectDirty = true;

        // Rename refactoring depends on a general option, but the custom tool below runs
        // regardless.
        if ((bool)Devart.Shell.ServiceManager.Options.GetValue("GeneralOptions", "RefactoringRenamedObjects"))
        {
          var renamedObjectModelIds = this.renamedObjectsMap[modelProject];
          try
          {
            // Nothing is refactored when no renames were recorded or the project asks to skip
            // refactoring.
            if (renamedObjectModelIds.Count > 0 && !modelProject.SkipRefactoring)
            {
              Solution solution = modelItem.DTE.Solution;
              var generatedItems = new List<ProjectItem>();

              // With no list of generated files, every child item of the model file is searched
              // for references.
              if (modelProject.Model.Settings.GeneratedFiles.Count == 0) //not generated. Refactor all objects in project
              {
                foreach (ProjectItem projectItem in modelItem.ProjectItems)
                {
                  generatedItems.Add(projectItem);
                }
              }
              else
              {
                // Listed files that FindProjectItem cannot resolve are skipped.
                foreach (var file in modelProject.Model.Settings.GeneratedFiles)
                {
                  var pi = solution.FindProjectItem(modelItem, file);
                  if (null != pi)
                  {
                    generatedItems.Add(pi);
                  }
                }
              }

              VsModelRefactoringHelper.Refactoring(generatedItems, ModelObjectsRefactoringConverterFactory.Instance.GetConverter(modelProject.Model).Convert(renamedObjectModelIds));
            }
          }
          catch
          {
            // Any exception during refactoring is reported to the error list instead of stopping
            // the save handler.
            ErrorList.AddModelEntry(modelProject.Model, "An error occurred when trying to refactor the renamed model objects. The renaming refactoring process must have failed.", Shell.ErrorCategory.Error);
          }
          finally
          {
            // The recorded renames are cleared even after a failure, so they are not replayed on
            // the next save.
            renamedObjectModelIds.Clear();
          }
        }

        try
        {
          // Running the custom tool regenerates code from the saved model. A COMException from it
          // is caught and ignored.
          modelItem.RunCustomTool();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
        }
        finally
        {
          modelProject.IsProjectDirty = savedProjectDirty;
        }
      }
    }

    private void Current_OnProjectLoaded(ModelProject modelProject)
    {
    }

    private void ChangingObjectEvent(object sender, RefactoringObjectEventEventArgs e)
    {
      // The sender is cast to VsModelProjectSyncService, the type that raises this event.
      List<RefactoringModelObject> list = this.renamedObjectsMap[((VsModelProjectSyncService)sender).ModelProject];
      // Entries are unique per model object and property name. The first event recorded for a pair
      // is kept, and later events for the same pair are ignored until the list is cleared on save.
      if (!list.Exists(delegate(RefactoringModelObject o)
      {
        return (o.ModelObject == e.RefactoringObject.ModelObject && o.PropertyName == e.RefactoringObject.PropertyName);
      }))
      {
        list.Add(e.RefactoringObject);
      }
    }

    /// <summary>
    /// Depth-first search that returns the first element of the given kind with a matching name, or
    /// null. Elements of that kind are compared by name but never searched inside, while other
    /// elements are descended into through GetMembers.
    /// </summary>
    private CodeElement FindElementByScope(CodeElements elements, vsCMElement scope, string name)
    {
      CodeElement result = null;
      if (elements != null)
      {
        foreach (CodeElement obj in elements)
        {
          if (obj.Kind == scope)
          {
            if (obj.Name == name)
            {
              result = obj;
              break;
            }
            continue;
          }

          CodeElement tempObj = this.FindElementByScope(GetMembers(obj), scope, name);
          if (tempObj != null)
          {
            result = tempObj;
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Works like FindElementByScope but skips import statements entirely, neither comparing them
    /// nor descending into them.
    /// </summary>
    private CodeElement FindElementByKind(CodeElements elements, vsCMElement kind, string name)
    {
      CodeElement result = null;
      if (elements != null)
      {
        foreach (CodeElement obj in elements)
        {
          if (obj.Kind != vsCMElement.vsCMElementImportStmt)
          {
            if (obj.Kind == kind)
            {
              if (obj.Name == name)
              {
                result = obj;
                break;
              }
              continue;
            }

            CodeElement tempObj = this.FindElementByKind(this.GetMembers(obj), kind, name);
            if (tempObj != null)
            {
              result = tempObj;
              break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Only namespaces and types yield children; any other element returns null, which ends
    /// recursion in the search helpers.
    /// </summary>
    private CodeElements GetMembers(CodeElement element)
    {
      CodeElements elements = null;
      if (element is CodeNamespace)
      {
        elements = (element as CodeNamespace).Members;
      }
      else if (element is CodeType)
      {
        elements = (element as CodeType).Members;
      }
      return elements;
    }
  }
}
