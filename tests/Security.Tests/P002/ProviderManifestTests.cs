extern alias EF4;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Security.Tests.P002
{
  // The manifest document is checked as EF binds 003's functions to it: namespace, name and arity
  // of each store function (EntityApplicationTests runs a few of them through EF itself).
  public class ProviderManifestTests
  {
    static XElement LoadManifest()
    {
      Assembly provider = typeof(EF4::Devart.Data.Oracle.Entity.OracleStoreType).Assembly;
      using (var stream = provider.GetManifestResourceStream("Devart.Data.Oracle.Entity.ProviderManifest.ProviderManifest.xml"))
        return XElement.Load(stream);
    }

    [Fact]
    public void EveryFunctionOf003HasAStoreFunctionOfTheSameNameAndArity()
    {
      XElement manifest = LoadManifest();
      XNamespace ns = manifest.Name.Namespace;
      var functions = new HashSet<string>(manifest.Element(ns + "Functions").Elements(ns + "Function")
        .Select(f => (string)f.Attribute("Name") + "/" + f.Elements(ns + "Parameter").Count()));
      // 004 (EF6) has classes of the same names, so 003's are named with their assembly.
      var methods = System.Type.GetType("Devart.Data.Oracle.Entity.OracleFunctions, Devart.Data.Oracle.Entity", true).GetMethods()
        .Concat(System.Type.GetType("Devart.Data.Oracle.Entity.OracleAggregateFunctions, Devart.Data.Oracle.Entity", true).GetMethods())
        .Select(m => new { m, a = m.GetCustomAttribute<EdmFunctionAttribute>() }).Where(x => x.a != null).ToList();
      Assert.NotEmpty(methods);
      var missing = methods.Where(x => x.a.NamespaceName != (string)manifest.Attribute("Namespace")
        || !functions.Contains(x.a.FunctionName + "/" + x.m.GetParameters().Length)).Select(x => x.m.ToString()).ToList();
      Assert.Empty(missing);
    }
  }
}
