using System;
using System.Collections;
using System.Reflection;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>
  /// The objects wizard: the connection, the object types chosen on its pages (with the lists of types
  /// read per user and for all users) and the generator that writes a wrapper class for each of them
  /// when the wizard finishes.
  /// </summary>
  internal class GeneratorOptions : DesignWizard
  {
    private readonly OracleConnection connection = new OracleConnection();
    private readonly SortedList listUser = new SortedList();
    private readonly SortedList listAll = new SortedList();
    private readonly OracleTypeWrapperGenerator info;
    private Type languageProviderType;
    /// <summary>The user and server the type lists were read with.</summary>
    internal string UserId;
    internal string Server;
    /// <summary>The type lists read from the server; cleared when the login changes.</summary>
    internal readonly TypeLists typesView;

    public GeneratorOptions()
    {
      providerName = "dotConnect for Oracle";
      info = new OracleTypeWrapperGenerator(this);
      info.ObjectTypes = new SortedList();
      typesView = new TypeLists(this);
    }

    public OracleConnection Connection
    {
      get { return connection; }
    }

    /// <summary>The chosen types, keyed "OWNER.TYPE".</summary>
    internal SortedList SelectedComplexTypes
    {
      get { return info.ObjectTypes; }
    }

    public OracleConnection Connect()
    {
      return connection;
    }

    public OracleTypeWrapperGenerator Get_Info()
    {
      return info;
    }

    public SortedList getListUser()
    {
      return listUser;
    }

    public SortedList getListAll()
    {
      return listAll;
    }

    /// <summary>The Oxygene code provider where its assembly is loaded, else typeof(object).</summary>
    public Type LanguageProviderType
    {
      get
      {
        if (languageProviderType == null)
        {
          languageProviderType = typeof(object);
          foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            if (assembly.GetName().Name == "RemObjects.Oxygene.CodeModel")
              languageProviderType = assembly.GetType("RemObjects.Oxygene.CodeDom.OxygeneCodeProvider") ?? typeof(object);
        }
        return languageProviderType;
      }
    }

    protected override WizardPageBase AddPages(ArrayList pages)
    {
      Parent = new ObjectsWizardForm();
      pages.Add(new WelcomePage(this));
      pages.Add(new ConnectionPage(this));
      pages.Add(new ObjectSelectionPage(this));
      return (WizardPageBase)pages[0];
    }

    /// <summary>Writes the wrapper classes into the designed document's project, in its language.</summary>
    public override void Finish()
    {
      EnvDTE.Project project = (EnvDTE.Project)((IServiceProvider)Project).GetService(typeof(EnvDTE.Project));
      info.Connection = connection;
      info.DesignerHost = DesignerHost;
      info.Language = Project.Language == DotNetLanguage.Unknown ? DotNetLanguage.CSharp : Project.Language;
      try
      {
        info.GenerateClasses(project);
      }
      catch (Exception ex)
      {
        ShowErrorMessage(ex.Message);
        return;
      }
      base.Finish();
    }

    internal sealed class TypeLists
    {
      private readonly GeneratorOptions owner;

      internal TypeLists(GeneratorOptions owner)
      {
        this.owner = owner;
      }

      public void Clear()
      {
        owner.listUser.Clear();
        owner.listAll.Clear();
      }
    }
  }
}
