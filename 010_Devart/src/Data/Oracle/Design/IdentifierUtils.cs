/*
 * Parses, normalizes and quotes Oracle identifiers written in dot notation, and rewrites
 * design-time commands into plain SQL text. Split cuts lists at separators while skipping
 * separators inside quoted runs. NormalizeName and SplitQualifiedName both find the first dot
 * outside double quotes and recurse on the rest, uppercasing unquoted parts as Oracle does.
 * PrepareCommand uses SplitQualifiedName and NeedsQuoting to turn a TableDirect command into a
 * SELECT. GetTableNames returns table names already quoted for display in pickers.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using Devart.Data;
using Devart.Common;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Design
{
  	internal class IdentifierUtils
	{
		#region Split
		public static string[] SplitBySemicolon(string s)
		{
			return Split(s, ';');
		}

		public static string[] SplitByDot(string s)
		{
			return Split(s, '.');
		}

		/// <summary>
		/// Walks the string once and cuts at each separator that is not inside a backtick- or
		/// double-quote-enclosed run; a run is closed only by the same character that opened it.
		/// Empty pieces are kept, so "a;;b" yields "a", "", "b". Example: SplitByDot("s.\"a.b\"")
		/// gives "s" and "\"a.b\"".
		/// </summary>
		private static string[] Split(string s, char ch)
		{
		    ArrayList array_list = new ArrayList();
			int begin = 0;
			int pos = 0;
			int length = s.Length;
			char begin_enclosing = '\0';
			char begin_enclosing_save = begin_enclosing;
			char end_enclosing = '\0';
			char ch_cur = '\0';

			while (pos < length)
			{
				ch_cur = s[pos];
				if (ch_cur == ch && begin_enclosing == '\0')
				{
					array_list.Add(s.Substring(begin, pos - begin));
					begin = ++pos;
				}
				else
				{
					if (begin_enclosing == '\\')
						begin_enclosing = begin_enclosing_save;
					else if (ch_cur == '`' || ch_cur == '\"')
					{
						if (begin_enclosing == '\0')
							begin_enclosing = ch_cur;
						else if (begin_enclosing == ch_cur)
							begin_enclosing = '\0';
					}

					pos++;
				}
			}
			// Adds the text after the last separator, or the whole string when there is none, so
			// the result always has one more element than the number of unquoted separators.
			array_list.Add(s.Substring(begin, pos - begin));

			return (string[])(array_list.ToArray(typeof(string)));
		}

		#endregion Split

		#region Quoting

		/// <summary>
		/// Returns true when the trimmed name must be double-quoted to keep its spelling. That
		/// applies to a reserved word, a leading digit, or any character other than A–Z (plus
		/// digits, '#', '_' and '$' after the first position). Lowercase therefore forces quoting:
		/// "emp" gives true, while "EMP_1" gives false. A name already wrapped in double quotes
		/// gives false.
		/// </summary>
		public static bool NeedsQuoting(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			char quote = '\"';
			string str_value = name.Trim();

			// The reserved-word lookup is queried with the invariant uppercase form, so "select"
			// and "SELECT" match alike, and it runs before the already-quoted test.
			if (ReservedWords.Instance[str_value.ToUpper(CultureInfo.InvariantCulture)] != null)
				return true;
			int i_len = str_value.Length;
			if (i_len > 0)
			{
				if (str_value[0] == quote && str_value[i_len - 1] == quote)
					return false;

				if (str_value[0] >= '0' && str_value[0] <= '9')
					return true;
	
				for (int i = 0; i < i_len; i++) 
				{
					char ch = str_value[i];
					if (ch >= 'A' && ch <= 'Z')
						continue;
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
			return false;
		}

		/// <param name="dotted_name">name in the dot notation</param>
		public static string NormalizeName(string dotted_name)
		{
			// get schema/owner (up to first '.')
			int length = dotted_name.Length;
			// The flag holds '"' while inside quotes and '\0' outside, and becomes '.' at the
			// first unquoted dot; this stops the loop with i one past that dot.
			char double_quote_pending = '\0';
			int i;
			// With no unquoted dot, i ends at the length; a dot as the very last character also
			// leaves i at the length, so "a." is treated as a single part.
			for (i = 0; i < length && double_quote_pending != '.'; i++)
			{
				switch (dotted_name[i])
				{
					case '\"':
						double_quote_pending = double_quote_pending == '\"' ? '\0' : '\"';
						break;
					case '.':
						if (double_quote_pending == '\0')
							double_quote_pending = '.';
						break;
				}
			}

			// if there is '.', process recursivly
			if (i != dotted_name.Length)
			{
				// i - 1 drops the dot itself. Example: scott."Emp".x becomes "SCOTT" + "." +
				// NormalizeName("\"Emp\".x"), giving SCOTT."Emp".X; quoted parts keep their quotes
				// and case.
				string first = UnQuoteAndAlterCase1(dotted_name.Substring(0, i - 1));
				string second = dotted_name.Substring(i, dotted_name.Length - i);
				second = NormalizeName(second);
				return first + "." + second;
			}
			// else just alter case
			return UnQuoteAndAlterCase1(dotted_name);
		}

		/// <param name="name">non-dotted name</param>
		private static string UnQuoteAndAlterCase1(string name)
		{
			// Returns a part enclosed in double quotes unchanged, quotes included; any other part
			// is uppercased with the current culture. An empty part is returned as is.
			if (name.Length == 0)
				return name;
			int last_pos = name.Length - 1;
			if (name[0] == '\"' && name[last_pos] == '\"')
				return name;
			return name.ToUpper();
		}

		/// <param name="dotted_name">name in the dot notation</param>
		/// <param name="schema">the Oracle owner, or null</param>
		/// <param name="name">the Oracle name</param>
		public static void SplitQualifiedName(string dotted_name, out string schema, out string name)
		{
			// get schema/owner (up to first '.')
			int length = dotted_name.Length;
			// Uses the same scan as NormalizeName to find the first dot outside double quotes.
			char double_quote_pending = '\0';
			int i;
			for (i = 0; i < length && double_quote_pending != '.'; i++)
			{
				switch (dotted_name[i])
				{
					case '\"':
						double_quote_pending = double_quote_pending == '\"' ? '\0' : '\"';
						break;
					case '.':
						if (double_quote_pending == '\0')
							double_quote_pending = '.';
						break;
				}
			}

			// if there is '.', process recursivly
			if (i != dotted_name.Length)
			{
				// schema is the first part, unquoted or uppercased. The recursive call splits the
				// rest, and its pieces are joined back into name. So a.b.c gives schema "A" and
				// name "B.C", and scott."Emp" gives schema "SCOTT" and name "Emp".
				schema = dotted_name.Substring(0, i - 1);
				schema = Unquote(schema);
				string in_schema_name = dotted_name.Substring(i, dotted_name.Length - i);
				string dotted_schema;
				string undotted_name;
				SplitQualifiedName(in_schema_name, out dotted_schema, out undotted_name);
				if (dotted_schema == null)
					name = undotted_name;
				else
					name = dotted_schema + "." + undotted_name;

				return;
			}

			// else treat it as name
			schema = null;
			// Without an unquoted dot, the schema is null and the whole input becomes the name.
			name = Unquote(dotted_name);
		}

		/// <param name="name">non-dotted name</param>
		private static string Unquote(string name)
		{
			// Strips the enclosing double quotes and keeps the case, or uppercases an unquoted
			// part: "\"Emp\"" gives "Emp", and "emp" gives "EMP".
			if (name.Length == 0)
				return name;
			int last_pos = name.Length - 1;
			if (name[0] == '\"' && name[last_pos] == '\"')
			{
				name = name.Remove(last_pos, 1);
				name = name.Remove(0, 1);
				return name;
			}
			return name.ToUpper();
		}

		/// <summary>
		/// Rewrites a TableDirect or StoredProcedure command in place into an equivalent Text
		/// command; other command types are left untouched. Throws on a null command.
		/// </summary>
		public static void PrepareCommand(OracleCommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			if (command.CommandType == CommandType.TableDirect)
			{
				string name_table;
				string name_owner;
				SplitQualifiedName(command.CommandText, out name_owner, out name_table);

				// SplitQualifiedName returns parts without quotes, so each part is requoted only
				// if NeedsQuoting asks for it. For example, "my tab" gives select * from "my tab".
				if (name_owner != null && NeedsQuoting(name_owner))
					name_owner = "\"" + name_owner + "\"";
				if (NeedsQuoting(name_table))
					name_table = "\"" + name_table + "\"";

				command.CommandText = "select * from " + (name_owner == null ? name_table : name_owner + "." + name_table);
				command.CommandType = CommandType.Text;
				return;
			}

			if (command.CommandType == CommandType.StoredProcedure)
			{
				// The stored procedure call text comes from a non-public OracleCommand method
				// found by name through reflection. With no connection, the command stays a
				// StoredProcedure.
				MethodInfo[] method_infos = typeof(OracleCommand).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic );
				if (command.Connection == null)
					return;

        command.Connection.Open();
				foreach (MethodInfo methodInfo in method_infos)
				{
					if (methodInfo.Name != "CreateStoredProcSql")
						continue;

					// Parameters are derived from the database before the SQL is generated, which
					// is why the connection is opened above; this method does not close it.
					OracleCommandBuilder.DeriveParameters(command);
					command.CommandText = methodInfo.Invoke(command, new object[] { command.CommandText }).ToString();
					command.CommandType = CommandType.Text;
				}
			}
		}

		#endregion Quoting

		#region Helpers
		/// <summary>
		/// Lists table names as display strings, with the owner added only for other schemas. A
		/// null connection yields an empty list; otherwise the connection is opened and this method
		/// does not close it.
		/// </summary>
		internal static IList GetTableNames(OracleConnection connection, bool allSchemas)
		{
			ArrayList array_list = new ArrayList();

      if (connection == null)
        return array_list;

      connection.Open();
      string sql;
      // In Oracle '' is NULL, so tables in the current schema come back with a null owner. NULLS
      // FIRST lists them before other owners' tables, and the IsDBNull check below maps that null
      // to an unqualified name.
      if (!allSchemas)
        sql = "SELECT '' UserName, table_name FROM user_tables ORDER BY 2";
      else
  			sql = "SELECT DECODE(Owner, SYS_CONTEXT ('USERENV', 'CURRENT_SCHEMA'), '', Owner) UserName, table_name FROM all_tables ORDER BY 1 NULLS FIRST, 2";

			OracleDataReader dr = new OracleCommand(sql, connection).ExecuteReader();
		
			while (dr.Read()) 
			{
				string schema = dr.IsDBNull(0) ? "" : dr.GetString(0);
				if (schema == "")
					array_list.Add(OracleUtils.QuoteIfNeed(dr.GetString(1)));
				else
					array_list.Add(OracleUtils.QuoteIfNeed(schema) + "." + OracleUtils.QuoteIfNeed(dr.GetString(1)));
			}
			return array_list;
		}
		#endregion Helpers
	}
}
