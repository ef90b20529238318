/*
 * Loads rows into an Oracle table through the OCI direct path calls. Initialize caches the OCI
 * connection and its handles. BeginLoadPath describes the target table and each column to OCI,
 * lays the columns out in a pinned byte buffer and prepares the load. The Set methods then write
 * values for the current row into that buffer and the column array. AddRow advances the row and,
 * once the column array is full, CheckState converts it to a stream and loads it; Flush pushes the
 * remaining rows, and Release finishes the load and frees the handles. Row counters shared by
 * these methods track how far the column array has been filled, converted and loaded.
 */
using System;
using System.Runtime.InteropServices;

using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class DirectPathLoader : DirectPathLoaderBase
  {
    /// <summary>
    /// The error position stays at -1 until a conversion or load error records a real row and
    /// column.
    /// </summary>
    public DirectPathLoader(OracleLoaderContext loader, System.ComponentModel.EventHandlerList eventHandlerList) : base(loader, eventHandlerList)
    {
      _errorRow = -1;
      _errorCol = -1;
    }

    #region _Methods_

    /// <summary>
    /// Must run after Initialize, because every OCI call here goes through _connection and its
    /// cached environment and error handles.
    /// </summary>
    public override void BeginLoadPath()
    {
      BeginLoad();

      PrepareColumns();

      string databaseName = null, tableName = null;
      // A dotted name is split at the first dot, so "HR.EMP" gives schema HR and table EMP; a name
      // without a dot takes the connection's schema.
      int dotIndex = GetTableName().IndexOf('.');
      if (dotIndex != -1)
      {
        databaseName = GetTableName().Substring(0, dotIndex);
        tableName = GetTableName().Substring(dotIndex + 1);
      }
      else
      {
        databaseName = GetConnection().GetSchema();
        tableName = GetTableName();
      }

      IntPtr hp;
      // Allocates the direct path context under the environment handle; the prepare call, the
      // stream and the column array all depend on this handle.
      CheckError(_connection.GetOci().OCIHandleAlloc(_environmentHandle, out hp, 14u, 0u, 0u));
      _impl = new HandleRef(this, hp);

      System.Text.Encoding encoding = _connection.GetEncoding();
      int charset_form;

      // charset_form is applied below only to columns with a positive scale or to Unicode string
      // columns; its value depends on whether the connection uses a UTF-8 charset.
      if (_connection.IsUtf8Charset())
        charset_form = 871;
      else
        charset_form = 1;

      byte[] dbnameBytes = encoding.GetBytes(databaseName);
      byte[] tablenameBytes = encoding.GetBytes(tableName);

      CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, dbnameBytes, dbnameBytes.Length, 9u, _ociErrorHandle));
      CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, tablenameBytes, tablenameBytes.Length, 4u, _ociErrorHandle));
      // The partition is named only when one is set; otherwise no partition attribute is sent.
      if (!String.IsNullOrEmpty(GetLoader().GetPartitionName()))
      {
        byte[] partBytes = encoding.GetBytes(GetLoader().GetPartitionName());
        CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, partBytes, partBytes.Length, 10u, _ociErrorHandle));
      }

      // The column count must be set before the column list is read back, because OCIParamGet
      // below fetches one descriptor per column.
      int columnCount = GetColumns().Count;
      CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, ref columnCount, 0, 102u, _ociErrorHandle));
      IntPtr ppenv, pparmdp;
      CheckError(_connection.GetOci().OCIAttrGet(_impl, 14u, out ppenv, out pparmdp, 103u, _ociErrorHandle));
      HandleRef parmdp = new HandleRef(this, ppenv);

      IntPtr ppenvp, pparmdpp;
      CheckError(_connection.GetOci().OCIAttrGet(parmdp, 53u, out ppenvp, out pparmdpp, 123u, _ociErrorHandle));

      // Describes the columns in order; OCI parameter positions are 1-based, hence i + 1.
      for (int i = 0; i < GetColumns().Count; i++)
      {
        IntPtr p;
        CheckError(_connection.GetOci().OCIParamGet(parmdp, 53u, _ociErrorHandle, out p, (uint)(i + 1)));
        HandleRef phndlp = new HandleRef(this, p);

        try
        {
          byte[] bytes = encoding.GetBytes(NameUtil.QuoteName(GetColumns().GetColumn(i).GetName()));
          CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, bytes, bytes.Length, 4u, _ociErrorHandle));

          int csfrm = 0;
          int lenp = 0;

          OracleDbType type = GetColumns().GetColumn(i).GetDbType();
          // Each supported type maps to a type code and a byte length per row. Strings, CLOB, BLOB
          // and RAW use the column size, the fixed types use set widths such as 21 bytes for
          // Number and 7 for Date, and the timestamp and interval types are sent as text in 100
          // bytes.
          switch (type)
          {
            case OracleDbType.VarChar:
            case OracleDbType.Char:
            case OracleDbType.Clob:
            {
              csfrm = 1;
              lenp = GetColumns().GetColumn(i).GetSize();
              break;
            }
            case OracleDbType.Number:
            {
              csfrm = 2;
              lenp = 21;
              break;
            }
            case OracleDbType.Integer:
            {
              csfrm = 3;
              lenp = 4;
              break;
            }
            case OracleDbType.Double:
            {
              csfrm = 4;
              lenp = 8;
              break;
            }
            case OracleDbType.Date:
            {
              csfrm = 12;
              lenp = 7;
              break;
            }
            case OracleDbType.Blob:
            case OracleDbType.Raw:
            {
              csfrm = 23;
              lenp = GetColumns().GetColumn(i).GetSize();
              break;
            }
            case OracleDbType.Object:
            {
              csfrm = 108;
              lenp = IntPtr.Size;
              break;
            }
            case OracleDbType.TimeStamp:
            case OracleDbType.TimeStampTZ:
            case OracleDbType.TimeStampLTZ:
            case OracleDbType.IntervalYM:
            case OracleDbType.IntervalDS:
            {
              csfrm = 1;
              lenp = 100;
              break;
            }
            default:
              throw new InvalidOperationException(ErrorMessages.GetString("DataTypeDoesNotSupportedByOracleLoader"));
          }
          CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, ref csfrm, 0, 2u, _ociErrorHandle));
          CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, ref lenp, 0, 1u, _ociErrorHandle));

          // Precision and scale are sent only when positive, so a value of zero leaves them unset
          // on the descriptor.
          int precision = GetColumns().GetColumn(i).GetPrecision();
          if (precision > 0)
          {
            CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, ref precision, 0, 5u, _ociErrorHandle));
          }

          int scale = GetColumns().GetColumn(i).GetScale();
          if (scale > 0)
          {
            CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, ref scale, 0, 6u, _ociErrorHandle));
          }

          // The charset form goes to any column with a positive scale, and to VarChar and Char
          // columns when the connection is Unicode.
          if ((scale > 0) || (((type == OracleDbType.VarChar) || (type == OracleDbType.Char)) && GetConnection().IsUnicode()))
          {
            CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, ref charset_form, 0, 31u, _ociErrorHandle));
          }

          if (GetColumns().GetColumn(i).GetFormat() != string.Empty)
          {
            byte[] dataFormatBytes = encoding.GetBytes(GetColumns().GetColumn(i).GetFormat());
            CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, dataFormatBytes, dataFormatBytes.Length, 75u, _ociErrorHandle));
          }

          // Columns are packed back to back within a row: a VarChar of size 10, a Number and a
          // Date get offsets 0, 10 and 31, and _dataStep ends at 38.
          GetColumns().GetColumn(i).Offset = _dataStep;

          // An object column adds the size of its attribute layout rather than lenp; its attribute
          // offsets start at the column's own offset, and the object type name is required to look
          // its attributes up.
          if (csfrm == 108)
          {
            LoaderColumnSet nativeTypeInfo = GetColumns().GetColumn(i).GetObjectColumns();
            nativeTypeInfo.BufferOffset = GetColumns().GetColumn(i).Offset;
            string objectTypeName = nativeTypeInfo.GetTypeName();
            if (objectTypeName == null)
            {
              throw new System.ArgumentException(ErrorMessages.GetString("ObjectTypeNameMustBeSpecified"));
            }

            ObjectTypeInfo objectType = ObjectTypeInfo.GetObjectType(objectTypeName, GetConnection());
            GetNativeObjectTypeInfo(hp, nativeTypeInfo, objectType);
            // The type descriptor built by GetNativeObjectTypeInfo is attached to the column
            // descriptor before that descriptor is freed.
            CheckError(_connection.GetOci().OCIAttrSet(phndlp, 53u, nativeTypeInfo.TypeDescriptor, 0, 167u, _ociErrorHandle));
            _dataStep += nativeTypeInfo.BufferSize;
          }
          else
          {
            _dataStep += lenp;
          }
        }
        finally
        {
          // The parameter descriptor is freed even when describing the column throws.
          CheckError(_connection.GetOci().OCIDescriptorFree(phndlp, 53));
        }
      }

      // The buffer size sent to OCI is GetBufferSize() unless a rows-per-buffer count is set, in
      // which case it is that count times the row width; 100 rows of 38 bytes give 3800.
      int numRows = GetBufferSize();
      if (GetRowsPerBuffer() > 0)
        numRows = GetRowsPerBuffer() * _dataStep;

      CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, ref numRows, 0, 77u, _ociErrorHandle));

      // Logging settings are sent only when the OCI version is at least 12020000; a logging level
      // of 100 and LoggingFlags.None send nothing.
      if (_connection.GetOci().ociVersion >= 12020000)
      {
        int errint = GetLoader().GetLoggingLevel();
        if (errint != 100)
        {
          CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, ref errint, 0, 514u, _ociErrorHandle));
        }

        int flags = 0;
        // Maps each LoggingFlags value to the numeric flag OCI receives; an unlisted value throws
        // InvalidOperationException.
        switch (GetLoader().GetLoggingFlags())
        {
          case LoggingFlags.None:
            break;
          case LoggingFlags.Err:
            flags = 1;
            break;
          case LoggingFlags.Trace:
            flags = 2;
            break;
          case LoggingFlags.Debug:
            flags = 3;
            break;
          case LoggingFlags.Discard:
            flags = 4;
            break;
          case LoggingFlags.All:
            flags = 5;
            break;
          default:
            throw new InvalidOperationException();
        }

        if (flags != 0)
        {
          CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, ref flags, 0, 513u, _ociErrorHandle));
        }
      }

      CheckError(_connection.GetOci().OCIAttrSet(_impl, 14u, ref numRows, 0, 77u, _ociErrorHandle));

      // If preparing fails, the context handle is freed and _impl cleared before the exception is
      // rethrown, and _active stays false, so Release does not touch the handle again.
      try
      {
        CheckError(_connection.GetOci().OCIDirPathPrepare(_impl, GetConnection().GetServiceContext(), _ociErrorHandle));
      }
      catch
      {
        CheckError(_connection.GetOci().OCIHandleFree(_impl, 14));
        _impl = new HandleRef(null, IntPtr.Zero);
        throw;
      }

      IntPtr cap;
      // The column array and the stream are allocated from the context only after it has been
      // prepared.
      CheckError(_connection.GetOci().OCIHandleAlloc(_impl, out cap, 15u, 0u, 0u));
      GetColumns().NativeHandle = new HandleRef(this, cap);

      IntPtr cols;
      CheckError(_connection.GetOci().OCIHandleAlloc(_impl, out cols, 16u, 0u, 0u));
      _stream = new HandleRef(this, cols);

      IntPtr dirPathDescArr, p2;
      // The row capacity read from the column array becomes _maxElementCount, which sizes the
      // buffer and tells AddRow when the array is full.
      CheckError(_connection.GetOci().OCIAttrGet(GetColumns().NativeHandle, 15u, out dirPathDescArr, out p2, 81u, _ociErrorHandle));
      _maxElementCount = (int)dirPathDescArr;

      // Object columns get their nested column arrays here, after preparation, built from the type
      // descriptors set up before it.
      for (int i = 0; i < GetColumns().Count; i++)
      {
        LoaderColumn columnInfo = GetColumns().GetColumn(i);

        if (columnInfo.GetDbType() == OracleDbType.Object)
          GetNativeAttributeInfo(columnInfo.GetObjectColumns(), columnInfo.GetObjectColumns().ResolveObjectType(GetConnection()));
      }

      // Holds one slot of _dataStep bytes for each row the column array can take. The buffer is
      // pinned so the addresses SetBytes passes to OCI stay valid until Release frees the handle.
      _buffer = new byte[_maxElementCount * _dataStep];
      _bufhdl = GCHandle.Alloc(_buffer, GCHandleType.Pinned);
      InitRows(_maxElementCount);

      Reset();
      _active = true;
    }

    /// <summary>
    /// Builds the OCI type description for an object column. It allocates a handle under envhp,
    /// stores it as the set's TypeDescriptor, names the type, sets the attribute count and then
    /// describes each attribute, rebuilding objectInfo as one LoaderColumn per attribute. Nested
    /// object attributes are described by recursing with the attribute's nested schema. When done,
    /// objectInfo.BufferSize holds the sum of the attribute lengths.
    /// </summary>
    void GetNativeObjectTypeInfo(IntPtr envhp, LoaderColumnSet objectInfo, ObjectTypeInfo objType)
    {
      IntPtr type;
      CheckError(_connection.GetOci().OCIHandleAlloc(envhp, out type, 18u, 0u, 0u));
      HandleRef handleType = new HandleRef(this, type);

      objectInfo.TypeDescriptor = type;

      string typeName = objectInfo.GetTypeName();
      // The type name and the extra flag that follows it are set only when a name is given.
      if (!StringUtil.IsNullOrEmpty(typeName))
      {
        byte[] typeNameBytes = CharsetMapper.GetEncoding().GetBytes(typeName);
        CheckError(_connection.GetOci().OCIAttrSet(handleType, 18u, typeNameBytes, typeNameBytes.Length, 4u, _ociErrorHandle));
        int obj = 1;
        CheckError(_connection.GetOci().OCIAttrSet(handleType, 18u, ref obj, 0, 150u, _ociErrorHandle));
      }

      int attrCount = objType.GetAttributes().Count;
      CheckError(_connection.GetOci().OCIAttrSet(handleType, 18u, ref attrCount, 0, 102u, _ociErrorHandle));

      IntPtr descHtp, descAttrsList;
      CheckError(_connection.GetOci().OCIAttrGet(handleType, 18u, out descHtp, out descAttrsList, 103u, _ociErrorHandle));
      HandleRef descAttrListHandleRef = new HandleRef(this, descHtp);

      int paramType, p2;
      CheckError(_connection.GetOci().OCIAttrGet(descAttrListHandleRef, 53u, out paramType, out p2, 123u, _ociErrorHandle));

      byte val = (byte)paramType;
      // The attribute parameter must be a list, as the exception text says; any other type stops
      // the description.
      if (val != 11)
      {
        throw new Exception(string.Format("Expected parmtyp of OCI_PTYPE_LIST, got {0}", (int)val));
      }

      int bufSize = 0;
      // The starting offset is taken before Clear, so attribute offsets continue from where the
      // object column sits in the row.
      int offset = objectInfo.BufferOffset;
      objectInfo.Clear();

      int i = 0;
      uint n = 1;

      while (i < objType.GetAttributes().Count)
      {
        ColumnInfo3 attribute = objType.GetAttributes().GetAttribute(i);
        IntPtr objAttrInfo;
        CheckError(_connection.GetOci().OCIParamGet(descAttrListHandleRef, 53u, _ociErrorHandle, out objAttrInfo, n));
        HandleRef handleObjAttrInfo = new HandleRef(this, objAttrInfo);

        try
        {
          byte[] attrNameBytes = CharsetMapper.GetEncoding().GetBytes(attribute.GetName());
          CheckError(_connection.GetOci().OCIAttrSet(handleObjAttrInfo, 53u, attrNameBytes, attrNameBytes.Length, 4u, _ociErrorHandle));
          int len = 0;
          int csfrm = 0;

          OracleDbType type = attribute.GetDbType();
          // Attribute lengths are fixed per type rather than read from the attribute: 2000 bytes
          // for strings and RAW, 32767 for CLOB and BLOB, the pointer size for nested objects, and
          // the same widths as top-level columns for the rest.
          switch (type)
          {
            case OracleDbType.VarChar:
            case OracleDbType.Char:
            {
              csfrm = 1;
              len = 2000;
              break;
            }
            case OracleDbType.Clob:
            {
              csfrm = 1;
              len = 32767;
              break;
            }
            case OracleDbType.Number:
            {
              csfrm = 2;
              len = 21;
              break;
            }
            case OracleDbType.Integer:
            {
              csfrm = 3;
              len = 4;
              break;
            }
            case OracleDbType.Double:
            {
              csfrm = 4;
              len = 8;
              break;
            }
            case OracleDbType.Date:
            {
              csfrm = 12;
              len = 7;
              break;
            }
            case OracleDbType.Blob:
            {
              csfrm = 23;
              len = 32767;
              break;
            }
            case OracleDbType.Object:
            {
              csfrm = 108;
              len = IntPtr.Size;
              break;
            }
            case OracleDbType.Raw:
            {
              csfrm = 23;
              len = 2000;
              break;
            }
            case OracleDbType.TimeStamp:
            case OracleDbType.TimeStampTZ:
            case OracleDbType.TimeStampLTZ:
            case OracleDbType.IntervalYM:
            case OracleDbType.IntervalDS:
            {
              csfrm = 1;
              len = 100;
              break;
            }
            default:
              throw new InvalidOperationException(ErrorMessages.GetString("DataTypeDoesNotSupportedByOracleLoader"));
          }

          // Every attribute column is added with the format "dd.mm.yyyy", which is what a Date
          // attribute later sends to OCI.
          objectInfo.AddColumn(attribute.GetName(), attribute.dbType, len, attribute.GetPrecision(), attribute.GetScale(), "dd.mm.yyyy");

          LoaderColumn attrInfo = objectInfo.GetColumn(i);
          attrInfo.Offset = offset;
          // Attributes follow one another: an object column at offset 10 with a Number and a Date
          // attribute places them at 10 and 31 and ends with BufferSize 28.
          offset += len;
          bufSize += len;

          CheckError(_connection.GetOci().OCIAttrSet(handleObjAttrInfo, 53u, ref csfrm, 0, 2u, _ociErrorHandle));
          CheckError(_connection.GetOci().OCIAttrSet(handleObjAttrInfo, 53u, ref len, 0, 1u, _ociErrorHandle));

          System.Text.Encoding encoding = _connection.GetEncoding();

          // date format
          if (attribute.GetDbType() == OracleDbType.Date)
          {
            byte[] dateFormatBytes = encoding.GetBytes(attrInfo.GetFormat());
            CheckError(_connection.GetOci().OCIAttrSet(handleObjAttrInfo, 53u, dateFormatBytes, dateFormatBytes.Length, 75u, _ociErrorHandle));
          }

          if (attribute.GetDbType() == OracleDbType.Object)
          {
            // Nested objects are described recursively, and their type descriptor is attached to
            // this attribute's descriptor.
            GetNativeObjectTypeInfo(envhp, objectInfo.GetColumn(i).GetObjectColumns(), attribute.GetNestedSchema());

            CheckError(_connection.GetOci().OCIAttrSet(handleObjAttrInfo, 53u, objectInfo.GetColumn(i).GetObjectColumns().TypeDescriptor, 0, 167u, _ociErrorHandle));
          }
        }
        finally
        {
          CheckError(_connection.GetOci().OCIDescriptorFree(handleObjAttrInfo, 53));
        }

        ++i;
        ++n;
      }

      objectInfo.BufferSize = bufSize;
    }

    /// <summary>
    /// Allocates a child handle of the type descriptor and stores it as the set's NativeHandle,
    /// which SetObjectValue later fills as the object's column array. It recurses so that each
    /// nested object attribute gets its own handle.
    /// </summary>
    void GetNativeAttributeInfo(LoaderColumnSet descInfo, ObjectTypeInfo parent)
    {
      IntPtr typeDescriptor = descInfo.TypeDescriptor;
      IntPtr info;
      CheckError(_connection.GetOci().OCIHandleAlloc(typeDescriptor, out info, 19u, 0u, 0u));
      HandleRef handleTypeInfoDesc = new HandleRef(this, info);
      descInfo.NativeHandle = handleTypeInfoDesc;

      int rowCount, p0;
      CheckError(_connection.GetOci().OCIAttrGet(handleTypeInfoDesc, 19u, out rowCount, out p0, 81u, _ociErrorHandle));

      int columnCount, p1;
      CheckError(_connection.GetOci().OCIAttrGet(handleTypeInfoDesc, 19u, out columnCount, out p1, 102u, _ociErrorHandle));

      for (int i = 0; i < parent.GetAttributes().Count; i++)
      {
        ColumnInfo3 attribute = parent.GetAttributes().GetAttribute(i);
        if (attribute.GetDbType() == OracleDbType.Object)
          GetNativeAttributeInfo(descInfo.GetColumn(i).GetObjectColumns(), attribute.GetNestedSchema());
      }
    }

    /// <summary>
    /// Runs after the values for one row are set, because the setters write into row
    /// _processedRowCount. When the count reaches the array capacity, the whole array is marked for
    /// conversion and loaded by CheckState.
    /// </summary>
    protected override void AddRow()
    {
      try
      {
        _processedRowCount++;

        if (_processedRowCount >= _maxElementCount)
        {
          _colArrayRowCount = _processedRowCount;
          CheckState();
        }
        // Rows that are still marked for conversion but not yet loaded are pushed again here.
        if (_loadedRowCount != _colArrayRowCount)
        {
          CheckState();
        }
      }
      catch (OracleException exception)
      {
        // An error handler that marks the error handled lets loading go on; otherwise the load is
        // ended, the columns are released and the exception is rethrown.
        if (GetErrorHandler() != null)
        {
          OracleErrorEventArgs args = new OracleErrorEventArgs(exception, _errorCol, _errorRow);
          GetErrorHandler().Invoke(GetLoader(), args);
          if (args.IsHandled)
            return;
        }
        EndLoad();
        ReleaseColumns();
        throw;
      }
    }

    /// <summary>
    /// Converts the filled column array to a stream and loads it, pass by pass, until the row count
    /// summed from OCI after each load matches _processedRowCount; then it resets the counters and
    /// the OCI arrays. It returns at once, without resetting, when nothing is waiting for
    /// conversion.
    /// </summary>
    void CheckState()
    {
      int rowCount = 0;
      int rowErrCount = 0;
      int colErrCount = 0;
      int res = 0;
      int newColArrayRowCount = _loadedRowCount;
      HandleRef descArr = GetColumns().NativeHandle;

      do
      {
        if (_loadedRowCount == _colArrayRowCount)
          return;

        // Conversion resumes at row newColArrayRowCount; a nonzero result advances that start by
        // the number of rows OCI reports as converted.
        res = _connection.GetOci().OCIDirPathColArrayToStream(descArr, _impl, _stream, _ociErrorHandle, (uint)_colArrayRowCount, (uint)newColArrayRowCount);

        IntPtr p, n;
        CheckError(_connection.GetOci().OCIAttrGet(descArr, 15u, out p, out n, 9u, _ociErrorHandle));
        rowCount = (int)p;

        if (res != 0)
        {
          newColArrayRowCount += rowCount;

          // On -1 the error row is the last row reached and the column index comes from OCI. If
          // the error handler marks the error handled, control goes to the loop condition;
          // otherwise the exception is thrown.
          if (res == -1)
          {
            string msg = _connection.GetLastError();

            IntPtr PErrorCol, PErrorRow;
            CheckError(_connection.GetOci().OCIAttrGet(descArr, 15u, out PErrorCol, out PErrorRow, 82u, _ociErrorHandle));
            colErrCount = (int)PErrorCol;

            _loadedRowCount = _colArrayRowCount;
            _processedRowCount = rowErrCount;
            _errorRow = newColArrayRowCount - 1;
            _errorCol = colErrCount;

            string err = string.Format(ErrorMessages.GetString("loaderErr"), _errorRow, _errorCol);
            OracleException exception = new OracleException(0, err + "\n" + msg);

            if (GetErrorHandler() == null)
              throw exception;

            OracleErrorEventArgs args = new OracleErrorEventArgs(exception, _errorCol, _errorRow);
            GetErrorHandler().Invoke(GetLoader(), args);
            if (args.IsHandled)
              continue;

            throw exception;
          }
        }

        // Each loaded stream adds its row count to rowErrCount, which the loop compares with
        // _processedRowCount.
        res = _connection.GetOci().OCIDirPathLoadStream(_impl, _stream, _ociErrorHandle);
        CheckError(res);

        IntPtr PRowCount, PRowCountNew;
        CheckError(_connection.GetOci().OCIAttrGet(descArr, 15u, out PRowCount, out PRowCountNew, 9u, _ociErrorHandle));
        rowErrCount += (int)PRowCount;

        // A load error moves _loadedRowCount past the failing row and reports that row's position;
        // a handled error lets the loop go on.
        if (res == -1)
        {
          string msg = _connection.GetLastError();
          newColArrayRowCount += rowCount + 1;

          IntPtr PErrorCol, PErrorRow;
          CheckError(_connection.GetOci().OCIAttrGet(descArr, 15u, out PErrorCol, out PErrorRow, 82u, _ociErrorHandle));
          colErrCount = (int)PErrorCol;
          _loadedRowCount += rowErrCount + 1;
          _errorRow = _loadedRowCount - 1;
          _errorCol = colErrCount;

          string errorFormat = string.Format(ErrorMessages.GetString("loaderErr"), _errorRow, _errorCol);
          OracleException exception = new OracleException(0, errorFormat + "\n" + msg);

          if (GetErrorHandler() == null)
            throw exception;

          OracleErrorEventArgs args = new OracleErrorEventArgs(exception, _errorCol, _errorRow);
          GetErrorHandler().Invoke(GetLoader(), args);
          if (!args.IsHandled)
            throw exception;
        }
        else
        {
          // After a clean load the stream is reset so the next pass can refill it.
          CheckError(_connection.GetOci().OCIDirPathStreamReset(_stream, _ociErrorHandle));
        }
      } while (rowErrCount != _processedRowCount);

      // Reset zeroes _loadedRowCount and _colArrayRowCount together, which is what ends the
      // waiting loops in AddRow and Flush.
      _processedRowCount = 0;
      Reset();
    }

    /// <summary>
    /// With flush true, pending rows in a partly filled array are marked for conversion and loaded.
    /// By operator precedence, a mismatch between loaded and marked rows is drained even when flush
    /// is false. Release runs in every case.
    /// </summary>
    public override void Flush(bool flush)
    {
      if (flush && _processedRowCount != 0 || _loadedRowCount != _colArrayRowCount)
      {
        if (_processedRowCount != 0)
          _colArrayRowCount = _processedRowCount;

        while (_loadedRowCount != _colArrayRowCount)
        {
          CheckState();
        }
      }

      Release();
    }

    /// <summary>
    /// Does nothing unless a load is active. Otherwise it finishes the direct path load, frees the
    /// column array, stream and context handles and clears their references, unpins the buffer and
    /// disposes any separately pinned values.
    /// </summary>
    protected override void Release()
    {
      if (_active)
      {
        Reset();

        CheckError(_connection.GetOci().OCIDirPathFinish(_impl, _ociErrorHandle));

        CheckError(_connection.GetOci().OCIHandleFree(GetColumns().NativeHandle, 15));
        CheckError(_connection.GetOci().OCIHandleFree(_stream, 16));
        CheckError(_connection.GetOci().OCIHandleFree(_impl, 14));

        GetColumns().NativeHandle = new HandleRef(null, IntPtr.Zero);
        _stream = new HandleRef(null, IntPtr.Zero);
        _impl = new HandleRef(null, IntPtr.Zero);

        _buffer = null;
        _bufhdl.Free();

        _active = false;

        EndLoad();
        ReleaseColumns();

        if (_sw != null)
        {
          _sw.Dispose();
          _sw = null;
        }
      }
    }

    /// <summary>
    /// Acts only while a load is active; it clears the row counters and resets the column array,
    /// the stream and the list of separately pinned values for reuse.
    /// </summary>
    void Reset()
    {
      if (_active)
      {
        _processedRowCount = 0;
        _loadedRowCount = 0;
        _colArrayRowCount = 0;

        CheckError(_connection.GetOci().OCIDirPathColArrayReset(GetColumns().NativeHandle, _ociErrorHandle));

        CheckError(_connection.GetOci().OCIDirPathStreamReset(_stream, _ociErrorHandle));

        if (_sw != null)
        {
          _sw.Reset();
        }
      }
    }

    /// <summary>
    /// The base begin and end steps run only when a partition name is set.
    /// </summary>
    protected override void BeginLoad()
    {
      if (!String.IsNullOrEmpty(GetLoader().GetPartitionName()))
        base.BeginLoad();
    }

    protected override void EndLoad()
    {
      if (!String.IsNullOrEmpty(GetLoader().GetPartitionName()))
        base.EndLoad();
    }

    protected override bool IsSupportedColumn(LoaderColumn columnInfo)
    {
      if (columnInfo.GetDbType() == OracleDbType.Integer && string.Compare(GetConnection().GetServerVersion(), "19.0.0.0") >= 0)
      {
        columnInfo.SetDbType(OracleDbType.Number);
      }

      return IsSupportedType(columnInfo.GetDbType());
    }

    /// <summary>
    /// These are the types BeginLoadPath can describe; any other type is rejected before a load
    /// starts.
    /// </summary>
    internal static bool IsSupportedType(OracleDbType type)
    {
      switch (type)
      {
        case OracleDbType.Blob:
        case OracleDbType.Char:
        case OracleDbType.Clob:
        case OracleDbType.Date:
        case OracleDbType.Double:
        case OracleDbType.Integer:
        case OracleDbType.IntervalDS:
        case OracleDbType.IntervalYM:
        case OracleDbType.Number:
        case OracleDbType.Object:
        case OracleDbType.Raw:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
        case OracleDbType.VarChar:
          return true;
        default:
          return false;
      }
    }
    #endregion
    #region _ IDataRecord _

    /// <summary>
    /// A null string becomes a null entry. String-like columns are encoded with the connection's
    /// value encoding and written into the column's slot, with the declared size as the limit; the
    /// other listed types go through SetValue.
    /// </summary>
    public override void SetString(int i, string s, LoaderColumnSet mapping)
    {
      if (i > mapping.Count)
      {
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), i));
      }

      if (s == null)
      {
        SetNull(i, mapping);

        return;
      }

      OracleDbType type = mapping.GetColumn(i).GetDbType();

      switch (type)
      {
        case OracleDbType.VarChar:
        case OracleDbType.Clob:
        case OracleDbType.Char:
        {
          byte[] bytes = _connection.GetValueEncoding().GetBytes(s);

          SetBytes(i, bytes, mapping.GetColumn(i).GetSize(), _processedRowCount, mapping.GetColumn(i).Offset, mapping.NativeHandle);
          break;
        }
        case OracleDbType.Date:
        case OracleDbType.Double:
        case OracleDbType.Integer:
        case OracleDbType.IntervalDS:
        case OracleDbType.IntervalYM:
        case OracleDbType.Number:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
        {
          SetValue(i, s, mapping);
          break;
        }
        default:
          throw new InvalidOperationException(ErrorMessages.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    public override void SetDateTime(int i, DateTime value, LoaderColumnSet mapping)
    {
      if (i > mapping.Count)
      {
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), i));
      }

      OracleDbType type = mapping.GetColumn(i).GetDbType();

      switch (type)
      {
        case OracleDbType.VarChar:
        case OracleDbType.Char:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampTZ:
        case OracleDbType.TimeStampLTZ:
        {
          SetValue(i, value, mapping);

          break;
        }
        case OracleDbType.Date:
        {
          // Date columns take the bytes that ObjectRefValue produces for the value, with their own
          // length as the size.
          ObjectRefValue date = new ObjectRefValue(value);
          byte[] dataDate = date.GetBytes();
          SetBytes(i, dataDate, dataDate.Length, _processedRowCount, mapping.GetColumn(i).Offset, mapping.NativeHandle);

          break;
        }
        default:
          throw new InvalidOperationException(ErrorMessages.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    public override void SetDbValue(int i, OracleTimeStamp s, LoaderColumnSet mapping)
    {
      if (i > mapping.Count)
      {
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), i));
      }

      // A null timestamp becomes a null entry.
      if (s.IsNull())
      {
        SetNull(i, mapping);
        return;
      }

      OracleDbType type = mapping.GetColumn(i).GetDbType();

      switch (type)
      {
        case OracleDbType.Char:
        case OracleDbType.Date:
        case OracleDbType.VarChar:
        {
          SetValue(i, s, mapping);
          break;
        }
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
        {
          // Timestamp columns are sent as text, formatted with the column's format string.
          byte[] bytes = _connection.GetValueEncoding().GetBytes(s.ToString(mapping.GetColumn(i).GetFormat()));

          SetBytes(i, bytes, bytes.Length, _processedRowCount, mapping.GetColumn(i).Offset, mapping.NativeHandle);
          break;
        }
        default:
          throw new InvalidOperationException(ErrorMessages.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Writes the value's ToString text, limited by the column's slot size from GetSlotSize.
    /// </summary>
    public override void SetObject(int i, object value, LoaderColumnSet mapping)
    {
      byte[] bytes = _connection.GetValueEncoding().GetBytes(value.ToString());
      SetBytes(i, bytes, GetSlotSize(i, mapping), _processedRowCount, mapping.GetColumn(i).Offset, mapping.NativeHandle);
    }

    /// <summary>
    /// A slot runs from the column's offset to the next column's offset. The last column ends at
    /// _dataStep for top-level columns, or at the end of the object's attribute block otherwise.
    /// With offsets 0, 10 and 31 in a 38-byte row, the slots are 10, 21 and 7 bytes.
    /// </summary>
    private int GetSlotSize(int i, LoaderColumnSet mapping)
    {
      int end;
      if (i + 1 < mapping.Count)
        end = mapping.GetColumn(i + 1).Offset;
      else if (mapping == GetColumns())
        end = _dataStep;
      else
        end = mapping.BufferOffset + mapping.BufferSize;
      return end - mapping.GetColumn(i).Offset;
    }

    public override void SetObjectValue(int i, ObjectValue value, LoaderColumnSet mapping)
    {
      if (i > mapping.Count)
      {
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), i));
      }

      LoaderColumn type3 = mapping.GetColumn(i);
      OracleDbType type4 = type3.GetDbType();

      switch (type4)
      {
        case OracleDbType.Object:
        {
          // A null object gets a null entry. Otherwise each attribute value goes into the object's
          // own column array, and the top-level entry points at that array's handle.
          if (value == null || value.IsNull())
            SetBytes(i, null, 0, _processedRowCount, mapping.GetColumn(i).Offset, mapping.NativeHandle);
          else
          {
            for (int j = 0; j < type3.GetObjectColumns().Count; j++)
            {
              SetValue(j, value.GetAttributeValue(value.TypeInfo.GetAttributes().GetAttribute(j)), type3.GetObjectColumns());
            }

            CheckError(_connection.GetOci().OCIDirPathColArrayEntrySet(mapping.NativeHandle, _ociErrorHandle, (uint)_processedRowCount, (ushort)i, type3.GetObjectColumns().NativeHandle.Handle, (uint)IntPtr.Size, 0));
          }

          break;
        }
        default:
          throw new InvalidOperationException(ErrorMessages.GetString("CanNotConvertValueToColumnDataType"));
      }
    }

    /// <summary>
    /// Writes one entry of the column array. A null value sets the null flag with no data. A value
    /// that fits is copied into the pinned buffer at rowIndex * _dataStep + offset, so row 2 of a
    /// 38-byte row at offset 10 lands at byte 86. A longer value is pinned separately through
    /// PinnedObjectList, and its address is passed instead.
    /// </summary>
    void SetBytes(int i, byte[] value, int size, int rowIndex, int offset, HandleRef columnArray)
    {
      int arrayData = rowIndex * _dataStep + offset;
      byte flag = 0;
      int valueLength = 0;
      IntPtr p = IntPtr.Zero;
      if (value == null)
      {
        flag = 1;
      }
      else
      {
        valueLength = value.Length;

        if (value.Length > size)
        {
          if (_sw == null)
              _sw = new PinnedObjectList();
          p = _sw.AddObject(value);
        }
        else
        {
          Buffer.BlockCopy(value, 0, _buffer, arrayData, valueLength);
          p = Marshal.UnsafeAddrOfPinnedArrayElement(_buffer, arrayData);
        }
        
        flag = 0;
      }

      CheckError(_connection.GetOci().OCIDirPathColArrayEntrySet(columnArray, _ociErrorHandle, (uint)rowIndex, (ushort)i, p, (uint)valueLength, flag));
    }
    #endregion

    /// <summary>
    /// Must run before BeginLoadPath. Unicode connections need both server and client at version
    /// 10.2 or later, compared as strings; a connection that is not an OciConnection is refused.
    /// </summary>
    public override void Initialize()
    {
      OracleConnectionSettings settings = GetConnection().GetSettings();

      if (GetConnection().IsUnicode())
      {
        if (string.Compare(GetConnection().GetServerVersion(), "10.2.0.1") < 0 || string.Compare(settings.GetClientVersion(), "10.02") < 0)
        {
          throw new NotSupportedException("OracleLoader with Unicode=true connection is supported starting from Oracle client 10.2 and Oracle server 10.2.");
        }
      }

      _connection = settings.GetConnection() as OciConnection;
      if (_connection == null)
        throw new NotSupportedException();

      _environmentHandle = _connection.GetEnvironment();
      _ociErrorHandle = _connection.GetErrorHandle();
    }

    /// <summary>
    /// Every OCI result code is passed to the connection's CheckResult.
    /// </summary>
    void CheckError(int result)
    {
      _connection.CheckResult(result);
    }

    private OciConnection _connection;

    private IntPtr _environmentHandle, _ociErrorHandle;

    /// <summary>
    /// Direct path context handle; zero when no load is prepared.
    /// </summary>
    private HandleRef _impl;

    private byte[] _buffer;
    private GCHandle _bufhdl;

    private HandleRef _stream;

    /// <summary>
    /// Values too long for their buffer slot, pinned separately; created the first time one is
    /// needed.
    /// </summary>
    private PinnedObjectList _sw;

    /// <summary>
    /// Bytes per row in _buffer, the sum of all column lengths.
    /// </summary>
    private int _dataStep;

    /// <summary>
    /// Rows the column array can hold, read from OCI after preparation.
    /// </summary>
    private int _maxElementCount;
    private bool _active = false;

    // the current position within the column array, where a new value
    // can be written into at
    private int _processedRowCount = 0;

    /// <summary>
    /// Rows marked for conversion by AddRow or Flush.
    /// </summary>
    private int _colArrayRowCount = 0;

    /// <summary>
    /// Rows already handled by CheckState; equal to _colArrayRowCount when nothing is pending.
    /// </summary>
    private int _loadedRowCount = 0;

    private int _errorRow;
    private int _errorCol;
  }
}
