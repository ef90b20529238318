/*
 * Finds out which Oracle or TimesTen objects the connected user can see, from the user's system
 * privileges and object grants. Create runs the privilege query and the grants query, records the
 * result as PrivilegeFlags plus lists of granted tables, views and procedures, and turns each list
 * into a SQL filter template. The Format*Filter methods fill that template's {0} and {1} with the
 * caller's owner and name columns. GetCached reuses loaders per connection string. GetInstance
 * returns a shared loader built with the empty constructor, whose lists and filters stay null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
	[DefaultMember("Item")]
	internal class PrivilegeMetadataLoader
	{
		[SpecialName]
		public List<SelectTable> GetSelectTables()
		{
			return this.selectTables;
		}

		[SpecialName]
		public List<SelectTable> GetSelectViews()
		{
			return this.selectViews;
		}

		[SpecialName]
		public List<SelectTable> GetExecuteProcedures()
		{
			return this.executeProcedures;
		}

		public string FormatTableFilter(string ownerColumn, string nameColumn)
		{
			return string.Format(this.tableFilter, ownerColumn, nameColumn);
		}

		public string FormatViewFilter(string ownerColumn, string nameColumn)
		{
			return string.Format(this.viewFilter, ownerColumn, nameColumn);
		}

		public string FormatProcedureFilter(string ownerColumn, string nameColumn)
		{
			return string.Format(this.procedureFilter, ownerColumn, nameColumn);
		}

		[SpecialName]
		public PrivilegeFlags GetPrivileges()
		{
			return this.privileges;
		}

		[SpecialName]
		public bool HasSelectAnyTable()
		{
			// Each Has* getter tests one bit of the flags collected by the constructor.
			return (this.privileges & PrivilegeFlags.SelectAnyTable) == PrivilegeFlags.SelectAnyTable;
		}

		[SpecialName]
		public bool HasExecuteAnyProcedure()
		{
			return (this.privileges & PrivilegeFlags.ExecuteAnyProcedure) == PrivilegeFlags.ExecuteAnyProcedure;
		}

		[SpecialName]
		public bool HasSelectOnTables()
		{
			return (this.privileges & PrivilegeFlags.SelectOnTables) == PrivilegeFlags.SelectOnTables;
		}

		[SpecialName]
		public bool HasSelectOnViews()
		{
			return (this.privileges & PrivilegeFlags.SelectOnViews) == PrivilegeFlags.SelectOnViews;
		}

		[SpecialName]
		public bool HasExecuteOnProcedures()
		{
			return (this.privileges & PrivilegeFlags.ExecuteOnProcedures) == PrivilegeFlags.ExecuteOnProcedures;
		}

		private PrivilegeMetadataLoader()
		{
		}

		/// <summary>
		/// Open is called on the connection before either query runs. Only the Oracle and TimesTen
		/// server types are handled. Any other type throws NotSupported, after the connection has
		/// already been opened.
		/// </summary>
		private PrivilegeMetadataLoader(OracleConnection connection, CommandContext storage)
		{
			ArgumentGuard.RequireNotNull(connection, "connection");
			ArgumentGuard.RequireNotNull(storage, "storage");
			connection.Open();
			this.privileges = PrivilegeFlags.None;
			using (OracleCommand oracleCommand = connection.CreateCommand())
			{
				if (storage.ServerType == OracleServerType.Oracle)
				{
					oracleCommand.CommandText = Resources.SqlSystemPrivileges;
				}
				else
				{
					if (storage.ServerType != OracleServerType.TimesTen)
					{
						throw OracleErrorFactory.NotSupported(storage.ServerType);
					}
					oracleCommand.CommandText = Resources.TTSqlSystemPrivileges;
				}
				using (OracleDataReader oracleDataReader = oracleCommand.ExecuteReader())
				{
					while (oracleDataReader.Read())
					{
						if (!oracleDataReader.IsDBNull(0))
						{
							string privilegeName = oracleDataReader.GetString(0);
							// Only these two privilege names set flags. Other rows and null names
							// are ignored.
							if (privilegeName == "SELECT ANY TABLE")
							{
								this.privileges |= PrivilegeFlags.SelectAnyTable;
							}
							else if (privilegeName == "EXECUTE ANY PROCEDURE")
							{
								this.privileges |= PrivilegeFlags.ExecuteAnyProcedure;
							}
						}
					}
				}
			}
			this.selectTables = new List<SelectTable>();
			this.selectViews = new List<SelectTable>();
			this.executeProcedures = new List<SelectTable>();
			using (OracleCommand oracleCommand2 = connection.CreateCommand())
			{
				if (storage.ServerType == OracleServerType.Oracle)
				{
					oracleCommand2.CommandText = Resources.SqlGrants;
				}
				else
				{
					if (storage.ServerType != OracleServerType.TimesTen)
					{
						throw OracleErrorFactory.NotSupported(storage.ServerType);
					}
					oracleCommand2.CommandText = Resources.TTSqlGrants;
				}
				// The grants query is skipped only when both "any" privileges are held. In that
				// case all three lists stay empty and every filter becomes an empty string.
				if ((this.privileges & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable || (this.privileges & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure)
				{
					using (OracleDataReader oracleDataReader2 = oracleCommand2.ExecuteReader())
					{
						int ordinal = oracleDataReader2.GetOrdinal("PRIVILEGE");
						int ordinal2 = oracleDataReader2.GetOrdinal("OWNER");
						int ordinal3 = oracleDataReader2.GetOrdinal("TABLE_NAME");
						int ordinal4 = oracleDataReader2.GetOrdinal("IS_VIEW");
						while (oracleDataReader2.Read())
						{
							string privilege = oracleDataReader2.GetString(ordinal);
							string owner = oracleDataReader2.GetString(ordinal2);
							string tableName = oracleDataReader2.GetString(ordinal3);
							bool isView = oracleDataReader2.GetBoolean(ordinal4);
							SelectTable selectTable = new SelectTable(owner, tableName, string.Empty);
							// Object grants are recorded only for the kinds not already covered.
							// SELECT is ignored under SelectAnyTable and EXECUTE under
							// ExecuteAnyProcedure. IS_VIEW decides whether a SELECT grant goes to
							// views or tables.
							if ((this.privileges & PrivilegeFlags.SelectAnyTable) != PrivilegeFlags.SelectAnyTable && privilege == "SELECT")
							{
								if (isView)
								{
									this.privileges |= PrivilegeFlags.SelectOnViews;
									this.selectViews.Add(selectTable);
								}
								else
								{
									this.privileges |= PrivilegeFlags.SelectOnTables;
									this.selectTables.Add(selectTable);
								}
							}
							else if ((this.privileges & PrivilegeFlags.ExecuteAnyProcedure) != PrivilegeFlags.ExecuteAnyProcedure && privilege == "EXECUTE")
							{
								this.privileges |= PrivilegeFlags.ExecuteOnProcedures;
								this.executeProcedures.Add(selectTable);
							}
						}
					}
				}
			}
			// Built once here, so the filters reflect the grants as they were when the loader was
			// created.
			this.tableFilter = PrivilegeMetadataLoader.BuildFilter(this.selectTables);
			this.viewFilter = PrivilegeMetadataLoader.BuildFilter(this.selectViews);
			this.procedureFilter = PrivilegeMetadataLoader.BuildFilter(this.executeProcedures);
		}

		public static PrivilegeMetadataLoader Create(OracleConnection connection, CommandContext storage)
		{
			return new PrivilegeMetadataLoader(connection, storage);
		}

		/// <summary>
		/// Keyed on the exact connection string. A cached loader is returned until ClearCache is
		/// called, even if grants have changed since it was created.
		/// </summary>
		[SpecialName]
		public PrivilegeMetadataLoader GetCached(OracleConnection connection, CommandContext storage)
		{
			if (PrivilegeMetadataLoader.cache.ContainsKey(connection.ConnectionString))
			{
				return PrivilegeMetadataLoader.cache[connection.ConnectionString];
			}
			PrivilegeMetadataLoader loader = PrivilegeMetadataLoader.Create(connection, storage);
			PrivilegeMetadataLoader.cache.Add(connection.ConnectionString, loader);
			return loader;
		}

		public static void ClearCache()
		{
			PrivilegeMetadataLoader.cache.Clear();
		}

		/// <summary>
		/// Groups names by their Schema into SortedDictionary buckets, so schemas appear in sorted
		/// order. Each bucket holds sub-lists of at most 900 names. Each sub-list becomes one
		/// clause of the form "({0} = 'SCHEMA' AND {1} IN ('A','B'))", and clauses are joined with
		/// " OR " plus a line break. An empty input list gives an empty string.
		/// </summary>
		private static string BuildFilter(List<SelectTable> tables)
		{
			SortedDictionary<string, List<List<string>>> dictionary = new SortedDictionary<string, List<List<string>>>();
			foreach (SelectTable selectTable in tables)
			{
				if (!dictionary.ContainsKey(selectTable.Schema))
				{
					dictionary.Add(selectTable.Schema, new List<List<string>>());
					dictionary[selectTable.Schema].Add(new List<string>());
				}
				int index = dictionary[selectTable.Schema].Count - 1;
				// Starts a new sub-list once the current one holds 900 names. For 1,901 names in
				// one schema this gives sub-lists of 900, 900 and 101, so three OR-ed clauses.
				if (dictionary[selectTable.Schema][index].Count >= 900)
				{
					dictionary[selectTable.Schema].Add(new List<string>());
					index++;
				}
				dictionary[selectTable.Schema][index].Add(selectTable.Name);
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string text in dictionary.Keys)
			{
				foreach (List<string> list in dictionary[text])
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.AppendLine(" OR ");
					}
					StringBuilder stringBuilder2 = new StringBuilder();
					foreach (string text2 in list)
					{
						if (stringBuilder2.Length > 0)
						{
							stringBuilder2.Append(ProviderSettings.Formatting().ListSeparator);
						}
						// Single quotes in names are doubled so each name stays a valid SQL string
						// literal.
						stringBuilder2.AppendFormat("'{0}'", text2.Replace("'", "''"));
					}
					// The literal "{0}" and "{1}" are written into the output as placeholders.
					// Format*Filter later replaces them with the owner and name column
					// expressions.
					stringBuilder.AppendFormat("({0} = '{1}' AND {2} IN ({3}))", new object[]
					{
						"{0}",
						text.Replace("'", "''"),
						"{1}",
						stringBuilder2.ToString()
					});
				}
			}
			return stringBuilder.ToString();
		}

		[SpecialName]
		public static PrivilegeMetadataLoader GetInstance()
		{
			// Created lazily on first call and then shared. This instance runs no queries, and its
			// privileges stay None.
			if (PrivilegeMetadataLoader.instance == null)
			{
				PrivilegeMetadataLoader.instance = new PrivilegeMetadataLoader();
			}
			return PrivilegeMetadataLoader.instance;
		}

		private static Dictionary<string, PrivilegeMetadataLoader> cache = new Dictionary<string, PrivilegeMetadataLoader>();

		private static PrivilegeMetadataLoader instance;

		private PrivilegeFlags privileges;

		private List<SelectTable> selectTables;

		private List<SelectTable> selectViews;

		private List<SelectTable> executeProcedures;

		private string tableFilter;

		private string viewFilter;

		private string procedureFilter;
	}
}
