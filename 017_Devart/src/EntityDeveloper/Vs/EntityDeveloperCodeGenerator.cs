/*
 * A Visual Studio single-file generator that finds or loads the entity model behind the input
 * file, validates it, and hands it to a generation service supplied by the subclass. Validation
 * errors, template failures and other exceptions are collected separately, then shown in the error
 * list and output window. On success it returns the generated source, or a short status text when
 * no file was produced. On failure it returns the accumulated failure text, written as a comment
 * in the project's language when a code provider can be obtained. The extension returned by
 * GetDefaultExtension comes from the file name produced by the last GenerateCode run.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EntityDeveloper;
using EntityDeveloper.NetShell;
using EntityDeveloper.TemplateEngine;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common.Vs;
using Devart.Shell;
using Devart.Shell.Studio;
using ED = EntityDeveloper;
using Property = EnvDTE.Property;

namespace Devart.EntityDeveloper.Vs {
  /// <summary>
  /// Implements <see cref="IVsSingleFileGenerator"/> to manage code generation when the source data
  /// is stored in a file that has only one dependent file.
  /// </summary>
  internal abstract class EntityDeveloperCodeGenerator : VsSingleFileGeneratorWithSite
  {
    /// <summary>
    /// Extension reported when the last run set none, for example because generation failed or
    /// produced no output file.
    /// </summary>
    private const string EmptyOutputFileExtension = ".info";
    /// <summary>
    /// Generates the dependent file.
    /// </summary>
    /// <param name="inputFileName">
    /// The full name of the source file.</param>
    /// <param name="intputFileContents">
    /// The contents of the source file.</param>
    /// <param name="defaultNamespace">
    /// The namespace of the output file.</param>
    /// <returns>An array of bytes to be stored in the generated content file.</returns>
    public override byte[] GenerateCode(string inputFileName, string intputFileContents, string defaultNamespace) {
      // Reset at the start so a failed run does not keep the previous run's extension;
      // GetDefaultExtension then falls back to ".info".
      OutputFileExtension = null;

      string projectFolder = Path.GetDirectoryName(inputFileName);

      bool result;
      // Failure text is built up front; each error later appends a " - message" line, and the text
      // is discarded when the method returns the generated output instead.
      StringBuilder outputText = new StringBuilder("Custom tool ");
      outputText.Append('\'');
      outputText.Append(ToolName);
      outputText.Append('\'');
      outputText.AppendLine(" failed.");

      try {
        Project project = this.GetProject();
        StartupInfo.SetStartupInfo(project.IsPersonal());

        ValidationErrorList validationErrors = null;
        List<string> commonErrors = new List<string>();
        List<KeyValuePair<string, ModelTemplate>> templateErrors = new List<KeyValuePair<string, ModelTemplate>>();

        ProjectItem inputProjectItem = GetProjectItem();

        ED.Project.ModelProject edProject = null;
        // With an old model name, the open project is looked up under that name plus the input
        // file's extension: input "C:\p\New.edml" with old name "Old" gives "C:\p\Old.edml". Child
        // config items are then renamed and the container is pointed at the new file.
        string oldModelName = inputProjectItem.DetectOldModelName();
        string primaryFile = inputFileName;
        if (!string.IsNullOrEmpty(oldModelName)) {
          primaryFile = Path.GetDirectoryName(inputFileName);
          primaryFile = Path.Combine(primaryFile, oldModelName + Path.GetExtension(inputFileName));
        }
        edProject = ED.Project.ProjectService.GetInstance().GetProject(primaryFile);

        if (!string.IsNullOrEmpty(oldModelName))
          inputProjectItem.RenameConfigChildItems(oldModelName);

        // An already open project supplies its in-memory model; otherwise the model is loaded from
        // disk and its full file name set to the input path.
        if (edProject != null) {
          this.Model = edProject.Model;
          if (!string.IsNullOrEmpty(oldModelName))
            edProject.SetEntityContainer(inputFileName);
        }
        else {
          this.Model = EdModelManager.LoadFromFile(inputFileName);
          this.Model.FullFileName = inputFileName;
        }
        inputProjectItem.AddStandardChildItems();

        OutputFile outputFile = null;
        // The error list is switched off while validating so the results land only in
        // validationErrors and are reported below; the finally block restores it even if
        // validation throws.
        try {
          // don't display validation errors 
          this.Model.Validator.UseErrorList = false;

          // Validate the model
          this.Model.Validator.Validate();
          this.Model.Validator.WaitResult();
          validationErrors = this.Model.Validator.Result;
        }
        finally {
          // display validation errors 
          this.Model.Validator.UseErrorList = true;
        }

        // This first value only tells Generate whether validation passed; it is recomputed after
        // generation to include generation errors.
        result = validationErrors.ErrorMessages.Count == 0;
        try {
          try {
            // The validator stays suspended while generation runs and is resumed in the outer
            // finally, even when generation throws.
            this.Model.Validator.Suspend();
            System.IServiceProvider vsPackageServiceProvider =
              new Microsoft.VisualStudio.Shell.ServiceProvider(inputProjectItem.DTE as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            FileChangesSuspender fileChangesSuspender =
              new FileChangesSuspender(
                vsPackageServiceProvider.GetService(typeof (SVsRunningDocumentTable)) as IVsRunningDocumentTable,
                vsPackageServiceProvider.GetService(typeof (SVsFileChangeEx)) as IVsFileChangeEx);
            VsCodeGenerationService service = CreateCodeGenerationService(inputProjectItem, this.Model, fileChangesSuspender);
            outputFile = service.Generate(result);
          }
          catch (Exception exception) {
            // The inner exception's message is preferred. Exceptions tagged with a ModelTemplate
            // go to templateErrors so they can be attached to that template's document; all others
            // become common errors.
            string message = exception.InnerException != null ? exception.InnerException.Message : exception.Message;

            if (exception is EDApplicationException && ((EDApplicationException) exception).Tag is ModelTemplate) {
              templateErrors.Add(new KeyValuePair<string, ModelTemplate>(message, (ModelTemplate) ((EDApplicationException) exception).Tag));
            }
            else {
              commonErrors.Add(message);
            }
          }
        }
        finally {
          this.Model.Validator.Resume();
        }

        // Success requires no validation errors, no common errors and no template errors.
        result = validationErrors.ErrorMessages.Count == 0 &&
                 commonErrors.Count == 0 &&
                 templateErrors.Count == 0;

        if (outputFile != null) {
          // The extension is everything from the first dot of the output name, so
          // "Model.Designer.cs" gives ".Designer.cs"; a name without a dot leaves it null.
          int index = outputFile.FileName.IndexOf('.');
          if (index >= 0) {
            this.OutputFileExtension = outputFile.FileName.Substring(index);
          }
        }

        // The build action is set only when the subclass names one and the project is not
        // personal. Any failure while setting ItemType is swallowed, so it never fails generation.
        if (!string.IsNullOrEmpty(BuildActionName) && !project.IsPersonal()) {
          try {
            Property property = inputProjectItem.Properties.Item("ItemType");
            EdUtils.CheckArgumentNull(property, "ItemType property");
            object itemTypeValue = property.Value;
            if (itemTypeValue == null || itemTypeValue.ToString() != BuildActionName) {
              property.Value = BuildActionName;
            }
          }
          catch {
          }
        }

        // Entries for this file are cleared before new ones are added, so errors from earlier runs
        // do not pile up.
        ErrorList.Clear(inputFileName);

        if (!result || validationErrors.ErrorMessages.Count > 0) {
          ErrorList.ClearDocumentlessErrors();
          EntityDeveloperModule.ActivateToolWindow(Devart.Shell.ToolWindows.Output);
        }

        if (!result) {
          // Display template errors
          foreach (KeyValuePair<string, ModelTemplate> pair in templateErrors) {
            ModelTemplate template = pair.Value;
            EdDocumentBase doc = null;
            if (edProject != null) {
              // The template's document is matched by reference identity; without an open project
              // or a match, the error goes to the model instead.
              doc = edProject.GetTemplateDocuments().FirstOrDefault(templateDocument => (object)templateDocument.GetTemplate() == (object)template);
            }
            string errorMessage = "Custom tool error: " + pair.Key;
            if (doc != null) {
              ErrorList.AddEntry(doc, errorMessage, ErrorCategory.Error, null);
              ErrorList.SortByDocument(doc);
            }
            else {
              WriteErrorMessage(errorMessage);
            }
            outputText.Append(" - ");
            outputText.AppendLine(pair.Key);
          }

          // Display common errors
          if (commonErrors != null) {
            foreach (string error in commonErrors) {
              WriteErrorMessage(error);
              outputText.Append(" - ");
              outputText.AppendLine(error);
            }
          }
        }

        // Validation errors are listed whether or not generation succeeded. Warnings keep the
        // Warning category, and the first target, if any, becomes the entry's location.
        if (Services.GetErrorListService() != null) {
          // Display validation errors in error list
          foreach (ValidationError error in validationErrors) {
            ErrorCategory category = ErrorCategory.Error;
            if (error.Severity == ValidationErrorSerevity.Warning) {
              category = ErrorCategory.Warning;
            }
            Services.GetErrorListService().AddModelEntry(this.Model, "Custom tool error: " + error.Message,
                                                         category, error.Targets.Count > 0 ? error.Targets[0] : null);
          }
        }

        // Without an output file, the returned text explains why: no enabled templates, or plain
        // success.
        if (result) {
          string output;
          if (outputFile != null) {
            output = outputFile.Source.ToString();
          }
          else if (this.Model.Settings.Templates.Count(template => template.Enabled) == 0) {
            output = "Enabled templates are not specified.";
          }
          else {
            output = "Model code generation succeeded.";
          }
          // Encoded as UTF-8 with its byte-order mark in front.
          return GetFileData(GetFileStream(output, Encoding.UTF8));
        }
      }
      catch (Exception exception) {
        // Any exception outside the generation step itself ends here and turns the run into a
        // failure.
        string message = exception.InnerException != null ? exception.InnerException.Message : exception.Message;
        WriteErrorMessage(message);
        outputText.Append(" - ");
        outputText.AppendLine(message);
        result = false;
      }

      // The comment captures the failure text now, because the builder is emptied and reused
      // below. If no code provider can be obtained, the plain text is returned instead.
      CodeCommentStatement comment = new CodeCommentStatement(outputText.ToString());
      CodeDomProvider codeProvider = null;
      try {
        codeProvider = GetCodeProvider();
      }
      catch {
      }

      if (codeProvider != null) {
        outputText.Length = 0;
        codeProvider.GenerateCodeFromStatement(comment, new StringWriter(outputText), new CodeGeneratorOptions());
      }

      return GetFileData(GetFileStream(outputText.ToString(), Encoding.UTF8));
    }

    private OutputFile GenerateFiles(ContextModel contextModel) {
      return null;
    }

    /// <summary>
    /// Writes the encoding's preamble before the content and rewinds the stream so the reader
    /// starts at the first byte.
    /// </summary>
    private static Stream GetFileStream(string source, Encoding encoding) {
      byte[] utf8Preamble = encoding.GetPreamble();
      byte[] data = encoding.GetBytes(source);

      MemoryStream stream = new MemoryStream(utf8Preamble.Length + data.Length);
      stream.Write(utf8Preamble, 0, utf8Preamble.Length);
      stream.Write(data, 0, data.Length);
      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// Copies the whole stream into an array and restores the caller's position; a null or empty
    /// stream yields an empty array.
    /// </summary>
    private static byte[] GetFileData(Stream stream) {
      if (stream == null || stream.Length == 0) {
        return new byte[0];
      }

      long position = stream.Position;
      stream.Position = 0;
      byte[] buffer = new byte[(int)stream.Length];
      stream.Read(buffer, 0, buffer.Length);
      stream.Position = position;

      return buffer;
    }
    
    /// <summary>
    /// Gets the default extension for the generated file. (Overrides IVsSingleFileGenerator.)
    /// </summary>
    /// <returns>The filename extension of the generated file.</returns>
    public sealed override string GetDefaultExtension() {
      // Falls back to ".info" only while no extension was set, and stores it so later calls return
      // the same value.
      if (OutputFileExtension == null) {
        OutputFileExtension = EmptyOutputFileExtension;
      }
      return this.OutputFileExtension;
    }

    protected abstract VsCodeGenerationService CreateCodeGenerationService(
      ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender);
    protected abstract string ToolName { get; }

    internal void SetProjectItem(ProjectItem projectItem) {
      this.projectItem = projectItem;
    }

    /// <summary>
    /// After SetProjectItem, only ProjectItem requests are answered and every other service request
    /// throws; otherwise the base site handles the request.
    /// </summary>
    protected override object GetService(Type serviceType) {
      if (projectItem != null) {
        if (serviceType == typeof(ProjectItem)) {
          return projectItem;
        }
        throw new InvalidOperationException("Service is not available in manual mode.");
      }
      return base.GetService(serviceType);
    }

    /// <summary>
    /// Prefixed messages are attached to the current model; GenerateCode uses this for template
    /// errors without a document and for common errors.
    /// </summary>
    protected override void WriteErrorMessage(string message) {
      ErrorList.AddModelEntry(this.Model, "Custom tool error: " + message, ErrorCategory.Error);
    }

    protected override void WriteWarningMessage(string message) {
      ErrorList.AddModelEntry(this.Model, "Custom tool warning: " + message, ErrorCategory.Warning);
    }

    /// <summary>
    /// Null leaves the item's build action unchanged.
    /// </summary>
    protected virtual string BuildActionName => null;

    public EntityDeveloperCodeGenerator()
    {
      // Subscribes the assembly resolver for the concrete subclass's assembly when the generator
      // is created.
      global::EntityDeveloper.AssemblyResolver.Subcribe(this.GetType().Assembly, false);
    }

    /// <summary>
    /// Set during GenerateCode and used by the error and warning writers.
    /// </summary>
    ContextModel Model;
    ProjectItem projectItem;
    string OutputFileExtension;
  }
}
