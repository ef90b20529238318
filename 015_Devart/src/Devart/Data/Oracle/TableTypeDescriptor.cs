/*
 * View over an Oracle TableValue, built on OracleRowList, whose CanAddRows override always returns
 * true.
 */
using System.ComponentModel;

namespace Devart.Data.Oracle
{
  internal class TableTypeDescriptor : OracleRowList
  {
    public TableTypeDescriptor(TableValue table, ObjectTypeInfo metaData, IEditableObject owner, PropertyDescriptor parent) : base(table, metaData, owner, parent)
    {
    }

    protected override bool CanAddRows()
    {
      return true;
    }
  }
}
