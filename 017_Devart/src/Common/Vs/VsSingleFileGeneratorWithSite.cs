using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Common.Vs
{
  /// <summary>
  /// A custom tool: Visual Studio sites it on the project item whose file it transforms and asks it
  /// for the dependent file's extension and contents whenever that file is saved.
  /// </summary>
  internal abstract class VsSingleFileGeneratorWithSite : IVsSingleFileGenerator, IObjectWithSite
  {
    private object site;
    private Microsoft.VisualStudio.Shell.ServiceProvider serviceProvider;
    private IVsGeneratorProgress progress;

    /// <summary>The dependent file's contents made from the input file's.</summary>
    public abstract byte[] GenerateCode(string inputFileName, string inputFileContents, string defaultNamespace);

    public abstract string GetDefaultExtension();

    int IVsSingleFileGenerator.DefaultExtension(out string pbstrDefaultExtension)
    {
      pbstrDefaultExtension = GetDefaultExtension();
      return VSConstants.S_OK;
    }

    int IVsSingleFileGenerator.Generate(string wszInputFilePath, string bstrInputFileContents, string wszDefaultNamespace,
      IntPtr[] rgbOutputFileContents, out uint pcbOutput, IVsGeneratorProgress pGenerateProgress)
    {
      if (bstrInputFileContents == null)
        throw new ArgumentNullException("bstrInputFileContents");
      progress = pGenerateProgress;
      try
      {
        byte[] bytes = GenerateCode(wszInputFilePath, bstrInputFileContents, wszDefaultNamespace);
        if (bytes == null)
        {
          rgbOutputFileContents[0] = IntPtr.Zero;
          pcbOutput = 0;
          return VSConstants.E_FAIL;
        }
        rgbOutputFileContents[0] = Marshal.AllocCoTaskMem(bytes.Length);
        Marshal.Copy(bytes, 0, rgbOutputFileContents[0], bytes.Length);
        pcbOutput = (uint)bytes.Length;
        return VSConstants.S_OK;
      }
      finally
      {
        progress = null;
      }
    }

    void IObjectWithSite.SetSite(object pUnkSite)
    {
      site = pUnkSite;
      serviceProvider = null;
    }

    void IObjectWithSite.GetSite(ref Guid riid, out IntPtr ppvSite)
    {
      if (site == null)
        Marshal.ThrowExceptionForHR(VSConstants.E_NOINTERFACE);
      IntPtr unknown = Marshal.GetIUnknownForObject(site);
      try
      {
        Marshal.ThrowExceptionForHR(Marshal.QueryInterface(unknown, ref riid, out ppvSite));
      }
      finally
      {
        Marshal.Release(unknown);
      }
    }

    /// <summary>A service of the site (the project item's hierarchy); null when not sited.</summary>
    protected virtual object GetService(Type serviceType)
    {
      if (serviceProvider == null)
      {
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleProvider = site as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
        if (oleProvider == null)
          return null;
        serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(oleProvider);
      }
      return serviceProvider.GetService(serviceType);
    }

    protected ProjectItem GetProjectItem()
    {
      return (ProjectItem)GetService(typeof(ProjectItem));
    }

    protected Project GetProject()
    {
      return GetProjectItem().ContainingProject;
    }

    /// <summary>The code provider of the project's language: Visual Basic for VB projects, else C#.</summary>
    protected CodeDomProvider GetCodeProvider()
    {
      CodeModel codeModel = GetProject().CodeModel;
      bool vb = codeModel != null && string.Equals(codeModel.Language, CodeModelLanguageConstants.vsCMLanguageVB, StringComparison.OrdinalIgnoreCase);
      return CodeDomProvider.CreateProvider(vb ? "VisualBasic" : "CSharp");
    }

    protected virtual void WriteErrorMessage(string message)
    {
      if (progress != null)
        progress.GeneratorError(0, 0, message, 0, 0);
    }

    protected virtual void WriteWarningMessage(string message)
    {
      if (progress != null)
        progress.GeneratorError(1, 0, message, 0, 0);
    }
  }
}
