/*
 * Splits, checks and quotes Oracle identifiers, and converts queue settings between enum values
 * and their text. SplitQualifiedName and Unquote take a possibly quoted schema.object name apart.
 * IsRequiringQuotes and IsQuoted decide whether a name must be wrapped in double quotes, and
 * QuoteIfNeeded applies that wrapping. The Format and Parse methods are independent lookups.
 */
using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  internal class IdentifierHelper
  {
    /// <summary>
    /// A null or empty name throws ArgumentException. Only the first dot outside double quotes or
    /// backticks splits the name: "a.b.c" gives schema "a" and object "b.c", while the dot inside a
    /// quoted "x.y" is skipped.
    /// </summary>
    public static void SplitQualifiedName(string name, out string schema, out string objectName, bool unquote)
    {
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int length = name.Length;
      char state = '\0';
      int i = 0;
      // The loop stops right after the splitting dot has been consumed, so i then points at the
      // first character of the object name.
      for (; i < length && state != 's'; i++)
      {
        switch (name[i])
        {
          case '"':
            state = state == '"' ? '\0' : '"';
            break;
          case '`':
            state = state == '`' ? '\0' : '`';
            break;
          case '.':
            if (state == '\0')
              state = 's';
            break;
        }
      }

      // For "scott.emp" the dot is at index 5 and i ends at 6, so schema is Substring(0, 5) =
      // "scott" and objectName is Substring(6, 3) = "emp". A trailing dot leaves i equal to the
      // length, so the whole name becomes objectName and schema is null.
      if (i != name.Length)
      {
        schema = name.Substring(0, i - 1);
        objectName = name.Substring(i, name.Length - i);
      }
      else
      {
        schema = null;
        objectName = name;
      }

      if (unquote)
      {
        schema = Unquote(schema);
        objectName = Unquote(objectName);
      }
    }

    /// <summary>
    /// Strips one pair of matching outer backticks or double quotes. Names without such a pair, as
    /// well as null and empty names, are returned unchanged.
    /// </summary>
    private static string Unquote(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int last = name.Length - 1;
      if (name[0] == '`' && name[last] == '`')
      {
        name = name.Remove(last, 1);
        name = name.Remove(0, 1);
        return name;
      }
      if (name[0] == '"' && name[last] == '"')
      {
        name = name.Remove(last, 1);
        name = name.Remove(0, 1);
        return name;
      }
      return name;
    }

    /// <summary>
    /// Returns true for any of these: surrounding whitespace, a reserved word in any case, any
    /// lowercase letter, a first character that is not a letter, another character that is not a
    /// letter, digit, underscore, dollar or hash, or a name made only of digits. "EMP_1" needs no
    /// quotes, while "emp", "1A" and "A-B" do. An empty string gives false.
    /// </summary>
    public static bool IsRequiringQuotes(string name)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      if (IsQuoted(name))
        return false;

      char backQuote = '`';
      char doubleQuote = '"';
      string trimmed = name.Trim();
      if (trimmed != name)
        return true;

      if (OracleReservedWords.Words[trimmed.ToUpper(CultureInfo.InvariantCulture)] != null)
        return true;

      int length = trimmed.Length;
      if (length > 0)
      {
        // This check matters for two-character names such as a bare pair of quotes, because
        // IsQuoted needs more than two characters. Those names return false.
        if (trimmed[0] != backQuote || trimmed[length - 1] != backQuote)
        {
          if (trimmed[0] != doubleQuote || trimmed[length - 1] != doubleQuote)
          {
            if (trimmed.ToUpper(CultureInfo.InvariantCulture) != trimmed)
              return true;

            bool allDigits = true;
            for (int i = 0; i < length; i++)
            {
              char c = trimmed[i];
              if (allDigits && !char.IsDigit(c))
                allDigits = false;
              if (!char.IsLetter(c))
              {
                if (i == 0 || !char.IsDigit(c) && c != '_' && c != '$' && c != '#')
                  return true;
              }
            }
            if (allDigits)
              return true;
          }
        }
      }
      return false;
    }

    public static bool IsQuoted(string name)
    {
      if (name != null && name != string.Empty)
      {
        int length = name.Length;
        if (length > 2)
        {
          if (name[0] == '`' && name[length - 1] == '`' || name[0] == '"' && name[length - 1] == '"')
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A null name throws from IsRequiringQuotes. Names that need quotes are wrapped in double
    /// quotes as given, so A-B becomes "A-B". All others are uppercased.
    /// </summary>
    public static string QuoteIfNeeded(string name)
    {
      if (IsRequiringQuotes(name))
        return "\"" + name + "\"";
      return name.ToUpper(CultureInfo.InvariantCulture);
    }

    public static string FormatSortOrder(OracleQueueSortOrder sortOrder)
    {
      switch (sortOrder)
      {
        case OracleQueueSortOrder.Priority:
          return "PRIORITY";
        case OracleQueueSortOrder.EnqueueTime:
          return "ENQ_TIME";
        case OracleQueueSortOrder.PriorityEnqueueTime:
          return "PRIORITY,ENQ_TIME";
        case OracleQueueSortOrder.EnqueueTimePriority:
          return "ENQ_TIME,PRIORITY";
        default:
          return "";
      }
    }

    /// <summary>
    /// Matching is case-insensitive because the value is uppercased with the invariant culture. A
    /// null value throws NullReferenceException, and unrecognized text yields EnqueueTime.
    /// </summary>
    public static OracleQueueSortOrder ParseSortOrder(string value)
    {
      switch (value.ToUpper(CultureInfo.InvariantCulture))
      {
        case "PRIORITY":
          return OracleQueueSortOrder.Priority;
        case "ENQUEUE_TIME":
          return OracleQueueSortOrder.EnqueueTime;
        case "PRIORITY, ENQUEUE_TIME":
          return OracleQueueSortOrder.PriorityEnqueueTime;
        case "ENQUEUE_TIME, PRIORITY":
          return OracleQueueSortOrder.EnqueueTimePriority;
        default:
          return OracleQueueSortOrder.EnqueueTime;
      }
    }

    public static string FormatApiVersion(OracleQueueCompatible version)
    {
      switch (version)
      {
        case OracleQueueCompatible.None:
          return "";
        case OracleQueueCompatible.Oracle80:
          return "8.0";
        case OracleQueueCompatible.Oracle81:
          return "8.1";
        case OracleQueueCompatible.Oracle100:
          return "10.0";
        default:
          return "";
      }
    }

    public static string FormatQueueOperation(OracleQueuePrivilege operation)
    {
      switch (operation)
      {
        case OracleQueuePrivilege.Enqueue:
          return "ENQUEUE";
        case OracleQueuePrivilege.Dequeue:
          return "DEQUEUE";
        case OracleQueuePrivilege.All:
          return "ALL";
        // Any unlisted value is formatted as ALL.
        default:
          return "ALL";
      }
    }

    public static string FormatPrivilege(OracleQueueSystemPrivilege privilege)
    {
      switch (privilege)
      {
        case OracleQueueSystemPrivilege.Enqueue:
          return "ENQUEUE_ANY";
        case OracleQueueSystemPrivilege.Dequeue:
          return "DEQUEUE_ANY";
        case OracleQueueSystemPrivilege.Manager:
          return "MANAGE_ANY";
        // Any unlisted value is formatted as MANAGE_ANY.
        default:
          return "MANAGE_ANY";
      }
    }

    /// <summary>
    /// Only TRANSACTIONAL, in any case, gives Transactional. Empty, NONE and all other text give
    /// None, and null throws.
    /// </summary>
    public static OracleQueueMessageGrouping ParseQueueType(string value)
    {
      switch (value.ToUpper(CultureInfo.InvariantCulture))
      {
        case "":
        case "NONE":
          return OracleQueueMessageGrouping.None;
        case "TRANSACTIONAL":
          return OracleQueueMessageGrouping.Transactional;
        default:
          return OracleQueueMessageGrouping.None;
      }
    }

    /// <summary>
    /// Matches by prefix in the order shown: "10.0.2" gives Oracle100 and "8.1.7" gives Oracle81.
    /// Anything else, such as "9.2", gives None.
    /// </summary>
    public static OracleQueueCompatible ParseApiVersion(string value)
    {
      if (value.StartsWith("10.0"))
        return OracleQueueCompatible.Oracle100;
      if (value.StartsWith("8.0"))
        return OracleQueueCompatible.Oracle80;
      if (value.StartsWith("8.1"))
        return OracleQueueCompatible.Oracle81;
      return OracleQueueCompatible.None;
    }
  }
}
