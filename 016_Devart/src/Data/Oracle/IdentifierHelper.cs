/*
 * Splits, unquotes and quotes Oracle schema-qualified identifiers, and converts queue option enums
 * to and from their text forms. SplitName splits at the first dot outside double quotes or
 * backquotes and can strip one enclosing quote pair from each part through Unquote. QuoteIfNeeded
 * combines IsQuoted and RequiresQuoting, which checks whitespace, reserved words, letter case and
 * allowed characters. The other methods are switch mappings whose unrecognised inputs fall back to
 * a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Security;
using System.Globalization;
using System.ComponentModel.Design;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal class IdentifierHelper
    {
        /// <summary>
        /// Throws ArgumentException for null or empty input. Only the first unquoted dot splits, so
        /// "A.B.C" yields schema "A" and object "B.C".
        /// </summary>
        public static void SplitName(string name, out string schema, out string objectName, bool unquote)
        {
            if (name == null || name.Length == 0)
                throw new ArgumentException("name");
            int length = name.Length;
            // Holds '\0' outside quotes, the open quote character inside one, or 's' once a
            // splitting dot is found, which ends the loop.
            char state = '\0';
            int i;
            for (i = 0; i < length && state != 's'; ++i)
            {
                char ch = name[i];
                switch (ch)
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
            // The loop stops one past the dot, so for "SCOTT.EMP" i is 6, giving schema "SCOTT"
            // and object "EMP". A dot inside quotes is skipped, so "\"A.B\".C" splits into
            // "\"A.B\"" and "C".
            if (i != name.Length)
            {
                schema = name.Substring(0, i - 1);
                objectName = name.Substring(i, name.Length - i);
            }
            else
            {
                schema = (string)null;
                objectName = name;
            }
            if (!unquote)
                return;
            schema = IdentifierHelper.Unquote(schema);
            objectName = IdentifierHelper.Unquote(objectName);
        }
        /// <summary>
        /// Removes one matching pair of backquotes or double quotes and leaves inner characters as
        /// they are; null, empty and unquoted names come back unchanged.
        /// </summary>
        private static string Unquote(string name)
        {
            if (name == null || name.Length == 0)
                return name;
            int last = name.Length - 1;
            char ch1 = name[0];
            char ch2 = name[last];
            if (ch1 == '`' && ch2 == '`')
            {
                name = name.Remove(last, 1);
                name = name.Remove(0, 1);
                return name;
            }
            if (ch1 == '"' && ch2 == '"')
            {
                name = name.Remove(last, 1);
                name = name.Remove(0, 1);
                return name;
            }
            return name;
        }
        /// <summary>
        /// For example, "emp" (lowercase), "1A" (leading digit), "MY-TAB" (hyphen) and " EMP"
        /// (space) all need quoting, while "EMP_1" does not unless it is a reserved word.
        /// </summary>
        public static bool RequiresQuoting(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (IdentifierHelper.IsQuoted(name))
                return false;
            char ch1 = '`';
            char ch2 = '"';
            char ch3 = '\0';
            string str = name.Trim();
            if (str != name)
                return true;
            // The reserved-word table is keyed by uppercase text, so a reserved word needs quoting
            // in any letter case.
            if (OracleReservedWords.Words[(object)str.ToUpper(CultureInfo.InvariantCulture)] != null)
                return true;
            int length = str.Length;
            if (length > 0 && (str[0] != ch1 || str[length - 1] != ch1) && (str[0] != ch2 || str[length - 1] != ch2))
            {
                if (str.ToUpper(CultureInfo.InvariantCulture) != str)
                    return true;
                bool flag = true;
                for (int index = 0; index < length; ++index)
                {
                    ch3 = str[index];
                    if (flag && !char.IsDigit(ch3))
                        flag = false;
                    // The first character must be a letter; later ones may also be digits, '_',
                    // '$' or '#'.
                    if (!char.IsLetter(ch3) && (index == 0 || !char.IsDigit(ch3) && ch3 != '_' && (ch3 != '$' && ch3 != '#')))
                        return true;
                }
                if (flag)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Needs more than two characters, so a bare pair of quote characters counts as unquoted.
        /// </summary>
        public static bool IsQuoted(string name)
        {
            if (name != null && !(name == string.Empty))
            {
                int length = name.Length;
                if (length > 2 && (name[0] == '`' && name[length - 1] == '`' || name[0] == '"' && name[length - 1] == '"'))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Wraps the name in double quotes as given, so "emp" becomes "\"emp\""; otherwise a quoted
        /// name is returned as is and any other name in uppercase.
        /// </summary>
        public static string QuoteIfNeeded(string name)
        {
            if (IdentifierHelper.RequiresQuoting(name))
                return "\"" + name + "\"";
            if (IdentifierHelper.IsQuoted(name))
                return name;
            return name.ToUpper(CultureInfo.InvariantCulture);
        }
        public static string SortOrderToString(OracleQueueSortOrder sortOrder)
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
        /// Matches the uppercased value exactly, including the space after the comma, and falls
        /// back to EnqueueTime; a null value throws at ToUpper.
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
        public static string CompatibleToString(OracleQueueCompatible compatible)
        {
            switch (compatible)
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
        /// <summary>
        /// Unlisted values fall back to "ALL".
        /// </summary>
        public static string PrivilegeToString(OracleQueuePrivilege privilege)
        {
            switch (privilege)
            {
                case OracleQueuePrivilege.Enqueue:
                    return "ENQUEUE";
                case OracleQueuePrivilege.Dequeue:
                    return "DEQUEUE";
                case OracleQueuePrivilege.All:
                    return "ALL";
                default:
                    return "ALL";
            }
        }
        public static string SystemPrivilegeToString(OracleQueueSystemPrivilege privilege)
        {
            switch (privilege)
            {
                case OracleQueueSystemPrivilege.Enqueue:
                    return "ENQUEUE_ANY";
                case OracleQueueSystemPrivilege.Dequeue:
                    return "DEQUEUE_ANY";
                case OracleQueueSystemPrivilege.Manager:
                    return "MANAGE_ANY";
                default:
                    return "MANAGE_ANY";
            }
        }
        /// <summary>
        /// Null, empty and "NONE" give None; only "TRANSACTIONAL" in any case gives Transactional.
        /// </summary>
        public static OracleQueueMessageGrouping ParseMessageGrouping(string value)
        {
            switch (value == null ? null : value.ToUpper(CultureInfo.InvariantCulture))
            {
                case "":
                case "NONE":
                case null:
                    return OracleQueueMessageGrouping.None;
                case "TRANSACTIONAL":
                    return OracleQueueMessageGrouping.Transactional;
                default:
                    return OracleQueueMessageGrouping.None;
            }
        }
        /// <summary>
        /// Tests prefixes in order, so "10.0.2" gives Oracle100 and "8.1.7" gives Oracle81; "9.2"
        /// gives None, and null throws.
        /// </summary>
        public static OracleQueueCompatible ParseCompatible(string value)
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
