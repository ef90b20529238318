using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Devart.Data.Entity.Build.Tasks;
using Xunit;

namespace Security.Tests.P021
{
	// Runs the task as its users do: a project file with UsingTask, built by Mono's xbuild.
	public class DevartEntityDeployTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "p021-" + Guid.NewGuid().ToString("N"));

		public DevartEntityDeployTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "Models"));
			string task = new Uri(typeof(DevartEntityDeploy).Assembly.CodeBase).LocalPath;
			File.WriteAllText(Path.Combine(dir, "p.proj"),
@"<Project xmlns='http://schemas.microsoft.com/developer/msbuild/2003' DefaultTargets='Deploy'>
  <UsingTask TaskName='Devart.Data.Entity.Build.Tasks.DevartEntityDeploy' AssemblyFile='" + task + @"' />
  <Target Name='Deploy'>
    <DevartEntityDeploy Sources='Models/Shop.edmx' OutputPath='out' IntermediateOutputPath='obj'>
      <Output TaskParameter='EntityDataModelEmbeddedResources' ItemName='Res' />
      <Output TaskParameter='OutputFiles' ItemName='Out' />
    </DevartEntityDeploy>
    <Message Importance='high' Text='RES %(Res.LogicalName)' Condition=""'@(Res)' != ''"" />
    <Message Importance='high' Text='OUT @(Out)' />
  </Target>
</Project>");
		}

		public void Dispose() { Directory.Delete(dir, true); }

		void WriteModel(string processing)
		{
			string property = processing == null ? "" : "<edmx:DesignerProperty Name='MetadataArtifactProcessing' Value='" + processing + "' />";
			File.WriteAllText(Path.Combine(dir, "Models/Shop.edmx"),
@"<?xml version='1.0' encoding='utf-8'?>
<edmx:Edmx Version='3.0' xmlns:edmx='http://schemas.microsoft.com/ado/2009/11/edmx'>
  <edmx:Runtime>
    <edmx:StorageModels><Schema Namespace='Shop.Store' Provider='Devart.Data.Oracle' ProviderManifestToken='Ora11g' xmlns='http://schemas.microsoft.com/ado/2009/11/edm/ssdl'><EntityType Name='ITEMS'><Key><PropertyRef Name='ID' /></Key><Property Name='ID' Type='int64' Nullable='false' /></EntityType></Schema></edmx:StorageModels>
    <edmx:ConceptualModels><Schema Namespace='Shop' xmlns='http://schemas.microsoft.com/ado/2009/11/edm'><EntityType Name='Item'><Key><PropertyRef Name='Id' /></Key><Property Name='Id' Type='Int64' Nullable='false' /></EntityType></Schema></edmx:ConceptualModels>
    <edmx:Mappings><Mapping Space='C-S' xmlns='http://schemas.microsoft.com/ado/2009/11/mapping/cs'><EntityContainerMapping StorageEntityContainer='S' CdmEntityContainer='C' /></Mapping></edmx:Mappings>
  </edmx:Runtime>
  <edmx:Designer><edmx:Connection><edmx:DesignerInfoPropertySet>" + property + @"</edmx:DesignerInfoPropertySet></edmx:Connection></edmx:Designer>
</edmx:Edmx>");
		}

		string Build(bool succeeds = true)
		{
			var psi = new ProcessStartInfo("xbuild", "/nologo p.proj") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.True((p.ExitCode == 0) == succeeds, output);
				return output;
			}
		}

		XmlElement Root(string path)
		{
			var doc = new XmlDocument();
			doc.Load(Path.Combine(dir, path));
			return doc.DocumentElement;
		}

		[Fact]
		public void WritesSsdlCsdlAndMslEmbeddedAndCopied()
		{
			WriteModel("EmbedInOutputAssembly");
			string log = Build();
			Assert.Equal("http://schemas.microsoft.com/ado/2009/11/edm/ssdl", Root("obj/Models.Shop.ssdl").NamespaceURI);
			Assert.Equal("Shop.Store", Root("obj/Models.Shop.ssdl").GetAttribute("Namespace"));
			Assert.Equal("Shop", Root("obj/Models.Shop.csdl").GetAttribute("Namespace"));
			Assert.Equal("Mapping", Root("obj/Models.Shop.msl").LocalName);
			Assert.Contains("RES Models.Shop.csdl", log);
			Assert.Contains("RES Models.Shop.msl", log);
			Assert.False(Directory.Exists(Path.Combine(dir, "out")));

			WriteModel("copytooutputdirectory");
			log = Build();
			Assert.Equal("Shop", Root("out/Models.Shop.csdl").GetAttribute("Namespace"));
			Assert.Equal("Mapping", Root("out/Models.Shop.msl").LocalName);
			Assert.Equal("Shop.Store", Root("out/Models.Shop.ssdl").GetAttribute("Namespace"));
			Assert.DoesNotContain("RES ", log);
			Assert.Contains(Path.Combine(dir, "out", "Models.Shop.ssdl"), log);
		}

		[Fact]
		public void RewritesOnlyFilesOlderThanTheModel()
		{
			WriteModel("CopyToOutputDirectory");
			Build();
			string csdl = Path.Combine(dir, "out/Models.Shop.csdl");
			File.WriteAllText(csdl, "kept");
			File.SetLastWriteTime(csdl, DateTime.Now.AddHours(1));
			Build();
			Assert.Equal("kept", File.ReadAllText(csdl));
			File.SetLastWriteTime(csdl, DateTime.Now.AddHours(-1));
			Build();
			Assert.Equal("Shop", Root("out/Models.Shop.csdl").GetAttribute("Namespace"));
		}

		[Fact]
		public void OtherSettingsWriteNothingAndAMissingOneFailsTheBuild()
		{
			WriteModel("DoNotGenerateMappingFiles");
			Build();
			Assert.False(Directory.Exists(Path.Combine(dir, "out")) || Directory.Exists(Path.Combine(dir, "obj")));
			WriteModel(null);
			Assert.Contains("DevartEntityDeploy: Failed to get MetadataArtifactProcessing attribute value", Build(false));
		}
	}
}
