/*
 * Holds the fixed strings and numbers shared across the tool: file extensions and dialog filters
 * for each model format, help locations, template categories and template names, ORM display
 * names, and the Express edition entity limit with its two messages. Everything is a compile-time
 * const except the two messages, which are static readonly because String.Format has to run when
 * the type initializes. Several template names repeat across ORMs, so a name is only unique
 * together with its ORM.
 */
using EntityDeveloper;
using System;

namespace EntityDeveloper
{
  internal static class EntityDeveloperConstants
  {
    public const string EntityDeveloperFileName = "EntityDeveloper.exe";
    /// <summary>
    /// Extensions keep their leading dot, the same form Path.GetExtension returns. The two LINQ to
    /// SQL formats and the two Entity Framework formats each get their own extension (.lqml/.dbml,
    /// .edml/.edmx).
    /// </summary>
    public const string ModelSettingsExtension = ".edps";
    public const string DiagramSettingFileExtension = ".view";
    public const string TemplateFileExtension = ".tmpl";
    public const string QueryFileExtension = ".eqry";
    public const string LinqModelExtension = ".lqml";
    public const string MicrosoftLinqModelExtension = ".dbml";
    /// <summary>
    /// Filters use the two-part "label|pattern" form that file dialog Filter properties expect, and
    /// several can be joined with another "|" into one filter string. Keep the pattern part in step
    /// with the matching extension constant.
    /// </summary>
    public const string LinqModelFileFilter = "LINQ to SQL (*.lqml)|*.lqml";
    public const string MicrosoftLinqModelFileFilter = "Microsoft LINQ to SQL (*.dbml)|*.dbml";
    public const string EntityModelExtension = ".edml";
    public const string MicrosoftEntityModelExtension = ".edmx";
    /// <summary>
    /// EntityGenerator.BuildActionName returns this value, so renaming it changes the build action
    /// that generator reports.
    /// </summary>
    public const string EntityBuildActionName = "DevartEntityDeploy";
    public const string EntityModelFileFilter = "Devart Entity Framework (*.edml)|*.edml";
    public const string MicrosoftEntityModelFileFilter = "Microsoft Entity Framework (*.edmx)|*.edmx";
    public const string HibernateModelExtension = ".hbml";
    public const string HibernateModelFileFilter = "Devart NHibernate (*.hbml)|*.hbml";
    /// <summary>
    /// The .rlinq and .daml filters share the same label and differ only in their pattern, so the
    /// pattern is what tells them apart.
    /// </summary>
    public const string TelerikRLinqModelExtension = ".rlinq";
    public const string TelerikRLinqModelFileFilter = "Telerik Data Access (*.rlinq)|*.rlinq";
    public const string DataAccessModelExtension = ".daml";
    public const string DataAccessModelFileFilter = "Telerik Data Access (*.daml)|*.daml";
    public const string EntityDACModelExtension = ".enml";
    public const string EntityDACModelFileFilter = "EntityDAC (*.enml)|*.enml";
    public const string EFCoreModelExtension = ".efml";
    public const string EFCoreModelFileFilter = "Devart EF Core (*.efml)|*.efml";
    /// <summary>
    /// Three help locations: the first two use help-viewer protocols and the third is a plain web
    /// address.
    /// </summary>
    public const string HxHelpUrl = "ms-help://Devart.EntityDeveloper/EntityDeveloper/Overview.html";
    public const string HxHelpUrl2 = "ms-xhelp:///?method=f1&query=devart.entitydeveloper&product=vs&productversion=100&locale=en-us";
    public const string HelpUrl = "https://www.vendor.example/entitydeveloper/docs/";

    /// <summary>
    /// Category labels that group templates by layer. SharedTemplatesDirectory is a folder name,
    /// not a category.
    /// </summary>
    public const string TemplateCategoryDataAccess = "Data Access Layer";
    public const string TemplateCategoryDomain = "Domain Layer";
    public const string TemplateCategoryPresentation = "Presentation Layer";
    public const string SharedTemplatesDirectory = "Shared Templates";

