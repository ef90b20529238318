/*
 * Generates source-code wrapper classes for Oracle object types and adds the files to an IDE
 * project. GenerateClasses walks the selected types in ObjectTypes, describes each one through the
 * connection, picks a CodeDOM provider from Language, settles the file name and namespace (asking
 * the user when a file already exists), writes one compile unit, and registers the file with the
 * project. Each compile unit holds a single class that implements ICustomOracleObject, with two
 * constructors, one method per routine found in the type's package,
 * FromOracleObject/ToOracleObject converters, an IsNull property and a field/property pair per
 * used attribute. The field caseSensitive is set per type in GenerateClasses and then read by
 * every naming helper. ObjectTypes is also consulted while generating, to decide whether a nested
 * type gets a generated class or a general wrapper.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using EnvDTE;
using VsInterfaces;
using CodeNamespace = System.CodeDom.CodeNamespace;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Wizards {
  /// <summary>
  /// Driven by settings: the caller fills Connection, ObjectTypes, naming and language options,
  /// then calls GenerateClasses once. All naming rules for fields, the null flag and members are
  /// repeated in several builders, so they must be changed together.
  /// </summary>
  internal class OracleTypeWrapperGenerator {

    #region Private fields

    /// <summary>
    /// Thrown as an ArgumentException by GetPackageRoutines when the described type lacks a schema
    /// or type name, because the dictionary query needs both.
    /// </summary>
    private const string EmptyNamesMessage = "Schema and objects names cannot be empty.";
    /// <summary>
    /// Formatted with the bare file name as {0}. In the prompt loop, Yes overwrites, No opens the
    /// rename dialog and re-checks the new name, and Cancel skips the type.
    /// </summary>
    private const string FileExistsMessage = "File {0} already exists in the project folder.\r\nPress 'Yes' to overwrite it.\r\nPress 'No' to rename OracleObject.\r\nPress 'Cancel' to exit wizard.";
    private const string WizardTitle = "dotConnect for Oracle Objects Wizard";

    /// <summary>
    /// Shared by every database step: describing types, deriving routine parameters and querying
    /// the argument dictionary. GenerateClasses opens it when it is not already open.
    /// </summary>
    private OracleConnection conn = null;
    /// <summary>
    /// Values are ObjectTypeInfo. Lookups index it with an OracleType's Name, so keys must match
    /// that form; a hit means the nested type gets a generated class name instead of a general
    /// wrapper.
    /// </summary>
    private SortedList toGenerateList = null;
    /// <summary>
    /// Read by ToIdentifier for letter casing and by the field-name rule, where any style other
    /// than TitleCase forces the "m" prefix.
    /// </summary>
    private NameCaseStyle nameCasing = NameCaseStyle.TitleCase;
    private bool skipUnderscores = true;
    private bool showSkipPrompts = false;
    private IDesignerHost designerHost = null;
    /// <summary>
    /// Chooses the CodeDOM provider, the file extension, how the namespace is composed, and whether
    /// routine method names are compared ignoring case.
    /// </summary>
    private DotNetLanguage language;
    private bool useNullableTypes = false;
    /// <summary>
    /// Composed inside the prompt loop for every class. For C# it is Namespace plus class, because
    /// the C# branch already folds the root namespace into Namespace. For the other languages the
    /// root namespace is prefixed, e.g. root "App", Namespace "Data", class "Emp" gives
    /// "App.Data.Emp".
    /// </summary>
    private string objectNamespace;
    /// <summary>
    /// True only for C#. It selects the null-flag field name ("isNull" or "mIsNull"), whether field
    /// names start upper-case and get the "m" prefix, and whether MakeFileName compares names
    /// ignoring case.
    /// </summary>
    private bool caseSensitive = false;
    private GeneratorOptions options;
    /// <summary>
    /// Emitted as the name of the single CodeNamespace. GenerateClasses may rewrite it per type,
    /// and the change persists for later types in the same run.
    /// </summary>
    private string nameSpace = "";

    #endregion

    #region Properties

    public OracleConnection Connection {
      get { return conn; }
      set { conn = value; }
    }

    public SortedList ObjectTypes {
      get { return toGenerateList; }
      set { toGenerateList = value; }
    }

    public string Namespace {
      get { return nameSpace; }
      set { nameSpace = value; }
    }

    public NameCaseStyle NameCasing {
      get { return nameCasing; }
      set { nameCasing = value; }
    }

    public bool SkipUnderscores {
      get { return skipUnderscores; }
      set { skipUnderscores = value; }
    }

    public bool UseNullableTypes {
      get { return useNullableTypes; }
      set { useNullableTypes = value; }
    }

    public bool ShowSkipPrompts {
      get { return showSkipPrompts; }
      set { showSkipPrompts = value; }
    }

    public IDesignerHost DesignerHost {
      get { return designerHost; }
      set { designerHost = value; }
    }

    public DotNetLanguage Language {
      get { return language; }
      set { language = value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// options supplies LanguageProviderType, which is used only by the third language branch to
    /// create its CodeDOM provider.
    /// </summary>
    public OracleTypeWrapperGenerator(GeneratorOptions options) {
      this.options = options;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Connection and ObjectTypes must be set first. Each selected type runs the same pipeline:
    /// describe, skip if not an object, choose the provider, resolve file and name, generate,
    /// write, add to the project. A describe failure answered with No throws and ends the whole
    /// run; files already written for earlier types stay on disk.
    /// </summary>
    public void GenerateClasses(Project currentProject) {
      if (conn.State != ConnectionState.Open)
        conn.Open();

      CodeDomProvider codeDomProvider = null;
      string rootNamespace;
      try {
        // Any failure reading the project property leaves rootNamespace null, so the namespace
        // rules below then treat the root namespace as missing.
        rootNamespace = (string)currentProject.Properties.Item("RootNamespace").Value;
      }
      catch {
        rootNamespace = null;
      }
      // Collects class names across the whole run, so two types whose brief names map to the same
      // identifier get "Address" and "Address1".
      ArrayList types = new ArrayList();
      foreach (DictionaryEntry entry in ObjectTypes) {
        ObjectTypeInfo element = (ObjectTypeInfo)entry.Value;
        // ToIdentifier with an upper first letter gives the class name, e.g. brief name "EMP_ADDR"
        // with TitleCase and SkipUnderscores gives "EmpAddr". MakeFileName then adds a numeric
        // suffix on a clash and records the result in types.
        string className = MakeFileName(types, ToIdentifier(element.BriefName, true));
        OracleType type = null;
        try {
          // The name passed is element.ToString(). Any exception from describing the type is
          // caught, and the user chooses between skipping the type and aborting.
          type = OracleType.GetObjectType(element.ToString(), conn);
        }
        catch {
          if (MessageBox.Show(
                String.Format("Failed to describe oracle type {0}.\nDo you want to skip it and continue?", element.ToString()),
                WizardTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            continue;
          else
            throw new Exception("Oracle type wrapper class generation failed.");
        }
        // Only types that describe as Object get a class; collection types and others are passed
        // over silently.
        if (type.DbType != OracleDbType.Object)
          continue;
        // The provider and casing rules are chosen again for every type, although Language does
        // not change during the loop.
        if (Language == DotNetLanguage.CSharp) {
          caseSensitive = true;
          codeDomProvider = new CSharpCodeProvider();
          // C# source has to state its namespace in full, so an empty Namespace falls back to the
          // project's root namespace. VB and the third language branch instead clear a Namespace
          // equal to the root, because their composed name prefixes the root itself.
          if (Utils.IsEmpty(Namespace))
            Namespace = rootNamespace;
        }
        else if (Language == DotNetLanguage.VisualBasic) {
          caseSensitive = false;
          codeDomProvider = new VBCodeProvider();
          if (Namespace == rootNamespace)
            Namespace = "";
        }
        else if (Language == DotNetLanguage.Oxygene) {
          caseSensitive = false;
          Type providerType = options.LanguageProviderType;
          // The provider type stays typeof(object) until its assembly is loaded. The Assembly.Load
          // call is done for that effect, and the type is then taken from the loaded assembly.
          if (providerType == typeof(object))
            providerType = Assembly.Load("RemObjects.Oxygene.CodeModel").GetType("RemObjects.Oxygene.CodeDom.OxygeneCodeProvider");
          // Activator.CreateInstance needs a public parameterless constructor on the provider type
          // and throws if it has none.
          codeDomProvider = (CodeDomProvider)Activator.CreateInstance(providerType);
          if (Namespace == rootNamespace)
            Namespace = "";
        }
        else
          throw new Exception("Language is not supported.");

        string filename;
        // True means the class will be written. Only a Cancel answer sets it to false, which then
        // skips the type with a message.
        bool skeepClass = true;
        CodeGeneratorOptions generatorOptions;

        bool needUpdate;
        // Repeats only while the chosen file exists and the user picked No. A renamed class is
        // checked against the disk again. If the rename dialog is closed without OK, the same name
        // comes back and the question is asked again.
        do {
          if (Language == DotNetLanguage.CSharp) {
            // Web site projects keep code under App_Code in the project's full path; other
            // projects get the file at the project root.
            if (ProjectIsWebSite(currentProject))
              filename = Path.Combine(Path.Combine((string)currentProject.Properties.Item("FullPath").Value, "App_Code"), className + ".cs");
            else
              filename = Path.Combine((string)currentProject.Properties.Item("FullPath").Value, className + ".cs");
            objectNamespace = "";
            if (!Utils.IsEmpty(Namespace))
              objectNamespace = objectNamespace + Namespace + ".";
            objectNamespace += className;
          }
          else if (Language == DotNetLanguage.VisualBasic) {
            if (ProjectIsWebSite(currentProject))
              filename = Path.Combine(Path.Combine((string)currentProject.Properties.Item("FullPath").Value, "App_Code"), className + ".vb");
            else
              filename = Path.Combine((string)currentProject.Properties.Item("FullPath").Value, className + ".vb");
            objectNamespace = "";
            if (!Utils.IsEmpty(rootNamespace))
              objectNamespace = rootNamespace + ".";
            if (!Utils.IsEmpty(Namespace))
              objectNamespace = objectNamespace + Namespace + ".";
            objectNamespace += className;
          }
          else if (Language == DotNetLanguage.Oxygene) {
            Type providerType = options.LanguageProviderType;
            if (providerType == typeof(object))
              providerType = Assembly.Load("RemObjects.Oxygene.CodeModel").GetType("RemObjects.Oxygene.CodeDom.OxygeneCodeProvider");
            codeDomProvider = (CodeDomProvider)Activator.CreateInstance(providerType);
            if (ProjectIsWebSite(currentProject))
              filename = Path.Combine(Path.Combine((string)currentProject.Properties.Item("FullPath").Value, "App_Code"), className + ".pas");
            else
              filename = Path.Combine((string)currentProject.Properties.Item("FullPath").Value, className + ".pas");
            objectNamespace = "";
            if (!Utils.IsEmpty(rootNamespace))
              objectNamespace = rootNamespace + ".";
            if (!Utils.IsEmpty(Namespace))
              objectNamespace = objectNamespace + Namespace + ".";
            objectNamespace += className;
          }
          else
            throw new Exception("Language is not supported.");

          // needUpdate first means "file exists". Each answer below then decides whether the loop
          // runs again.
          needUpdate = File.Exists(filename);
          if (needUpdate) {
            DialogResult dr = MessageBox.Show(
              String.Format(FileExistsMessage, Path.GetFileName(filename)), "dotConnect for Oracle",
              MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            switch (dr) {
              case DialogResult.Yes: {
                  needUpdate = false;
                  break;
                }
              case DialogResult.No: {
                  // The dialog starts with the current class name. The accepted name replaces
                  // className as it stands, and the next pass rebuilds the file name and namespace
                  // from it.
                  SelectForm frm = new SelectForm("OracleObject", currentProject.Name);
                  frm.OriginalName = className;
                  frm.CurrentName = className;
                  if (frm.ShowDialog() != DialogResult.OK)
                    break;
                  className = frm.CurrentName;
                  break;
                }
              case DialogResult.Cancel: {
                  skeepClass = false;
                  needUpdate = false;
                  break;
                }
            }
          }
        }
        while (needUpdate);

        if (!skeepClass)
          MessageBox.Show(String.Format("Generating class for {0} is skipped.", element.ToString()));
        else {
          // Blank lines between members and a two-space indent are applied to every generated file
          // regardless of language.
          generatorOptions = new CodeGeneratorOptions();
          generatorOptions.BlankLinesBetweenMembers = true;
          generatorOptions.IndentString = "  ";

          // Creates App_Code when a web site project does not have it yet; nothing happens if the
          // directory already exists.
          Directory.CreateDirectory(Path.GetDirectoryName(filename));
          // A new StreamWriter truncates an existing file, which is how the "Yes, overwrite"
          // answer takes effect.
          StreamWriter sw = new StreamWriter(filename);
          // The finally block flushes and closes the writer even if generation throws. The
          // exception still propagates, so AddClassToProject is not reached for that type and the
          // run ends.
          try {
            codeDomProvider.GenerateCodeFromCompileUnit
              (GenerateCompileUnit(type, element, className), sw, generatorOptions);
          }
          finally {
            sw.Flush();
            sw.Close();
          }

          // Runs only after the file has been written and closed, since the project adds it from
          // disk.
          AddClassToProject(currentProject, filename);
        }
      }
    }

    /// <summary>
    /// Returns name, or name plus the first free counter, and records the result in types. Every
    /// candidate is built from the original name, not the last one tried. Example with
    /// caseSensitive false and types {"Emp","Emp1"}: "emp" clashes with "Emp", "emp1" clashes with
    /// "Emp1", and "emp2" is returned and added.
    /// </summary>
    private string MakeFileName(ArrayList types, string name) {
      string result = name;
      int index = 1;
      while (true) {
        bool find = false;
        for (int i = 0; i < types.Count; i++) {
          if (String.Compare((string)types[i], result, !caseSensitive) == 0) {
            find = true;
            break;
          }
        }
        if (!find) {
          types.Add(result);
          return result;
        }

        result = name + (index++).ToString();
      }
    }

    /// <summary>
    /// Compares the project's Kind against a fixed GUID, ignoring case under the invariant culture.
    /// The result drives the App_Code paths in both GenerateClasses and AddClassToProject.
    /// </summary>
    private bool ProjectIsWebSite(Project project) {
      return String.Compare(project.Kind, "{E24C65DC-7377-472b-9ABA-BC803B73C61A}", true,
        CultureInfo.InvariantCulture) == 0;
    }

    /// <summary>
    /// Web site projects find the top-level App_Code folder (creating it if absent) and add the
    /// file to that folder's collection. Other projects add the file at the root and add references
    /// to the two data assemblies through the VSProject object. In both cases the file is then
    /// opened in code view and activated.
    /// </summary>
    private void AddClassToProject(Project project, string filename) {
      EnvDTE.ProjectItem item;
      if (ProjectIsWebSite(project)) {
        VsInterfaces.IWebSiteObject websiteObject = project.Object as VsInterfaces.IWebSiteObject;
        if (websiteObject == null)
          throw new ApplicationException("Expected project to be a VsWebSite.");
        ProjectItem appCodeFolder = null;
        // Automation collections are indexed from 1, hence the loop from 1 through Count. The
        // folder name is compared ignoring case.
        for (int i = 1; i <= websiteObject.ProjectItems.Count; i++) {
          VsInterfaces.IProjectItem folder = websiteObject.ProjectItems.Item(i);
          if (String.Compare(folder.ProjectItem.Name, "App_Code", true) == 0) {
            appCodeFolder = folder.ProjectItem;
            break;
          }
        }
        if (appCodeFolder == null)
          appCodeFolder = websiteObject.ProjectItems.AddFolder("App_Code");
        item = appCodeFolder.Collection.AddFromFile(filename);
      }
      else {
        // The cast of project.Object to VSProject throws an InvalidCastException for project
        // objects of another kind.
        item = project.ProjectItems.AddFromFile(filename);
        ((VSLangProj.VSProject)project.Object).References.Add("Devart.Data");
        ((VSLangProj.VSProject)project.Object).References.Add("Devart.Data.Oracle");
      }
      item.Open(EnvDTE.Constants.vsViewKindCode).Activate();
    }

    /// <summary>
    /// Lists the System assembly and the two data assemblies as referenced, then adds one namespace
    /// holding the single generated class.
    /// </summary>
    private CodeCompileUnit GenerateCompileUnit(OracleType type, ObjectTypeInfo el,
      string className) {
      CodeCompileUnit cu = new CodeCompileUnit();
      cu.ReferencedAssemblies.Add("System");
      cu.ReferencedAssemblies.Add("Devart.Data");
      cu.ReferencedAssemblies.Add("Devart.Data.Oracle");

      cu.Namespaces.Add(AddNameSpace(type, el, className));

      return cu;
    }

    /// <summary>
    /// Uses the nameSpace field as GenerateClasses left it. The imports let the generated code name
    /// Oracle types, DBNull and Convert without qualification.
    /// </summary>
    private CodeNamespace AddNameSpace(OracleType type, ObjectTypeInfo el, string className) {
      CodeNamespace nmSpace = new CodeNamespace();
      nmSpace.Name = nameSpace;

      nmSpace.Imports.Add(new CodeNamespaceImport("System"));
      nmSpace.Imports.Add(new CodeNamespaceImport("System.Data"));
      nmSpace.Imports.Add(new CodeNamespaceImport("Devart.Data.Oracle"));

      nmSpace.Types.Add(AddClass(type, el, className));

      return nmSpace;
    }

    /// <summary>
    /// Member order in the output: the parameterless constructor, the constructor from
    /// OracleObject, one method per package routine, FromOracleObject, ToOracleObject, the null
    /// flag and IsNull, then a field/property pair per used attribute. ICustomOracleObject is
    /// listed as a base type, so the converters must match its members.
    /// </summary>
    private CodeTypeDeclaration AddClass(OracleType type, ObjectTypeInfo el, string className) {
      CodeTypeDeclaration newClass = new CodeTypeDeclaration();
      newClass.IsClass = true;
      newClass.Name = className;
      newClass.BaseTypes.Add(typeof(ICustomOracleObject));

      newClass.Members.Add(AddSimpleConstructor());
      newClass.Members.Add(AddCustomConstructor(type, el));

      FillMethods(newClass.Members, type, el, className);

      newClass.Members.Add(AddFromObjectMethod(type, el));
      newClass.Members.Add(AddToObjectMethod(type, el));

      // Case-insensitive languages cannot hold a field and a property that differ only in case, so
      // they get "mIsNull". The same choice is repeated in both converters and the custom
      // constructor, which reference the field by this name.
      string isNullString;
      if (caseSensitive)
        isNullString = "isNull";
      else
        isNullString = "mIsNull";

      newClass.Members.Add(new CodeMemberField(typeof(bool), isNullString));
      CodeMemberProperty isNull = new CodeMemberProperty();
      isNull.Name = "IsNull";
      isNull.Type = new CodeTypeReference(typeof(bool));
      isNull.Attributes = MemberAttributes.Final | MemberAttributes.Public;
      isNull.GetStatements.Add(new CodeMethodReturnStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString)));
      isNull.SetStatements.Add(new CodeAssignStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
        new CodePropertySetValueReferenceExpression()));
      newClass.Members.Add(isNull);

      ArrayList properties = new ArrayList();
      ArrayList fields = new ArrayList();

      // Names are computed and reserved for every attribute, used or not, so an unused attribute
      // can still push a suffix onto a later one.
      for (int i = 0; i < type.Attributes.Count; i++) {
        OracleAttribute attribute = type.Attributes[i];
        string nameProperty = ToIdentifier(attribute.Name, true);
        // In C# with TitleCase the field keeps a lower first letter: "EMP_NAME" becomes property
        // "EmpName" and field "empName". In every other case the field starts upper-case and gets
        // "m", e.g. "mEmpName".
        string nameField = ToIdentifier(attribute.Name, !caseSensitive);
        if (!caseSensitive || NameCasing != NameCaseStyle.TitleCase)
          nameField = "m" + nameField;
        // An attribute with no usable identifier characters falls back to "Property"/"field"; the
        // dedup step below then numbers any repeats.
        if (nameProperty == string.Empty || nameField == string.Empty) {
          nameProperty = "Property";
          nameField = "field";
        }
        else {
          // A member cannot share its enclosing class's name in C#, so a clash gets a "Property"
          // or "Field" suffix.
          if (nameProperty == className)
            nameProperty += "Property";
          if (nameField == className)
            nameField += "Field";
        }

        // Properties and fields are kept unique in separate lists; fields compare ignoring case
        // when the language is case-insensitive.
        nameProperty = MakeFileName(properties, nameProperty);
        nameField = MakeFileName(fields, nameField);

        // Only attributes accepted by IsAttributeUsed get a field and property; the converters and
        // constructor apply the same filter.
        if (IsAttributeUsed(el, attribute)) {
          newClass.Members.Add(AddFieldDeclaration(nameField, attribute));
          newClass.Members.Add(AddProperty(nameProperty, nameField, attribute));
        }
      }

      return newClass;
    }

    /// <summary>
    /// No Attributes are set, so the field keeps the CodeDOM default member access, which is
    /// private. Its type comes from GetTypeReference and matches the property's type.
    /// </summary>
    private CodeMemberField AddFieldDeclaration(string fieldName, OracleAttribute attribute) {
      CodeMemberField memb = new CodeMemberField {
        Name = fieldName,
        Type = GetTypeReference(attribute.DbType, attribute.ObjectType, UseNullableTypes, false)
      };

      return memb;
    }

    /// <summary>
    /// A public, non-virtual property that reads and writes the backing field. Computing
    /// OriginalType runs ToClrType on the attribute's DbType, so an unmapped type throws
    /// NotSupportedException here even when the property uses a generated class type.
    /// </summary>
    private CodeMemberProperty AddProperty(string propertyName, string fieldName,
      OracleAttribute attribute) {
      CodeMemberProperty memb = new CodeMemberProperty {
        Name = propertyName,
        Type = GetTypeReference(attribute.DbType, attribute.ObjectType, UseNullableTypes, false),
        Attributes = MemberAttributes.Final | MemberAttributes.Public,
      };
      memb.UserData.Add("OriginalName", attribute.Name);
      memb.UserData.Add("OriginalType", ToClrType(attribute.DbType, UseNullableTypes, false));

      memb.GetStatements.Add(new CodeMethodReturnStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName)));

      memb.SetStatements.Add(new CodeAssignStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fieldName),
        new CodePropertySetValueReferenceExpression()));

      return memb;
    }

    /// <summary>
    /// When the object type is one of the selected types, the reference is the identifier of its
    /// brief name. Otherwise it is the CLR type from ToClrType, which for Object, Array and Table
    /// is the general OracleObject, OracleArray or OracleTable wrapper.
    /// </summary>
    private CodeTypeReference GetTypeReference(OracleDbType dbType, OracleType objectType,
      bool nullable, bool array) {
      if (objectType != null) {
        ObjectTypeInfo el = (ObjectTypeInfo)ObjectTypes[objectType.Name];
        if (el != null) {
          return new CodeTypeReference(ToIdentifier(el.BriefName, true));
        }
      }
      return new CodeTypeReference(ToClrType(dbType, nullable, array));
    }

    /// <summary>
    /// The generated method sets the null flag from oraObject.IsNull and returns early when it is
    /// set. Otherwise it reads each used attribute by its database name, stores the type's default
    /// on DBNull, and converts or wraps the value. attributeValue is declared whenever the type has
    /// any attribute at all.
    /// </summary>
    private CodeMemberMethod AddFromObjectMethod(OracleType type, ObjectTypeInfo el) {
      CodeMemberMethod method = new CodeMemberMethod();
      method.ImplementationTypes.Add(new CodeTypeReference("ICustomOracleObject"));
      method.Name = "FromOracleObject";
      method.Attributes = MemberAttributes.Final | MemberAttributes.Public;
      CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(
        typeof(NativeOracleObject), "oraObject");
      param.Direction = FieldDirection.In;
      method.Parameters.Add(param);

      string isNullString;
      if (caseSensitive)
        isNullString = "isNull";
      else
        isNullString = "mIsNull";

      // Generate this.isNull = oraObject.IsNull;
      method.Statements.Add(new CodeAssignStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
        new CodePropertyReferenceExpression(
          new CodeArgumentReferenceExpression("oraObject"),
          "IsNull")));
      // Generate check if object value is null
      method.Statements.Add(new CodeConditionStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
        new CodeMethodReturnStatement()));

      if (type.Attributes.Count > 0) {
        // Generate attributeValue variable
        method.Statements.Add(new CodeVariableDeclarationStatement(
          new CodeTypeReference(typeof(object)), "attributeValue"));
      }

      for (int i = 0; i < type.Attributes.Count; i++) {
        OracleAttribute attribute = type.Attributes[i];
        if (IsAttributeUsed(el, attribute)) {
          string nameProperty = ToIdentifier(attribute.Name, true);
          // The field name must be built exactly as in AddClass, because the generated assignments
          // refer to the field AddClass declared by that name.
          string nameField = ToIdentifier(attribute.Name, !caseSensitive);
          if (!caseSensitive || NameCasing != NameCaseStyle.TitleCase)
            nameField = "m" + nameField;

          // Create temporary names for field and property
          int unnamedFieldIndex = 0;
          if (nameProperty == string.Empty || nameField == string.Empty) {
            nameProperty = "Property" + (++unnamedFieldIndex);
            nameField = "Field" + unnamedFieldIndex;
          }
          // Used only to pick the DBNull default through GetDefaultValue.
          System.Type underlyingType = ToClrType(attribute.DbType, UseNullableTypes, false);

          // Generate attributeValue = oraObject[AttributePhysicalName];
          method.Statements.Add(new CodeAssignStatement(
              new CodeVariableReferenceExpression("attributeValue"),
              new CodeIndexerExpression(
                new CodeArgumentReferenceExpression("oraObject"),
                new CodePrimitiveExpression(attribute.Name))));
          // Generate if attributeValue is DBNull.Value
          CodeConditionStatement cond = new CodeConditionStatement(new CodeBinaryOperatorExpression(
              new CodeVariableReferenceExpression("attributeValue"),
              CodeBinaryOperatorType.IdentityEquality,
              new CodePropertyReferenceExpression(
                  new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
              new CodeAssignStatement(
                  new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                  GetDefaultValue(underlyingType)));
          method.Statements.Add(cond);
          // Generate attribute assignment
          CodeStatementCollection elseBlock = cond.FalseStatements;
          // Scalar attributes, plus Ref and Xml even when they carry an object type, are assigned
          // from the value itself; every other object-typed attribute goes through a wrapper.
          if (attribute.ObjectType == null || attribute.DbType == OracleDbType.Ref ||
              attribute.DbType == OracleDbType.Xml) {
            // Generate this.MyProperty = (type)attributeValue;
            System.Type expectedType = ToClrType(attribute.DbType, UseNullableTypes, false);
            // Numeric targets use a Convert call, which accepts any IConvertible boxed value,
            // where an unboxing cast needs the exact boxed type. Example: Number without nullable
            // types maps to decimal and emits Convert.ToDecimal(attributeValue), while VarChar
            // maps to string and emits (string)attributeValue.
            string conversionMethod = GetConvertMethodName(expectedType);
            CodeExpression ve = new CodeVariableReferenceExpression(
              "attributeValue");
            CodeExpression cast = String.IsNullOrEmpty(conversionMethod) ?
              (CodeExpression)new CodeCastExpression(expectedType, ve) :
              new CodeMethodInvokeExpression(null, conversionMethod, ve);

            elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(), nameField), cast));
          }
          else {
            // typeName stays empty unless the nested type is among the selected types, in which
            // case it is that type's class identifier.
            ObjectTypeInfo elInner = (ObjectTypeInfo)ObjectTypes[attribute.ObjectType.Name];
            string typeName = string.Empty;
            if (elInner != null) {
              typeName = ToIdentifier(elInner.BriefName, true);
            }
            string wrapperClassName;
            string objectType;
            string restoreSupportInterface;
            string restoreMethod;
            // Array and Table values arrive as NativeOracleArray and are restored through
            // ICustomOracleArray.FromOracleArray; anything else is treated as a nested object.
            switch (attribute.DbType) {
              case OracleDbType.Array:
                wrapperClassName = "OracleArray";
                objectType = "NativeOracleArray";
                restoreSupportInterface = "ICustomOracleArray";
                restoreMethod = "FromOracleArray";
                break;
              case OracleDbType.Table:
                wrapperClassName = "OracleTable";
                objectType = "NativeOracleArray";
                restoreSupportInterface = "ICustomOracleArray";
                restoreMethod = "FromOracleArray";
                break;
              default:
                wrapperClassName = "OracleObject";
                objectType = "NativeOracleObject";
                restoreSupportInterface = "ICustomOracleObject";
                restoreMethod = "FromOracleObject";
                break;
            }
            // Without a generated class, the field's declared type is the general wrapper from
            // ToClrType. The code builds that wrapper from the native value's ObjectType and then
            // fills it through the interface cast.
            if (typeName == "") {
              elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                new CodeObjectCreateExpression(wrapperClassName,
                  new CodePropertyReferenceExpression(
                    new CodeCastExpression(objectType,
                      new CodeVariableReferenceExpression(
                        "attributeValue")),
                      "ObjectType"))));
              elseBlock.Add(
                new CodeMethodInvokeExpression(
                  new CodeMethodReferenceExpression(
                    new CodeCastExpression(restoreSupportInterface,
                      new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), nameField)), restoreMethod),
                  new CodeCastExpression(objectType,
                    new CodeVariableReferenceExpression("attributeValue"))));
            }
            else {
              // Generate this.MyProperty = new OracleSomeClass();
              // Generate this.MyProperty.FromOracleObject(oraObject["Attribute"]);
              elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                new CodeObjectCreateExpression(typeName, new CodeExpression[0])));
              // The interface cast calls FromOracleObject or FromOracleArray explicitly. The new
              // instance comes from the generated class's parameterless constructor, which
              // AddSimpleConstructor provides.
              elseBlock.Add(
                new CodeMethodInvokeExpression(
                  new CodeMethodReferenceExpression(new CodeCastExpression(restoreSupportInterface,
                    new CodeFieldReferenceExpression(
                      new CodeThisReferenceExpression(), nameField)), restoreMethod),
                  new CodeCastExpression(objectType,
                    new CodeVariableReferenceExpression("attributeValue"))));
            }
          }
        }
      }

      return method;
    }

    /// <summary>
    /// The generated method always builds a NativeOracleObject for the type name on the given
    /// connection and returns it unfilled when the null flag is set. Otherwise each used attribute
    /// is written into the indexer under its database name, and nested wrappers are converted with
    /// the same connection.
    /// </summary>
    private CodeMemberMethod AddToObjectMethod(OracleType type, ObjectTypeInfo el) {
      CodeMemberMethod method = new CodeMemberMethod();
      method.ImplementationTypes.Add(new CodeTypeReference("ICustomOracleObject"));
      method.Name = "ToOracleObject";
      method.ReturnType = new CodeTypeReference(typeof(NativeOracleObject));
      method.Attributes = MemberAttributes.Final | MemberAttributes.Public;
      CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(
        typeof(OracleConnection), "connection");
      param.Direction = FieldDirection.In;
      method.Parameters.Add(param);

      // Object is based on general structure, even object to serialize is null
      // Create oracleObject
      method.Statements.Add(new CodeVariableDeclarationStatement("NativeOracleObject",
          "oracleObjectOci"));
      // type.Name is emitted as a string literal, so the generated code is tied to the type's name
      // as it was described.
      method.Statements.Add(new CodeAssignStatement(
          new CodeVariableReferenceExpression("oracleObjectOci"),
          new CodeObjectCreateExpression("NativeOracleObject",
            new CodePrimitiveExpression(type.Name),
            new CodeArgumentReferenceExpression("connection"))));

      // if (isNull) return oracleObject;
      string isNullString;
      if (caseSensitive)
        isNullString = "isNull";
      else
        isNullString = "mIsNull";
      method.Statements.Add(
        new CodeConditionStatement(
          new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
          new CodeMethodReturnStatement(
            new CodeVariableReferenceExpression("oracleObjectOci"))));

      for (int i = 0; i < type.Attributes.Count; i++) {
        OracleAttribute attribute = type.Attributes[i];
        if (IsAttributeUsed(el, attribute)) {
          string nameProperty = ToIdentifier(attribute.Name, true);
          string nameField = ToIdentifier(attribute.Name, !caseSensitive);
          if (!caseSensitive || NameCasing != NameCaseStyle.TitleCase)
            nameField = "m" + nameField;

          // Create temporary names for field and property
          int unnamedFieldIndex = 0;
          if (nameProperty == string.Empty || nameField == string.Empty) {
            nameProperty = "Property" + (++unnamedFieldIndex);
            nameField = "Field" + unnamedFieldIndex;
          }
          System.Type underlyingType = ToClrType(attribute.DbType, UseNullableTypes, false);

          // Generate oracleObject[AttributePhysicalName] = this.myField;
          if (attribute.ObjectType == null || attribute.DbType == OracleDbType.Ref ||
            attribute.DbType == OracleDbType.Xml) {
            // Scalar, Ref and Xml fields are stored as they are, without the DBNull handling used
            // when reading.
            method.Statements.Add(new CodeAssignStatement(
                new CodeIndexerExpression(
                  new CodeVariableReferenceExpression(
                    "oracleObjectOci"),new CodePrimitiveExpression(attribute.Name)),
                  new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
                    nameField)));
          }
          else {
            string restoreSupportInterface;
            string restoreMethod;
            switch (attribute.DbType) {
              case OracleDbType.Array:
                restoreSupportInterface = "ICustomOracleArray";
                restoreMethod = "ToOracleArray";
                break;
              case OracleDbType.Table:
                restoreSupportInterface = "ICustomOracleArray";
                restoreMethod = "ToOracleArray";
                break;
              default:
                restoreSupportInterface = "ICustomOracleObject";
                restoreMethod = "ToOracleObject";
                break;
            }
            // A null nested field becomes a null attribute value. Otherwise the field is cast to
            // ICustomOracleArray or ICustomOracleObject and converted with the connection
            // argument.
            method.Statements.Add(new CodeConditionStatement(
              new CodeBinaryOperatorExpression(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
                  nameField), CodeBinaryOperatorType.IdentityEquality,
                new CodePrimitiveExpression(null)),
              new CodeStatement[] {
                new CodeAssignStatement(
                  new CodeIndexerExpression(
                    new CodeVariableReferenceExpression(
                      "oracleObjectOci"),new CodePrimitiveExpression(attribute.Name)),
                    new CodePrimitiveExpression(null)) },
              new CodeStatement[] {
                new CodeAssignStatement(
                  new CodeIndexerExpression(
                    new CodeVariableReferenceExpression(
                      "oracleObjectOci"),new CodePrimitiveExpression(attribute.Name)),
                  new CodeMethodInvokeExpression(
                    new CodeMethodReferenceExpression(
                      new CodeCastExpression(restoreSupportInterface,
                        new CodeFieldReferenceExpression(
                          new CodeThisReferenceExpression(), nameField)), restoreMethod),
                    new CodeArgumentReferenceExpression(
                      "connection"))) }));
          }
        }
      }
      // Return oracleObject
      method.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression(
        "oracleObjectOci")));

      return method;
    }

    /// <summary>
    /// Public and parameterless. The generated readers create nested generated classes through this
    /// constructor before filling them.
    /// </summary>
    private CodeConstructor AddSimpleConstructor() {
      CodeConstructor constructor = new CodeConstructor();
      constructor.Attributes = MemberAttributes.Public;
      return constructor;
    }

    /// <summary>
    /// Mirrors the FromOracleObject body, except the parameter is an OracleObject. A nested value
    /// without a generated class is stored as a cast copy of its Clone(); a generated one is
    /// passed, cast to its wrapper, to that class's constructor.
    /// </summary>
    private CodeConstructor AddCustomConstructor(OracleType type, ObjectTypeInfo el) {
      CodeConstructor constructor = new CodeConstructor();
      constructor.Attributes = MemberAttributes.Public;
      // Add construction parameter (instead of default parameter)
      CodeParameterDeclarationExpression param = new CodeParameterDeclarationExpression(
        typeof(OracleObject), "oraObject");
      param.Direction = FieldDirection.In;
      constructor.Parameters.Add(param);

      string isNullString;
      if (caseSensitive)
        isNullString = "isNull";
      else
        isNullString = "mIsNull";

      // Generate this.isNull = oraObject.IsNull;
      constructor.Statements.Add(new CodeAssignStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
        new CodePropertyReferenceExpression(
          new CodeArgumentReferenceExpression("oraObject"),
          "IsNull")));
      // Generate check if object value is null
      constructor.Statements.Add(new CodeConditionStatement(
        new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), isNullString),
        new CodeMethodReturnStatement()));

      if (type.Attributes.Count > 0) {
        // Generate attributeValue variable
        constructor.Statements.Add(new CodeVariableDeclarationStatement(
          new CodeTypeReference(typeof(object)), "attributeValue"));
      }

      for (int i = 0; i < type.Attributes.Count; i++) {
        OracleAttribute attribute = type.Attributes[i];
        if (IsAttributeUsed(el, attribute)) {
          string nameProperty = ToIdentifier(attribute.Name, true);
          string nameField = ToIdentifier(attribute.Name, !caseSensitive);
          if (!caseSensitive || NameCasing != NameCaseStyle.TitleCase)
            nameField = "m" + nameField;

          // Create temporary names for field and property
          int unnamedFieldIndex = 0;
          if (nameProperty == string.Empty || nameField == string.Empty) {
            nameProperty = "Property" + (++unnamedFieldIndex);
            nameField = "Field" + unnamedFieldIndex;
          }
          System.Type underlyingType = ToClrType(attribute.DbType, UseNullableTypes, false);

          // Generate attributeValue = oraObject[AttributePhysicalName];
          constructor.Statements.Add(new CodeAssignStatement(
              new CodeVariableReferenceExpression("attributeValue"),
              new CodeIndexerExpression(
                new CodeArgumentReferenceExpression("oraObject"),
                new CodePrimitiveExpression(attribute.Name))));
          // Generate if attributeValue is DBNull.Value
          CodeConditionStatement cond = new CodeConditionStatement(new CodeBinaryOperatorExpression(
              new CodeVariableReferenceExpression("attributeValue"),
              CodeBinaryOperatorType.IdentityEquality,
              new CodePropertyReferenceExpression(
                  new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
              new CodeAssignStatement(
                  new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                  GetDefaultValue(underlyingType)));
          constructor.Statements.Add(cond);
          // Generate attribute assignment
          CodeStatementCollection elseBlock = cond.FalseStatements;
          if (attribute.ObjectType == null || attribute.DbType == OracleDbType.Ref ||
              attribute.DbType == OracleDbType.Xml) {
            // Generate this.MyProperty = (type)attributeValue;
            System.Type expectedType = ToClrType(attribute.DbType, UseNullableTypes, false);
            string conversionMethod = GetConvertMethodName(expectedType);
            CodeExpression ve = new CodeVariableReferenceExpression(
              "attributeValue");
            CodeExpression cast = String.IsNullOrEmpty(conversionMethod) ?
              (CodeExpression)new CodeCastExpression(expectedType, ve) :
              new CodeMethodInvokeExpression(null, conversionMethod, ve);

            elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(), nameField), cast));
          }
          else {
            // The lookup by the nested type's Name decides between cloning the general wrapper and
            // constructing the generated class.
            ObjectTypeInfo elInner = (ObjectTypeInfo)ObjectTypes[attribute.ObjectType.Name];
            string typeName = string.Empty;
            if (elInner != null) {
              typeName = ToIdentifier(elInner.BriefName, true);
            }
            string wrapperClassName;
            switch (attribute.DbType) {
              case OracleDbType.Array:
                wrapperClassName = "OracleArray";
                break;
              case OracleDbType.Table:
                wrapperClassName = "OracleTable";
                break;
              default:
                wrapperClassName = "OracleObject";
                break;
            }
            if (typeName == "") {
              // Generate MyProperty = (OracleSomeClass)((OracleSomeClass)attributeValue).Clone()
              elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                new CodeCastExpression(wrapperClassName, new CodeMethodInvokeExpression(
                  new CodeCastExpression(wrapperClassName,
                    new CodeVariableReferenceExpression("attributeValue")), "Clone"))));
            }
            else {
              // Generate MyProperty = new OracleSomeClass(oraObject["Attribute"])
              elseBlock.Add(new CodeAssignStatement(
                new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), nameField),
                new CodeObjectCreateExpression(typeName, new CodeCastExpression(wrapperClassName,
                    new CodeVariableReferenceExpression("attributeValue")))));
            }
          }
        }
      }
      return constructor;
    }

    /// <summary>
    /// One OracleCommand in stored-procedure mode is reused: for each routine its text becomes
    /// "Type.Routine" and its parameters are derived. Overloads come in as "NAME:n". ToIdentifier
    /// stops at ':', so overloads share a base name and MakeName numbers them, e.g. "GET_NAME:1"
    /// and "GET_NAME:2" become "GetName" and "GetName1".
    /// </summary>
    private void FillMethods(CodeTypeMemberCollection coll, OracleType type, ObjectTypeInfo el,
      string className) {
      string[] routines = GetPackageRoutines(type);
      int unnamedMethodsIndex = 0;
      OracleCommand command = new OracleCommand("", conn);
      command.CommandType = CommandType.StoredProcedure;
      ArrayList methods = new ArrayList();
      foreach (string routine in routines) {
        string physicalName = OracleUtils.QuoteIfNeed(routine);
        command.CommandText = type.Name + "." + physicalName;
        try {
          // Clearing first stops parameters of the previous routine from remaining in the shared
          // command.
          command.Parameters.Clear();
          OracleCommandBuilder.DeriveParameters(command);
        }
        catch {
          if (MessageBox.Show(
                String.Format("Failed to describe stored procedure {0}.\nDo you want to skip it and continue?", command.CommandText),
                WizardTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            continue;
          else
            throw new Exception("Object wrapper class generation failed.");
        }
        string friendlyMethodName = ToIdentifier(routine, true);
        if (friendlyMethodName == String.Empty) {
          // The counter lives across the loop, so empty names give "Method1", "Method2" and so on
          // within one class.
          unnamedMethodsIndex++;
          friendlyMethodName = "Method" + unnamedMethodsIndex;
        }
        else if (friendlyMethodName == className)
          friendlyMethodName += "Method";

        // VB can't create method with same names in method and parameters but differ only
        // by letter's case (e.g. `name' and `Name'), so try to ignore letter's case there
        friendlyMethodName = MakeName(methods, friendlyMethodName, Language == DotNetLanguage.VisualBasic);

        // AddMethod reads the command's parameters right away, before the next pass clears them,
        // so this call must stay inside the loop body.
        coll.Add(AddMethod(friendlyMethodName, physicalName, command, type));
      }
    }

    // Note: Procedure or function
    private CodeMemberMethod AddMethod(string friendlyMethodName, string physicalName,
      OracleCommand call, OracleType type) {
      CodeMemberMethod method = new CodeMemberMethod();
      method.Name = friendlyMethodName;
      method.Attributes = MemberAttributes.Public | MemberAttributes.Final;

      // Find return parameter
      OracleParameter retValueParam = null;
      // Only the first ReturnValue parameter is used; a routine without one produces a void
      // method.
      foreach (OracleParameter parameter in call.Parameters)
        if (parameter.Direction == ParameterDirection.ReturnValue) {
          retValueParam = parameter;
          break;
        }
      // If function than set it's return type
      if (retValueParam != null) {
        method.ReturnType = GetParameterType(retValueParam, conn, UseNullableTypes);
      }

      // Add connection parameter
      CodeParameterDeclarationExpression param;
      // The connection is always parameter 0; the value-copy and copy-back loops below start at
      // index 1 for that reason.
      param = new CodeParameterDeclarationExpression("OracleConnection",
          "connection");
      method.Parameters.Add(param);

      // Add method parameters
      // already generated: connection parameter and 1 parameter for self
      int unnamedParametersIndex = 0;
      string paramName;
      foreach (OracleParameter parameter in call.Parameters) {
        if (parameter.Direction == ParameterDirection.ReturnValue)
          continue;
        // SELF is not exposed as an argument; the generated call passes this to ExecuteMethod
        // instead.
        if (parameter.ParameterName == "SELF")
          continue;

        // Counts only parameters that become arguments, so a nameless second argument becomes
        // "param2" even when the first one had a name.
        unnamedParametersIndex++;
        // Find parameter name
        paramName = ToIdentifier(parameter.ParameterName, false);
        if (paramName == string.Empty) {
          paramName = "param" + unnamedParametersIndex;
        }
        // Add parameter
        //Parameter type: another wrapper class or builtin type
        param = new CodeParameterDeclarationExpression(GetParameterType(parameter, conn, UseNullableTypes), paramName);
        param.UserData.Add("OriginalName", parameter.ParameterName);
        // The array flag from ArrayLength gives an array CLR type; the copy-back step reads this
        // type to pick the DBNull default.
        param.UserData.Add("OriginalType", ToClrType(parameter.OracleDbType, UseNullableTypes, parameter.ArrayLength > 0));
        // Set parameter direction
        switch (parameter.Direction) {
          case ParameterDirection.Input:
            param.Direction = FieldDirection.In;
            break;
          case ParameterDirection.InputOutput:
            param.Direction = FieldDirection.Ref;
            break;
          default: // Output || (handled previously) ReturnValue
            param.Direction = FieldDirection.Out;
            break;
        }
        method.Parameters.Add(param);
      }

      // Existing names for parameters can't match any generated code.
      string paramsName = "parameter";
      int index = 0;
      bool needUpdate;
      do {
        needUpdate = false;
        foreach (CodeParameterDeclarationExpression expr in method.Parameters) {
          if (String.Compare(expr.Name, paramsName, true,
              CultureInfo.InvariantCulture) == 0) {
            needUpdate = true;
            index++;
            paramsName = "parameter" + index.ToString();
          }
        }
      }
      while (needUpdate);

      string collectionName = "parameters";
      index = 0;
      do {
        needUpdate = false;
        foreach (CodeParameterDeclarationExpression expr in method.Parameters) {
          if (String.Compare(expr.Name, collectionName, true,
              CultureInfo.InvariantCulture) == 0) {
            needUpdate = true;
            index++;
            collectionName = "parameters" + index.ToString();
          }
        }
      }
      while (needUpdate);

      // Add Parameters
      // Do we need to add body of the method?
      if (call.Parameters.Count > 0) {
        // Add Parameters collection variable
        method.Statements.Add(new CodeVariableDeclarationStatement(
          "OracleParameterCollection", collectionName,
          new CodeObjectCreateExpression(typeof(Devart.Data.Oracle.OracleParameterCollection))));
        // Declare new oracle parameter variable
        method.Statements.Add(
          new CodeVariableDeclarationStatement("OracleParameter", paramsName));

        // ind walks method.Parameters alongside call.Parameters. Both loops skip SELF in the same
        // order. ReturnValue has no argument, so ind does not move for it, and an Output parameter
        // moves ind without copying a value. Reordering either loop breaks this pairing.
        int ind = 1; // skip the connection parameter
        foreach (OracleParameter parameter in call.Parameters) {
          if (parameter.ParameterName == "SELF")
            continue;

          // Create new parameter instance
          string oraType = parameter.OracleDbType.ToString();
          CodeStatement stat = new CodeAssignStatement(
            new CodeVariableReferenceExpression(paramsName),
            new CodeObjectCreateExpression("OracleParameter",
            new CodePrimitiveExpression(parameter.ParameterName.ToUpper(CultureInfo.InvariantCulture)),
            new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(
            typeof(OracleDbType)), oraType)));
          method.Statements.Add(stat);
          // Set parameter direction
          string direction = parameter.Direction.ToString();
          stat = new CodeAssignStatement(
            new CodePropertyReferenceExpression(
            new CodeVariableReferenceExpression(paramsName), "Direction"),
            new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(
            typeof(ParameterDirection)), direction));
          method.Statements.Add(stat);
          // Set parameter size
          if (parameter.Size != 0 && parameter.OracleDbType != OracleDbType.Number) {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "Size"),
              new CodePrimitiveExpression(parameter.Size));
            method.Statements.Add(stat);
          }
          // Set parameter precision
          if (parameter.Precision != 0) {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "Precision"),
              new CodePrimitiveExpression(parameter.Precision));
            method.Statements.Add(stat);
          }
          // Set parameter scale
          if (parameter.Scale != 0) {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "Scale"),
              new CodePrimitiveExpression(parameter.Scale));
            method.Statements.Add(stat);
          }
          // Set parameter type name
          if (parameter.ObjectTypeName != null) {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "ObjectTypeName"),
              new CodePrimitiveExpression(parameter.ObjectTypeName));
            method.Statements.Add(stat);
          }
          //Set parameter isnullable
          if (parameter.IsNullable) {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "IsNullable"),
              new CodePrimitiveExpression(parameter.IsNullable));
            method.Statements.Add(stat);
          }
          //Set parameter SourceColumn
          if (parameter.SourceColumn != "") {
            stat = new CodeAssignStatement(
              new CodePropertyReferenceExpression(
              new CodeVariableReferenceExpression(paramsName), "SourceColumn"),
              new CodePrimitiveExpression(parameter.SourceColumn));
            method.Statements.Add(stat);
          }

          // Set parameter value
          if (parameter.Direction != ParameterDirection.ReturnValue) {
            if (parameter.Direction != ParameterDirection.Output) {
              paramName = method.Parameters[ind].Name;
              // In nullable mode a value-type argument is Nullable<T>, so the generated code
              // stores its value or DBNull depending on HasValue. The test uses the non-nullable
              // CLR type, so arrays and reference types take the direct assignment.
              if (UseNullableTypes && ToClrType(parameter.OracleDbType, false,
                parameter.ArrayLength > 0).IsValueType) {
                CodeExpression condition = new CodePropertyReferenceExpression(
                  new CodeArgumentReferenceExpression(paramName), "HasValue");
                CodeExpression valueTo = new CodePropertyReferenceExpression(
                  new CodeVariableReferenceExpression(paramsName), "Value");
                CodeConditionStatement ifStat = new CodeConditionStatement();
                ifStat.Condition = condition;
                ifStat.TrueStatements.Add(new CodeAssignStatement(
                  valueTo, new CodeArgumentReferenceExpression(paramName)));
                ifStat.FalseStatements.Add(new CodeAssignStatement(valueTo,
                  new CodePropertyReferenceExpression(
                    new CodeTypeReferenceExpression(typeof(DBNull)), "Value")));
                method.Statements.Add(ifStat);
              }
              else {
                stat = new CodeAssignStatement(
                  new CodePropertyReferenceExpression(
                    new CodeVariableReferenceExpression(paramsName), "Value"),
                  new CodeArgumentReferenceExpression(paramName));
                method.Statements.Add(stat);
              }
            }
            ind++;
          }
          // Add parameter to Parameters collection
          CodeExpression paramColl = new CodeVariableReferenceExpression(collectionName);
          // Every non-SELF parameter is added, including the return value and out parameters,
          // which have no value set.
          CodeMethodInvokeExpression addMethod = new CodeMethodInvokeExpression(paramColl, "Add",
            new CodeVariableReferenceExpression(paramsName));
          method.Statements.Add(addMethod);
        }
      }

      // ExecuteMethod gets this, the connection, the type name and the routine name, plus the
      // parameter collection only when the body above declared it. With no derived parameters
      // there is no collection and the call takes four arguments.
      CodeExpression[] arguments = new CodeExpression[(call.Parameters.Count > 0) ? 5 : 4];
      arguments[0] = new CodeThisReferenceExpression();
      arguments[1] = new CodeVariableReferenceExpression("connection");
      arguments[2] = new CodePrimitiveExpression(type.Name);
      arguments[3] = new CodePrimitiveExpression(physicalName);
      if (call.Parameters.Count > 0) {
        arguments[4] = new CodeVariableReferenceExpression(collectionName);
      }
      CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression(
        null, "OracleObject.ExecuteMethod", arguments);
      method.Statements.Add(methodInvoke);

      // Copies each ref or out argument back from the collection entry named by its original
      // parameter name, skipping any named "Result" ignoring case. DBNull yields the default for
      // the stored OriginalType; anything else is cast to the argument's declared type.
      for (int i = 1; i < method.Parameters.Count; i++) {
        paramName = method.Parameters[i].Name;
        if (method.Parameters[i].Direction != FieldDirection.In &&
          String.Compare(method.Parameters[i].Name, "Result",
            true, CultureInfo.InvariantCulture) != 0) {
          CodeExpression paramValueExpr = new CodePropertyReferenceExpression(
            new CodeIndexerExpression(
              new CodeVariableReferenceExpression(collectionName),
              new CodePrimitiveExpression(method.Parameters[i].UserData["OriginalName"])),
            "Value");
          CodeExpression condition = new CodeBinaryOperatorExpression(
            paramValueExpr ,CodeBinaryOperatorType.IdentityEquality,
            new CodePropertyReferenceExpression(
              new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
          CodeConditionStatement ifStat = new CodeConditionStatement();
          ifStat.Condition = condition;
          ifStat.TrueStatements.Add(new CodeAssignStatement(
            new CodeArgumentReferenceExpression(paramName),
            GetDefaultValue((System.Type)method.Parameters[i].UserData["OriginalType"])));
          ifStat.FalseStatements.Add(new CodeAssignStatement(
            new CodeArgumentReferenceExpression(paramName),
            new CodeCastExpression(method.Parameters[i].Type, paramValueExpr)));

          method.Statements.Add(ifStat);
        }
      }

      // Create returnValue
      if (retValueParam != null) {
        CodeExpression paramValueExpr =  new CodePropertyReferenceExpression(
          new CodeIndexerExpression(
            new CodeVariableReferenceExpression(collectionName),
            new CodePrimitiveExpression("Result")),
          "Value");
        CodeExpression condition = new CodeBinaryOperatorExpression(paramValueExpr,
          CodeBinaryOperatorType.IdentityEquality, new CodePropertyReferenceExpression(
            new CodeTypeReferenceExpression(typeof(DBNull)), "Value"));
        CodeConditionStatement ifStat = new CodeConditionStatement();
        ifStat.Condition = condition;
        ifStat.TrueStatements.Add(
          new CodeMethodReturnStatement(GetDefaultValue(ToClrType(retValueParam.OracleDbType,
            UseNullableTypes, retValueParam.ArrayLength > 0))));
        ifStat.FalseStatements.Add(new CodeMethodReturnStatement(
          new CodeCastExpression(method.ReturnType, paramValueExpr)));

        method.Statements.Add(ifStat);
      }

      return method;
    }

    /// <summary>
    /// An empty AttributeList means every attribute is used. Otherwise the match is exact and
    /// case-sensitive against the name as QuoteIfNeed formats it, so list entries must be stored in
    /// that same form.
    /// </summary>
    private static bool IsAttributeUsed(ObjectTypeInfo element, OracleAttribute attribute) {
      string quotedName = OracleUtils.QuoteIfNeed(attribute.Name);
      bool Result = false;

      ArrayList list = element.AttributeList;
      if (list.Count == 0)
        return true;

      for (int i = 0; i < list.Count; i++)
        if ((string)list[i] == quotedName) {
          Result = true;
          break;
        }
      return Result;
    }

    /// <summary>
    /// In non-nullable mode, string gives "", decimal and TimeSpan give their Zero fields, int and
    /// long give 0, DateTime is built from 0 ticks and bool gives false. Every other type,
    /// including all types in nullable mode, arrays and wrappers, gets null.
    /// </summary>
    private CodeExpression GetDefaultValue(System.Type type) {
      if (type == typeof(string))
        return new CodePrimitiveExpression("");
      if ((type == typeof(decimal) || type == typeof(TimeSpan)) && !UseNullableTypes)
        return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(type), "Zero");
      if (type == typeof(int) && !UseNullableTypes)
        return new CodePrimitiveExpression(0);
      if (type == typeof(long) && !UseNullableTypes)
        return new CodePrimitiveExpression(0);
      if (type == typeof(DateTime) && !UseNullableTypes)
        return new CodeObjectCreateExpression(typeof(DateTime), new CodePrimitiveExpression(0));
      if (type == typeof(bool) && !UseNullableTypes)
        return new CodePrimitiveExpression(false);
      return new CodePrimitiveExpression(null);
    }

    /// <summary>
    /// Builds an identifier from ASCII letters and digits only. Underscores are dropped or kept
    /// according to SkipUnderscores, a leading digit is dropped, ':' ends the scan (which also cuts
    /// off routine overload suffixes), and all other characters are ignored. Under TitleCase a
    /// letter is upper-cased when it is the first character written and firstLetterUp is set, or
    /// when it directly follows an underscore. Example: "1ST_ROW" with firstLetterUp gives "StRow";
    /// "_ID" without it gives "Id".
    /// </summary>
    internal string ToIdentifier(string s, bool firstLetterUp) {
      if (s != null && s.Length > 0) {
        // The buffer is as long as the input because no character ever expands; charpos counts
        // what was actually written.
        char[] chars = new char[s.Length];
        int charpos = 0;
        int old_char_pos = 0;
        int last_underscore = -2;
        for (int i = 0; i < s.Length; i++) {
          if (s[i] == '_') {
            last_underscore = i;
            if (SkipUnderscores)
              continue;
            else {
              chars[charpos] = s[i];
              old_char_pos++;
            }
          }
          else if ((s[i] >= 'A' && s[i] <= 'Z') || (s[i] >= 'a' && s[i] <= 'z')) {
            switch (this.NameCasing) {
              case NameCaseStyle.TitleCase:
                if (((charpos == 0 || old_char_pos == i + 1) && firstLetterUp) ||
                  last_underscore == i - 1)
                  chars[charpos] = Char.ToUpper(s[i], CultureInfo.InvariantCulture);
                else
                  chars[charpos] = Char.ToLower(s[i], CultureInfo.InvariantCulture);
                break;
              case NameCaseStyle.LowerCase:
                chars[charpos] = Char.ToLower(s[i], CultureInfo.InvariantCulture);
                break;
              case NameCaseStyle.UpperCase:
                chars[charpos] = Char.ToUpper(s[i], CultureInfo.InvariantCulture);
                break;
              case NameCaseStyle.AsIs:
                chars[charpos] = s[i];
                break;
            }
          }
          else if (Char.IsDigit(s[i])) {
            if (charpos == 0 || old_char_pos == i + 1)
              continue;
            else
              chars[charpos] = s[i];
          }
          else if (s[i] == ':')  //':' is used for Synonyms
            break;
          else
            continue;

          charpos++;
        }
        // Can return an empty string when nothing qualifies, e.g. for an input of only digits or
        // symbols; every caller replaces an empty result with a generated name.
        return new string(chars, 0, charpos);
      }
      else
        return string.Empty;
    }

    /// <summary>
    /// Maps an Oracle type to the CLR type used for fields, arguments and defaults. Value types
    /// become Nullable&lt;T&gt; when nullable is set; Double maps to decimal and IntervalYM to
    /// long. Any unlisted type throws NotSupportedException. With array set, the element type is
    /// wrapped into its array type, e.g. VarChar gives string[] and nullable Integer gives int?[].
    /// </summary>
    internal static System.Type ToClrType(OracleDbType type, bool nullable, bool array) {
      System.Type Result;
      switch (type) {
        case OracleDbType.Char:
        case OracleDbType.Clob:
        case OracleDbType.Long:
        case OracleDbType.NChar:
        case OracleDbType.NClob:
        case OracleDbType.NVarChar:
        case OracleDbType.RowId:
        case OracleDbType.VarChar:
        case OracleDbType.Xml:
          Result = typeof(string);
          break;
        case OracleDbType.Integer:
          if (nullable)
            Result = typeof(Nullable<int>);
          else
            Result = typeof(int);
          break;
        case OracleDbType.Double:
        case OracleDbType.Number:
          if (nullable)
            Result = typeof(Nullable<decimal>);
          else
            Result = typeof(decimal);
          break;
        case OracleDbType.Date:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
          if (nullable)
            Result = typeof(Nullable<DateTime>);
          else
            Result = typeof(DateTime);
          break;
        case OracleDbType.BFile:
        case OracleDbType.Blob:
        case OracleDbType.LongRaw:
        case OracleDbType.Raw:
          Result = typeof(byte[]);
          break;
        case OracleDbType.IntervalDS:
          if (nullable)
            Result = typeof(Nullable<TimeSpan>);
          else
            Result = typeof(TimeSpan);
          break;
        case OracleDbType.IntervalYM:
          if (nullable)
            Result = typeof(Nullable<long>);
          else
            Result = typeof(long);
          break;
        case OracleDbType.Boolean:
          if (nullable)
            Result = typeof(Nullable<bool>);
          else
            Result = typeof(bool);
          break;
        case OracleDbType.Cursor:
          Result = typeof(OracleCursor);
          break;
        case OracleDbType.Object:
          Result = typeof(OracleObject);
          break;
        case OracleDbType.Array:
          Result = typeof(OracleArray);
          break;
        case OracleDbType.Table:
          Result = typeof(OracleTable);
          break;
        case OracleDbType.Ref:
          Result = typeof(OracleRef);
          break;
        case OracleDbType.AnyData:
          Result = typeof(object);
          break;
        default:
          throw new NotSupportedException();
      }
      // A zero-length instance is created only to obtain the single-dimension array type for
      // Result.
      return array ? System.Array.CreateInstance(Result, 0).GetType() : Result;
    }

    /// <summary>
    /// Returns the Convert method text for the listed numeric types, plain or nullable. Callers
    /// emit a plain cast when the result is null, which covers strings, dates, byte arrays and
    /// wrappers.
    /// </summary>
    internal static string GetConvertMethodName(System.Type type) {
      if (type == typeof(int) || type == typeof(int?))
        return "Convert.ToInt32";
      if (type == typeof(long) || type == typeof(long?))
        return "Convert.ToInt64";
      if (type == typeof(short) || type == typeof(short?))
        return "Convert.ToInt16";
      if (type == typeof(decimal) || type == typeof(decimal?))
        return "Convert.ToDecimal";
      if (type == typeof(double) || type == typeof(double?))
        return "Convert.ToDouble";
      if (type == typeof(float) || type == typeof(float?))
        return "Convert.ToSingle";
      if (type == typeof(byte) || type == typeof(byte?))
        return "Convert.ToByte";
      if (type == typeof(sbyte) || type == typeof(sbyte?))
        return "Convert.ToSByte";
      return null;
    }

    /// <summary>
    /// Lists the routines of the type's package from the argument dictionary, using the schema and
    /// type names with their quotes removed. DISTINCT over name and overload gives one row per
    /// overload, sorted by name. A null overload counts as 0 and adds no suffix; overload 2 of NAME
    /// yields "NAME:2".
    /// </summary>
    private string[] GetPackageRoutines(OracleType objectType) {
      if (Utils.IsEmpty(objectType.SchemaName) || Utils.IsEmpty(objectType.TypeName))
        throw new ArgumentException(EmptyNamesMessage);

      OracleCommand command = new OracleCommand(
        "SELECT DISTINCT object_name, NVL(overload, 0) overload " +
        "FROM sys.all_arguments " +
        "WHERE owner = :owner AND package_name = :package_name " +
        "ORDER BY 1", conn);
      command.Parameters.Add(new OracleParameter("owner", OracleUtils.UnQuote(objectType.SchemaName)));
      command.Parameters.Add(new OracleParameter("package_name", OracleUtils.UnQuote(objectType.TypeName)));
      OracleDataReader reader = command.ExecuteReader();
      ArrayList listFunctions = new ArrayList();
      while (reader.Read()) {
        int overload = reader.GetInt32(1);
        string name = reader.GetString(0);
        // Names made only of whitespace are wrapped in double quotes before QuoteIfNeed is
        // applied.
        if (name != null && name != "" && name.Trim() == "")
          name = "\"" + name + "\"";
        name = OracleUtils.QuoteIfNeed(name);
        if (overload > 0)
          name = name + ":" + overload.ToString();
        listFunctions.Add(name);
      }
      // The reader is closed only after every row has been read, because the shared connection is
      // used again right afterwards for parameter derivation.
      reader.Close();
      string[] list = new string[listFunctions.Count];
      listFunctions.CopyTo(list);
      return list;
    }

    /// <summary>
    /// Works like MakeFileName, but the caller chooses case-insensitive comparison. Candidates are
    /// the original name plus an increasing counter, and the chosen name is recorded in names.
    /// </summary>
    private string MakeName(ArrayList names, string name, bool ignoreCase) {
      string temp = name;
      int index = 1;
      while (true) {
        bool find = false;
        foreach (object element in names)
          if (String.Compare((string)element, temp, ignoreCase) == 0) {
            find = true;
            break;
          }

        if (!find) {
          names.Add(temp);
          return temp;
        }

        temp = name + (index++).ToString();
      }
    }

    /// <summary>
    /// For Object parameters with a type name, the type is described on the connection, and its
    /// DbType (which may be a collection type) and the described type are used. This lets a
    /// parameter whose type is a selected type use the generated class. ArrayLength above zero
    /// yields an array type.
    /// </summary>
    private CodeTypeReference GetParameterType(OracleParameter parameter,
      OracleConnection conn, bool nullable) {
      OracleDbType type = parameter.OracleDbType;
      OracleType objectType = null;
      if (type == OracleDbType.Object) {
        string typeName = parameter.ObjectTypeName;
        if (typeName != null && typeName != "") {
          objectType = OracleType.GetObjectType(typeName, conn);
          type = objectType.DbType;
        }
      }
      return GetTypeReference(type, objectType, nullable, parameter.ArrayLength > 0);
    }

    #endregion
  }
}
