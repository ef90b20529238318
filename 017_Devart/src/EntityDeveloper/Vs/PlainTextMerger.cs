  using System;
using System.IO;
using System.Text;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Merges newly generated text into a file the user may have edited, using a cached copy of the
  /// previous generation as the common base.
  /// </summary>
  internal sealed class PlainTextMerger
  {

    internal static readonly PlainTextMerger Instance = new PlainTextMerger();

    private string _cacheFolder;

    private PlainTextMerger()
    {
      // We cannot use model folder because it can be read-only
      _cacheFolder = _cacheFolder = Path.Combine(Path.GetTempPath(), @"EntityDeveloper\MergeCache");
    }

    internal StringBuilder Merge(global::EntityDeveloper.TemplateEngine.OutputFile outFile, string finalFileName)
    {
      // The cache key is the path's string hash, so two paths with the same hash share one cache
      // file.
      int hash = finalFileName.GetHashCode();
      string hashFileName = Path.Combine(_cacheFolder, hash.ToString());

      // If there is nothing to merge with, we cache and return the new version.
      if (!File.Exists(finalFileName) || !File.Exists(hashFileName))
      {
        if (!Directory.Exists(_cacheFolder))
          Directory.CreateDirectory(_cacheFolder);

        File.WriteAllText(hashFileName, outFile.Source.ToString());
        return outFile.Source;
      }

      // Take base version from cache
      string baseFileText = File.ReadAllText(hashFileName);

      // Take users version from disk
      string leftFileText = File.ReadAllText(finalFileName);

      // Take newly generated version
      string patchText = outFile.Source.ToString();

      // Builds a patch from the previous generation to the new one and applies it to the user's
      // version.
      var df = new DiffMatchPatch.diff_match_patch();
      var patches = df.patch_make(baseFileText, patchText);
      object[] res = df.patch_apply(patches, leftFileText);

      if (res != null && res.Length == 2)
      {
        bool[] patchResults = res[1] as bool[];
        if (patchResults != null)
        {
          // The merge is accepted only if every patch applied; the cache then moves to the new
          // generation.
          if (!Array.Exists(patchResults, (c) => !c))
          {
            File.WriteAllText(hashFileName, patchText);
            return new StringBuilder(res[0] as string);
          }
        }
      }

      // Null means the merge failed, and the cache still holds the old base.
      return null;
    }

  }
}
