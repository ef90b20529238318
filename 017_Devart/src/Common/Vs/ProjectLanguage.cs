using System;

namespace Devart.Common.Vs
{
  #region Code Language

  /// <summary>
  /// c# or VB.NET.
  /// </summary>
  internal class ProjectLanguage
  {
    /// <summary>
    /// Gets the instance of the class corresponding to the specified project type GUID.
    /// </summary>
    /// <param name="projectTypeGuid">Project type GUID.</param>
    /// <returns>The instance of the class.</returns>
    public static ProjectLanguage FromProjectTypeGuid(string projectTypeGuid)
    {
      // The comparison ignores case, so upper- and lower-case spellings of this GUID map to the
      // same language.
      if (string.Compare(projectTypeGuid, "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        return CSharp;
      }

      if (string.Compare(projectTypeGuid, "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        return VisualBasic;
      }
      // Any other GUID, including null, gives null, so callers must check the result before using
      // it.
      return null;
    }

    /// <summary>
    /// Desired clr language.
    /// </summary>
    private ClrLanguage language;

    /// <summary>
    /// Extension of code file.
    /// </summary>
    private string extension;

    /// <summary>
    /// Initializes a new instance of the class with the specified clr language and extension of code file.
    /// </summary>
    /// <param name="language">Desired clr language.</param>
    /// <param name="extension">Extension of code file.</param>
    private ProjectLanguage(ClrLanguage language, string extension)
    {
      // The constructor is private, so CSharp and VisualBasic are the only instances and can be
      // compared by reference.
      this.language = language;
      this.extension = extension;
    }

    /// <summary>
    /// Represents c#.
    /// </summary>
    public static readonly ProjectLanguage CSharp = new ProjectLanguage(ClrLanguage.CSharp, ".cs");

    /// <summary>
    /// Represents VB.NET.
    /// </summary>
    public static readonly ProjectLanguage VisualBasic = new ProjectLanguage(ClrLanguage.Vb, ".vb");

    /// <summary>
    /// Desired clr language.
    /// </summary>
    public ClrLanguage Language
    {
      get { return language; }
    }

    /// <summary>
    /// Extension of code file.
    /// </summary>
    public string FileExtension
    {
      get { return extension; }
    }
  }

  #endregion
}
