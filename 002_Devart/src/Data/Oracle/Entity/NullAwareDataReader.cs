/*
 * Reader wrapper for the case where OracleEntityProviderServices.HandleNullStringsAsEmptyStrings
 * is on. In that case it presents database NULLs in string-mapped columns as empty strings:
 * IsDBNull reports false, and GetString and ReadMappedValue return string.Empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  class NullAwareDataReader : OracleMappedDataReader
  {
    public NullAwareDataReader(DbDataReader reader, List<ColumnMapping> properties) : base(reader, properties)
    {
    }

    public override string GetString(int i)
    {
      if (InnerReader.IsDBNull(i) && HandleNullStringAsEmptyString(i))
        return string.Empty;

      return base.GetString(i);
    }

    public override bool IsDBNull(int i)
    {
      return (InnerReader.IsDBNull(i) && !HandleNullStringAsEmptyString(i));
    }

    private bool HandleNullStringAsEmptyString(int index)
    {
      // A column with no mapping, an index past the mapping list or a kind other than String keeps
      // ordinary NULL behaviour. The flag is read on every call, so changing it also affects
      // readers that are already open.
      return OracleEntityProviderServices.HandleNullStringsAsEmptyStrings && ColumnMappings != null
        && index < ColumnMappings.Count && ColumnMappings[index] != null &&
        ColumnMappings[index].PrimitiveTypeKind == PrimitiveKind.String;
    }

    protected override object ReadMappedValue(int i)
    {
      if (InnerReader.IsDBNull(i))
      {
        if (HandleNullStringAsEmptyString(i))
          return string.Empty;

        return DBNull.Value;
      }

      return base.ReadMappedValue(i);
    }
  }
}
