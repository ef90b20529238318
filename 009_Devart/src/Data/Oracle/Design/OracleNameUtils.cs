/*
 * Parses and normalizes Oracle object names for design-time tools. Dot- or semicolon-separated
 * names are split outside quotes, and quoted identifiers are kept as they are while unquoted ones
 * are upper-cased. Quotes are added back only where NeedsQuoting demands it.
 * QualifyTableDirectCommand uses SplitOwnerAndName and NeedsQuoting to turn TableDirect and
 * StoredProcedure commands into plain Text commands. GetTableNames builds a picker list of table
 * names, where only tables outside the current schema get an owner prefix.
 */
namespace Devart.Data.Oracle.Design
{
  using System;
  using System.Collections;
  using System.Globalization;
  using System.Reflection;
  using System.Text;

  using Devart.Data.Oracle;

  class OracleNameUtils
  {
    static public string[] SplitBySemicolon(string str)
    {
      return Split(str, ';');
    }

    static public string[] SplitByDot(string str)
    {
      return Split(str, '.');
    }

    /// <summary>
    /// Splits on splitChar only when outside a backtick or double-quote pair; a quote closes only
    /// on the same character that opened it. For example, a."b.c" split by '.' gives a and "b.c".
    /// Empty input yields one empty item, and a trailing separator yields a trailing empty item.
    /// </summary>
    static private string[] Split(string str, char splitChar)
    {
      ArrayList items = new ArrayList();
      int i = 0;
      int len = str.Length;
      int start = 0;

      char quote = '\0';
      char commentChar = quote;
      char c = '\0';
      while (i < len)
      {
        c = str[i];
        if ((c == splitChar) && (quote == '\0'))
        {
          items.Add(str.Substring(start, i - start));
          start = ++i;
        }
        else
        {
          if (quote == '\\')
            quote = commentChar;
          else if (c == '`' || c == '\"')
          {
            if (quote == '\0')
              quote = c;
            else if (quote == c)
              quote = '\0';
          }

          i++;
        }
      }

      items.Add(str.Substring(start, i - start));

      return (string[])items.ToArray(typeof(string));
    }

