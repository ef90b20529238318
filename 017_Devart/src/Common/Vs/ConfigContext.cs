using System.Configuration;

namespace Devart.Common.Vs
{
  /// <summary>
  /// Holds a file path together with an application configuration.
  /// </summary>
  internal class ConfigContext
  {
    /// <summary>
    /// File path.
    /// </summary>
    private string filePath;

    /// <summary>
    /// Application configuration object.
    /// </summary>
    private Configuration configuration;

    /// <summary>
    /// Initializes a new instance of the class with the specified file path and application configuration.
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="configuration">Configuration.</param>
    public ConfigContext(string filePath, Configuration configuration)
    {
      // Both values are stored as passed, and null is accepted for either.
      this.filePath = filePath;
      this.configuration = configuration;
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    public string FilePath
    {
      get { return filePath; }
    }

    /// <summary>
    /// Gets the application configuration.
    /// </summary>
    public Configuration Configuration
    {
      get { return configuration; }
    }
  }
}
