/*
 * Sets up the wizard for the Microsoft LINQ model kind by supplying its descriptor. After the base
 * settings, if the first active project reports itself as a Windows Phone application, the model
 * targets WindowsPhone7 and keeps the connection string out of app config.
 */
using System;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
    class MsLinqAddItemWizard: AddItemWizard
    {
      protected override ModelDescriptor GetModelDescriptor()
      {
        return EdConfiguration.GetMsLinqDescriptor();
      }

      protected override void SetModelSettings(ContextModel model, EnvDTE.DTE dte)
      {
          base.SetModelSettings(model, dte);

          EnvDTE.Project project = null;
          object[] projects = (object[])dte.ActiveSolutionProjects;
          if (projects.Length > 0)
          {
              project = (EnvDTE.Project)projects[0];
              // Any exception while reading or converting the property is swallowed, so projects
              // lacking it keep the base settings.
              try
              {
                  if (Convert.ToBoolean(project.Properties.Item("WindowsPhoneProject.IsWindowsPhoneApplication").Value))
                  {
                      model.Settings.TargetFramework = TargetFramework.WindowsPhone7;
                      model.Settings.ConnectionStringInAppConfig = false;
                  }
              }
              catch
              {
              }
          }
      }
    }
}
