using System;
using System.IO;
using OracleServer;

namespace Security.Tests.P015
{
  /// <summary>
  /// Starts the stand-in Oracle server (stubs/OracleServer) in-process on a free loopback port with
  /// its own database file, and stops it on Dispose. Use it as an xunit class fixture.
  /// </summary>
  public sealed class OracleServerFixture : IDisposable
  {
    public const string User = "scott", Password = "tiger";
    private readonly string database = Path.Combine(Path.GetTempPath(), "oracle-standin-test-" + Guid.NewGuid().ToString("N") + ".db");
    private readonly OracleListener listener;

    public OracleServerFixture()
    {
      listener = new OracleListener(0, database, User + "/" + Password);
      listener.Start();
    }

    public int Port { get { return listener.Port; } }

    /// <summary>A direct (TCP) connection string to the stand-in; pass another password to try a wrong one.</summary>
    public string ConnectionString(string password = Password)
    {
      return "Direct=true;Server=127.0.0.1;Port=" + Port + ";SID=orcl;User Id=" + User + ";Password=" + password + ";Pooling=false";
    }

    public void Dispose()
    {
      listener.Dispose();
      foreach (string file in new[] { database, database + "-wal", database + "-shm" })
        try { File.Delete(file); } catch (IOException) { }
    }
  }
}
