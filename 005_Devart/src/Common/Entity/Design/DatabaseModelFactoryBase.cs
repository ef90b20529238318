/*
 * Builds a scaffolding DatabaseModel from a live connection using a fixed sequence of steps, with
 * subclasses filling in the database-specific parts. The connection is opened and then handed to
 * PrepareConnection before anything else. Tables come from a subclass query and are filtered
 * against the TableSelectionSet. They are then indexed by a "schema.name" key, and the subclass
 * adds columns, keys and indexes under that key. Protected helpers build columns, foreign keys and
 * indexes so that ordinals and table links stay consistent across subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity.Design
{
    internal abstract class DatabaseModelFactoryBase : IDatabaseModelFactory
    {
        private ILogger logger;

        /// <summary>
        /// Logs under the category "Microsoft.EntityFrameworkCore.Tools". A null factory throws
        /// before any logger is created.
        /// </summary>
        public DatabaseModelFactoryBase(ILoggerFactory loggerFactory)
        {
            ArgumentValidator.ThrowIfNull(loggerFactory, nameof (loggerFactory));
            this.SetLogger(loggerFactory.CreateLogger("Microsoft.EntityFrameworkCore.Tools"));
        }

        public ILogger GetLogger()
        {
            return this.logger;
        }

        private void SetLogger(ILogger value)
        {
            this.logger = value;
        }

        /// <summary>
        /// Validates the arguments here, so both private Create overloads can assume a non-blank
        /// connection string and a non-null selection set.
        /// </summary>
        DatabaseModel IDatabaseModelFactory.Create(string connectionString, TableSelectionSet tableSelectionSet)
        {
            ArgumentValidator.ThrowIfNullOrWhiteSpace(connectionString, nameof (connectionString));
            ArgumentValidator.ThrowIfNull(tableSelectionSet, nameof (tableSelectionSet));
            return this.Create(connectionString, tableSelectionSet);
        }

        /// <summary>
        /// The connection comes from the subclass and lives only for this call. The using block
        /// disposes it after the model is built, or after a step throws.
        /// </summary>
        private DatabaseModel Create(string connectionString, TableSelectionSet tableSelectionSet)
        {
            using (DbConnection dbConnection = this.CreateConnection())
            {
                dbConnection.ConnectionString = connectionString;
                dbConnection.Open();
                return this.Create(dbConnection, tableSelectionSet);
            }
        }

        /// <summary>
        /// The order of steps matters. PrepareConnection runs first so that subclass setup is in
        /// place before any query text is asked for. Tables must exist before the lookup dictionary
        /// is built. Details run only when at least one table passed the filter. FinalizeModel runs
        /// even when the model has no tables.
        /// </summary>
        private DatabaseModel Create(
            DbConnection dbConnection,
            TableSelectionSet tableSelectionSet)
        {
            this.PrepareConnection(dbConnection);
            var databaseModel = new DatabaseModel();
            databaseModel.DatabaseName = this.GetDatabaseName(dbConnection);
            this.GenerateTables(databaseModel, dbConnection, tableSelectionSet);
            this.AddColumns(databaseModel, dbConnection, tableSelectionSet);
            if (databaseModel.Tables.Any<TableModel>())
            {
                Dictionary<string, TableModel> tables = this.FillIndexMddel(databaseModel);
                this.AddTableDetails(databaseModel, dbConnection, tables);
                this.CompleteTableDetails(databaseModel, dbConnection, tables);
            }

            this.FinalizeModel(databaseModel, dbConnection);
            return databaseModel;
        }

        protected virtual void PrepareConnection(DbConnection dbConnection)
        {
        }

        protected virtual string GetDatabaseName(DbConnection dbConnection)
        {
            return dbConnection.Database;
        }

        protected virtual void FinalizeModel(DatabaseModel databaseModel, DbConnection dbConnection)
        {
        }

        /// <summary>
        /// Runs one query and turns each row into a TableModel, keeping it only if it passes the
        /// selection. With schemas selected, the row's schema must equal one of them exactly, using
        /// case-sensitive ordinal ==. With tables selected, its name must also equal one. For
        /// example, with schemas {HR} and tables {EMP}, a row (HR, DEPT) marks HR as matched but is
        /// dropped. Matched selections get IsMatched = true, so entries that were never set show
        /// which requested names were not found.
        /// </summary>
        private void ExecDataReaderCommand(
      DatabaseModel databaseModel,
      DbConnection dbConnection,
      TableSelectionSet tableSelectionSet,
      string commandString,
      Func<TableModel> tableCreateFunction,
      Action<TableModel, DbDataReader> addFunction)
        {
            using (DbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = commandString;
                using (DbDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // The model is built and filled before filtering, because the filter
                        // compares the schema and name that addFunction has just read.
                        TableModel tableModel = tableCreateFunction();
                        addFunction(tableModel, dataReader);
                        bool flag = true;
                        if (tableSelectionSet != null)
                        {
                            if (tableSelectionSet.Schemas.Any<TableSelectionSet.Selection>())
                            {
                                TableSelectionSet.Selection selection = tableSelectionSet.Schemas.FirstOrDefault<TableSelectionSet.Selection>(schemaSelection => schemaSelection.Text == tableModel.GetSchemaName());
                                if (selection != null)
                                {
                                    selection.IsMatched = true;
                                }
                                else
                                {
                                    flag = false;
                                }
                            }

                            if (flag && tableSelectionSet.Tables.Any<TableSelectionSet.Selection>())
                            {
                                TableSelectionSet.Selection selection = tableSelectionSet.Tables.FirstOrDefault<TableSelectionSet.Selection>(tableName => tableName.Text == tableModel.Name);
                                if (selection != null)
                                {
                                    selection.IsMatched = true;
                                }
                                else
                                {
                                    flag = false;
                                }
                            }
                        }

                        if (flag)
                        {
                            databaseModel.Tables.Add(tableModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys every table as "schema.name", or as just the name when the schema is null or empty.
        /// For example, (HR, EMP) becomes "HR.EMP" and (null, EMP) becomes "EMP". Row lookups in
        /// subclasses must produce the same strings. Dictionary.Add throws if two tables yield the
        /// same key.
        /// </summary>
        private Dictionary<string, TableModel> FillIndexMddel(DatabaseModel databaseModel)
        {
            var tables = new Dictionary<string, TableModel>(databaseModel.Tables.Count);
            foreach (TableModel table in databaseModel.Tables)
            {
                string key = (string.IsNullOrEmpty(table.GetSchemaName()) ? "" : table.GetSchemaName() + ".") + table.Name;
                tables.Add(key, table);
            }

            return tables;
        }

        private void GenerateTables(
      DatabaseModel databaseModel,
      DbConnection dbConnection,
      TableSelectionSet tableSelectionSet)
        {
            string tableSchemaQueryString = this.GetTablesSql(dbConnection, tableSelectionSet);
            this.ExecDataReaderCommand(
                databaseModel,
                dbConnection,
                tableSelectionSet,
                tableSchemaQueryString,
                () => new TableModel(),
                new Action<TableModel, DbDataReader>(this.ReadTableProperties));
        }

        /// <summary>
        /// Expects the schema in column 0 (nullable) and the name in column 1. A null schema leaves
        /// SchemaName unset, which gives the bare-name key in FillIndexMddel.
        /// </summary>
        protected virtual void ReadTableProperties(TableModel tableModel, DbDataReader tableReader)
        {
            if (!tableReader.IsDBNull(0))
            {
                tableModel.SetSchemaName(tableReader.GetString(0));
            }

            tableModel.Name = tableReader.GetString(1);
        }

        /// <summary>
        /// Defaults to false; subclasses override it to report schema support.
        /// </summary>
        protected virtual bool SupportsSchemas()
        {
            return false;
        }

        private void AddColumns(
          DatabaseModel databaseModel,
          DbConnection dbConnection,
          TableSelectionSet tableSelectionSet)
        {
        }

        /// <summary>
        /// Defaults to the same reading as ReadTableProperties.
        /// </summary>
        protected virtual void ReadTable(TableModel tableModel, DbDataReader dataReader)
        {
            this.ReadTableProperties(tableModel, dataReader);
        }

        protected virtual void CompleteTableDetails(
          DatabaseModel databaseModel,
          DbConnection dbConnection,
          Dictionary<string, TableModel> tables)
        {
        }

        /// <summary>
        /// The ordinal is the column count before the add, so columns are numbered from 0 in the
        /// order their rows arrive. It is set before ReadColumnDetails, so an override there still
        /// sees it or can replace it.
        /// </summary>
        protected void AddColumn(TableModel tableModel, DbDataReader columnReader, bool isNullable)
        {
            ColumnModel columnModel = new ColumnModel();
            columnModel.Table = tableModel;
            columnModel.Ordinal = tableModel.Columns.Count;
            this.ReadColumnDetails(columnModel, columnReader, isNullable);
            tableModel.Columns.Add(columnModel);
        }

        /// <summary>
        /// The key is attached to its dependent table right away. OnDelete is set only when the raw
        /// action is non-null and ParseReferentialAction recognises it; otherwise the model's
        /// default stays.
        /// </summary>
        protected ForeignKeyModel AddForeignKey(
          TableModel tableModel,
          TableModel principaTableModel,
          string name,
          object onDeleteAction)
        {
            ForeignKeyModel foreignKeyModel = new ForeignKeyModel();
            foreignKeyModel.Name = name;
            foreignKeyModel.Table = tableModel;
            foreignKeyModel.PrincipalTable = principaTableModel;
            if (onDeleteAction != null)
            {
                ReferentialAction? nullable = this.ParseReferentialAction(onDeleteAction);
                if (nullable.HasValue)
                {
                    foreignKeyModel.OnDelete = nullable;
                }
            }

            tableModel.ForeignKeys.Add(foreignKeyModel);
            return foreignKeyModel;
        }

        /// <summary>
        /// Only string values are parsed, and they are upper-cased first, so "cascade" and
        /// "CASCADE" both give Cascade. A non-string or unknown text gives null, and AddForeignKey
        /// then leaves OnDelete alone.
        /// </summary>
        protected virtual ReferentialAction? ParseReferentialAction(object onDeleteAction)
        {
            var action = onDeleteAction as string;
            if (action == null)
            {
                return new ReferentialAction?();
            }

            switch (action.ToUpperInvariant())
            {
                case "NO ACTION":
                    return ReferentialAction.NoAction;
                case "RESTRICT":
                    return ReferentialAction.Restrict;
                case "CASCADE":
                    return ReferentialAction.Cascade;
                case "SET NULL":
                    return ReferentialAction.SetNull;
                case "SET DEFAULT":
                    return ReferentialAction.SetDefault;
                default:
                    return new ReferentialAction?();
            }
        }

        /// <summary>
        /// Columns are found by exact name on each side. If no column matches, the field is left
        /// null. A negative ordinal, as callers pass for a database null, leaves the ordinal unset.
        /// </summary>
        protected void AddForeignKeyColumn(
          ForeignKeyModel foreignKey,
          TableModel tableModel,
          TableModel principalTableModel,
          string columnName,
          string principalColumnName,
          int ordinal)
        {
            ColumnModel columnModel = tableModel.Columns.FirstOrDefault<ColumnModel>(c => c.Name == columnName);
            ColumnModel principalColumnModel = principalTableModel.Columns.FirstOrDefault<ColumnModel>(c => c.Name == principalColumnName);
            ForeignKeyColumnModel foreignKeyColumnModel = new ForeignKeyColumnModel();
            foreignKeyColumnModel.Column = columnModel;
            foreignKeyColumnModel.PrincipalColumn = principalColumnModel;
            if (ordinal >= 0)
            {
                foreignKeyColumnModel.Ordinal = ordinal;
            }

            foreignKey.Columns.Add(foreignKeyColumnModel);
        }

        /// <summary>
        /// IsUnique is set only for a non-null raw value, converted through the subclass's
        /// ToBoolean.
        /// </summary>
        protected IndexModel AddIndex(TableModel tableModel, string name, object isUnique)
        {
            IndexModel indexModel = new IndexModel();
            indexModel.Name = name;
            indexModel.Table = tableModel;
            if (isUnique != null)
            {
                indexModel.IsUnique = this.ToBoolean(isUnique);
            }

            tableModel.Indexes.Add(indexModel);
            return indexModel;
        }

        /// <summary>
        /// Returns false and adds nothing when the table has no column with that name. Callers use
        /// this to drop the whole index.
        /// </summary>
        protected virtual bool AddIndexColumn(
          IndexModel indexModel,
          TableModel tableModel,
          string columnName,
          int ordinal,
          DbDataReader dataReader)
        {
            ColumnModel columnModel = tableModel.Columns.FirstOrDefault<ColumnModel>(i => i.Name == columnName);
            if (columnModel == null)
            {
                return false;
            }

            IndexColumnModel indexColumnModel = new IndexColumnModel();
            indexColumnModel.Column = columnModel;
            if (ordinal >= 0)
            {
                indexColumnModel.Ordinal = ordinal;
            }

            indexModel.IndexColumns.Add(indexColumnModel);
            return true;
        }

        /// <summary>
        /// Subclasses map one column row onto the model. AddColumn has already set its table and
        /// ordinal.
        /// </summary>
        protected abstract void ReadColumnDetails(
          ColumnModel columnModel,
          DbDataReader dataReader,
          bool nullable);

        /// <summary>
        /// Called only when at least one table survived the filter. tables holds the FillIndexMddel
        /// keys.
        /// </summary>
        protected abstract void AddTableDetails(
          DatabaseModel databaseModel,
          DbConnection dbConnection,
          Dictionary<string, TableModel> tables);

        /// <summary>
        /// Returns the query whose rows ReadTableProperties reads, one row per candidate table.
        /// </summary>
        protected abstract string GetTablesSql(
          DbConnection dbConnection,
          TableSelectionSet tableSelectionSet);

        protected abstract string GetSchemasSql(
          DbConnection dbConnection,
          TableSelectionSet tableSelectionSet);
        /// <summary>
        /// Converts a raw non-null uniqueness value from an index row.
        /// </summary>
        protected abstract bool ToBoolean(object boolValues);
        /// <summary>
        /// Returns an unopened connection; Create sets its connection string and opens it.
        /// </summary>
        protected abstract DbConnection CreateConnection();
    }
}
