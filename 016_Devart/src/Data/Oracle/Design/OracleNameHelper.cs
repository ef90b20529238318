/*
 * String helpers for Oracle object names, used by the design-time editors and designers. They
 * cover a quote-aware list splitter, a check for whether an identifier needs double quotes, and
 * two parsers for owner.object names, one keeping quoted parts and uppercasing the rest, the other
 * stripping quotes. They also rewrite TableDirect and stored procedure commands into text and list
 * table names from the data dictionary. Both parsers scan for the first dot outside double quotes
 * and then recurse on the text after it.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using Devart.Data.Oracle;
using System.Data.Common;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.Oracle.Design
{
  internal class OracleNameHelper
  {
    public static string[] SplitBySemicolon(string fields)
    {
      return SplitList(fields, ';');
    }

    public static string[] SplitByDot(string part)
    {
      return SplitList(part, '.');
    }

    /// <summary>
    /// Splits on separator only outside backtick or double-quote pairs and keeps the quotes and any
    /// empty items. For example, a;"b;c"; yields a, "b;c" and an empty last item, and an empty list
    /// yields one empty item.
    /// </summary>
    private static string[] SplitList(string list, char separator)
    {
      ArrayList results = new ArrayList();
      char c;
      // '\0' means outside quotes; any other value is the quote character that opened the current
      // span.
      char currentQuoteChar = '\0';
      char prevQuoteChar = currentQuoteChar;
      int listLen = list.Length;
      int nStart = 0;

      for (int i = 0; i < listLen; )
      {
        c = list[i];
        if (c == separator && currentQuoteChar == '\0')
        {
          results.Add(list.Substring(nStart, i - nStart));
          // The next item starts just after the separator, and i moves to the same place.
          nStart = i = i + 1;
        }
        else
        {
          if (currentQuoteChar == '\\')
            currentQuoteChar = prevQuoteChar;
          else if (c == '`' || c == '"')
            if (currentQuoteChar == '\0')
              currentQuoteChar = c;
            else if (currentQuoteChar == c)
              currentQuoteChar = '\0';
          i++;
        }
      }
      // The text after the last separator is always added, so n separators outside quotes give n+1
      // items.
      results.Add(list.Substring(nStart, list.Length - nStart));
      return (string[])results.ToArray(typeof(string));
    }

    /// <summary>
    /// Returns true when the trimmed name is a reserved word, starts with a digit, or has a
    /// character outside A–Z at the first position or outside A–Z, 0–9, #, _ and $ later. Lowercase
    /// counts as needing quotes, so emp gives true and EMP gives false. A name already wrapped in
    /// double quotes, or one that is empty after trimming, gives false unless it is reserved.
    /// </summary>
    public static bool IsIdentifierQuotingRequired(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      const char quote = '"';

      string identifier = name.Trim();
      // The reserved-word lookup ignores case through an invariant-culture ToUpper, and a non-null
      // entry means the word is reserved.
      if (OracleReservedWords.Words[identifier.ToUpper(System.Globalization.CultureInfo.InvariantCulture)] != null)
        return true;

      int len = identifier.Length;
      if (len > 0 &&
          (identifier[0] != quote || identifier[len - 1] != quote)
         )
      {
        if (identifier[0] >= '0' && identifier[0] <= '9')
          return true;

        for (int i = 0; i < len; i++)
        {
          char c = identifier[i];
          if (c >= 'A' && c <= 'Z')
            continue;

          // Digits, #, _ and $ are allowed only after the first character.
          if (i != 0)
          {
            if (c >= '0' && c <= '9') continue;
            if (c == '#') continue;
            if (c == '_') continue;
            if (c == '$') continue;
          }
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Uppercases each dot-separated part that is outside quotes and keeps quoted parts as written,
    /// so scott."Emp" becomes SCOTT."Emp" and a.b.c becomes A.B.C through recursion on the text
    /// after the first dot.
    /// </summary>
    public static string NormalizeQualifiedName(string name)
    {
      int len = name.Length;
      char instr = '\0';
      int pointPos;
      // instr is '\0' outside quotes, '"' inside them, and 'f' once an unquoted dot is found; 'f'
      // stops the loop with pointPos one past that dot.
      for (pointPos = 0; pointPos < len && instr != 'f'; pointPos++)
        switch (name[pointPos])
        {
          case '"':
            instr = (instr == '"') ? '\0' : '"';
            break;
          case '.':
            if (instr == '\0')
              instr = 'f';
            break;
        }

      // pointPos equals the length when there is no unquoted dot, and also when the dot is the
      // last character, so a. is passed whole to Quote and becomes A.
      if (pointPos != name.Length)
      {
        // pointPos - 1 leaves out the dot itself.
        string owner = Quote(name.Substring(0, pointPos - 1));
        string obj = name.Substring(pointPos, name.Length - pointPos);
        obj = NormalizeQualifiedName(obj);
        return owner + "." + obj;
      }

      return Quote(name);
    }

    /// <summary>
    /// Leaves empty names and names wrapped in double quotes alone and uppercases the rest using
    /// the current culture.
    /// </summary>
    private static string Quote(string name)
    {
      if (name.Length == 0)
        return name;

      int len = name.Length - 1;
      if (name[0] == '"' && name[len] == '"')
        return name;

      return name.ToUpper();
    }

    /// <summary>
    /// Splits at the first unquoted dot in the same way, but returns the parts through User, which
    /// strips wrapping quotes; owner is null when there is no dot. For example, scott."Emp" gives
    /// owner SCOTT and obj Emp.
    /// </summary>
    public static void ParseQualifiedName(string name, out string owner, out string obj)
    {
      int len = name.Length;
      char instr = '\0';
      int pointPos;
      for (pointPos = 0; pointPos < len && instr != 'f'; pointPos++)
        switch (name[pointPos])
        {
          case '"':
            instr = (instr == '"') ? '\0' : '"';
            break;
          case '.':
            if (instr == '\0')
              instr = 'f';
            break;
        }

      if (pointPos != name.Length)
      {
        owner = name.Substring(0, pointPos - 1);
        owner = User(owner);
        obj = name.Substring(pointPos, name.Length - pointPos);
        string subOwner, subName;
        // Any further dots are parsed again and joined back without quotes, so a.b.c gives owner A
        // and obj B.C.
        ParseQualifiedName(obj, out subOwner, out subName);
        if (subOwner == null)
          obj = subName;
        else
          obj = subOwner + "." + subName;
      }
      else
      {
        owner = null;
        obj = User(name);
      }
    }

    /// <summary>
    /// Removes one pair of wrapping double quotes and keeps the case, so "Emp" gives Emp; other
    /// names are uppercased.
    /// </summary>
    private static string User(string name)
    {
      if (name.Length == 0)
        return name;

      int len = name.Length - 1;
      if (name[0] == '"' && name[len] == '"')
      {
        // The closing quote is removed first, so len still points at it; removing index 0 first
        // would shift it.
        name = name.Remove(len, 1);
        name = name.Remove(0, 1);
        return name;
      }

      return name.ToUpper();
    }

    /// <summary>
    /// A TableDirect command becomes a select * query on the named table. A stored procedure
    /// command with a connection gets its parameters derived and its text replaced by SQL from a
    /// non-public OracleCommand method. Both cases switch to CommandType.Text, and other command
    /// types stay as they are.
    /// </summary>
    public static void PrepareCommand(OracleCommand command)
    {
      if (command == null)
        throw new System.ArgumentNullException("command");

      if (command.CommandType == CommandType.TableDirect)
      {
        string obj, owner;
        ParseQualifiedName(command.CommandText, out owner, out obj);
        if (owner != null && IsIdentifierQuotingRequired(owner))
          owner = '"' + owner + '"';
        if (IsIdentifierQuotingRequired(obj))
          obj = '"' + obj + '"';

        // For example, emp gives select * from EMP, and "my tab" gives select * from "my tab"
        // because the parsed name my tab needs quoting again.
        command.CommandText = "select * from " + (owner == null ? obj : owner + "." + obj);
        command.CommandType = CommandType.Text;
      }
      else if (command.CommandType == CommandType.StoredProcedure)
      {
        // The method is found by name among non-public instance methods; if none matches, the text
        // and type stay unchanged although the connection has been opened.
        System.Reflection.MethodInfo[] methods = typeof(OracleCommand).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);

        // Without a connection the command remains a StoredProcedure.
        if (command.Connection == null)
          return;

        command.Connection.Open();
        foreach (MethodInfo minfo in methods)
          if (minfo.Name == "CreateStoredProcSql")
          {
            OracleCommandBuilder.DeriveParameters(command);
            // The current CommandText is the only argument, and the result's ToString becomes the
            // new text.
            command.CommandText = minfo.Invoke(command, new object[] { command.CommandText }).ToString();
            command.CommandType = CommandType.Text;
          }
      }
    }
    
    #region Helpers

    /// <summary>
    /// Opens the connection and lists table names, each passed through OracleUtils.QuoteIfNeed:
    /// tables in the own schema appear bare, others as owner.table. A null connection gives an
    /// empty list.
    /// </summary>
    internal static IList GetTableNames(OracleConnection connection, bool allSchemas)
    {
      ArrayList list = new ArrayList();

      if (connection != null)
      {
        connection.Open();

        String sql;

        // Without allSchemas only user_tables is read, with an empty owner column. With it,
        // all_tables is read, DECODE empties the owner for the current schema, and NULLS FIRST
        // puts those own tables ahead of the rest, each group sorted by table name.
        if (!allSchemas)
          sql = "SELECT '' UserName, table_name FROM user_tables ORDER BY 2";
        else
          sql = "SELECT DECODE(Owner, SYS_CONTEXT ('USERENV', 'CURRENT_SCHEMA'), '', Owner) UserName, table_name FROM all_tables ORDER BY 1 NULLS FIRST, 2";
          
        OracleCommand command = new OracleCommand(sql, connection);
        OracleDataReader dr = command.ExecuteReader();

        while (dr.Read())
        {
          // Oracle reads '' as NULL: the user's own tables come with no owner.
          string schema = dr.IsDBNull(0) ? "" : dr.GetString(0);

          // For example, owner HR and table EMPLOYEES give HR.EMPLOYEES when QuoteIfNeed leaves
          // both unchanged.
          if (schema == "")
            list.Add(OracleUtils.QuoteIfNeed(dr.GetString(1)));
          else
            list.Add(OracleUtils.QuoteIfNeed(schema) + "." + OracleUtils.QuoteIfNeed(dr.GetString(1)));
        }
      }

      return list;
    }

    #endregion Helpers
  }
}
