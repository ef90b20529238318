using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The pickled form of a VARRAY or nested-table value: UdtSerializer's header, then a flags
  /// byte, the element count and each element as an attribute of the collection's element type.
  /// A null element is the null marker 255.
  /// </summary>
  internal class CollectionSerializer : UdtSerializer
  {
    public CollectionSerializer(OracleConnection connection, ObjectTypeInfo2 typeInfo)
      : base(connection, typeInfo)
    {
    }

    protected override void WriteBody(object value)
    {
      // An OracleArray/OracleTable hands in its session value.
      IList elements = (IList)(value is DbObjectBase ? ((DbObjectBase)value).GetAssoc() : value);
      ColumnInfo3 element = TypeInfo.Descriptor().cgj;
      Writer.WriteByte(0);
      WriteLength(elements.Count);
      foreach (object item in elements)
      {
        if (item == null || item == DBNull.Value)
          Writer.WriteByte(NullMarker);
        else
          WriteAttribute(item, element);
      }
    }

    protected override object ReadBody(ObjectTypeInfo descriptor)
    {
      ArrayValue result = descriptor.g() == OracleDbType.Table ? new TableValue(descriptor) : new ArrayValue(descriptor);
      Reader.ReadByte();
      int count = ReadLength();
      for (int i = 0; i < count; i++)
      {
        if (Reader.PeekByte() == NullMarker)
        {
          Reader.ReadByte();
          result.Add(DBNull.Value);
        }
        else
          result.Add(ReadAttribute(descriptor.cgj));
      }
      return result;
    }
  }
}
