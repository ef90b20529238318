using System;
using System.Data.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// The parameters a placeholder command (StubDbCommand) carries until a real command takes them;
  /// any provider parameter is accepted.
  /// </summary>
  internal class CommandParameterCollection : DbParameterCollectionBase
  {
    protected override Type ParameterType
    {
      get { return typeof(DbParameter); }
    }

    protected override DbCommandBase CommandOwner
    {
      get { return null; }
    }
  }
}
