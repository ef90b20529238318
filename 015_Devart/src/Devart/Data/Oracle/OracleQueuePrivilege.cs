using System;

namespace Devart.Data.Oracle
{
  /// <summary>A queue's object privilege (DBMS_AQADM.GRANT_QUEUE_PRIVILEGE: ENQUEUE, DEQUEUE, ALL).</summary>
  public enum OracleQueuePrivilege
  {
    Enqueue = 1,
    Dequeue = 2,
    All = 3,
  }

  /// <summary>
  /// AQ system privileges (DBMS_AQADM.GRANT_SYSTEM_PRIVILEGE: ENQUEUE_ANY, DEQUEUE_ANY, MANAGE_ANY);
  /// Enqueue | Dequeue grants both, one call each.
  /// </summary>
  [Flags]
  public enum OracleQueueSystemPrivilege
  {
    Enqueue = 1,
    Dequeue = 2,
    Manager = 4,
  }
}
