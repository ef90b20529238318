// Stand-in for the Oracle server (part of stubs/OracleServer): the command line.
//   mono OracleServer.exe PORT [--db FILE] [USER/PASSWORD ...]
// listens on 127.0.0.1:PORT until Enter or end of input; data go to FILE (default: a new
// temporary file); without logins, scott/tiger may log on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace OracleServer
{
  internal static class Program
  {
    private static int Main(string[] args)
    {
      int port;
      if (args.Length < 1 || !int.TryParse(args[0], out port))
      {
        Console.Error.WriteLine("usage: OracleServer PORT [--db FILE] [USER/PASSWORD ...]");
        return 2;
      }
      string db = Path.Combine(Path.GetTempPath(), "oracle-standin-" + Guid.NewGuid().ToString("N") + ".db");
      List<string> logins = new List<string>();
      for (int i = 1; i < args.Length; i++)
      {
        if (args[i] == "--db" && i + 1 < args.Length) db = args[++i];
        else logins.Add(args[i]);
      }
      if (logins.Count == 0) logins.Add("scott/tiger");
      using (OracleListener listener = new OracleListener(port, db, logins.ToArray()) { Log = Console.Error })
      {
        listener.Start();
        Console.WriteLine("Oracle stand-in listening on 127.0.0.1:" + listener.Port + " (database " + db + ")");
        if (Console.In.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
      }
      return 0;
    }
  }
}
