/*
 * Rewrites a source file so that references to the selected source data providers point at a
 * target namespace, with type and member names renamed through lookup tables. A subclass supplies
 * the target namespace and fills classNameMap and dataTypeMap; the base constructor asks for this
 * before any migration can run. MigrateFile reads the file, keeping the encoding it detected. It
 * then runs one regex pass for each flag set in providerFlags, and every match goes through
 * Replacer. It writes the file back only when the text changed.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.Common.Wizards
{
	internal abstract class CodeMigratorBase
	{
		/// <summary>
		/// Chunk size in characters for reading; it is also the initial StringBuilder capacity and
		/// the StreamWriter buffer size.
		/// </summary>
		const int bufferSize = 0x1000;

		/// <summary>
		/// Each pattern has three alternatives, tried in order. A double-quoted literal on one line
		/// is matched first so that Replacer can return it unchanged. A namespace between
		/// whitespace and a whitespace or semicolon is matched as a using. Otherwise the pattern
		/// matches an optional namespace qualifier, a prefixed type name and an optional ".Member"
		/// (square brackets allowed), bounded by non-word characters on both sides.
		/// </summary>
		const string ODBCMigrationRegExp = 
			"(?<string>\"[^\\n\"]*\")" +
			"|(\\s(?<using>(Microsoft.Data.Odbc)|(System.Data.Odbc))[\\s;])" +
			"|(\\W((?<namespace>(Microsoft.Data.Odbc)|(System.Data.Odbc))\\s*\\.\\s*){0,1}(?<typename>Odbc[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)"
			;

		const string OleDbMigrationRegExp = 
			"(?<string>\"[^\\n\"]*\")" +
			"|(\\s(?<using>System.Data.OleDb)[\\s;])" +
			"|(\\W((?<namespace>System.Data.OleDb)\\s*\\.\\s*){0,1}(?<typename>OleDb[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)"
			;

		const string OracleMigrationRegExp = 
			"(?<string>\"[^\\n\"]*\")" +
			"|(\\s(?<using>System.Data.OracleClient)[\\s;])" +
			"|(\\W((?<namespace>System.Data.OracleClient)\\s*\\.\\s*){0,1}(?<typename>Oracle[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)"
			;

		/// <summary>
		/// Unlike the patterns above, this one requires a using or Imports keyword before the
		/// namespace, and it also matches the Types namespace, which Replacer may remove entirely.
		/// </summary>
		const string ODPMigrationRegExp =
			"(?<string>\"[^\\n\"]*\")" +
			"|((using|[Ii]mports)\\s+(?<using>(Oracle.DataAccess.Client)|(Oracle.DataAccess.Types))[\\s;])" +
			"|(\\W((?<namespace>Oracle.DataAccess.Client)\\s*\\.\\s*){0,1}(?<typename>Oracle[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)"
			;

		const string ManagedODPMigrationRegExp =
			"(?<string>\"[^\\n\"]*\")" +
			"|((using|[Ii]mports)\\s+(?<using>(Oracle.ManagedDataAccess.Client)|(Oracle.ManagedDataAccess.Types))[\\s;])" +
			"|(\\W((?<namespace>Oracle.ManagedDataAccess.Client)\\s*\\.\\s*){0,1}(?<typename>Oracle[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)"
			;

		const string SqlMigrationRegExp = 
			"(?<string>\"[^\\n\"]*\")" +
			"|(\\s(?<using>System.Data.SqlClient)[\\s;])" +
			"|(\\W((?<namespace>System.Data.SqlClient)\\s*\\.\\s*){0,1}(?<typename>Sql[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)"
			;		

		const string DB2MigrationRegExp = 
			"(?<string>\"[^\\n\"]*\")" +
			"|(\\s(?<using>IBM.Data.DB2)[\\s;])" +
			"|(\\W((?<namespace>IBM.Data.DB2)\\s*\\.\\s*){0,1}(?<typename>DB2[a-zA-Z]+)(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)"
			;		

		protected abstract string GetTargetNamespace();
		protected abstract void RegisterClassNames();
		protected abstract void RegisterTypeNames();
		/// <summary>
		/// Keyed by source type name and looked up by GetClassName. A duplicate key makes
		/// SortedList.Add throw during construction.
		/// </summary>
		protected SortedList classNameMap = new SortedList();
		protected SortedList dataTypeMap = new SortedList();
		protected MigrationProvider providerFlags;

		/// <summary>
		/// The abstract registration methods are called here, so subclass overrides run before the
		/// subclass constructor body and can rely only on these base fields.
		/// </summary>
		protected CodeMigratorBase(MigrationProvider providerFlags)
		{
			this.providerFlags = providerFlags;
			RegisterClassNames();
			RegisterTypeNames();
		}

		/// <summary>
		/// Returns true only when at least one pass changed the text. Passes run in a fixed order,
		/// each on the previous pass's output, so a name introduced by one pass is seen by the
		/// later ones.
		/// </summary>
		public bool MigrateFile(string path)
		{
			Encoding encoding;
			string origin = ReadFile(path, out encoding);
			string converted = origin;
			if ((providerFlags & MigrationProvider.FromODBC) != 0)
			{
				Regex r = new Regex(ODBCMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromOLEDB) != 0)
			{
				Regex r = new Regex(OleDbMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromMONC) != 0)
			{
				Regex r = new Regex(OracleMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromONDP) != 0)
			{
				Regex r = new Regex(ODPMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromMONDP) != 0)
			{
				Regex r = new Regex(ManagedODPMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromSQLC) != 0)
			{
				Regex r = new Regex(SqlMigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			if ((providerFlags & MigrationProvider.FromDB2) != 0)
			{
				Regex r = new Regex(DB2MigrationRegExp);
				converted = r.Replace(converted, new MatchEvaluator(Replacer));
			}
			// An unchanged file is not rewritten, so its timestamp and bytes stay as they were.
			bool modified = string.Compare(origin, converted) != 0;
			if (modified)
			{
				WriteFile(path, converted, encoding);
			}
			return modified;
		}

		private string ReadFile(string path, out Encoding encoding)
		{
			// The reader falls back to Encoding.Default but detects a byte order mark.
			// CurrentEncoding is read only after the loop, when detection has happened, so
			// WriteFile can reuse that encoding.
			using (StreamReader sr = new StreamReader(File.OpenRead(path), Encoding.Default, true))
			{
				sr.BaseStream.Seek(0, SeekOrigin.Begin);
				StringBuilder sb = new StringBuilder(bufferSize);
				int count;
				char[] buffer = new char[bufferSize];
				do
				{
					// Read returns 0 only at end of stream, which ends the loop; the final
					// zero-length Append adds nothing.
					count = sr.Read(buffer, 0, buffer.Length);
					sb.Append(buffer, 0, count);
				} while (count != 0);
				encoding = sr.CurrentEncoding;
				sr.DiscardBufferedData();
				sr.Close();
				return sb.ToString();
			}
		}

		private void WriteFile(string path, string content, Encoding encoding)
		{
			using (StreamWriter sw = new StreamWriter(path, false, encoding, bufferSize))
			{
				sw.Write(content);
				sw.Close();
			}
		}

		/// <summary>
		/// Rebuilds the match piece by piece. Text between captures is copied verbatim, so
		/// surrounding whitespace and the bounding non-word characters survive. For example, with
		/// OracleType mapped to OracleDbType and Int32 to Integer, "
		/// System.Data.OracleClient.OracleType.Int32;" becomes " " + target namespace +
		/// ".OracleDbType.Integer;".
		/// </summary>
		private string Replacer(Match m)
		{
			Capture capture;
			StringBuilder sb = new StringBuilder(0x100);
			if (m.Groups["string"].Success)
			{
				return m.Value;
			}
			if (m.Groups["using"].Success)
			{
				capture = m.Groups["using"].Captures[0];
				// The whole match is dropped, keyword and trailing character included, but only
				// when providerFlags is exactly that one flag. With several flags combined, the
				// Types namespace is renamed like any other using.
				if (providerFlags == MigrationProvider.FromONDP && capture.Value == "Oracle.DataAccess.Types" ||
					providerFlags == MigrationProvider.FromMONDP && capture.Value == "Oracle.ManagedDataAccess.Types")
				{
					return "";
				}
				// k is an offset into m.Value, since capture indexes are relative to the whole
				// input.
				int k = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, k));
				sb.Append(GetTargetNamespace());
				k += capture.Length;
				sb.Append(m.Value.Substring(k, m.Length - k));
			}
			else if (m.Groups["namespace"].Success)
			{
				// In this alternative typename is not optional, so its capture exists whenever
				// namespace succeeded.
				capture = m.Groups["namespace"].Captures[0];
				int k = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, k));
				sb.Append(GetTargetNamespace());
				k += capture.Length;
				capture = m.Groups["typename"].Captures[0];
				sb.Append(m.Value.Substring(k, capture.Index - m.Index - k));
				sb.Append(GetClassName(capture.Value));
				k = capture.Index - m.Index + capture.Length;
				if (m.Groups["member"].Success)
				{
					capture = m.Groups["member"].Captures[0];					
					sb.Append(m.Value.Substring(k, capture.Index - m.Index - k));
					sb.Append(GetMemberName(capture.Value));
					k = capture.Index - m.Index + capture.Length;
				}
				sb.Append(m.Value.Substring(k, m.Length - k));
			}
			else if (m.Groups["typename"].Success)
			{
				capture = m.Groups["typename"].Captures[0];
				int k = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, k));
				sb.Append(GetClassName(capture.Value));
				k += capture.Length;
				if (m.Groups["member"].Success)
				{
					capture = m.Groups["member"].Captures[0];					
					sb.Append(m.Value.Substring(k, capture.Index - m.Index - k));
					sb.Append(GetMemberName(capture.Value));
					k = capture.Index - m.Index + capture.Length;
				}
				sb.Append(m.Value.Substring(k, m.Length - k));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Unmapped names come back unchanged, so a type with no entry keeps its name and only its
		/// namespace is rewritten.
		/// </summary>
		private string GetClassName(string name)
		{
			int index = classNameMap.IndexOfKey(name);
			if (index >= 0)
			{
				return (string)classNameMap.GetByIndex(index);
			}
			return name;
		}

		/// <summary>
		/// The member map is keyed by member name alone, so it applies after any matched type, not
		/// just one type.
		/// </summary>
		private string GetMemberName(string name)
		{
			int index = dataTypeMap.IndexOfKey(name);
			if (index >= 0)
			{
				return (string)dataTypeMap.GetByIndex(index);
			}
			return name;
		}
	}
}
