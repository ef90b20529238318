// Stands for Visual Studio's DDEX provider object factory, connection UI control and the
// XML-described view and object support (Microsoft.VisualStudio.Data and .AdoDotNet).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Data
{
  /// <summary>Creates the provider's DDEX objects by the DDEX type asked for.</summary>
  public abstract class DataProviderObjectFactory
  {
    public abstract object CreateObject(Type objType);
  }

  /// <summary>The control of the Add Connection dialog that edits the connection properties.</summary>
  public abstract class DataConnectionUIControl : UserControl
  {
    private DataConnectionProperties connectionProperties;

    public DataConnectionProperties ConnectionProperties { get { return connectionProperties; } }

    public virtual void Initialize(DataConnectionProperties connectionProperties)
    {
      this.connectionProperties = connectionProperties;
    }

    /// <summary>Shows the current values of ConnectionProperties.</summary>
    public abstract void LoadProperties();
  }

  /// <summary>An XML document embedded in the provider's assembly.</summary>
  public abstract class DataSupport
  {
    private readonly string resourceName;
    private readonly Assembly assembly;

    protected DataSupport(string resourceName, Assembly assembly)
    {
      this.resourceName = resourceName;
      this.assembly = assembly;
    }

    public virtual Stream GetSupportStream(CultureInfo culture)
    {
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      if (stream == null)
        throw new InvalidOperationException("The resource '" + resourceName + "' is not in " + assembly.GetName().Name + ".");
      return stream;
    }

    /// <summary>The provider's assembly, which holds the XML and the handler classes it names.</summary>
    public Assembly Assembly { get { return assembly; } }

    public Stream GetSupportStream()
    {
      return GetSupportStream(CultureInfo.CurrentUICulture);
    }
  }

  /// <summary>The Server Explorer nodes of the provider's connections.</summary>
  public class DataViewSupport : DataSupport
  {
    public DataViewSupport(string resourceName, Assembly assembly) : base(resourceName, assembly)
    {
    }

    /// <summary>
    /// The handler of a command on a node, as Server Explorer finds it: the node's CommandBinding
    /// with the command's group and id names the handler class (nodeId null: the connection node).
    /// </summary>
    public DataViewCommandHandler CreateCommandHandler(string nodeId, OleCommand command, DataViewHierarchyAccessor accessor)
    {
      System.Xml.XmlDocument document = new System.Xml.XmlDocument();
      using (Stream stream = GetSupportStream())
        document.Load(stream);
      string node = nodeId == null ? "*[local-name()='ConnectionNode']" : "*[local-name()='SelectionNode'][@nid='" + nodeId + "']";
      foreach (System.Xml.XmlElement binding in document.SelectNodes("//" + node + "/*[local-name()='CommandBindings']/*[local-name()='CommandBinding']"))
        if (new Guid(binding.GetAttribute("guid")) == command.GroupGuid && int.Parse(binding.GetAttribute("cmdid"), CultureInfo.InvariantCulture) == command.CommandId)
        {
          DataViewCommandHandler handler = (DataViewCommandHandler)Activator.CreateInstance(Assembly.GetType(binding.GetAttribute("handler"), true), true);
          handler.DataViewHierarchyAccessor = accessor;
          return handler;
        }
      return null;
    }
  }

  /// <summary>The object types of the data source, their identifiers and properties.</summary>
  public class DataObjectSupport : DataSupport
  {
    public DataObjectSupport(string resourceName, Assembly assembly) : base(resourceName, assembly)
    {
    }
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>Leaves to Visual Studio's defaults every object the provider does not make.</summary>
  public class AdoDotNetProviderObjectFactory : DataProviderObjectFactory
  {
    public override object CreateObject(Type objType)
    {
      return null;
    }
  }
}
