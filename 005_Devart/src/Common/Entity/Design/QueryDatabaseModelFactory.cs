/*
 * Implements the base factory's detail step as a series of SQL queries that run against the same
 * connection. A SchemaProvider is filled with every selected table. It supplies the parameters for
 * the column, foreign key and index queries, whose text comes from abstract hooks. Rows are
 * matched back to tables through the "schema.name" keys built by the base. Foreign keys and
 * indexes spanning several columns arrive as several rows and are grouped by table and name. The
 * base template methods are routed into further virtual or abstract hooks, such as SetupQueries,
 * SetTableFields and SetColumnBaseFields.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity.Design
{
    internal abstract class QueryDatabaseModelFactory : DatabaseModelFactoryBase
    {
        public QueryDatabaseModelFactory(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        { }

        protected override void AddTableDetails(DatabaseModel databaseModel, DbConnection dbConnection, Dictionary<string, TableModel> tables)
        {
            // Each table in the model is handed to queryBuilder.AddTable with its schema and name, so the
            // generated SQL can cover the selected tables.
            SchemaProvider queryBuilder = CreateQueryBuilder();
            // With no tables there is nothing to query, so no columns, keys or indexes are read.
            var tablesValues = databaseModel.Tables;
            if (!tablesValues.Any())
            {
                return;
            }

            foreach (TableModel tableModel in tablesValues)
            {
                queryBuilder.AddTable(tableModel.GetSchemaName(), tableModel.Name);
            }

            // Columns are read before keys and indexes, because those look their columns up by
            // name in the table's column list.
            string columnsQuery = GetColumnsSql(dbConnection, queryBuilder);

            ReadColumns(databaseModel, dbConnection, queryBuilder, tables, columnsQuery, false);

            ReadForeignKeys(databaseModel, dbConnection, queryBuilder, tables);

            ReadIndexes(databaseModel, dbConnection, queryBuilder, tables);
        }

        /// <summary>
        /// Each row's table key comes from GetForeignKeyTableName, which reads column 0 by default.
        /// The key must equal a FillIndexMddel key. Rows for tables outside the selection are
        /// skipped. Columns are appended in row order, so their ordinals follow the query's
        /// ordering.
        /// </summary>
        private void ReadColumns(DatabaseModel databaseModel, DbConnection dbConnection, SchemaProvider queryBuilder, Dictionary<string, TableModel> tables, string columnsQuery, bool isNullable)
        {
            using (DbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = columnsQuery;
                queryBuilder.AddParameters(command);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = GetForeignKeyTableName(reader);
                        TableModel table;
                        if (tables.TryGetValue(name, out table))
                        {
                            AddColumn(table, reader, isNullable);
                        }
                    }
                    return;
                }
            }
        }

        protected virtual string ReadTableName(DbDataReader reader)
        {
            return reader.GetString(0);
        }

        /// <summary>
        /// Expects this row layout: 0 key name, 1 table key, 2 column, 3 principal table key, 4
        /// principal column, 5 ordinal, 6 delete action. A row is kept only when both tables were
        /// selected. Rows are grouped by "table.key". For example, two rows for FK1 on HR.EMP give
        /// one ForeignKeyModel with two columns. The delete action is read only from the first row
        /// of each key.
        /// </summary>
        private void ReadForeignKeys(DatabaseModel databaseModel, DbConnection dbConnection, SchemaProvider queryBuilder, Dictionary<string, TableModel> tables)
        {
            using (DbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = GetForeignKeysSql(dbConnection, queryBuilder);
                queryBuilder.AddParameters(command);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    var foreignKeys = new Dictionary<string, ForeignKeyModel>();
                    while (reader.Read())
                    {
                        string keyName = reader.GetString(0);
                        string tableName = reader.GetString(1);
                        var principalTable = reader.GetString(3);
                        TableModel table;
                        TableModel principaltable;
                        if (tables.TryGetValue(tableName, out table)
                            && tables.TryGetValue(principalTable, out principaltable))
                        {
                            string foreignKeyKey = tableName + "." + keyName;
                            ForeignKeyModel foreignKey;
                            foreignKeys.TryGetValue(foreignKeyKey, out foreignKey);
                            if (foreignKey == null)
                            {
                                object deleteAction = reader.IsDBNull(6) ? null : reader.GetValue(6);
                                foreignKey = AddForeignKey(table, principaltable, keyName, deleteAction);
                                foreignKeys.Add(foreignKeyKey, foreignKey);
                            }

                            var columnName = reader.GetString(2);
                            var columnNames = reader.GetString(4);
                            int ordinal = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);

                            AddForeignKeyColumn(foreignKey, table, principaltable, columnName, columnNames, ordinal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects this row layout: 0 index name, 1 table key, 2 column, 3 ordinal, 4 uniqueness.
        /// Rows are grouped by "table.index" like foreign keys, and uniqueness is taken from the
        /// first row. If any column of an index cannot be added, that whole index is removed once
        /// after all rows are read. Any later rows for it still find it in the dictionary and are
        /// not recreated.
        /// </summary>
        protected virtual void ReadIndexes(DatabaseModel databaseModel, DbConnection dbConnection, SchemaProvider queryBuilder, Dictionary<string, TableModel> tables)
        {
            using (DbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = GetIndexesSql(dbConnection, queryBuilder);
                queryBuilder.AddParameters(command);
                List<IndexModel> wrongIndexes = null;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    var indexes = new Dictionary<string, IndexModel>();
                    while (reader.Read())
                    {
                        string keyName = reader.GetString(0);
                        string tableName = reader.GetString(1);
                        TableModel table = null;
                        if (tables.TryGetValue(tableName, out table))
                        {
                            string indexKey = tableName + "." + keyName;
                            IndexModel index;
                            indexes.TryGetValue(indexKey, out index);
                            if (index == null)
                            {
                                object o = reader.IsDBNull(4) ? null : reader.GetValue(4);
                                index = AddIndex(table, keyName, o);
                                indexes.Add(indexKey, index);
                            }

                            var columnName = reader.GetString(2);

                            int ordinal = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);

                            if (!SetIndexAdditionalFields(index, table, columnName, ordinal, reader))
                            {
                                if (wrongIndexes == null)
                                {
                                    wrongIndexes = new List<IndexModel>();
                                }
                                if (!wrongIndexes.Contains(index))
                                {
                                    wrongIndexes.Add(index);
                                }
                            }
                        }
                    }
                }

                if (wrongIndexes != null)
                {
                    foreach (IndexModel wrongIndex in wrongIndexes)
                    {
                        wrongIndex.Table.Indexes.Remove(wrongIndex);
                    }
                }
            }
        }

        /// <summary>Runs once an opened connection is at hand, before any query text is asked for.</summary>
        protected virtual void SetupQueries(DbConnection connection)
        {
        }

        /// <summary>
        /// The base calls this first in Create, so SetupQueries runs before GetDatabaseName and
        /// before any query text is requested.
        /// </summary>
        protected override void PrepareConnection(DbConnection dbConnection)
        {
            SetupQueries(dbConnection);
        }

        /// <summary>The tables query with the selection's filter.</summary>
        protected abstract string GetTableFilter(DbConnection connection, TableSelectionSet tableSelectionSet);

        /// <summary>The views query with the selection's filter.</summary>
        protected abstract string GetTableNamesQuery(DbConnection connection, TableSelectionSet tableSelectionSet);

        /// <summary>
        /// The base runs this once per Create to list candidate tables. Unless SetTableFields is
        /// overridden, rows need the schema in column 0 and the name in column 1.
        /// </summary>
        protected override string GetTablesSql(DbConnection dbConnection, TableSelectionSet tableSelectionSet)
        {
            return GetTableFilter(dbConnection, tableSelectionSet);
        }

        protected override string GetSchemasSql(DbConnection dbConnection, TableSelectionSet tableSelectionSet)
        {
            return GetTableNamesQuery(dbConnection, tableSelectionSet);
        }

        /// <summary>
        /// Calls the base method explicitly. Calling ReadTableProperties here would re-enter the
        /// override below and recurse without end.
        /// </summary>
        protected virtual void SetTableFields(TableModel model, DbDataReader reader)
        {
            base.ReadTableProperties(model, reader);
        }

        protected override void ReadTableProperties(TableModel tableModel, DbDataReader tableReader)
        {
            SetTableFields(tableModel, tableReader);
        }

        /// <summary>The "schema.name" key of the table a column or key row belongs to.</summary>
        protected virtual string GetForeignKeyTableName(DbDataReader reader)
        {
            return ReadTableName(reader);
        }

        /// <summary>
        /// The column row's reader is positioned on the current row. ReadColumnDetails always
        /// passes false for designTime.
        /// </summary>
        protected abstract void SetColumnBaseFields(ColumnModel model, DbDataReader reader, bool designTime);

        protected override void ReadColumnDetails(ColumnModel columnModel, DbDataReader dataReader, bool nullable)
        {
            SetColumnBaseFields(columnModel, dataReader, false);
        }

        /// <summary>
        /// Receives only non-null values, because AddIndex skips the conversion for nulls.
        /// </summary>
        protected abstract bool IsUnique(object dataReaderIndexUniqueValue);

        protected override bool ToBoolean(object boolValues)
        {
            return IsUnique(boolValues);
        }

        /// <summary>Adds a column to an index; false drops the index.</summary>
        protected virtual bool SetIndexAdditionalFields(IndexModel model, TableModel table, string indexName, int typeCode, DbDataReader reader)
        {
            return AddIndexColumn(model, table, indexName, typeCode, reader);
        }

        protected abstract SchemaProvider GetSchemaProvider();

        /// <summary>
        /// AddTableDetails calls this once per Create. The same provider then supplies the text
        /// inputs and parameters for the column, foreign key and index queries.
        /// </summary>
        protected virtual SchemaProvider CreateQueryBuilder()
        {
            return GetSchemaProvider();
        }

        /// <summary>
        /// Each of these query texts is set on a command before queryBuilder.AddParameters adds the
        /// provider's parameters to it.
        /// </summary>
        protected abstract string GetColumnsSql(DbConnection dbConnection, SchemaProvider queryBuilder);
        protected abstract string GetKeyColumnsSql(DbConnection dbConnection, SchemaProvider queryBuilder);
        protected abstract string GetForeignKeysSql(DbConnection dbConnection, SchemaProvider queryBuilder);
        protected abstract string GetIndexesSql(DbConnection dbConnection, SchemaProvider queryBuilder);
    }
}
