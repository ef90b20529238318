using System;
using System.IO;
using System.Text;
using Devart.EntityDeveloper.Vs;
using EntityDeveloper.TemplateEngine;
using Xunit;

namespace Security.Tests.P017
{
    public class PlainTextMergerTests : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "p017-" + Guid.NewGuid().ToString("N") + ".cs");

        public void Dispose() => File.Delete(file);

        static OutputFile Generated(params string[] properties) => new OutputFile("Customer.cs", new StringBuilder(
            "namespace Shop\n{\n    public partial class Customer\n    {\n" + string.Concat(Array.ConvertAll(properties, p => "        public string " + p + " { get; set; }\n")) + "    }\n}\n"));

        [Fact]
        public void KeepsTheUsersEditWhenTheCodeIsRegenerated()
        {
            StringBuilder first = PlainTextMerger.Instance.Merge(Generated("Name"), file);
            Assert.Contains("Name", first.ToString());
            File.WriteAllText(file, first.ToString().Replace("    }\n}", "        public override string ToString() => Name;\n    }\n}"));

            string merged = PlainTextMerger.Instance.Merge(Generated("Name", "Email"), file).ToString();
            Assert.Contains("public string Email { get; set; }", merged);
            Assert.Contains("public override string ToString() => Name;", merged);

            File.WriteAllText(file, merged);
            string again = PlainTextMerger.Instance.Merge(Generated("Name", "Email", "Phone"), file).ToString();
            Assert.Contains("Phone", again);
            Assert.Contains("ToString() => Name;", again);
        }

        [Fact]
        public void GivesNullWhenTheEditLeavesNothingToPatch()
        {
            File.WriteAllText(file, "x");
            PlainTextMerger.Instance.Merge(Generated("Name"), file);
            File.WriteAllText(file, "// the user replaced everything\n");
            Assert.Null(PlainTextMerger.Instance.Merge(Generated("Name", "Email"), file));
        }
    }
}
