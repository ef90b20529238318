/*
 * Supplies the Oracle-specific behavior that the generic synchronization layer in SyncConnection
 * calls into: identifier quoting, the default schema, name templates, SQL fragment generation and
 * metadata lookups. Store setup adds a timestamp sequence, two scope sequences and two insert
 * triggers around the base store objects, and teardown removes them in reverse order. Table
 * provisioning gets trigger SQL fragments built from primary key, filter and tracking columns,
 * each quoted through GetColumnName. Large scope configuration data goes in through a CLOB
 * parameter, and derived procedure parameters are renamed so that a p_ prefix maps to a source
 * column.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Microsoft.Synchronization.Data;
using System.Data;
using System.Text.RegularExpressions;
using Devart.Data.Oracle;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.Oracle.Synchronization
{
    class OracleSyncConnection : SyncConnection
    {
        public OracleSyncConnection(DbConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// The escape character that is used for delimited identifiers.
        /// </summary>
        public override string Quote
        {
            get
            {
                return "\"";
            }
        }

        /// <summary>
        /// Read from the connection's user id and upper-cased to match how Oracle stores unquoted
        /// names, so the underlying connection must be an OracleConnection; assigning a value has
        /// no effect.
        /// </summary>
        public override string DefaultSchema
        {
            get
            {
                return ((OracleConnection)DbConnection).UserId.ToUpper();
            }
            set
            {
            }
        }

        /// <summary>
        /// Reported to the base class as the longest allowed object name.
        /// </summary>
        protected override int MaxNameLength
        {
            get
            {
                return 30;
            }
        }

        public override DbParameter CreateParameter()
        {
            return new OracleParameter();
        }

        /// <summary>
        /// Four Oracle-only object types get fixed name templates here; every other type falls
        /// through to the base templates.
        /// </summary>
        public override string GetNameTemplate(SyncObjectType syncObjectType)
        {
            switch (syncObjectType)
            {
                case SyncObjectType.ScopeInfoTrigger:
                    {
                        return "ScopeInfoInsertTrigger";
                    }

                case SyncObjectType.ScopeTemplateTrigger:
                    {
                        return "ScopeTemplateInsertTrigger";
                    }

                case SyncObjectType.ScopeTemplateSequence:
                    {
                        return "seq_scopetemplate";
                    }

                case SyncObjectType.ScopeInfoSequence:
                    {
                        return "seq_scopeinfo";
                    }

                default:
                        return base.GetNameTemplate(syncObjectType);
            }
        }

        public override void DropFunction(string functionName)
        {
            ExecuteCommand(string.Format("DROP FUNCTION {0}", functionName));
        }

        /// <summary>
        /// The timestamp and scope sequences are created before the base store objects, and the two
        /// insert triggers after them, because CreateObject hands each trigger template a sequence
        /// name and the ScopeInfo or ScopeTemplates table name.
        /// </summary>
        public override void CreateStoreObjects()
        {
            CreateObject(SyncObjectType.Timestamp);
            CreateObject(SyncObjectType.ScopeInfoSequence);
            CreateObject(SyncObjectType.ScopeTemplateSequence);

            base.CreateStoreObjects();

            CreateObject(SyncObjectType.ScopeInfoTrigger);
            CreateObject(SyncObjectType.ScopeTemplateTrigger);
        }

        /// <summary>
        /// Reverses the creation order: the triggers go before the base objects, and the three
        /// sequences, the timestamp one included, are dropped last by full name.
        /// </summary>
        public override void DropStoreObjects()
        {
            DropObject(SyncObjectType.ScopeInfoTrigger);
            DropObject(SyncObjectType.ScopeTemplateTrigger);

            base.DropStoreObjects();

            DropSequence(GetFullName(SyncObjectType.Timestamp));
            DropSequence(GetFullName(SyncObjectType.ScopeTemplateSequence));
            DropSequence(GetFullName(SyncObjectType.ScopeInfoSequence));
        }

        /// <summary>
        /// For these four types the caller's parameters are ignored and Oracle template values are
        /// built here; sequence names come from GetObjectName with two null arguments, while table
        /// names come from GetFullName.
        /// </summary>
        public override void CreateObject(SyncObjectType type, string name, object parameters)
        {
            switch (type)
            {
                case SyncObjectType.ScopeInfoUpdateTrigger:
                    {
                        base.CreateObject(type, name, new { OracleTableName = GetFullName(SyncObjectType.ScopeInfo)});
                        break;
                    }

                case SyncObjectType.ScopeInfoTrigger:
                    {
                        base.CreateObject(type, name, new
                        {
                            SequenceName = GetObjectName(null, null, GetNameTemplate(SyncObjectType.ScopeInfoSequence)),
                            OracleTableName = GetFullName(SyncObjectType.ScopeInfo)
                        });
                        break;
                    }

                case SyncObjectType.ScopeTemplateTrigger:
                    {
                        base.CreateObject(type, name, new
                        {
                            SequenceName = GetObjectName(null, null, GetNameTemplate(SyncObjectType.ScopeTemplateSequence)),
                            OracleTableName = GetFullName(SyncObjectType.ScopeTemplates)
                        });
                        break;
                    }
                case SyncObjectType.TimestampFunction:
                    {
                        base.CreateObject(type, name, new
                        {
                            SequenceName = GetObjectName(null, null, GetNameTemplate(SyncObjectType.Timestamp))
                        });
                        break;
                    }
                default:
                    base.CreateObject(type, name, parameters);
                    break;
            }
        }

        /// <summary>
        /// Writes the 16 bytes of Guid.ToByteArray as a quoted upper-case hex literal, so the first
        /// three fields appear byte-swapped: 00112233-4455-6677-8899-aabbccddeeff becomes
        /// '33221100554477668899AABBCCDDEEFF'.
        /// </summary>
        public override string EscapeGuid(Guid guid)
        {
            return string.Format("'{0}'", BitConverter.ToString(guid.ToByteArray()).Replace("-", ""));
        }

        public override TableTemplateParameters CreateTableTemplateParameters(string tableName, string trackingTableName, string trackingTableNameShort,
            IEnumerable<DbSyncColumnDescription> columns, IEnumerable<DbSyncColumnDescription> filterColumns, IEnumerable<DbParameter> filterParameters, string filterClause)
        {
            TableTemplateParameters templateParameters = base.CreateTableTemplateParameters(tableName, trackingTableName,
                trackingTableNameShort, columns, filterColumns, filterParameters, filterClause);

            // Every trigger fragment uses the :newrow and :oldrow correlation names; with key
            // columns ID and K this condition reads "ID" = :newrow."ID" AND "K" = :newrow."K".
            var primaryKey = columns.Where(c => c.IsPrimaryKey);
            templateParameters.TriggerInsertCheckCondition = ConvertColumnsList(primaryKey, column => string.Format("{0} = :newrow.{0}", GetColumnName(column)), " AND ");

            // The last union uses TrakingTableColumnComparer so tracking-table columns that match
            // a key or filter column are not listed twice in the trigger's insert.
            var triggerInsertColumns = primaryKey.Union(filterColumns).Union(GetTrackingTableColumns(trackingTableName), new TrakingTableColumnComparer());
            var triggerFilterColumns = filterColumns.Union(GetTrackingTableColumns(trackingTableName), new TrakingTableColumnComparer());

            templateParameters.TriggerInsertColumnsList = ConvertColumnsList(triggerInsertColumns, GetColumnName, ",\n          ");
            templateParameters.TriggerInsertValuesList = ConvertColumnsList(triggerInsertColumns, column => string.Format(":newrow.{0}", GetColumnName(column)), ",\n          ");
            // Empty when there are no filter or tracking columns; otherwise it starts with a comma
            // so the template can append it to an existing SET list, for one column REGION giving
            // , "REGION" = :newrow."REGION".
            templateParameters.TriggerFilterUpdateColumns = triggerFilterColumns.Count() == 0 ? String.Empty :
                 string.Format(", {0}", ConvertColumnsList(triggerFilterColumns, column => string.Format("{0} = :newrow.{0}", GetColumnName(column)), ",  "));
            // Update and delete triggers find the tracking row by the old key values.
            templateParameters.TriggerUpdateDeleteCondition = ConvertColumnsList(primaryKey, column => string.Format("{0} = :oldrow.{0}", GetColumnName(column)), " AND ");

            return templateParameters;
        }

        public override void AddNewFilterColumn(string trackingTable, IEnumerable<DbSyncColumnDescription> newFilterColumns)
        {
            // Does nothing when no new columns are given; otherwise all of them are added in a
            // single ALTER TABLE statement.
            if (newFilterColumns.Count() > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.Append(string.Format("ALTER TABLE {0} ADD ( ", trackingTable));
                foreach (DbSyncColumnDescription column in newFilterColumns)
                {
                    stringBuilder.Append(GetColumnDefinition(column));
                }
                stringBuilder.Append(")");

                ExecuteCommand(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Returns, without running it, an Oracle multi-column UPDATE that copies filter column
        /// values from the base table into the tracking table, matching rows on the primary key.
        /// Filter columns that are also key columns are skipped. With key ID and filter columns ID
        /// and REGION it yields, apart from line breaks, UPDATE trk t SET (t."REGION") = ( Select
        /// "REGION" FROM tbl m WHERE m."ID" = t."ID" ).
        /// </summary>
        public override string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName, IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns)
        {
            StringBuilder trackingTablePrimaryKey = new StringBuilder();
            StringBuilder tablePrimaryKey = new StringBuilder();
            StringBuilder filterColumnsTracking = new StringBuilder();
            bool isFirstPK = true;

            foreach (DbSyncColumnDescription column in primaryKey)
            {
                if (!isFirstPK)
                    tablePrimaryKey.Append(" AND ");
                tablePrimaryKey.Append(string.Format("m.{0} = t.{0}", GetColumnName(column)));
                isFirstPK = false;
            }

            bool isFirstColumn = true;
            foreach (DbSyncColumnDescription column in filterColumns)
            {
                if (!primaryKey.Contains(column, new TrakingTableColumnComparer()))
                {
                    if (!isFirstColumn)
                    {
                        trackingTablePrimaryKey.Append(", ");
                        filterColumnsTracking.Append(", ");
                    }
                    trackingTablePrimaryKey.Append(string.Format("t.{0}", GetColumnName(column)));
                    filterColumnsTracking.Append(GetColumnName(column));

                    isFirstColumn = false;
                }
            }
            return string.Format("UPDATE {0} t\r\nSET ({2}) = ( Select {4}\r\nFROM {1} m\r\nWHERE {3} )", trackingTableName, tableName, trackingTablePrimaryKey.ToString(), tablePrimaryKey.ToString(), filterColumnsTracking.ToString());
        }

        public override void AddScopeConfigEntry(Guid configId, string data)
        {
            // Data under 4000 characters, and any data while a script is being recorded, takes the
            // base path; longer data is sent as a bound CLOB, since Oracle caps a string literal
            // in SQL at 4000 bytes.
            if (data.Length < 4000 || IsScriptRecording)
            {
                base.AddScopeConfigEntry(configId, data);
                return;
            }

            // The config id is written inline through EscapeGuid while the data itself is bound to
            // :p1.
            string commandText = string.Format("INSERT INTO {2} (config_id, config_data, scope_status) VALUES({0}, {1}, 'P')", EscapeGuid(configId), ":p1", GetFullName(SyncObjectType.ScopeInfoConfigData));

            // This is where we'll get create the Parameters
            OracleParameter parm1;

            // For every statement that has Long Data, we'll need to create a parameter
            OracleParameter[] parms = new OracleParameter[1];

            // In this case, we're going to create our first parameter
            parm1 = new OracleParameter("p1", OracleDbType.Clob);
            parm1.Value = data;

            // And add it to our array
            parms[0] = parm1;

            ExecuteCommandWithParams(commandText, parms);
        }

        /// <summary>
        /// Fills the Name placeholder first, then the properties of the parameters object, and
        /// turns CRLF into LF so the command text uses only line feeds, like the fragments built in
        /// CreateTableTemplateParameters.
        /// </summary>
        protected override string GenerateTemplate(string tempalteName, string objectName, object parameters)
        {
            string template = GetTemplate(tempalteName).InjectSingleValue("Name", objectName).Inject(parameters);
            return template.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Each use of this expression draws the next value of the timestamp sequence.
        /// </summary>
        protected override string LocalCreatePeerTimestamp
        {
            get { return string.Format("{0}.nextval", GetFullName(SyncObjectType.Timestamp)); }
        }

        /// <summary>
        /// Missing Length, Precision or Scale become 0; the column counts as not nullable only when
        /// the nullable field is N in either case, so any other value, empty included, means
        /// nullable.
        /// </summary>
        protected override void GetDataType(DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable)
        {
            type = (string)columnDesc["DataType"];
            length = columnDesc.IsNull("Length") ? 0 : Convert.ToInt32(columnDesc["Length"]);
            precision = columnDesc.IsNull("Precision") ? 0 : Convert.ToInt32(columnDesc["Precision"]);
            scale = columnDesc.IsNull("Scale") ? 0 : Convert.ToInt32(columnDesc["Scale"]);
            nullable = (columnDesc["nullable"].ToString().Equals("N", StringComparison.InvariantCultureIgnoreCase) ? 0 : 1) != 0;
        }

        /// <summary>
        /// Strips everything from the first opening to the last closing parenthesis, because Oracle
        /// procedure parameters are declared without a size: VARCHAR2(50) gives VARCHAR2, and
        /// TIMESTAMP(6) WITH TIME ZONE gives TIMESTAMP WITH TIME ZONE.
        /// </summary>
        protected override string GetColumnTypeParameterDefinition(DbSyncColumnDescription column)
        {
            return Regex.Replace(column.Type, @"(\(.*\))", "");
        }

        /// <summary>
        /// Opens the connection when needed and leaves it open. The derived RESULT entry is removed
        /// so only real arguments remain, then names are lower-cased before the prefix check, so
        /// P_ID becomes p_id with source column id.
        /// </summary>
        protected override void DeriveParameters(IDbCommand command)
        {
            if (command.Connection.State != ConnectionState.Open)
            {
                command.Connection.Open();
            }
            OracleCommandBuilder.DeriveParameters((OracleCommand)command);
            if (command.Parameters.Contains("RESULT"))
            {
                command.Parameters.Remove(command.Parameters["RESULT"]);
            }

            foreach (DbParameter parameter in command.Parameters)
            {
                parameter.ParameterName = parameter.ParameterName.ToLower();
                if (parameter.ParameterName.StartsWith("p_"))
                {
                    parameter.SourceColumn = parameter.ParameterName.Substring(2);
                }
            }
        }

        /// <summary>
        /// Emits the type, the size in parentheses when one is set, then NULL or NOT NULL; a
        /// non-nullable NUMBER with size 10,2 gives NUMBER(10,2) followed by NOT NULL.
        /// </summary>
        protected override string GetColumnTypeDefinition(DbSyncColumnDescription column)
        {
            string strNull = column.IsNullable ? " NULL" : " NOT NULL";

            if (string.IsNullOrEmpty(column.Size))
                return string.Format("{0} {1}", column.Type, strNull);
            else
                return string.Format("{0}({1}) {2}", column.Type, column.Size, strNull);
        }

        /// <summary>
        /// Declares the parameter as its name and its OracleDbType enum name, such as region
        /// VarChar; a parameter that is not an OracleParameter makes the cast throw.
        /// </summary>
        protected override string GetFilterParameterDefinition(DbParameter filterParameter)
        {
            return string.Format("{0} {1}", filterParameter.ParameterName, ((OracleParameter)filterParameter).OracleDbType.ToString());
        }

        /// <summary>
        /// A name without an owner gets DefaultSchema as its owner, so for user scott the name EMP
        /// gives {SCOTT, EMP}.
        /// </summary>
        protected override string[] GetTableConstraints(string name)
        {
            string owner;
            string nameOnly;
            ParseObjectName(name, out owner, out nameOnly);
            if (owner == null)
            {
                owner = DefaultSchema;
            }

            return new string[] {owner, nameOnly};
        }

        /// <summary>
        /// Returns key columns in constraint position order. The owner is always DefaultSchema, not
        /// any owner part of tableName, and the name is matched with LIKE, so _ and % in it act as
        /// wildcards; a null name is sent as an empty string, which Oracle treats as NULL, so no
        /// rows match. EndConnection sits in finally so it pairs with BeginConnection even when the
        /// query fails.
        /// </summary>
        protected override List<string> GetPrimaryKeys(string tableName)
        {
            BeginConnection();
            try
            {
                List<string> primaryKeys = new List<string>();
                using (DbCommand command = DbConnection.CreateCommand())
                {
                    command.CommandText = "Select column_name FROM ALL_CONS_COLUMNS WHERE CONSTRAINT_NAME IN ( SELECT CONSTRAINT_NAME FROM ALL_CONSTRAINTS where CONSTRAINT_TYPE = 'P' ) and OWNER=:owner and table_name LIKE :table_name ORDER BY POSITION ";

                    DbParameter ownerParameter = CreateParameter();
                    ownerParameter.ParameterName = "owner";
                    ownerParameter.Value = DefaultSchema;
                    command.Parameters.Add(ownerParameter);

                    DbParameter tableNameParameter = CreateParameter();
                    tableNameParameter.ParameterName = "table_name";
                    tableNameParameter.Value = tableName ?? string.Empty;
                    command.Parameters.Add(tableNameParameter);

                    using(DbDataReader reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                            primaryKeys.Add(reader["column_name"] as String);
                    }
                }
                return primaryKeys;
            }
            finally
            {
                EndConnection();
            }
        }

        /// <summary>
        /// Same owner fallback as for tables, with null in the middle slot and the object name
        /// last.
        /// </summary>
        protected override string[] GetProcedureConstraints(string name)
        {
            string owner;
            string nameOnly;
            ParseObjectName(name, out owner, out nameOnly);
            if (owner == null)
            {
                owner = DefaultSchema;
            }

            return new string[] { owner, null, nameOnly};
        }

        /// <summary>
        /// Owner and table name, leaving the third slot null.
        /// </summary>
        protected override string[] GetTableColumnsConstraints(string name)
        {
            string owner;
            string nameOnly;
            ParseObjectName(name, out owner, out nameOnly);
            if (owner == null)
            {
                owner = DefaultSchema;
            }

            return new string[] {owner, nameOnly, null};
        }

        /// <summary>
        /// Same owner fallback as GetTableConstraints.
        /// </summary>
        protected override string[] GetTriggerContstraints(string name)
        {
            string owner;
            string nameOnly;
            ParseObjectName(name, out owner, out nameOnly);
            if (owner == null)
            {
                owner = DefaultSchema;
            }

            return new string[] {owner, nameOnly};
        }

        /// <summary>
        /// Same owner fallback as GetTableConstraints, applied to sequence names.
        /// </summary>
        protected override string[] GetSequenceConstraints(string name)
        {
            string owner;
            string nameOnly;
            ParseObjectName(name, out owner, out nameOnly);
            if (owner == null)
            {
                owner = DefaultSchema;
            }

            return new string[] {owner, nameOnly};
        }

        /// <summary>
        /// Always double-quotes the unquoted name, which makes Oracle match it case-sensitively: a
        /// column Id is written "Id" and does not match ID.
        /// </summary>
        protected override string GetColumnName(DbSyncColumnDescription column)
        {
            return string.Format("{1}{0}{1}", column.UnquotedName, Quote);
        }

        /// <summary>
        /// Unlike the GetFullName form used when dropping the sequence, this name comes from
        /// GetObjectName with two null arguments.
        /// </summary>
        protected override string GetSequenceTimestampName() { return GetObjectName(null, null,GetNameTemplate(SyncObjectType.Timestamp)); }
    }
}
