/*
 * Extends DbDataTable with Oracle-specific schema reading, fetching, updating and data binding,
 * with special handling for Oracle object, array and table columns. FetchSchemaTable reuses the
 * open reader or runs the select command schema-only. ReadSchema then builds columns through
 * OracleDataAdapter.GenerateColumns, records source-to-column positions in schemaIndexes and type
 * metadata in ColumnTypes, and under AddWithKey derives keys, unique constraints, read-only and
 * null rules. When PreserveObjects (innerInferObjectTypes) is off and FlattenObjects
 * (innerOptimizedObjectFetch) is on, object attributes live in columns named column.attribute, and
 * FillObjectValue, FillObject, ResetObjectColumns and InitializeRowObjects convert between those
 * columns and ObjectValue instances around fetch and update. ConfigureAdapter builds the adapter
 * and command builder and forwards their row events to handlers added through AddRowUpdating and
 * AddRowUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents a table of data.
  /// </summary>
  /// <filterpriority>2</filterpriority>
  [Designer("Devart.Data.Oracle.Design.OracleDataTableDesigner, Devart.Data.Oracle.Design")]
  [DesignTimeVisible(true)]
  [ResourceDescription("DbDataTable_Description")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleDataTableSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxItem(true)]
  public partial class OracleDataTable : DbDataTable, ITypedList
  {
    /// <summary>
    /// Keys into the component Events list; handlers are stored and found by the identity of these
    /// two objects.
    /// </summary>
    private static readonly object RowUpdatingEvent = new object();
    private static readonly object RowUpdatedEvent = new object();
    /// <summary>
    /// Read and written by GetPreserveObjects and SetPreserveObjects; true by default, which keeps
    /// object columns as whole values.
    /// </summary>
    private bool innerInferObjectTypes;
    /// <summary>
    /// Read and written by GetFlattenObjects and SetFlattenObjects; only when innerInferObjectTypes
    /// is false does it switch fetching to separate dotted columns per object attribute.
    /// </summary>
    private bool innerOptimizedObjectFetch;
    /// <summary>
    /// Maps a column name to the ObjectTypeInfo of an object, array or table column; binding, row
    /// initialization and value creation all read it.
    /// </summary>
    internal Hashtable ColumnTypes;
    /// <summary>
    /// Passed to the reader's SetSafeMaxLength before schema or data are read; defaults to
    /// OracleGetData.Read.
    /// </summary>
    private OracleGetData innerStreamingGettingMode;
    /// <summary>
    /// These two settings are held here until a command builder exists; after that the builder's
    /// own values are read (see GetBatchUpdates).
    /// </summary>
    private bool innerBatchUpdates;
    private bool innerReturnGeneratedKeys;
    /// <summary>
    /// Each *Changed flag makes the matching ShouldSerialize method return true even when its value
    /// is null.
    /// </summary>
    private bool innerConnectionChanged;
    private bool innerSelectChanged;
    private bool innerUpdateChanged;
    private bool innerInsertChanged;
    private bool innerDeleteChanged;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <filterpriority>2</filterpriority>
    public OracleDataTable() : base()
    {
      // These three defaults are repeated in the serialization constructor, which does not chain
      // to this one.
      innerInferObjectTypes = true;
      innerStreamingGettingMode = OracleGetData.Read;
      ColumnTypes = StringUtil.CreateCaseInsensitiveHashtable(true);
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="tableName">Name of the table to create.</param>
    /// <filterpriority>2</filterpriority>
    public OracleDataTable(string tableName) : this()
    {
      TableName = tableName;
    }

    public OracleDataTable(OracleCommand command) : this()
    {
      SetSelectCommand(command);
    }

    public OracleDataTable(OracleCommand command, OracleConnection connection) : this()
    {
      SetSelectCommand(command);
      base.Connection = connection;
    }

    public OracleDataTable(string commandText, OracleConnection connection) : this()
    {
      SetSelectCommand(new OracleCommand(commandText, connection));
      base.Connection = connection;
    }

    public OracleDataTable(string commandText, string connectionString) : this()
    {
      // The connection is assigned first so that GetConnection already returns it for the new
      // command.
      base.Connection = new OracleConnection(connectionString);
      SetSelectCommand(new OracleCommand(commandText, GetConnection()));
    }

    /// <summary>
    ///	Initializes a new instance of the class with the specified values.
    /// </summary>
    protected OracleDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // Same defaults as the parameterless constructor, since this path goes straight to the base
      // serialization constructor.
      innerInferObjectTypes = true;
      innerStreamingGettingMode = OracleGetData.Read;
      ColumnTypes = StringUtil.CreateCaseInsensitiveHashtable(true);
    }

    /// <summary>
    /// Designer serialization hooks: a value is written when it is set or when its change flag is
    /// raised.
    /// </summary>
    private bool ShouldSerializeConnection()
    {
      return innerConnectionChanged || GetConnection() != null;
    }

    private bool ShouldSerializeSelectCommand()
    {
      return innerSelectChanged || GetSelectCommand() != null;
    }

    private bool ShouldSerializeUpdateCommand()
    {
      return innerUpdateChanged || GetUpdateCommand() != null;
    }

    private bool ShouldSerializeInsertCommand()
    {
      return innerInsertChanged || GetInsertCommand() != null;
    }

    private bool ShouldSerializeDeleteCommand()
    {
      return innerDeleteChanged || GetDeleteCommand() != null;
    }

    /// <summary>
    /// Acts only when sited: in design mode each column is detached from the site; otherwise all
    /// columns are removed.
    /// </summary>
    private void FillSchema()
    {
      if (Site != null)
      {
        if (DesignMode)
        {
          for(int i = 0;i < Columns.Count; i++)
          {
            DataColumn column = Columns[i];
            if (column != null)
              column.Site = null;
          }
        }
        else
          Columns.Clear();
      }
    }

    private bool ShouldSerializeMappings()
    {
      // The mapping is written only if it has column mappings, a non-empty DataSet table name, or
      // a source table.
      return this.GetTableMapping() != null && (this.GetTableMapping().ColumnMappings.Count > 0 || this.GetTableMapping().DataSetTable != "" || this.GetTableMapping().SourceTable != null);
    }

    protected override DataTable FetchSchemaTable()
    {
      // The result is cached in schemaTable, so later calls return it without touching any reader.
      if (schemaTable == null)
      {
        IDataReader dataReader = innerReader;
        bool closeDataReader = false;
        // With no open reader, this runs the select command schema-only and owns that reader,
        // closing it in finally. With no select command or connection, it returns null, which
        // ReadSchema treats as missing schema.
        if (dataReader == null || dataReader.IsClosed)
        {
          if (GetDataAdapter().SelectCommand == null || GetDataAdapter().SelectCommand.Connection == null)
            return null;
          dataReader = GetDataAdapter().SelectCommand.ExecuteReader(InternalGetCommandBehavior() | CommandBehavior.SingleResult | CommandBehavior.SchemaOnly | CommandBehavior.SequentialAccess);
          closeDataReader = true;
        }
        try
        {
          OracleDataReader reader = dataReader as OracleDataReader;
          if (reader != null)
          {
            CommandBehavior behavior = reader.GetCommandBehavior();
            // Key information is requested only under AddWithKey, so IsKey and IsUnique are
            // meaningful in the schema table only in that mode.
            if (MissingSchemaAction == MissingSchemaAction.AddWithKey)
              behavior |= CommandBehavior.KeyInfo;
            else
              behavior &= ~CommandBehavior.KeyInfo;
            reader.SetCommandBehavior(behavior);
          }
          schemaTable = dataReader.GetSchemaTable();
        }
        finally
        {
          if (closeDataReader)
            dataReader.Close();
        }
      }
      return schemaTable;
    }
    
    protected override string BuildQualifiedName(string table, string schema)
    {
      // The table name is parsed with quote escaping, and the schema part is appended through the
      // same builder.
      OracleDbStringBuilder builder = OracleDbStringBuilder.Parse(table, OracleDbEscapeFlags.EscapeQuotes);
      builder.Append(schema);
      return builder.ToString();
    }

    protected override void ConfigureAdapter()
    {
      // The adapter and command builder are rebuilt on every call. The builder takes the batch and
      // generated-key settings held in fields, and the adapter's row events are routed to this
      // table before the base configuration runs.
      if (innerOracleAdapter != null)
        innerOracleAdapter.TableMappings.Clear();
      OracleDataAdapter oracleAdapter = new OracleDataAdapter();
      innerOracleAdapter = oracleAdapter;
      innerOracleAdapter.SelectCommand = innerSelect;
      oracleAdapter.ReturnProviderSpecificTypes = ReturnProviderSpecificTypes;
      OracleCommandBuilder udtCommandBuilder = new OracleCommandBuilder(oracleAdapter);
      innerCommandBuilder = udtCommandBuilder;
      udtCommandBuilder.SetBatchUpdates(innerBatchUpdates);
      udtCommandBuilder.SetReturnGeneratedKeys(innerReturnGeneratedKeys);
      oracleAdapter.RowUpdating += new OracleRowUpdatingEventHandler(OnRowUpdating);
      oracleAdapter.RowUpdated += new OracleRowUpdatedEventHandler(OnRowUpdated);
      base.ConfigureAdapter();
    }

    private void OnRowUpdating(object sender, OracleRowUpdatingEventArgs args)
    {
      // Forwards to handlers added with AddRowUpdating, keeping the adapter as sender; does
      // nothing when none are registered.
      OracleRowUpdatingEventHandler handler = (OracleRowUpdatingEventHandler)Events[RowUpdatingEvent];
      if (handler != null)
        handler(sender, args);
    }

    private void OnRowUpdated(object sender, OracleRowUpdatedEventArgs args)
    {
      OracleRowUpdatedEventHandler handler = (OracleRowUpdatedEventHandler)Events[RowUpdatedEvent];
      if (handler != null)
        handler(sender, args);
    }

    protected override void FillColumnInfo(bool enforceConstraints)
    {
      // Extended info is switched on before the base builds the columns.
      OracleDataReader oracleReader = innerReader as OracleDataReader;
      if (oracleReader != null)
        oracleReader.SetExtendedInfo(true);

      base.FillColumnInfo(enforceConstraints);

      // ColumnTypes becomes a new Hashtable filled by walking each reader field through
      // schemaIndexes; fields with no mapped column or no metadata are skipped.
      if (HasSchemaInfo)
      {
        int fieldCount = oracleReader.FieldCount;
        ColumnTypes = new Hashtable();
        for (int i = 0; i < fieldCount; i++)
        {
          // Example: if source field 2 maps to table column 0, the metadata of field 2 is stored
          // under Columns[0].ColumnName.
          object copyIndex = schemaIndexes[i];
          if (copyIndex != null)
          {
            int read = (int)copyIndex;
            ObjectTypeInfo metaData = oracleReader.GetMetaData(i);
            if (metaData != null)
              ColumnTypes[Columns[read].ColumnName] =  metaData; 
          }
        }
      }
    }

    protected override void ReadSchema(bool enforceConstraints)
    {
      DataTable schemaTable = FetchSchemaTable();
      // Without a schema table, this throws only when constraints are enforced; otherwise the
      // columns are left as they are.
      if (schemaTable == null)
      {
        if (enforceConstraints)
          throw new ArgumentNullException("schemaTable");
        return;
      }

      // UDT support
      OracleDataReader oracleReader = innerReader as OracleDataReader;
      if (oracleReader != null)
      {
        oracleReader.SetSafeMaxLength(innerStreamingGettingMode);
        schemaIndexes = new Hashtable();
        oracleReader.SetExtendedInfo(true);
        // Fills schemaIndexes (source ordinal to column index) and ColumnTypes. The last flag
        // requests flattened object columns only when PreserveObjects is off and FlattenObjects is
        // on.
        OracleDataAdapter.GenerateColumns(this, oracleReader, GetTableMapping(), ReturnProviderSpecificTypes, schemaIndexes, out ColumnTypes, !innerInferObjectTypes && innerOptimizedObjectFetch, this.MissingSchemaAction);

        if (schemaTable != null)
        {
          // The key, unique, read-only and nullability settings below are applied only under
          // AddWithKey.
          if (MissingSchemaAction != MissingSchemaAction.AddWithKey)
            return;

          // Find the name of the only base table.
          int rowCount = schemaTable.Rows.Count;
          string tableName = null;
          string schemaName = null;
          // Keeps a base table only if every row that has both names names the same table and
          // schema; rows missing either name are ignored. Example: rows from SCOTT.EMP and
          // SCOTT.DEPT reset both to null, so a join gets no keys.
          for (int i = 0; i < rowCount; i++)
          {
            DataRow row = schemaTable.Rows[i];
            string rowTableName = row[SchemaTableColumn.BaseTableName] as string;
            string rowSchemaName = row[SchemaTableColumn.BaseSchemaName] as string;
            if (!string.IsNullOrEmpty(rowTableName) && !string.IsNullOrEmpty(rowSchemaName))
            {
              if (tableName == null)
              {
                tableName = rowTableName;
                schemaName = rowSchemaName;
              }
              else if (tableName != rowTableName || schemaName != rowSchemaName)
              {
                tableName = null;
                schemaName = null;
                break;
              }
            }
          }

          // Set properties from the schema table.
          if (tableName != null)
          {
            List<DataColumn> primaryKeyColumnList = new List<DataColumn>();
            // IsKey columns form the primary key, and other columns take IsUnique directly.
            // Single-column uniqueness comes from the schema table; multi-column uniqueness comes
            // from SetUniqueConstraint.
            for (int i = 0; i < rowCount; i++)
            {
              int columnIndex = (int)schemaIndexes[i];
              if (columnIndex >= 0)
              {
                DataRow row = schemaTable.Rows[i];
                DataColumn column = base.Columns[columnIndex];
                bool isKey = (bool)row[SchemaTableColumn.IsKey];
                if (isKey)
                  primaryKeyColumnList.Add(column);
                if (!isKey)
                  column.Unique = (bool)row[SchemaTableColumn.IsUnique];
              }
            }
            // A unique key may consist of multiple columns.
            SetUniqueConstraint(schemaTable, tableName, schemaName, primaryKeyColumnList);
            // PrimaryKey is left unchanged when no key column was found.
            if (primaryKeyColumnList.Count > 0) 
              this.PrimaryKey = primaryKeyColumnList.ToArray();
          }

          // Set properties that cannot be set in the connector.
          for (int i = 0; i < rowCount; i++)
          {
            // ReadOnly and AllowDBNull are copied for every mapped column, whether or not a single
            // base table was found.
            if (schemaIndexes.ContainsKey(i))
            {
              int columnIndex = (int)schemaIndexes[i];
              if (columnIndex >= 0)
              {
                DataRow row = schemaTable.Rows[i];
                DataColumn column = base.Columns[columnIndex];
                column.ReadOnly = (bool)row[SchemaTableOptionalColumn.IsReadOnly];
                column.AllowDBNull = (bool)row[SchemaTableColumn.AllowDBNull];
              }
            }
          }
      
        }
      }
      else
      {
        // Readers other than OracleDataReader fall back to the adapter's FillSchema with mapped
        // names.
        this.GetAdapter().FillSchema(this, SchemaType.Mapped);
      }
    }

    /// <summary>
    /// Reads the Indexes and IndexColumns schema collections for the base table. It adds a
    /// UniqueConstraint named after each unique index whose columns all map to table columns, when
    /// the index has two or more columns and is not the same column set as the primary key. Does
    /// nothing without a connection.
    /// </summary>
    private void SetUniqueConstraint(DataTable schemaTableData, string tableName, string schemaName, List<DataColumn> primaryKeyColumnList)
    {
      if (this.GetConnection() == null)
        return;

      DataTable indexesSchemaTable = this.GetConnection().GetSchema("Indexes", new string[] { null, null, schemaName, tableName });
      DataTable schemaTableIndexColumns = null;
      // Loops by unique indexes list. Single-column unique indexes are skipped.
      foreach (DataRow indexRow in indexesSchemaTable.Rows)
      {
        if ((string)indexRow["IsUnique"] == "Yes")
        {
          string uniqueIndexName = (string)indexRow["Name"];
          // IndexColumns is fetched once, when the first unique index is met.
          if (schemaTableIndexColumns == null)
            schemaTableIndexColumns = this.GetConnection().GetSchema("IndexColumns", new string[] { null, null, schemaName, tableName, null });
          List<DataColumn> uniqueConstraintColumns = new List<DataColumn>();
          bool haveAllColumns = true;
          // Looks for each unique index's columns.
          foreach (DataRow indexColumnRow in schemaTableIndexColumns.Rows)
          {
            if ((string)indexColumnRow["Index"] == uniqueIndexName)
            {
              string indexColumnName = (string)indexColumnRow["Name"];
              int columnPosition = -1;
              // The index column is matched by BaseColumnName in the schema table, and that row's
              // position is turned into a table column through schemaIndexes.
              for (int i = 0; i < schemaTableData.Rows.Count; i++)
              {
                if (schemaTableData.Rows[i][SchemaTableColumn.BaseColumnName] as string == indexColumnName)
                {
                  columnPosition = (int)schemaIndexes[i];
                  break;
                }
              }
              if (columnPosition >= 0)
              {
                // Adds one more column for unique constraint.
                DataColumn uniqueConstraintColumn = base.Columns[columnPosition];
                uniqueConstraintColumns.Add(uniqueConstraintColumn);
              }
              else
              {
                // One column missing from the result abandons this index.
                haveAllColumns = false;
                break;
              }
            }
          }

          if (haveAllColumns && uniqueConstraintColumns.Count > 1)
          {
            bool skipUniqueContraint = false;
            // Example: unique index (A,B) with primary key (B,A) is skipped as the same set; with
            // primary key (A) the constraint is added.
            if (uniqueConstraintColumns.Count == primaryKeyColumnList.Count)
            {
              skipUniqueContraint = true;
              for (int i = 0; i < uniqueConstraintColumns.Count; i++)
              {
                if (!(primaryKeyColumnList.Contains(uniqueConstraintColumns[i])))
                {
                  skipUniqueContraint = false;
                  break;
                }
              }
            }
            if (!skipUniqueContraint)
            {
              // All unique index's columns found. Make an unique constraint.
              UniqueConstraint uniqueConstraint = new UniqueConstraint(uniqueIndexName, uniqueConstraintColumns.ToArray());
              base.Constraints.Add(uniqueConstraint);
            }
          }
        }
      }
    }

    /// <summary>
    /// Walks an object's fields and writes each scalar field into the column named prefix plus
    /// field name; a field with no such column is skipped. Nested Object fields recurse with the
    /// prefix extended by the field name and a dot. Example: column ADDR with field CITY goes to
    /// "ADDR.CITY", and a nested LOC with field X goes to "ADDR.LOC.X".
    /// </summary>
    private void FillObjectValue(string name, ObjectValue oraObject, object[] values, ObjectFieldCollection collection)
    {
      for (int i = 0; i < collection.Count; i++)
      {
        ColumnInfo3 metaData = collection[i];
        int arrayIndex = base.Columns.IndexOf(name + metaData.name);
        if (arrayIndex >= 0 && metaData.nestedSchema == null)
        {
          values[arrayIndex] = oraObject.c(metaData);
        }

        if (metaData.nestedSchema != null)
        {
          OracleDbType metaDataType = metaData.dbType;
          switch (metaDataType)
          {
            case OracleDbType.Object:
              {
                ObjectValue nestedObject = oraObject.c(metaData) as ObjectValue;
                if (nestedObject != null)
                  FillObjectValue(name + metaData.name + ".", nestedObject, values, metaData.GetNestedSchema().e());
                break;
              }
          }
        }
      }
    }

    protected override void CopyFieldValue(object[] values, int targetColumn, IDataReader reader, int sourceColumn)
    {
      OracleDataReader oracleReader = (OracleDataReader)reader;
      OracleDbType valueType = oracleReader.GetOracleDbType(sourceColumn);
      object value;
      // ReturnProviderSpecificTypes chooses between the Oracle-specific value and the plain .NET
      // value.
      if (ReturnProviderSpecificTypes)
        value = oracleReader.GetProviderSpecificValue(sourceColumn);
      else
        value = oracleReader.GetValue(sourceColumn);

      // In flattened mode an object is not stored itself: its fields are spread into dotted
      // columns prefixed by the mapped column's name, and targetColumn stays unset. A value that
      // is not an ObjectValue leaves those columns unset.
      if (valueType == OracleDbType.Object && !innerInferObjectTypes && innerOptimizedObjectFetch)
      {
        ObjectValue oraObject = value as ObjectValue;
        if (oraObject != null)
          FillObjectValue(Columns[(int) schemaIndexes[sourceColumn]].ColumnName + ".", oraObject, values, oraObject.e());
      }
      else
        values[targetColumn] = value;
    }

    protected override object[] CreateRowValues()
    {
      // Only flattened object mode replaces the base version.
      if (innerInferObjectTypes || !innerOptimizedObjectFetch)
        return base.CreateRowValues();

      int fieldCount = innerReader.FieldCount;
      // Sized to all table columns rather than to reader fields, because flattening writes several
      // columns per source field.
      object[] values = new object[Columns.Count];
     
      for (int i = 0; i < fieldCount; i++)
      {
        object copyIndex = schemaIndexes[i];
        int index = -1;
        if (copyIndex != null)
          index = (int)copyIndex;
        // Unmapped source fields are passed with index -1.
        CopyValue(values, index, innerReader, i);
      }
      return values;
    }

    /// <summary>
    /// Reverses FillObjectValue: each field is taken from the row column named prefix plus field
    /// name and passed with its field to a. Nested Object attributes are rebuilt recursively as new
    /// ObjectValue instances, and other nested kinds are skipped. A missing dotted column makes the
    /// row indexer throw.
    /// </summary>
    private void FillObject(string name, ObjectValue obj, DataRow row)
    {
      ObjectFieldCollection metaData = obj.d().e();
      for (int i = 0; i < metaData.Count; i++)
      {
        ColumnInfo3 elem = metaData[i];

        string checkName = name + elem.GetName();

        if (elem.nestedSchema == null)
          obj.a(elem, row[checkName]);
        else
        {
          ObjectTypeInfo elemType = elem.nestedSchema;
          if (elemType.g() == OracleDbType.Object)
          {
            ObjectValue tempObj = new ObjectValue(elemType);
            FillObject(checkName + ".", tempObj, row);
            obj.a(elem, tempObj);
          }
        }
      }
    }

    protected override void InitializeRowObjects(DataRow row)
    {
      // Acts only when PreserveObjects is off, and only on added or modified rows.
      if (!innerInferObjectTypes)
      {
        if (!(row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified))
          return;

        for (int i = 0; i < base.Columns.Count; i++)
        {
          DataColumn column = base.Columns[i];
          if (column.DataType == typeof(ObjectValue) ||
               column.DataType == typeof(TableValue) ||
               column.DataType == typeof(ArrayValue))
          {
            // Each null object, array or table column gets an empty value built from its
            // ColumnTypes metadata; columns without metadata stay null.
            if (row[column] == DBNull.Value)
            {
              ObjectTypeInfo metaData = ColumnTypes[column.ColumnName] as ObjectTypeInfo;

              if (metaData != null)
              {
                if (metaData.g() == OracleDbType.Object)
                {
                  ObjectValue obj = new ObjectValue(metaData);
                  // In flattened mode the new object is first filled from the row's dotted
                  // columns.
                  if (innerOptimizedObjectFetch)
                    FillObject(column.ColumnName + ".", obj, row);
                  row[column] = obj;
                }
                else if (metaData.g() == OracleDbType.Array)
                  row[column] = new ArrayValue(metaData);
                else if (metaData.g() == OracleDbType.Table)
                  row[column] = new TableValue(metaData);
              }
            }
          }
        }
      }
    }

    protected override void ResetObjectColumns(DataRow row)
    {
      // In flattened mode every ObjectValue column is set to DBNull; UpdateObjectRows calls this
      // before updating and restores the values afterwards.
      if (!innerInferObjectTypes && innerOptimizedObjectFetch)
      {
        for (int i = 0; i < base.Columns.Count; i++)
        {
          DataColumn column = base.Columns[i];
          if (column.DataType == typeof(ObjectValue))
          {
            // The assignment is skipped when the value is already null.
            if (row[column] != Convert.DBNull)
              row[column] = Convert.DBNull;
          }
        }
      }
    }

    protected override PropertyDescriptorCollection BuildItemProperties(PropertyDescriptor[] listAccessors)
    {
      // This replaces the base only when the first accessor names a table column.
      if (listAccessors == null || listAccessors.Length == 0 || base.Columns.IndexOf(listAccessors[0].Name) < 0)
        return base.BuildItemProperties(listAccessors);

      PropertyDescriptorCollection propertyDescriptors = new PropertyDescriptorCollection(null);

      PropertyDescriptor lastDescriptor = listAccessors[0];
      // Array and table metadata are described through OracleRowList, other metadata through
      // ListBindingItem, both starting at accessor depth 1. A column without metadata yields an
      // empty collection.
      ObjectTypeInfo metaData = (ObjectTypeInfo)ColumnTypes[lastDescriptor.Name];
      if (metaData != null)
      {
        if (metaData.g() == OracleDbType.Array || metaData.g() == OracleDbType.Table)
          OracleRowList.FillItemProperties(propertyDescriptors, metaData, listAccessors, 1);
        else
          ListBindingItem.BuildPropertyDescriptors(propertyDescriptors, metaData, listAccessors, 1);
      }
      else
        propertyDescriptors.Clear();
      return propertyDescriptors;
    }

    internal object GetPropertyValue(object obj, Type type, IEditableObject owner, PropertyDescriptor parent)
    {
      return CreateNestedValue(obj, type, owner, parent);
    }

    protected override object CreateNestedValue(object obj, Type type, IEditableObject owner, PropertyDescriptor parent)
    {
      // For a ValuePropertyDescriptor over an ObjectValue, the text after the first dot is passed
      // to c. Example: "ADDR.LOC.X" passes "LOC.X".
      if (parent is ValuePropertyDescriptor)
      {
        // Object nested elements so try to get inner one otherwise outer object
        ObjectValue oraObject = obj as ObjectValue;
        if (oraObject != null)
        {
          int index1 = parent.Name.IndexOf('.');
          if (index1 >= 0)
          {
            string subName = parent.Name.Substring(index1 + 1);
            return oraObject.c(subName);
          }
        }
      }

      // Otherwise table, array and object values are wrapped in their binding views, using the
      // metadata stored under the parent's name.
      ObjectTypeInfo metaData = (ObjectTypeInfo)ColumnTypes[parent.Name];
      if (type == typeof(TableValue))
          return new TableTypeDescriptor((TableValue)obj, metaData, owner, parent);
      else
        if (type == typeof(ArrayValue))
          return new OracleRowList((ArrayValue)obj, metaData, owner, parent);
        else
          if (type == typeof(ObjectValue))
            return new ListBindingItem((object)(ObjectValue)obj, metaData, owner, parent);
          else
            return base.CreateNestedValue(obj, type, owner, parent);
    }

    protected override object ExtractValue(object view, Type type, IEditableObject owner, PropertyDescriptor parent)
    {
      // Reverses CreateNestedValue by unwrapping each view to its stored value. A
      // TableTypeDescriptor also passes the OracleRowList test, but the first branch takes it.
      if (view is TableTypeDescriptor)
        return ((TableTypeDescriptor)view).GetRows();
      else
        if (view is OracleRowList)
          return ((OracleRowList)view).GetRows();
        else
          if (view is ListBindingItem)
            return ((ListBindingItem)view).GetCurrentValue();
          else
            return base.ExtractValue(view, type, owner, parent);
    }

    protected override Type GetBindingType(Type type)
    {
      // Maps each Oracle value type to the view type that CreateNestedValue builds for it; any
      // other type passes through unchanged.
      if (type == typeof(TableValue))
        return typeof(TableTypeDescriptor);
      else
        if (type == typeof(ArrayValue))
          return typeof(OracleRowList);
        else
          if (type == typeof(ObjectValue))
            return typeof(ListBindingItem);
          else
            return type;
    }

    protected override void FillEmptyObjects(DataRow row)
    {
      // After the base runs, each null object, array or table column is given an empty value from
      // ColumnTypes.
      base.FillEmptyObjects(row);
      foreach (DataColumn column in Columns)
      {
        if (row[column.ColumnName] == Convert.DBNull)
        {
          ObjectTypeInfo metaData = (ObjectTypeInfo)ColumnTypes[column.ColumnName];
          if (column.DataType == typeof(ObjectValue))
          {
            // Object columns stay null in flattened mode, because their data lives in the dotted
            // columns.
            if (innerInferObjectTypes || !innerOptimizedObjectFetch)
              row[column.ColumnName] = new ObjectValue(metaData);
          }
          else
            if (column.DataType == typeof(ArrayValue))
              row[column.ColumnName] = new ArrayValue(metaData);
            else
              if (column.DataType == typeof(TableValue))
                row[column.ColumnName] = new TableValue(metaData);
        }
      }
    }

    private void GetElementDescriptors(string name, PropertyDescriptorCollection descriptors, ObjectFieldCollection collection)
    {
      // Adds one descriptor per scalar or Ref attribute, named prefix plus attribute name, and
      // recurses into nested Object attributes. A name already present is not added twice, and a
      // descriptor found in metaDataCollection is reused before a new ValuePropertyDescriptor is
      // made.
      for (int i = 0; i < collection.Count; i++)
      {
        ColumnInfo3 metaData = collection[i];

        string fullName = name + metaData.name;

        if (metaData.nestedSchema == null || metaData.dbType == OracleDbType.Ref)
        {
          if (descriptors[fullName] == null)
          {
            Type type = NameUtil.a(metaData.dbType, false);
            PropertyDescriptor desc = null;
            if (metaDataCollection != null)
              desc = metaDataCollection.Find(fullName, false);
            if (desc == null)
              desc = new ValuePropertyDescriptor(type, fullName);
            descriptors.Add(desc);
          }
        }
        else
        {
          OracleDbType metaDataType = metaData.dbType;
          switch (metaDataType)
          {
            case OracleDbType.Object:
            {
              GetElementDescriptors(fullName + ".", descriptors, metaData.nestedSchema.e());
              break;
            }
          }
        }
      }
    }

    protected override void AddColumnProperties(PropertyDescriptorCollection properties, DataColumn column)
    {
      // With both object flags off, an object column is exposed as one descriptor per attribute
      // instead of as itself.
      if (!innerInferObjectTypes && !innerOptimizedObjectFetch)
      {
        ObjectTypeInfo metaData = (ObjectTypeInfo)ColumnTypes[column.ColumnName];
        if (metaData != null)
        {
          if (metaData.g() == OracleDbType.Object)
          {
            GetElementDescriptors(column.ColumnName + ".", properties, metaData.e());
            return;
          }
        }
      }

      // In flattened mode the ObjectValue column itself is hidden, since its dotted columns are
      // listed.
      if (!innerInferObjectTypes && innerOptimizedObjectFetch)
      {
        if (column.DataType == typeof(ObjectValue))
          return;
      }

      base.AddColumnProperties(properties, column);
    }

    public override int UpdateObjectRows()
    {
      ArrayList changedRows = new ArrayList();
      bool setAllValues = innerSetAllValues;
      // The SetAllValues flag is passed to the command builder before any row is sent.
      this.GetCommandBuilder().SetAllValues = setAllValues;
      // When object metadata exists and PreserveObjects is off, modified rows have their object
      // columns cleared before the base update. The finally block rebuilds them through
      // InitializeRowObjects, even if the update throws.
      if (ColumnTypes.Count > 0 && !innerInferObjectTypes)
      {
        foreach (DataRow row in Rows)
        {
          if (row.RowState == DataRowState.Modified)
          {
            ResetObjectColumns(row);
            changedRows.Add(row);
          }
        }
      }
      try
      {
        return base.UpdateObjectRows();
      }
      finally
      {
        if (changedRows.Count > 0)
        {
          for (int i = 0; i < changedRows.Count; i++)
          {
            DataRow row = (DataRow)changedRows[i];
            InitializeRowObjects(row);
          }
        }
      }
   }

    internal object GetBoundValue(RowSource builder, object obj, PropertyDescriptor descriptor)
    {
      return GetElementValue(builder, obj, descriptor);
    }

    protected override bool IsObjectType(object val)
    {
      // These markers stand in for object, array and table values; CreateObjectValue turns them
      // into empty instances.
      if (val == ObjectValue.GetMarker())
        return true;
      if (val == ArrayValue.GetMarker())
        return true;
      if (val == TableValue.GetMarker())
        return true;

      return base.IsObjectType(val);
    }

    protected override object CreateObjectValue(object val, DataColumn column)
    {
      if (val == ObjectValue.GetMarker() ||
          val == ArrayValue.GetMarker() ||
          val == TableValue.GetMarker())
      {
        // The metadata for a marker comes from the column's ColumnTypes entry; a column without an
        // entry gets null metadata.
        ObjectTypeInfo metaData = (ObjectTypeInfo)ColumnTypes[column.ColumnName];
        if (val == ObjectValue.GetMarker()) return new ObjectValue(metaData);
        if (val == ArrayValue.GetMarker()) return new ArrayValue(metaData);
        if (val == TableValue.GetMarker()) return new TableValue(metaData);
      }

      return base.CreateObjectValue(val, column);
    }

    /// <summary>
    /// Fills a data table.	
    /// </summary>
    /// <param name="command">The command from which to retrieve rows for the table.</param>
    /// <param name="startRecord">The zero-based record number to start with. </param>
    /// <param name="maxRecords">The maximum number of records to retrieve. </param>  
    /// <returns>The number of rows successfully added to the DataTable.</returns>  
    protected override int FillFromCommand(DbCommand command, int startRecord, int maxRecords)
    {
      CommandBehavior correctBehavior = InternalGetCommandBehavior();
      // A closed connection is opened here and the behavior becomes CloseConnection, so closing
      // the reader also closes the connection. An already open connection is left open.
      if (command.Connection != null && command.Connection.State == ConnectionState.Closed)
      {
        command.Connection.Open();
        correctBehavior = CommandBehavior.CloseConnection;
      }
      OracleDataReader reader = null;
      try
      {
        reader = ((OracleCommand)command).InternalExecuteQuery(correctBehavior, startRecord, maxRecords);
        // SafeMaxLength and extended info are set before Fill reads any row.
        reader.SetSafeMaxLength(this.innerStreamingGettingMode);
        reader.SetExtendedInfo(true);
        return Fill(reader, startRecord, maxRecords);
      }
      finally
      {
        // If execution failed before a reader existed, a connection opened here is closed
        // directly.
        if (reader != null)
          reader.Close();
        else if (correctBehavior == CommandBehavior.CloseConnection)
          command.Connection.Close();
      }
    }

    #region Properties

    internal DbDataAdapterWithParamLiterals GetAdapter()
    {
      // EnsureOracleAdapter runs before the adapter field is returned.
      EnsureOracleAdapter();
      return innerOracleAdapter;
    }

    public OracleConnection GetConnection()
    {
      return (OracleConnection)base.Connection;
    }

    public OracleCommand GetSelectCommand()
    {
      return (OracleCommand)base.SelectCommand;
    }

    public void SetSelectCommand(OracleCommand value)
    {
      base.SelectCommand = value;
    }

    public OracleCommand GetInsertCommand()
    {
      return (OracleCommand)base.InsertCommand;
    }

    public void SetInsertCommand(OracleCommand value)
    {
      base.InsertCommand = value;
    }

    public OracleCommand GetUpdateCommand()
    {
      return (OracleCommand)base.UpdateCommand;
    }

    public void SetUpdateCommand(OracleCommand value)
    {
      base.UpdateCommand = value;
    }

    public OracleCommand GetDeleteCommand()
    {
      return (OracleCommand)base.DeleteCommand;
    }

    public void SetDeleteCommand(OracleCommand value)
    {
      base.DeleteCommand = value;
    }

    public DataTableMapping GetTableMapping()
    {
      return TableMapping;
    }

    public bool GetPreserveObjects()
    {
      // ReadSchema, CopyFieldValue, the row methods and the binding methods read these flags when
      // they run, so they are best set before filling.
      return innerInferObjectTypes;
    }

    public void SetPreserveObjects(bool value)
    {
      innerInferObjectTypes = value;
    }

    public bool GetFlattenObjects()
    {
      return innerOptimizedObjectFetch;
    }

    public void SetFlattenObjects(bool value)
    {
      innerOptimizedObjectFetch = value;
    }

    public OracleGetData GetObjectMode()
    {
      return innerStreamingGettingMode;
    }

    public void SetObjectMode(OracleGetData value)
    {
      innerStreamingGettingMode = value;
    }

    #endregion

    #region Events

    public void AddRowUpdated(OracleRowUpdatedEventHandler value)
    {
      Events.AddHandler(RowUpdatedEvent, value);
    }

    public void RemoveRowUpdated(OracleRowUpdatedEventHandler value)
    {
      Events.RemoveHandler(RowUpdatedEvent, value);
    }

    public void AddRowUpdating(OracleRowUpdatingEventHandler value)
    {
      Events.AddHandler(RowUpdatingEvent, value);
    }

    public void RemoveRowUpdating(OracleRowUpdatingEventHandler value)
    {
      Events.RemoveHandler(RowUpdatingEvent, value);
    }

    #endregion

    public string GetTableName()
    {
      return TableName;
    }

    public void SetTableName(string value)
    {
      TableName = value;
    }

    public string GetNamespace()
    {
      return Namespace;
    }

    public void SetNamespace(string value)
    {
      Namespace = value;
    }

    public string GetPrefix()
    {
      return Prefix;
    }

    public void SetPrefix(string value)
    {
      Prefix = value;
    }

    public string GetCaption()
    {
      return Caption;
    }

    public void SetCaption(string value)
    {
      Caption = value;
    }

    public bool GetBatchUpdates()
    {
      // Before a command builder exists, the field answers. Example: SetBatchUpdates(true) at that
      // point stores only the field, and ConfigureAdapter then copies it into the new builder.
      if (innerCommandBuilder == null)
        return innerBatchUpdates;
      return GetBatchAdapter().GetBatchUpdates();
    }

    public void SetBatchUpdates(bool value)
    {
      // The comparison is with the effective value, so a value that already matches changes
      // neither the field nor the builder.
      if (GetBatchUpdates() != value)
      {
        innerBatchUpdates = value;
        if (innerCommandBuilder != null)
          GetBatchAdapter().SetBatchUpdates(value);
      }
    }

    public bool GetReturnGeneratedKeys()
    {
      if (innerCommandBuilder == null)
        return innerReturnGeneratedKeys;
      return GetBatchAdapter().GetReturnGeneratedKeys();
    }

    public void SetReturnGeneratedKeys(bool value)
    {
      if (GetReturnGeneratedKeys() != value)
      {
        innerReturnGeneratedKeys = value;
        if (innerCommandBuilder != null)
          GetBatchAdapter().SetReturnGeneratedKeys(value);
      }
    }

    protected OracleCommandBuilder GetBatchAdapter()
    {
      // ConfigureAdapter installs an OracleCommandBuilder, and this cast relies on that.
      return (OracleCommandBuilder)GetCommandBuilder();
    }

    protected override void ResetItem(object item)
    {
      base.ResetItem(item);
    }

    internal void SetAllValuesFlag(bool value)
    {
      innerSetAllValues = value;
    }

    internal Hashtable GetColumnOrdinals()
    {
      // Returns the live source-ordinal to column-index map built while reading schema.
      return schemaIndexes;
    }

    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      return this.BuildItemProperties(listAccessors);
    }

    public string GetListName(PropertyDescriptor[] listAccessors)
    {
      // Every accessor path is listed under the table name.
      return TableName;
    }
  }
}
