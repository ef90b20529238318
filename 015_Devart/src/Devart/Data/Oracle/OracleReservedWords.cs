using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>The reserved words of Oracle SQL: a name that is one of them must be quoted.</summary>
  public static class OracleReservedWords
  {
    /// <summary>Each reserved word (any case) maps to true; other names are not held.</summary>
    public static readonly Hashtable Words = new Hashtable(StringComparer.OrdinalIgnoreCase);

    static OracleReservedWords()
    {
      foreach (string word in ("ACCESS ADD ALL ALTER AND ANY AS ASC AUDIT BETWEEN BY CHAR CHECK CLUSTER COLUMN COMMENT COMPRESS CONNECT CREATE CURRENT "
        + "DATE DECIMAL DEFAULT DELETE DESC DISTINCT DROP ELSE EXCLUSIVE EXISTS FILE FLOAT FOR FROM GRANT GROUP HAVING IDENTIFIED IMMEDIATE IN INCREMENT "
        + "INDEX INITIAL INSERT INTEGER INTERSECT INTO IS LEVEL LIKE LOCK LONG MAXEXTENTS MINUS MLSLABEL MODE MODIFY NOAUDIT NOCOMPRESS NOT NOWAIT NULL "
        + "NUMBER OF OFFLINE ON ONLINE OPTION OR ORDER PCTFREE PRIOR PRIVILEGES PUBLIC RAW RENAME RESOURCE REVOKE ROW ROWID ROWNUM ROWS SELECT SESSION "
        + "SET SHARE SIZE SMALLINT START SUCCESSFUL SYNONYM SYSDATE TABLE THEN TO TRIGGER UID UNION UNIQUE UPDATE USER VALIDATE VALUES VARCHAR VARCHAR2 "
        + "VIEW WHENEVER WHERE WITH").Split(' '))
        Words[word] = true;
    }

    /// <summary>Whether the name may stand unquoted, being no reserved word.</summary>
    public static bool IsNonReserved(string name)
    {
      return !Words.ContainsKey(name);
    }
  }
}
