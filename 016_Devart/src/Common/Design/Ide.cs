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
		IEnumerable Items { get; }
		/// <summary>Full paths of the files the project holds, folders included.</summary>
		string[] GetFiles();
		void AddReference(string assemblyName);
	}

	public interface IIdeProjectItem
	{
		string Name { get; }
		string FileName { get; }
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
			return dte == null ? null : new DteIde(dte);
		}

		public static IIdeProjectItem CreateProjectItem(IDesignerHost host)
		{
			EnvDTE.ProjectItem item = host == null ? null : host.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
			return item == null ? null : new DteIdeProjectItem(item);
		}

		public static IIdeProject CreateProject(IDesignerHost host)
		{
			EnvDTE.ProjectItem item = host == null ? null : host.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
			return item == null || item.ContainingProject == null ? null : new DteIdeProject(item.ContainingProject);
		}
	}

	internal class DteIde : IIde
	{
		private readonly EnvDTE.DTE dte;

		public DteIde(EnvDTE.DTE dte)
		{
			this.dte = dte;
		}

		public object GetService(string serviceGuid)
		{
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
			if (sp == null)
				return null;
			Guid guid = new Guid(serviceGuid);
			Guid iunknown = new Guid("00000000-0000-0000-C000-000000000046");
			IntPtr ptr;
			if (sp.QueryService(ref guid, ref iunknown, out ptr) != 0 || ptr == IntPtr.Zero)
				return null;
			try
			{
				return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.Release(ptr);
			}
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(IIde))
				return this;
			IServiceProvider provider = dte as IServiceProvider;
			return provider == null ? null : provider.GetService(serviceType);
		}
	}

	internal class DteIdeProject : IIdeProject
	{
		private const string VbProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		private const string CsProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private readonly EnvDTE.Project project;

		public DteIdeProject(EnvDTE.Project project)
		{
			this.project = project;
		}

		public string Name
		{
			get { return project.Name; }
		}

		public DotNetLanguage Language
		{
			get
			{
				string kind = project.Kind == null ? "" : project.Kind.ToUpperInvariant();
				if (kind == CsProjectKind)
					return DotNetLanguage.CSharp;
				if (kind == VbProjectKind)
					return DotNetLanguage.VisualBasic;
				return DotNetLanguage.Unknown;
			}
		}

		public string DefaultNamespace
		{
			get { return (string)project.Properties.Item("DefaultNamespace").Value; }
		}

		public IEnumerable Items
		{
			get
			{
				ArrayList items = new ArrayList();
				foreach (EnvDTE.ProjectItem item in project.ProjectItems)
					items.Add(new DteIdeProjectItem(item));
				return items;
			}
		}

		public string[] GetFiles()
		{
			ArrayList files = new ArrayList();
			AddFiles(project.ProjectItems, files);
			return (string[])files.ToArray(typeof(string));
		}

		private static void AddFiles(EnvDTE.ProjectItems items, ArrayList files)
		{
			if (items == null)
				return;
			foreach (EnvDTE.ProjectItem item in items)
			{
				if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile)
					files.Add(item.get_FileNames(1));
				AddFiles(item.ProjectItems, files);
			}
		}

		public void AddReference(string assemblyName)
		{
			VSLangProj.VSProject vsProject = project.Object as VSLangProj.VSProject;
			if (vsProject != null)
				vsProject.References.Add(assemblyName);
		}
	}

	internal class DteIdeProjectItem : IIdeProjectItem
	{
		private readonly EnvDTE.ProjectItem item;

		public DteIdeProjectItem(EnvDTE.ProjectItem item)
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
	}
}
