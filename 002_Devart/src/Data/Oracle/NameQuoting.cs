/*
 * Holds Oracle privilege names and helpers that quote or unquote identifiers. The quoting decision
 * goes to OracleUtils, except when quoted output is enabled.
 */
using System;
using System.Data.Metadata.Edm;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle
{
  internal class NameQuoting
  {
    internal const string SelectAnyTablePrivilege = "SELECT ANY TABLE";
    internal const string ExecuteAnyProcedurePrivilege = "EXECUTE ANY PROCEDURE";
    internal const string SelectPrivilege = "SELECT";
    internal const string ExecutePrivilege = "EXECUTE";

    public static string QuoteQualifiedName(string name)
    {
      int dotIndex = name.IndexOf('.');
      // Only a name with exactly one dot, not at the end, is split into schema and object parts; a
      // name with no dot or several dots is quoted whole. A null name throws
      // NullReferenceException at IndexOf.
      if (name.Contains(".") && dotIndex == name.LastIndexOf('.') && dotIndex < name.Length - 1)
      {
        string schemaName = name.Substring(0, dotIndex);
        string objectName = name.Substring(dotIndex + 1, name.Length - dotIndex - 1);
        int colonIndex = objectName.IndexOf(":");
        // An integer overload suffix after a single inner colon stays unquoted. HR.PKG:2 becomes
        // the quoted HR, a dot, the quoted PKG, then :2.
        if (colonIndex > 0 && colonIndex < objectName.Length - 1 && colonIndex == objectName.LastIndexOf(":"))
        {
          string overload = objectName.Substring(colonIndex + 1, objectName.Length - colonIndex - 1);
          string baseName = objectName.Substring(0, colonIndex);
          int overloadNumber;
          if (int.TryParse(overload, out overloadNumber))
            return QuoteIdentifier(schemaName) + "." + QuoteIdentifier(baseName) + ":" + overload;
        }
        return QuoteIdentifier(schemaName) + "." + QuoteIdentifier(objectName);
      }
      return QuoteIdentifier(name);
    }

    public static string QuoteMemberName(EdmMember member)
    {
      return QuoteIdentifier(member.Name);
    }

    public static string QuoteIdentifier(string name)
    {
      // With quoted output on, names pass through as given, except ROWNUM, which still goes
      // through QuoteIfNeed.
      if (ComponentRegistry.Workarounds.QuotedOutput && name != "ROWNUM")
        return name;
      return OracleUtils.QuoteIfNeed(name);
    }

    public static string QuoteIfNeeded(string name)
    {
      return OracleUtils.QuoteIfNeed(name);
    }

    public static string UnquoteIdentifier(string name)
    {
      return OracleUtils.UnQuote(name);
    }
  }
}
