using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>The .NET encodings the client uses for the Oracle character sets and its own texts.</summary>
  internal static class CharsetMapper
  {
    /// <summary>The encoding of a Windows code page, as mapped from an Oracle charset id.</summary>
    public static Encoding a(int codePage)
    {
      return Encoding.GetEncoding(codePage);
    }

    /// <summary>The encoding of texts that hold ASCII only, such as the base64 text of a ROWID.</summary>
    public static Encoding a()
    {
      return Encoding.ASCII;
    }

    /// <summary>The encoding of script files and message payloads given as strings: the system's.</summary>
    public static Encoding GetDefaultEncoding()
    {
      return Encoding.Default;
    }

    /// <summary>The encoding of the names the client passes to OCI.</summary>
    public static Encoding GetEncoding()
    {
      return Encoding.Default;
    }
  }
}