    /// <summary>
    /// Returns true for reserved words (trimmed, upper-cased with invariant culture) regardless of
    /// quotes. Otherwise a name wrapped in double quotes, or an empty one, needs none. An unwrapped
    /// name needs quotes if it starts with a digit or has any character other than A-Z, except that
    /// digits, '#', '_' and '$' are allowed after the first position. So EMP_1 gives false and Emp
    /// gives true, because of the lowercase m.
    /// </summary>
    static public bool NeedsQuoting(string identifier)
    {
      if (identifier == null)
        throw new ArgumentNullException("name");

      char quote = '\"';

      string tmp = identifier.Trim();
      if (OracleReservedWords.Words[tmp.ToUpper(CultureInfo.InvariantCulture)] != null)
        return true;

      int len = tmp.Length;
      if (len > 0)
      {
        if (tmp[0] != quote || tmp[len - 1] != quote)
        {
          if (tmp[0] >= '0' && tmp[0] <= '9')
            return true;

          for (int i = 0; i < len; i++)
          {
            char ch = tmp[i];
            if (!(ch >= 'A' && ch <= 'Z'))
            {
              if (i != 0)
              {
                if (ch >= '0' && ch <= '9')
                  continue;

                switch (ch)
                {
                  case '#':
                  case '_':
                  case '$':
                    continue;
                }
              }
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// The loop stops one past the first dot outside double quotes, so i-1 is that dot's index.
    /// Only the part before it is normalized here, and the rest recurses. For example,
    /// scott."Emp".x gives SCOTT."Emp".X.
    /// </summary>
    static public string NormalizeQualifiedName(string tableName)
    {
      int length = tableName.Length;
      char mode = '\0';

      int i = 0;
      for (; (i < length) && (mode != 's'); i++)
      {
        switch (tableName[i])
        {
          case '"':
            mode = (mode == '\"') ? '\0' : '\"';
            break;
          case '.':
            if (mode == '\0')
              mode = 's';
            break;
        }
      }

      if (i != tableName.Length)
      {
        string schema = tableName.Substring(0, i - 1);
        schema = NormalizeIdentifier(schema);

        string name = tableName.Substring(i, tableName.Length - i);
        name = NormalizeQualifiedName(name);

        return schema + "." + name;
      }
      else
      {
        return NormalizeIdentifier(tableName);
      }
    }

    static private string NormalizeIdentifier(string identifier)
    {
      if (identifier.Length == 0)
        return identifier;

      int len = identifier.Length - 1;

      if (identifier[0] == '"' && identifier[len] == '"')
        return identifier;
      else
        return identifier.ToUpper();
    }

    /// <summary>
    /// Same dot scan as NormalizeQualifiedName, but the quotes are stripped. Only the first segment
    /// becomes the schema. Later segments are unquoted or upper-cased recursively and rejoined with
    /// dots, so "a"."b".c gives schema a and name b.C. With no unquoted dot, schema is null.
    /// </summary>
    static public void SplitOwnerAndName(string tableName, out string schema, out string name)
    {
      int length = tableName.Length;
      char mode = '\0';

      int i = 0;
      for (; (i < length) && (mode != 's'); i++)
      {
        switch (tableName[i])
        {
          case '"':
            mode = (mode == '\"') ? '\0' : '\"';
            break;
          case '.':
            if (mode == '\0')
              mode = 's';
            break;
        }
      }

      if (i != tableName.Length)
      {
        schema = tableName.Substring(0, i - 1);
        schema = UnquoteOrUpper(schema);

        name = tableName.Substring(i, tableName.Length - i);
        SplitOwnerAndName(name, out var innerSchema, out var innerName);

        if (innerSchema == null)
          name = innerName;
        else
          name = innerSchema + "." + innerName;
      }
      else
      {
        schema = null;

        name = UnquoteOrUpper(tableName);
      }
    }

    static private string UnquoteOrUpper(string identifier)
    {
      if (identifier.Length == 0)
        return identifier;

      int len = identifier.Length - 1;

      if (identifier[0] == '"' && identifier[len] == '"')
      {
        // The last character is removed before the first so that index len still points at the
        // closing quote.
        identifier = identifier.Remove(len, 1);
        identifier = identifier.Remove(0, 1);

        return identifier;
      }
      else
        return identifier.ToUpper();
    }

    /// <devsummary>
    /// Changes the command text of TableDirect and StoredProcedure commands.
    /// </devsummary>
    static public void QualifyTableDirectCommand(OracleCommand command)
    {
      if (command == null)
        throw new ArgumentNullException("command");

      if (command.CommandType == System.Data.CommandType.TableDirect)
      {
        string schema;
        string tableName;
        SplitOwnerAndName(command.CommandText, out schema, out tableName);

        // SplitOwnerAndName stripped the quotes, so they are re-added only where the bare name
        // would otherwise be misread.
        if (schema != null && NeedsQuoting(schema))
          schema = '\"' + schema + '\"';
        if (NeedsQuoting(tableName))
          tableName = '\"' + tableName + '\"';

        command.CommandText = "select * from " + ((schema == null) ? tableName : schema + "." + tableName);
        command.CommandType = System.Data.CommandType.Text;
      }
      else if (command.CommandType == System.Data.CommandType.StoredProcedure)
      {
        MethodInfo[] methods = typeof(OracleCommand).GetMethods(
               BindingFlags.NonPublic
               | BindingFlags.Instance);

        if (command.Connection == null)
          return;

        // Opens the connection before DeriveParameters, which needs it to describe the procedure.
        command.Connection.Open();
        

        for (int i = 0; i < methods.Length; i++)
        {
          // Calls the non-public CreateStoredProcSql found by reflection on the command's own
          // text, after the parameters are derived.
          if (methods[i].Name == "CreateStoredProcSql")
          {
            OracleCommandBuilder.DeriveParameters(command);
            command.CommandText = methods[i].Invoke(command, new object[] { command.CommandText }).ToString();
            command.CommandType = System.Data.CommandType.Text;
          }
        }
      }
    }

    internal static IList GetTableNames(OracleConnection conn, bool quoteNames)
    {
      ArrayList tables = new ArrayList();
      // A null connection gives an empty list without querying.
      if (conn != null)
      {
        conn.Open();

        string sql;
        if (!quoteNames)
          sql = "SELECT '' UserName, table_name FROM user_tables ORDER BY 2";
        else
          sql = "SELECT DECODE(Owner, SYS_CONTEXT ('USERENV', 'CURRENT_SCHEMA'), '', Owner) UserName, table_name FROM all_tables ORDER BY 1 NULLS FIRST, 2";

        OracleDataReader reader = new OracleCommand(sql, conn).ExecuteReader();
        while (reader.Read())
        {
          // Oracle treats '' as NULL, so the DECODE branch for the current schema arrives as
          // DBNull. NULLS FIRST therefore lists current-schema tables first, without owner
          // prefixes.
          string owner = reader.IsDBNull(0) ? "" : reader.GetString(0);
          if (owner == "")
            tables.Add(OracleUtils.QuoteIfNeed(reader.GetString(1)));
          else
            tables.Add(OracleUtils.QuoteIfNeed(owner) + "." + OracleUtils.QuoteIfNeed(reader.GetString(1)));
        }
      }

      return tables;
    }


  }
}
