using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Hands the direct client the next piece of a streamed (LOB) value: the context given with the
  /// bind, the bind's index, the row; returns -24200 while a piece follows.
  /// </summary>
  internal delegate int LobCallback(object context, IntPtr index, int row, out LobBuffer buffer);

  /// <summary>
  /// The description of one bind variable or select-list column of the direct client, and where its
  /// values sit in the statement's shared row buffer (indicator, length and value slots with their
  /// strides for array binds and multi-row fetches).
  /// </summary>
  internal struct BindParameterInfo
  {
    public string Name;
    public int TypeCode;
    /// <summary>Offset of the 2-byte indicator in the row buffer; -1 for none.</summary>
    public int Indicator;
    /// <summary>Offset of the value in the row buffer.</summary>
    public int Offset;
    /// <summary>Bytes the value slot holds (the length sent).</summary>
    public int BufferSize;
    /// <summary>The size described or asked for, in characters for strings.</summary>
    public int CharLength;
    public int Precision;
    public int Scale;
    public int Reserved;
    /// <summary>Character set form: 1 database, 2 national.</summary>
    public int CharsetForm;
    public int PrefetchSize;
    public bool IsNullable;
    public int LengthOffset;
    public int ValueStride;
    public int IndicatorStride;
    public int LengthStride;
    /// <summary>The described object type (ObjectTypeInfo2) of an object bind or column.</summary>
    public object TypeInfo;
    public string ObjectTypeName;
    /// <summary>Supplies an in-bind's value piece by piece (with BindContext).</summary>
    public LobCallback BindCallback;
    public object BindContext;
    /// <summary>Takes a fetched value piece by piece (with DefineContext).</summary>
    public LobCallback DefineCallback;
    public object DefineContext;
    public int ElementCount;
    public int ArrayLength;
    public int ElementCountOffset;
    public ColumnDataType ColumnDataType;
    // A described procedure argument: its direction code (3 the return value), whether it has a
    // default, the record type a field came from ("TYPE.OWNER"), 1 for a PL/SQL table.
    public int Direction;
    public bool HasDefault;
    public string RecordTypeName;
    public int CollectionKind;

    public BindParameterInfo(string name)
    {
      this = default(BindParameterInfo);
      Name = name;
    }
  }
}
