/*
 * Works out what kind of process is hosting the code, from its lowercased process name: the
 * designer, EdmGen, EF6 tooling or an ordinary runtime. The result is kept in a static field,
 * which Current fills on its first read while the field still holds Undefined.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Diagnostics;

namespace Devart.Common.Entity
{
  static class HostDetector
  {
    static EfVersionKind runtimeSchemaType;
    static public EfVersionKind Current
    {
      get
      {
        if (runtimeSchemaType == EfVersionKind.Undefined)
          SetRunTimeType();

        return runtimeSchemaType;
      }
    }

    /// <summary>
    /// Any failure while reading the process name gives Unknown instead of an exception. A name
    /// that is not in the list, such as "myapp", maps to Runtime.
    /// </summary>
    static private void SetRunTimeType()
    {
      string process;
      try
      {
        process = GetCmdName();
      }
      catch (Exception)
      {
        runtimeSchemaType = EfVersionKind.Unknown;
        return;
      }

      switch (process)
      {
        case "devenv":
        case "entitydeveloper":
        case "entitydeveloper.vshost":
          runtimeSchemaType = EfVersionKind.Designer;
          break;
        case "edmgen":
        case "edmgen2":
          runtimeSchemaType = EfVersionKind.EdmGen;
          break;
        case "migrate":
        case "ef6":
          runtimeSchemaType = EfVersionKind.EF6;
          break;
        default:
          runtimeSchemaType = EfVersionKind.Runtime;
          break;
      }
    }

    static private string GetCmdName()
    {
      Process p = Process.GetCurrentProcess();

      string res = p.ProcessName;
      if (String.IsNullOrEmpty(res))
        res = Path.GetFileNameWithoutExtension(p.MainModule.FileName).ToLowerInvariant();
      else
        res = res.ToLowerInvariant();
      return res;
    }
  }
}
