using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's message texts by key, read from the embedded ErrorMessages.txt. An unknown key
  /// returns the key itself.
  /// </summary>
  internal static class ErrorMessages
  {
    private static readonly Dictionary<string, string> texts = Load();

    private static Dictionary<string, string> Load()
    {
      Dictionary<string, string> result = new Dictionary<string, string>();
      using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.Data.Oracle.ErrorMessages.txt"))
      using (StreamReader reader = new StreamReader(stream))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          int eq = line.IndexOf('=');
          if (line.StartsWith("#") || eq < 0)
            continue;
          result[line.Substring(0, eq)] = line.Substring(eq + 1);
        }
      }
      return result;
    }

    public static string GetString(string key)
    {
      string text;
      return texts.TryGetValue(key, out text) ? text : key;
    }
  }
}
