/*
 * Loads an .edmx model as XML, works out its format version from the root element's Version
 * attribute, and registers version-specific namespace URIs under fixed prefixes so that one set of
 * XPath strings works for every supported version. ModelInfo keeps the loaded document and its
 * namespace manager together, and every query goes through it. A ModelInfo must exist before any
 * other step, because the prefixes edmx, ssdl, concept and map resolve only through the manager
 * built in CreateModelInfo. GenerateModelFiles copies the storage, conceptual and mapping sections
 * into separate .ssdl, .csdl and .msl files. It rewrites a file only when that file is missing or
 * older than the model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Devart.Data.Entity.Build.Tasks
{
    #region --- EnumOFVersion -------
    /// <summary>
    /// None marks a document whose root or Version attribute is not recognized. GetXmlNamespaces
    /// throws for None, so CreateModelInfo fails on such files.
    /// </summary>
    internal enum EntityFrameworkVersion
    {
        None = 0,
        Ver1 = 1,
        Ver2 = 2,
        Ver3 = 3,
    }
    #endregion

    #region --- EnumOfProcessing ----
    /// <summary>
    /// Any designer value other than the two named ones, compared without regard to case, becomes
    /// DoNotGenerateMappingFiles.
    /// </summary>
    internal enum MetadataArtifactProcessing
    {
        DoNotGenerateMappingFiles = 0,
        EmbedInOutputAssembly = 1,
        CopyToOutputDirectory = 2,
    }
    #endregion

    /// <summary>
    /// Edmx files utility class.
    /// </summary>
    internal static class EdmxFiles
    {

        /// <summary>
        /// Create a ModelInfo instance.
        /// </summary>        
        public static ModelInfo CreateModelInfo(string modelFileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the model are not
            // fetched while it loads.
            doc.XmlResolver = null;
            doc.Load(modelFileName);

            // The version must be known before the namespace manager is built, because each
            // version binds the same prefixes to different URIs.
            EntityFrameworkVersion ver = GetEntityFrameworkVersion(doc);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(doc.NameTable);
            foreach (KeyValuePair<string, string> ns in GetXmlNamespaces(ver))
            {
                namespaces.AddNamespace(ns.Key, ns.Value);
            }

            return new ModelInfo(modelFileName, doc, namespaces);
        }

        /// <summary>
        /// Create a ModelInfo instance from the path that is relative to the current directory full.
        /// </summary>        
        public static ModelInfo CreateModelInfoFromRelativePath(string relativeModelFileName)
        {
            // FileInfo.FullName resolves the path against the process's current directory, so a
            // relative path such as Models\Shop.edmx becomes absolute.
            string absolutePath = new FileInfo(relativeModelFileName).FullName;
            return CreateModelInfo(absolutePath);
        }

        /// <summary>
        /// Generate mapping files from a ModelInfo.
        /// </summary>
        public static string[] GenerateModelFiles(ModelInfo model, string relativeModelFileName, string outputDirectory)
        {
            string[] outNames = GetOutputFileNames(relativeModelFileName, outputDirectory);

            // The indexing below depends on the fixed order storage, conceptual, mapping.
            if (outNames.Length != 3)
            {
                throw new ArgumentException("GetOutputFileNames() returned invalid values.");
            }

            string storageOutFileName = outNames[0];
            string conceptualOutFileName = outNames[1];
            string mappingOutFileName = outNames[2];

            XmlNode node;

            // Each output is checked on its own. If the model was saved at 10:05 and only the
            // .csdl dates from 10:00, only the .csdl is rewritten.
            DateTime modelLastWriteTime = File.GetLastWriteTime(model.FileName);

            if (!File.Exists(storageOutFileName) || File.GetLastWriteTime(storageOutFileName) < modelLastWriteTime)
            {
                // If the section is absent, SelectSingleNode returns null and WriteNode throws
                // ArgumentNullException, leaving any files already written in place.
                node = model.SelectSingleNode("/edmx:Edmx/edmx:Runtime/edmx:StorageModels/ssdl:Schema");
                WriteNode(node, storageOutFileName);
            }

            if (!File.Exists(conceptualOutFileName) || File.GetLastWriteTime(conceptualOutFileName) < modelLastWriteTime)
            {
                node = model.SelectSingleNode("/edmx:Edmx/edmx:Runtime/edmx:ConceptualModels/concept:Schema");
                WriteNode(node, conceptualOutFileName);
            }

            if (!File.Exists(mappingOutFileName) || File.GetLastWriteTime(mappingOutFileName) < modelLastWriteTime)
            {
                node = model.SelectSingleNode("/edmx:Edmx/edmx:Runtime/edmx:Mappings/map:Mapping");
                WriteNode(node, mappingOutFileName);
            }

            // All three paths are returned, including files that were up to date and not
            // rewritten, so callers always receive the complete set.
            return outNames;
        }

        /// <summary>
        /// Calculate mapping files' names, using the specified model's path.
        /// </summary>
        public static string[] GetOutputFileNames(string relativeModelFileName, string outputDirectory)
        {
            // Dropping the extension and turning directory separators into dots flattens the path.
            // On Windows, Models\Shop.edmx becomes Models.Shop, giving
            // outputDirectory\Models.Shop.ssdl, .csdl and .msl, so models with the same name in
            // different folders get distinct file names.
            string fileName = Path.ChangeExtension(relativeModelFileName, null).Replace(Path.DirectorySeparatorChar, '.');

            return new string[]
               {
                   Path.Combine(outputDirectory, fileName + ".ssdl"),
                   Path.Combine(outputDirectory, fileName + ".csdl"),
                   Path.Combine(outputDirectory, fileName + ".msl")
               };
        }

        /// <summary>
        /// Read EF' MetadataArtifactProcessing model's property value, and return a structure of enum type.
        /// </summary>        
        public static MetadataArtifactProcessing GetMetadataArtifactProcessing(ModelInfo modelInfo)
        {
            // A model without this designer property is rejected with an exception rather than
            // given a default.
            XmlNode node = modelInfo.SelectSingleNode("/edmx:Edmx/edmx:Designer/edmx:Connection/edmx:DesignerInfoPropertySet/edmx:DesignerProperty[@Name='MetadataArtifactProcessing']/@Value");
            if (node == null)
            {
                throw new ArgumentException("Failed to get MetadataArtifactProcessing attribute value");
            }

            if (String.Compare("EmbedInOutputAssembly", node.Value, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return MetadataArtifactProcessing.EmbedInOutputAssembly;
            }
            else if (String.Compare("CopyToOutputDirectory", node.Value, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return MetadataArtifactProcessing.CopyToOutputDirectory;
            }
            return MetadataArtifactProcessing.DoNotGenerateMappingFiles;
        }

        /// <summary>
        /// Return Xml Namespaces for the specified version.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetXmlNamespaces(EntityFrameworkVersion version)
        {
            // Only the URIs differ between versions. In each version, design is bound to the same
            // URI as edmx.
            List<KeyValuePair<string, string>> nss = new List<KeyValuePair<string, string>>();

            switch (version)
            {
                case EntityFrameworkVersion.Ver1:
                    nss.Add(new KeyValuePair<string, string>("edmx", "http://schemas.microsoft.com/ado/2007/06/edmx"));
                    nss.Add(new KeyValuePair<string, string>("ssdl", "http://schemas.microsoft.com/ado/2006/04/edm/ssdl"));
                    nss.Add(new KeyValuePair<string, string>("concept", "http://schemas.microsoft.com/ado/2006/04/edm"));
                    nss.Add(new KeyValuePair<string, string>("map", "urn:schemas-microsoft-com:windows:storage:mapping:CS"));
                    nss.Add(new KeyValuePair<string, string>("design", "http://schemas.microsoft.com/ado/2007/06/edmx"));
                    break;
                case EntityFrameworkVersion.Ver2:
                    nss.Add(new KeyValuePair<string, string>("edmx", "http://schemas.microsoft.com/ado/2008/10/edmx"));
                    nss.Add(new KeyValuePair<string, string>("ssdl", "http://schemas.microsoft.com/ado/2009/02/edm/ssdl"));
                    nss.Add(new KeyValuePair<string, string>("concept", "http://schemas.microsoft.com/ado/2008/09/edm"));
                    nss.Add(new KeyValuePair<string, string>("map", "http://schemas.microsoft.com/ado/2008/09/mapping/cs"));
                    nss.Add(new KeyValuePair<string, string>("design", "http://schemas.microsoft.com/ado/2008/10/edmx"));
                    break;
                case EntityFrameworkVersion.Ver3:
                    nss.Add(new KeyValuePair<string, string>("edmx", "http://schemas.microsoft.com/ado/2009/11/edmx"));
                    nss.Add(new KeyValuePair<string, string>("ssdl", "http://schemas.microsoft.com/ado/2009/11/edm/ssdl"));
                    nss.Add(new KeyValuePair<string, string>("concept", "http://schemas.microsoft.com/ado/2009/11/edm"));
                    nss.Add(new KeyValuePair<string, string>("map", "http://schemas.microsoft.com/ado/2009/11/mapping/cs"));
                    nss.Add(new KeyValuePair<string, string>("design", "http://schemas.microsoft.com/ado/2009/11/edmx"));
                    break;
                default:
                    throw new ArgumentException("Entity Framework version is not recognized.");
            }

            return nss;
        }


        /// <summary>
        /// Determine EF version for the specified model's document.
        /// </summary>        
        private static EntityFrameworkVersion GetEntityFrameworkVersion(XmlDocument doc)
        {
            // When the document has more than one child node, the second is taken as the root, on
            // the assumption that the first is the XML declaration. Otherwise the first child is
            // used.
            XmlNode node = null;
            if (doc.ChildNodes.Count > 1)
            {
                node = doc.ChildNodes[1];
            }
            else
            {
                node = doc.FirstChild;
            }

            if (node == null)
            {
                return EntityFrameworkVersion.None;
            }

            // The qualified name is compared, so the root must use the literal prefix edmx. Any
            // letter case is accepted.
            if (string.Compare(node.Name, "edmx:edmx", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return EntityFrameworkVersion.None;
            }

            XmlAttribute attr = node.Attributes["Version"];
            if (attr == null)
            {
                return EntityFrameworkVersion.None;
            }
            // Matching is exact, so a value such as "2" or "2.00" yields None.
            switch (attr.Value)
            {
                case "1.0":
                    return EntityFrameworkVersion.Ver1;
                case "2.0":
                    return EntityFrameworkVersion.Ver2;
                case "3.0":
                    return EntityFrameworkVersion.Ver3;
                default:
                    return EntityFrameworkVersion.None;
            }
        }

        /// <summary>
        /// Write node to the specified file.
        /// </summary>        
        private static void WriteNode(XmlNode node, string fileName)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The deep import copies the section with all its descendants into a fresh document,
            // where it becomes the root of a standalone file.
            XmlDocument doc = new XmlDocument();
            XmlNode node1 = doc.ImportNode(node, true);
            doc.AppendChild(node1);

            FileInfo file = new FileInfo(fileName);
            DirectoryInfo directory = file.Directory;
            // The output directory is created when missing, so the intermediate or output path
            // need not exist beforehand.
            if (!directory.Exists)
            {
                directory.Create();
            }

            using (XmlTextWriter w = new XmlTextWriter(fileName, Encoding.UTF8))
            {
                w.Formatting = Formatting.Indented;
                // The declaration is written explicitly so that each generated file starts with a
                // UTF-8 XML declaration ahead of the imported root.
                w.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                doc.Save(w);
            }
        }


    }


    /// <summary>
    /// Model's information structure.
    /// </summary>
    public class ModelInfo
    {
        /// <summary>
        /// The document and the manager stay paired, so every query uses the prefix bindings for
        /// this model's own version.
        /// </summary>
        private readonly XmlDocument document;
        private readonly XmlNamespaceManager namespaceManager;

        public readonly string FileName;

        public ModelInfo(string fileName, XmlDocument document, XmlNamespaceManager namespaceManager)
        {
            this.FileName = fileName;
            this.document = document;
            this.namespaceManager = namespaceManager;
        }

        /// <summary>
        /// Execute XPath in xml document.
        /// </summary>
        public XmlNode SelectSingleNode(string xpath)
        {
            // Returns null when nothing matches. Callers decide whether that is an error, as
            // GetMetadataArtifactProcessing and WriteNode do.
            return document.SelectSingleNode(xpath, namespaceManager);
        }
    }
}