    /// <summary>
    /// Display names of the built-in templates, grouped by ORM, with C# and Visual Basic pairs
    /// where both exist. A few have only a C# form, such as the MVC Bootstrap view and the fluent,
    /// loquacious and active-record mapping templates.
    /// </summary>
    public const string AspNetMvcControllerCs = "MVC Controller C#";
    public const string AspNetMvcControllerVb = "MVC Controller VB";
    public const string AspNetMvcViewCs = "MVC View C#";
    public const string AspNetMvcViewVb = "MVC View VB";
    public const string AspNetMvcViewBootstrapCs = "MVC View Bootstrap C#";
    public const string DataTransferObjectCs = "Data Transfer Object C#";
    public const string DataTransferObjectVb = "Data Transfer Object VB";
    public const string DataAnnotationsMetadataCs = "Data Annotations Metadata C#";
    public const string DataAnnotationsMetadataVb = "Data Annotations Metadata VB";
    public const string EmptyCsTemplateName = "Empty C#";
    public const string EmptyVbTemplateName = "Empty Visual Basic";
    public const string EntityCsTemplateName = "Entity C#";
    public const string EntityVbTemplateName = "Entity Visual Basic";
    public const string EntityPOCOCsTemplateName = "Entity POCO C#";
    public const string EntityPOCOVbTemplateName = "Entity POCO Visual Basic";
    public const string EntitySelfTrackingCsTemplateName = "Entity Self-Tracking C#";
    public const string EntitySelfTrackingVbTemplateName = "Entity Self-Tracking Visual Basic";
    public const string EntityDbContextCsTemplateName = "Entity DbContext C#";
    public const string EntityDbContextVbTemplateName = "Entity DbContext Visual Basic";
    /// <summary>
    /// The repository-and-unit-of-work names hold the same two strings for Entity Framework,
    /// LinqConnect, LINQ to SQL, NHibernate, Data Access and EF Core. Code that must tell them
    /// apart has to pair the name with the ORM.
    /// </summary>
    public const string EntityCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
    public const string EntityVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";
    public const string EntityCsWcfRiaDomainServiceTemplateName = "Entity WCF RIA Domain Service C#";
    public const string EntityVBWcfRiaDomainServiceTemplateName = "Entity WCF RIA Domain Service Visual Basic";
    public const string LinqConnectCsTemplateName = "LinqConnect C#";
    public const string LinqConnectVbTemplateName = "LinqConnect Visual Basic";
    public const string LinqConnectCsPOCOTemplateName = "LinqConnect POCO C#";
    public const string LinqConnectVbPOCOTemplateName = "LinqConnect POCO Visual Basic";
    public const string LinqConnectCsFluentMappingTemplateName = "LinqConnect Fluent Mapping C#";
    public const string LinqConnectCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
    public const string LinqConnectVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";
    public const string LinqConnectCsWcfRiaDomainServiceTemplateName = "LinqConnect WCF RIA Domain Service C#";
    public const string LinqConnectVBWcfRiaDomainServiceTemplateName = "LinqConnect WCF RIA Domain Service Visual Basic";
    public const string OldLinqConnectCsTemplateName = "LINQ C#";
    public const string OldLinqConnectVbTemplateName = "LINQ Visual Basic";
    public const string MsLinqCsTemplateName = "LINQ to SQL C#";
    public const string MsLinqVbTemplateName = "LINQ to SQL Visual Basic";
    public const string MsLinqCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
    public const string MsLinqVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";
    public const string MsLinqCsWindowsPhoneTemplateName = "LINQ to SQL C# for Windows Phone";
    public const string MsLinqVbWindowsPhoneTemplateName = "LINQ to SQL Visual Basic for Windows Phone";
    public const string MsLinqCsPOCOTemplateName = "LINQ to SQL POCO C#";
    public const string MsLinqVbPOCOTemplateName = "LINQ to SQL POCO Visual Basic";
    public const string MsLinqCsWcfRiaDomainServiceTemplateName = "LINQ to SQL WCF RIA Domain Service C#";
    public const string MsLinqVBWcfRiaDomainServiceTemplateName = "LINQ to SQL WCF RIA Domain Service Visual Basic";
    public const string HibernateCsTemplateName = "NHibernate C#";
    public const string HibernateVbTemplateName = "NHibernate Visual Basic";
    public const string HibernateFluentMappingCsTemplateName = "NHibernate FluentMapping C#";
    public const string HibernateLoquaciousMappingCsTemplateName = "NHibernate Loquacious C#";
    public const string HibernateActiveRecordCsTemplateName = "NHibernate ActiveRecord C#";
    public const string HibernateRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
    public const string HibernateRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";
    public const string DataAccessCsTemplateName = "Telerik Data Access C#";
    public const string DataAccessVbTemplateName = "Telerik Data Access Visual Basic";
    public const string DataAccessRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
    public const string DataAccessRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";
    public const string EFCoreCsTemplateName = "EF Core C#";
    public const string EFCoreVbTemplateName = "EF Core Visual Basic";
    public const string EFCoreRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
    public const string EFCoreRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";

    /// <summary>
    /// Display names for the seven ORMs. Some differ from the dialog-filter labels (for example
    /// OrmDataAccess has no vendor prefix while the filter labels do), so one cannot be used in
    /// place of the other.
    /// </summary>
    public const string OrmMsLinq = "LINQ to SQL";
    public const string OrmLinqConnect = "Devart LinqConnect";
    public const string OrmEntityFramework = "Entity Framework";
    public const string OrmEFCore = "EF Core";
    public const string OrmNHibernate = "NHibernate";
    public const string OrmEntityDAC = "EntityDAC";
    public const string OrmDataAccess = "Data Access";

    /// <summary>
    /// Entity cap for the Express edition. Both messages below format it in as {0}, so with 10 they
    /// read "allows maximum 10 entities".
    /// </summary>
    public const int ExpressMaxEntityCount = 10;

    public const string NewViewPrefix = "New";

    /// <summary>
    /// These are static readonly rather than const because String.Format is a runtime call, so each
    /// string is built once when the class is first used. Both messages cite the same entity limit.
    /// </summary>
    public static readonly string CantAddClassExpress = String.Format("Can't add the class. The Express Edition of Entity Developer allows maximum {0} entities in the model. To remove this limitation please purchase a commercial license for Entity Developer.", ExpressMaxEntityCount);
    public static readonly string CantAddMethodExpress = String.Format("Can't add the method. The Express Edition of Entity Developer allows maximum {0} entities in the model. To remove this limitation please purchase a commercial license for Entity Developer.", ExpressMaxEntityCount);
  }
}
