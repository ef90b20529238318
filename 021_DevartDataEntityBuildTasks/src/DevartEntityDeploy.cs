using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Devart.Data.Entity.Build.Tasks
{
    /// <summary>
    /// DevartEntityDeploy utility class.
    /// </summary>
    public class DevartEntityDeploy : Task
    {

        /// <summary>
        /// List of resources.
        /// </summary>
        private List<ITaskItem> outputResources = new List<ITaskItem>();

        /// <summary>
        /// List of output files.
        /// </summary>
        private List<ITaskItem> outputFiles = new List<ITaskItem>();

        /// <summary>
        /// Project' primary output path.
        /// </summary>
        string primaryOutputPath;

        /// <summary>
        /// Project' intermediate output path.
        /// </summary>
        private string intermediateOutputPath = "";

        /// <summary>
        /// Diagram files.
        /// </summary>
        private ITaskItem[] sources;

        /// <summary>
        /// Executes the task.
        /// </summary>
        public override bool Execute()
        {
            // Any failure is logged as an error and the task returns false, so the build fails.
            // Items produced before the failure stay in the output lists.
            try
            {
                // Clearing first keeps a reused task instance from reporting items from an earlier
                // run.
                outputResources.Clear();
                outputFiles.Clear();

                DirectoryInfo outDI = new DirectoryInfo(OutputPath);
                string resourceOutputDirectory = outDI.FullName;

                // This is initialized to an empty string, so if it is never set it resolves to the
                // current directory.
                DirectoryInfo intermediateDI = new DirectoryInfo(intermediateOutputPath);
                string intermediateOutputDirectory = intermediateDI.FullName;

                foreach (ITaskItem taskItem in Sources)
                {
                    if (taskItem == null)
                    {
                        // One null item aborts the whole run through the catch below.
                        throw new ArgumentNullException("taskItem");
                    }
                    string relativePath = taskItem.ItemSpec;

                    ModelInfo modelInfo = EdmxFiles.CreateModelInfoFromRelativePath(relativePath);
                    MetadataArtifactProcessing mp = EdmxFiles.GetMetadataArtifactProcessing(modelInfo);

                    if (mp != MetadataArtifactProcessing.DoNotGenerateMappingFiles)
                    {
                        string outputDirectory;
                        // Embedded artifacts go to the intermediate folder, because they are
                        // compiled into the assembly rather than shipped next to it.
                        if (mp == MetadataArtifactProcessing.EmbedInOutputAssembly)
                        {
                            outputDirectory = intermediateOutputDirectory;
                        }
                        else
                        {
                            outputDirectory = resourceOutputDirectory;
                        }

                        // The returned names are reported even when the files were up to date and
                        // not rewritten.
                        string[] mappingFilesPaths = EdmxFiles.GenerateModelFiles(modelInfo, relativePath, outputDirectory);
                        foreach (string path in mappingFilesPaths)
                        {
                            ITaskItem ti = CreateTaskItem(path);

                            if (mp == MetadataArtifactProcessing.EmbedInOutputAssembly)
                            {
                                outputResources.Add(ti);
                            }
                            // Every generated file is listed as an output, and embedded ones are
                            // additionally listed as resources.
                            outputFiles.Add(ti);
                        }
                    }
                }

                // The count includes models whose setting skipped generation.
                Log.LogMessage("DevartEntityDeploy succeeded for " + Sources.Length + " items.");

                return true;
            }
            catch (Exception e)
            {
                Log.LogError("DevartEntityDeploy: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Create a task item.
        /// </summary>        
        private TaskItem CreateTaskItem(string fileName)
        {
            TaskItem ti = new TaskItem(fileName);
            string resourceFileName = Path.GetFileName(fileName);
            // The logical name is the bare file name, such as "Models.Shop.csdl", which becomes
            // the embedded resource's name. Two models with the same flattened name would
            // therefore collide.
            ti.SetMetadata("LogicalName", resourceFileName);

            return ti;
        }

        /// <summary>
        /// Gets a list of embedded resources.
        /// </summary>        
        [Output]
        public ITaskItem[] EntityDataModelEmbeddedResources
        {
            get { return outputResources.ToArray(); }
        }

        /// <summary>
        /// Gets an output file list.
        /// </summary>
        [Output]
        public ITaskItem[] OutputFiles
        {
            get { return outputFiles.ToArray(); }
        }

        /// <summary>
        /// Gets or sets the path to directory where output files should be saved.
        /// </summary>
        [Required]
        public string OutputPath
        {
            get { return primaryOutputPath; }
            set { primaryOutputPath = value; }
        }

        /// <summary>
        /// Gets or sets the path to directory where intermediate build files should be saved.
        /// </summary>
        [Required]
        public string IntermediateOutputPath
        {
            get { return intermediateOutputPath; }
            set { intermediateOutputPath = value; }
        }

        /// <summary>
        /// Gets or sets the Diagram files.
        /// </summary>
        [Required]
        public ITaskItem[] Sources
        {
            get { return sources; }
            set { sources = value; }
        }
    }
}
