using System;
using System.Collections;
using System.ComponentModel.Design;

namespace Devart.Common.Design
{
	/// <summary>The code language of a project. Each language is also known under the shorter names some callers use.</summary>
	public enum DotNetLanguage
	{
		Unknown,
		CSharp,
		VisualBasic,
		Oxygene,
		C = CSharp,
		CS = CSharp,
		VbNet = VisualBasic,
		VB = VisualBasic,
		Delphi = Oxygene,
	}

	/// <summary>The development environment the designers run in: a source of its services.</summary>
	public interface IIde : IServiceProvider
	{
		/// <summary>A package service of the environment by its GUID text, or null.</summary>
		object GetService(string serviceGuid);
	}

	/// <summary>The project that holds the designed document.</summary>
	public interface IIdeProject
	{
		string Name { get; }
		DotNetLanguage Language { get; }
		string DefaultNamespace { get; }
		/// <summary>Full path of the project file.</summary>
		string Path { get; }
		IEnumerable Items { get; }
		/// <summary>Full paths of the files the project holds, folders included.</summary>
		string[] GetFiles();
		void AddReference(string assemblyName);
	}

	public interface IIdeProjectItem
	{
		string Name { get; }
		string FileName { get; }
		/// <summary>Full path of the item's file.</summary>
		string Path { get; }
		/// <summary>The project that holds the item.</summary>
		IIdeProject Project { get; }
		/// <summary>Runs the item's custom tool (code generator).</summary>
		void RunCustomTool();
	}

	/// <summary>
	/// Finds the environment, project and project item of a design through the services the
	/// host offers (Visual Studio's DTE and ProjectItem); null where the host has none.
	/// </summary>
	public static class IdeFactory
	{
		public static IIde CreateIde(IServiceProvider provider)
		{
			EnvDTE.DTE dte = provider == null ? null : provider.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
			return dte == null ? null : new VsIde(dte);
		}

		public static IIdeProjectItem CreateProjectItem(IDesignerHost host)
		{
			EnvDTE.ProjectItem item = host == null ? null : host.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
			return item == null ? null : new VsIdeProjectItem(item);
		}

		public static IIdeProject CreateProject(IDesignerHost host)
		{
			EnvDTE.ProjectItem item = host == null ? null : host.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
			return item == null || item.ContainingProject == null ? null : new VsIdeProject(item.ContainingProject);
		}
	}

	public class VsIdeProjectItem : IIdeProjectItem
	{
		private readonly EnvDTE.ProjectItem item;

		public VsIdeProjectItem(EnvDTE.ProjectItem item)
		{
			this.item = item;
		}

		public string Name
		{
			get { return item.Name; }
		}

		public string FileName
		{
			get { return item.get_FileNames(1); }
		}

		public string Path
		{
			get { return item.get_FileNames(1); }
		}

		public IIdeProject Project
		{
			get { return item.ContainingProject == null ? null : new VsIdeProject(item.ContainingProject); }
		}

		public void RunCustomTool()
		{
			VSLangProj.VSProjectItem vsItem = item.Object as VSLangProj.VSProjectItem;
			if (vsItem != null)
				vsItem.RunCustomTool();
		}
	}
}
