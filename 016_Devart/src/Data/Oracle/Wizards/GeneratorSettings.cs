using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>
  /// The package wizard's settings (package, owner, class name, namespace, naming, language) and the
  /// typed package class it writes: a class derived from OraclePackage with one method per routine of
  /// the package, each routine's parameters as the server describes them.
  /// </summary>
  internal class GeneratorSettings
  {
    private readonly PackageWizard wizard;
    private OracleConnection connection;
    private string owner = "";
    private string packageName = "";
    private string typeName = "";
    private string nameSpace = "";
    private bool skipUnderscores = true;
    private bool useNullableTypes;
    /// <summary>As the finish page's check box starts: unchecked.</summary>
    private bool addToDesigner;
    private NameCaseStyle casing = NameCaseStyle.Capitalized;
    private DotNetLanguage language = DotNetLanguage.CSharp;
    private string generatedClass;

    public GeneratorSettings(PackageWizard wizard)
    {
      this.wizard = wizard;
    }

    /// <summary>Takes the wizard's connection; an empty one starts from the first connection the design session has.</summary>
    internal void ActivateOraDdexSupport(OracleConnection master)
    {
      connection = master;
      ArrayList known = GlobalComponentsCache.GetObjects(typeof(OracleConnection));
      if (Utils.IsEmpty(master.ConnectionString) && known.Count > 0)
        master.ConnectionString = ((OracleConnection)known[0]).ConnectionString;
    }

    internal void c(string value) { owner = value; }
    internal string r() { return owner; }
    internal void a(string value) { packageName = value; }
    internal string j() { return packageName; }
    internal void d(string value) { typeName = value; }
    internal void b(string value) { nameSpace = value ?? ""; }
    internal string m() { return nameSpace; }
    internal void a(bool value) { skipUnderscores = value; }
    internal bool p() { return skipUnderscores; }
    internal void c(bool value) { useNullableTypes = value; }
    internal void a(NameCaseStyle value) { casing = value; }
    internal NameCaseStyle n() { return casing; }
    internal void a(DotNetLanguage value) { language = value; }

    /// <summary>A database name as an identifier in the chosen casing and underscore style.</summary>
    internal string a(string name, bool firstLetterUp)
    {
      OracleTypeWrapperGenerator naming = new OracleTypeWrapperGenerator(null);
      naming.NameCasing = casing;
      naming.SkipUnderscores = skipUnderscores;
      return naming.ToIdentifier(OracleUtils.UnQuote(name), firstLetterUp);
    }

    internal void AddComponentToDesigner(bool add)
    {
      addToDesigner = add;
    }

    /// <summary>Puts a component of the written class on the designed form, or an untyped OraclePackage of the package while the class is not built yet.</summary>
    internal void ApplyToDesigner(IDesignerHost host)
    {
      if (!addToDesigner || host == null || generatedClass == null)
        return;
      Type type = host.GetType(generatedClass);
      IComponent component = host.CreateComponent(type ?? typeof(OraclePackage));
      OraclePackage package = (OraclePackage)component;
      if (type == null)
        package.PackageName = QualifiedPackageName;
      if (package.Connection == null)
        foreach (IComponent other in host.Container.Components)
          if (other is OracleConnection)
          {
            package.Connection = (OracleConnection)other;
            break;
          }
    }

    internal void AddToDesigner(PackageWizard owner, EnvDTE.Project project)
    {
      ApplyToDesigner(owner.DesignerHost);
    }

    private string QualifiedPackageName
    {
      get { return Utils.IsEmpty(owner) ? packageName : owner + "." + packageName; }
    }

    /// <summary>Writes the package class into the project's folder and adds it to the project.</summary>
    internal bool AddConnectionToProject(EnvDTE.Project project)
    {
      bool vb = language == DotNetLanguage.VisualBasic;
      string folder = Path.GetDirectoryName((string)project.Properties.Item("FullPath").Value + Path.DirectorySeparatorChar);
      string file = Path.Combine(folder, typeName + (vb ? ".vb" : ".cs"));
      using (StreamWriter writer = new StreamWriter(file))
        WriteClass(vb ? (CodeDomProvider)new VBCodeProvider() : new CSharpCodeProvider(), writer);
      project.ProjectItems.AddFromFile(file);
      VSLangProj.VSProject vsProject = project.Object as VSLangProj.VSProject;
      if (vsProject != null)
      {
        vsProject.References.Add("Devart.Data");
        vsProject.References.Add("Devart.Data.Oracle");
      }
      generatedClass = Utils.IsEmpty(nameSpace) ? typeName : nameSpace + "." + typeName;
      return true;
    }

    /// <summary>The class: a constructor naming the package, then a method per routine (overloads described one by one).</summary>
    internal void WriteClass(CodeDomProvider provider, TextWriter writer)
    {
      if (connection.State != ConnectionState.Open)
        connection.Open();
      CodeTypeDeclaration type = new CodeTypeDeclaration(typeName);
      type.BaseTypes.Add(typeof(OraclePackage));
      type.IsPartial = true;
      // The class is as visible as its base lets it be: an internal OraclePackage takes an internal class.
      if (!typeof(OraclePackage).IsPublic)
        type.TypeAttributes = (type.TypeAttributes & ~System.Reflection.TypeAttributes.VisibilityMask) | System.Reflection.TypeAttributes.NotPublic;
      CodeConstructor ctor = new CodeConstructor();
      ctor.Attributes = MemberAttributes.Public;
      ctor.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "PackageName"),
        new CodePrimitiveExpression(QualifiedPackageName)));
      type.Members.Add(ctor);
      ArrayList names = new ArrayList();
      OracleCommand list = new OracleCommand("SELECT DISTINCT object_name, NVL(overload, 0) overload FROM sys.all_arguments " +
        "WHERE owner = :owner AND package_name = :package_name ORDER BY 1, 2", connection);
      list.Parameters.Add(new OracleParameter("owner", OracleUtils.UnQuote(owner)));
      list.Parameters.Add(new OracleParameter("package_name", OracleUtils.UnQuote(packageName)));
      ArrayList routines = new ArrayList();
      using (OracleDataReader reader = list.ExecuteReader())
        while (reader.Read())
          routines.Add(new object[] { reader.GetString(0), Convert.ToInt32(reader.GetValue(1)) });
      foreach (object[] routine in routines)
      {
        string physical = OracleUtils.QuoteIfNeed((string)routine[0]) + ((int)routine[1] > 0 ? ":" + routine[1] : "");
        OracleCommand command = new OracleCommand(QualifiedPackageName + "." + physical, connection);
        command.CommandType = CommandType.StoredProcedure;
        OracleCommandBuilder.DeriveParameters(command);
        string name = a((string)routine[0], true);
        if (name == typeName || name == "")
          name += "Method";
        string unique = name;
        for (int i = 1; names.Contains(unique.ToUpperInvariant()) && (int)routine[1] == 0; i++)
          unique = name + i;
        names.Add(unique.ToUpperInvariant());
        type.Members.Add(Method(unique, physical, command.Parameters));
      }
      CodeNamespace ns = new CodeNamespace(nameSpace);
      ns.Imports.Add(new CodeNamespaceImport("System"));
      ns.Imports.Add(new CodeNamespaceImport("System.Data"));
      ns.Imports.Add(new CodeNamespaceImport("Devart.Data.Oracle"));
      ns.Types.Add(type);
      CodeCompileUnit unit = new CodeCompileUnit();
      unit.Namespaces.Add(ns);
      CodeGeneratorOptions options = new CodeGeneratorOptions();
      options.BlankLinesBetweenMembers = true;
      options.IndentString = "  ";
      provider.GenerateCodeFromCompileUnit(unit, writer, options);
    }

    /// <summary>A routine's method: its arguments into an OracleParameterCollection, CallWithParameters, out and ref values and the result back.</summary>
    private CodeMemberMethod Method(string name, string physical, OracleParameterCollection described)
    {
      CodeMemberMethod method = new CodeMemberMethod();
      method.Name = name;
      method.Attributes = MemberAttributes.Public | MemberAttributes.Final;
      CodeVariableReferenceExpression parameters = new CodeVariableReferenceExpression("parameters");
      method.Statements.Add(new CodeVariableDeclarationStatement(typeof(OracleParameterCollection), "parameters",
        new CodeObjectCreateExpression(typeof(OracleParameterCollection))));
      method.Statements.Add(new CodeVariableDeclarationStatement(typeof(OracleParameter), "parameter"));
      CodeVariableReferenceExpression parameter = new CodeVariableReferenceExpression("parameter");
      CodeStatementCollection after = new CodeStatementCollection();
      int unnamed = 0;
      foreach (OracleParameter p in described)
      {
        Type clr = OracleTypeWrapperGenerator.ToClrType(p.OracleDbType, useNullableTypes, p.ArrayLength > 0);
        string oracleName = p.Direction == ParameterDirection.ReturnValue ? "RESULT" : p.ParameterName;
        method.Statements.Add(new CodeAssignStatement(parameter, new CodeObjectCreateExpression(typeof(OracleParameter),
          new CodePrimitiveExpression(oracleName), new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(OracleDbType)), p.OracleDbType.ToString()))));
        method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(parameter, "Direction"),
          new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(ParameterDirection)), p.Direction.ToString())));
        if (!Utils.IsEmpty(p.ObjectTypeName))
          method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(parameter, "ObjectTypeName"), new CodePrimitiveExpression(p.ObjectTypeName)));
        CodeExpression value = new CodePropertyReferenceExpression(new CodeIndexerExpression(parameters, new CodePrimitiveExpression(oracleName)), "Value");
        if (p.Direction == ParameterDirection.ReturnValue)
        {
          method.ReturnType = new CodeTypeReference(clr);
          after.Add(new CodeConditionStatement(new CodeBinaryOperatorExpression(value, CodeBinaryOperatorType.IdentityEquality,
            new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
            new CodeStatement[] { new CodeMethodReturnStatement(new CodeDefaultValueExpression(new CodeTypeReference(clr))) },
            new CodeStatement[] { new CodeMethodReturnStatement(new CodeCastExpression(clr, value)) }));
        }
        else
        {
          string argName = a(p.ParameterName, false);
          if (argName == "" || argName == "parameters" || argName == "parameter")
            argName = "param" + (++unnamed);
          CodeParameterDeclarationExpression arg = new CodeParameterDeclarationExpression(clr, argName);
          arg.Direction = p.Direction == ParameterDirection.Input ? FieldDirection.In : p.Direction == ParameterDirection.InputOutput ? FieldDirection.Ref : FieldDirection.Out;
          method.Parameters.Add(arg);
          CodeArgumentReferenceExpression argRef = new CodeArgumentReferenceExpression(argName);
          if (p.Direction != ParameterDirection.Output)
            method.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(parameter, "Value"), argRef));
          if (p.Direction != ParameterDirection.Input)
            after.Insert(0, new CodeConditionStatement(new CodeBinaryOperatorExpression(value, CodeBinaryOperatorType.IdentityEquality,
              new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(DBNull)), "Value")),
              new CodeStatement[] { new CodeAssignStatement(argRef, new CodeDefaultValueExpression(new CodeTypeReference(clr))) },
              new CodeStatement[] { new CodeAssignStatement(argRef, new CodeCastExpression(clr, value)) }));
        }
        method.Statements.Add(new CodeMethodInvokeExpression(parameters, "Add", parameter));
      }
      method.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "CallWithParameters",
        new CodePrimitiveExpression(physical), parameters));
      method.Statements.AddRange(after);
      return method;
    }
  }
}
